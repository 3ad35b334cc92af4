/*
 * Checks a property value against a regular-expression mask and reports a mismatch as
 * ValidationException. Validate turns the value into a string with ToString and tests it with
 * Regex.IsMatch. The property type is kept as a serialized assembly-qualified name and resolved
 * lazily, and Clone copies the mask, message and type into a new rule.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Torsalin.Common;
using Torsalin.Exceptions;
using Torsalin.MetaData.Interfaces;

namespace Torsalin.MetaData.Configuration.DOD.Rules
{
	[DataContract, RegisterAsKnownType]
	public class FormatRule : IRule
	{
		[DataMember]
		public string Mask { get; set; }
		[DataMember]
		public string Message { get; set; }

		private Type propertyTypeInternal;
		[DataMember]
		private string propertyTypeName;
		private Type PropertyType
		{
			get
			{
				if (null == propertyTypeInternal && !string.IsNullOrEmpty(propertyTypeName))
				{
					propertyTypeInternal = Type.GetType(propertyTypeName);
				}
				return propertyTypeInternal;
			}
			set
			{
				propertyTypeInternal = value;
				propertyTypeName = propertyTypeInternal.AssemblyQualifiedName;
			}
		}

		public FormatRule(Type propertyType)
		{
			PropertyType = propertyType;
		}

		public void Validate(object value, CultureInfo cultureInfo)
		{
			// A null value is rejected before any matching, so null never passes, even when Mask
			// is null.
			if (value == null)
				throw new ValidationException("Пустое поле не может быть проверено на соответствие заданному формату.");

			try
			{
				string str = value.ToString();
				// A null Mask skips the check, so any non-null value passes. IsMatch succeeds on a
				// match anywhere in the string unless the mask is anchored: mask \d{3} accepts
				// "ab123", while ^\d{3}$ rejects it.
				if (Mask != null && !Regex.IsMatch(str, Mask))
				{
					throw new ValidationException(
						!string.IsNullOrEmpty(Message) ? Message : string.Format("Значение поля должно соответствовать заданному формату '{0}'", Mask));
				}
			}
			catch (ValidationException)
			{
				// Rethrown unchanged so that the general handler below doesn't wrap the mismatch
				// message.
				throw;
			}
			catch (Exception ex)
			{
				// Any other failure, such as an invalid Mask pattern that makes Regex throw,
				// becomes a ValidationException with the original exception kept as the inner one.
				throw new ValidationException("Ошибка проверки соответствия значения поля заданному формату.", ex);
			}
		}

		public IRule Clone()
		{
			return new FormatRule(PropertyType) { Mask = Mask, Message = Message };
		}
	}
}
