/*
 * Describes a data object definition as serializable configuration. An ObjectDefinition holds its
 * properties, methods, validators and triggers, each in a list the constructor creates empty. A
 * Type is stored in its serialized form, an assembly-qualified name string, and is turned back
 * into a Type lazily the first time it is read. Lookups by property name or by primary-key flag
 * search the property list in order and throw GenUIConfigurationException when nothing matches.
 * Validator, trigger and method definitions name their implementation by a type string and carry
 * free-form parameters in a Hashtable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Torsalin.Common;
using Torsalin.MetaData.Configuration.DOD.Rules;
using Torsalin.MetaData.Configuration.Grid;
using Torsalin.MetaData.Interfaces;

namespace Torsalin.MetaData.Configuration.DOD
{
	[DataContract, RegisterAsKnownType]
	public class ObjectDefinition
        : IConfiguration
	{
		/// <summary>
		/// Cache of the resolved type. It isn't serialized, so after deserialization it starts null
		/// and is rebuilt from typeName on the first read of Type.
		/// </summary>
		private Type type;

		[DataMember]
		private string typeName;

		public Type Type
		{
			get
			{
				// Type.GetType returns null for a name it can't resolve, so a failed lookup leaves
				// the cache null and is tried again on every read.
				if (null == type && !string.IsNullOrEmpty(typeName))
				{
					type = Type.GetType(typeName);
				}
				return type;
			}
			set
			{
				type = value;
				// The setter needs a non-null value, because the name is read from it. Storing the
				// name keeps the serialized form in step with the cache.
				typeName = type.AssemblyQualifiedName;
			}
		}

		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string NativeName { get; set; }
		[DataMember]
		public string Description { get; set; }
		[DataMember]
		public List<ObjectDefinitionProperty> Properties { get; private set; }
		[DataMember]
		public List<MethodDefinition> Methods { get; private set; }
		[DataMember]
		public List<ValidatorBaseDefinition> Validators { get; private set; }
		[DataMember]
		public List<TriggerDefinition> Triggers { get; private set; }

		public ObjectDefinition()
		{
			// These lists have private setters, so callers fill them in place rather than
			// replacing them.
			Properties = new List<ObjectDefinitionProperty>();
			Methods = new List<MethodDefinition>();
			Validators = new List<ValidatorBaseDefinition>();
			Triggers = new List<TriggerDefinition>();
		}

		public ObjectDefinitionProperty GetPropertyByName(string name, bool throwOnNotFound = true)
		{
			// Names are compared with ordinal string equality and the first match is returned, so
			// with duplicate names the later entries are never found. When throwOnNotFound is
			// false, a miss returns null instead of throwing.
			var p = Properties.FirstOrDefault(x => x.Name == name);
			if (p == null && throwOnNotFound)
				throw new GenUIConfigurationException(
					string.Format("DOD '{0}' hasn't property '{1}'.", Name, name));
			return p;
		}

		public ObjectDefinitionProperty GetPrimaryKeyProperty()
		{
			// Only the first property flagged PrimaryKey is returned, so with a composite key the
			// others are ignored. A definition with no flagged property always throws.
			var p = Properties.FirstOrDefault(x => x.PrimaryKey);
			if (p == null)
				throw new GenUIConfigurationException(
					string.Format("DOD '{0}' hasn't PrimaryKey properties.", Name));
			return p;
		}

		public override string ToString()
		{
			return string.Format("DOD Name='{0}' Type='{1}' NativeName='{2}'", Name, Type, NativeName);
		}
	}

	/// <summary>
	/// The KnownType list lets the serializer carry these concrete rule and data-definition types
	/// through the interface-typed Rules and DefaultRule members.
	/// </summary>
	[DataContract]
	[KnownType(typeof(FormatRule))]
	[KnownType(typeof(LengthRule))]
	[KnownType(typeof(RangeRule))]
	[KnownType(typeof(RequiredRule))]
	[KnownType(typeof(TypeRule))]
	[KnownType(typeof(DataSourceDefinition))]
	[KnownType(typeof(DataValueDefinition))]
	public class ObjectDefinitionProperty
	{
		/// <summary>
		/// Uses the same lazy name-to-type scheme as ObjectDefinition: only typeName is serialized,
		/// and the Type is resolved from it when first read.
		/// </summary>
		private Type type;

		[DataMember]
		private string typeName;

		public Type Type
		{
			get
			{
				if (null == type && !string.IsNullOrEmpty(typeName))
				{
					type = Type.GetType(typeName);
				}
				return type;
			}
			set
			{
				type = value;
				typeName = type.AssemblyQualifiedName;
			}
		}

		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string NativeName { get; set; }
		[DataMember]
		public string Description { get; set; }
		[DataMember]
		public string SourceFor { get; set; }
		[DataMember]
		public bool PrimaryKey { get; set; }
		[DataMember]
		public IDataDefinition DefaultRule { get; set; }
		[DataMember]
		public List<IRule> Rules { get; private set; }

		public ObjectDefinitionProperty()
		{
			Rules = new List<IRule>();
		}

		public override string ToString()
		{
			return string.Format("Property Name='{0}' Type='{1}' NativeName='{2}'", Name, Type, NativeName);
		}
	}

	[DataContract, RegisterAsKnownType]
	public class ValidatorBaseDefinition
        : IConfiguration
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public Boolean ListValidator { get; set; }

		public ValidatorBaseDefinition()
		{
		}

		public ValidatorBaseDefinition(string name, Boolean listValidator)
		{
			Name = name;
			ListValidator = listValidator;
		}
	}

	[DataContract, RegisterAsKnownType]
	public class ValidatorDefinition : ValidatorBaseDefinition
	{
		[DataMember]
		public string Type { get; set; }
		[DataMember]
		public Hashtable Parameters { get; private set; }

		public ValidatorDefinition()
		{
			Parameters = new Hashtable();
		}

		public ValidatorDefinition(string name, Boolean listValidator, string type) : base(name, listValidator)
		{
			Type = type;
			Parameters = new Hashtable();
		}

		/// <summary>
		/// The given Hashtable is stored as is, not copied. Later changes made by the caller show
		/// through, and a null argument leaves Parameters null.
		/// </summary>
		public ValidatorDefinition(string name, Boolean listValidator, string type, Hashtable parameters)
			: base(name, listValidator)
		{
			Type = type;
			Parameters = parameters;
		}
	}

	[DataContract, RegisterAsKnownType]
	public class ExpressionValidatorDefinition : ValidatorBaseDefinition
	{
		[DataMember]
		public string Expression { get; set; }
		/// <summary>
		/// Message and MessageParameters have private setters, so only the five-argument
		/// constructor or deserialization fills them.
		/// </summary>
		[DataMember]
		public string Message { get; private set; }
		[DataMember]
		public string MessageParameters { get; private set; }

		public ExpressionValidatorDefinition()
		{
		}

		public ExpressionValidatorDefinition(string name, Boolean listValidator, string expression) : base(name, listValidator)
		{
			Expression = expression;
		}

		public ExpressionValidatorDefinition(string name, Boolean listValidator, string expression, string message, string messageParameters)
			: base(name, listValidator)
		{
			Expression = expression;
			MessageParameters = messageParameters;
			Message = message;
		}
	}

	/// <summary>
	/// Declaring string and int as known types lets boxed values of those types travel inside the
	/// Parameters Hashtable.
	/// </summary>
	[DataContract, RegisterAsKnownType]
	[KnownType(typeof(string))]
	[KnownType(typeof(int))]
	public class TriggerDefinition
        : IConfiguration
	{
		public TriggerDefinition()
		{
			Parameters = new Hashtable();
		}

		public TriggerDefinition(string name, string type,
			TriggerType triggerType)
		{
			Name = name;
			TriggerType = triggerType;
			Type = type;
			Parameters = new Hashtable();
		}

		/// <summary>
		/// This overload takes triggerType before type, while the one above takes type before
		/// triggerType. A positional call must follow the order of the overload it uses.
		/// </summary>
		public TriggerDefinition(string name,
			TriggerType triggerType, string type, Hashtable parameters)
		{
			Name = name;
			TriggerType = triggerType;
			Type = type;
			Parameters = parameters;
		}

		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string Type { get; set; }
		[DataMember]
		public Hashtable Parameters { get; private set; }
		[DataMember]
		public TriggerType TriggerType { get; set; }
	}

	[DataContract, RegisterAsKnownType]
	public class MethodDefinition
        : IConfiguration
	{
		public MethodDefinition()
		{
			Parameters = new Hashtable();
		}

		public MethodDefinition(string name, string type)
		{
			Name = name;
			Type = type;
			Parameters = new Hashtable();
		}

		/// <summary>
		/// Stores the caller's Hashtable by reference, like the validator and trigger overloads.
		/// </summary>
		public MethodDefinition(string name, string type, Hashtable parameters)
		{
			Name = name;
			Type = type;
			Parameters = parameters;
		}

		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string Type { get; set; }
		[DataMember]
		public Hashtable Parameters { get; private set; }
	}
}
