/*
 * Holds the fields that all visualizers share: name, default data rule, consumer, display member
 * and validation rules. A new instance targets all consumers and starts with an empty rule list.
 * Subclasses implement Clone by calling CloneBaseVisualizer and then copying their own fields.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torsalin.MetaData.Configuration.DOD.Rules;
using Torsalin.MetaData.Interfaces;

namespace Torsalin.MetaData.Configuration.UI.Visualizers
{
	[DataContract]
	[KnownType(typeof(FormatRule))]
	[KnownType(typeof(LengthRule))]
	[KnownType(typeof(RangeRule))]
	[KnownType(typeof(RequiredRule))]
	[KnownType(typeof(TypeRule))]
	public abstract class BaseVisualizer : IVisualizer
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public IDataDefinition DefaultRule { get; set; }
		[DataMember]
		public ConfigurationConsumerType Consumer { get; set; }
		[DataMember]
		public string DisplayMember { get; set; }
		[DataMember]
		public List<IRule> Rules { get; private set; }
		
		public abstract IVisualizer Clone();

		public BaseVisualizer()
		{
			Consumer = ConfigurationConsumerType.All;
			Rules = new List<IRule>();
		}

		public T CloneBaseVisualizer<T>() where T : BaseVisualizer, new()
		{
			// Builds a fresh T and deep-copies the shared fields. DefaultRule and each rule are
			// cloned through their own Clone, so DefaultRule must be non-null here. The new
			// instance's Rules list starts empty from its constructor, which is why the rules are
			// appended one by one.
			var ret = new T
			          	{
			          		Name = Name, DefaultRule = DefaultRule.Clone(), Consumer = Consumer, DisplayMember = DisplayMember
			          	};
			Rules.ForEach(it => ret.Rules.Add(it.Clone()));
			return ret;
		}
	}
}
