/*
 * Implements serializable validation rules that check one field value and report failure by
 * throwing ValidationException; a normal return means the value passed. LengthRule bounds the
 * length of the value's text form, RangeRule converts the value to decimal and checks optional
 * bounds, and RequiredRule rejects null, while TypeRule holds a Value string with its message.
 * Each rule stores the property type it was built for as an assembly-qualified name so that it
 * survives serialization. Clone copies a rule's settings into a new instance of the same rule.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Torsalin.Common;
using Torsalin.Exceptions;
using Torsalin.MetaData.Interfaces;
using System.Globalization;

namespace Torsalin.MetaData.Configuration.DOD.Rules
{
    [DataContract]
    [RegisterAsKnownType]
    public class LengthRule : IRule
    {
        /// <summary>
        /// propertyType must not be null: the PropertyType setter reads its AssemblyQualifiedName.
        /// </summary>
        public LengthRule(Type propertyType)
        {
            PropertyType = propertyType;
        }

        public void Validate(object value, CultureInfo cultureInfo)
        {
            // A null value passes only when MinLength is 0; any other minimum makes an empty field
            // fail.
            if (value == null) 
            {
                if (MinLength != 0)
                    throw new ValidationException("Пустое поле не может быть проверено на допустимую длину.");
                else return;
            }

            try
            {
                // Length is taken from ToString, so non-string values are measured by their text:
                // the integer 12345 has length 5.
                int val_length = value.ToString().Length;

                // Both bounds are inclusive: with MinLength 2 and MaxLength 5, "ab" and "abcde"
                // pass and "abcdef" fails. MaxLength defaults to 0, so a rule whose maximum is
                // never set rejects every non-empty value.
                if (val_length < MinLength || val_length > MaxLength)
                    throw new ValidationException(
                        !String.IsNullOrEmpty(Message) ? Message : String.Format("Длина значения поля должна находиться в пределах от '{0}' до '{1}'", MinLength, MaxLength));
            }
            catch (ValidationException) { throw; }
            catch (Exception ex)
            {
                // Any other failure is wrapped with the original as inner exception, so every
                // failure of this method surfaces as ValidationException.
                throw new ValidationException("Ошибка проверки длины значения поля.", ex);
            }
        }

        public IRule Clone()
        {
            // Bounds, message and property type are copied, so the clone can be changed without
            // touching the original.
            return new LengthRule(PropertyType) { MinLength = MinLength, MaxLength = MaxLength, Message = Message };
        }

        #region Свойства

        [DataMember]
        public int MinLength { get; set; }

        [DataMember]
        public int MaxLength { get; set; }

        [DataMember]
        public string Message { get; set; }

        #endregion Свойства

        #region Служебные

        /// <summary>
        /// After deserialization only propertyTypeName is restored, so the Type is resolved by name
        /// on first read and cached in propertyTypeInternal; if Type.GetType cannot find the type,
        /// the getter returns null and tries again on the next read.
        /// </summary>
        private Type PropertyType
        {
            get
            {
                if (null == propertyTypeInternal && !String.IsNullOrEmpty(propertyTypeName))
                    propertyTypeInternal = Type.GetType(propertyTypeName);
                return propertyTypeInternal;
            }
            set
            {
                propertyTypeInternal = value;
                propertyTypeName = propertyTypeInternal.AssemblyQualifiedName;
            }
        }
        private Type propertyTypeInternal;
        /// <summary>
        /// propertyTypeInternal is not a data member; this string is what persists the property
        /// type.
        /// </summary>
        [DataMember]
        private string propertyTypeName;

        #endregion Служебные
    }

    [DataContract]
    [RegisterAsKnownType]
    public class RangeRule : IRule
    {
        public RangeRule(Type propertyType)
        {
            PropertyType = propertyType;
        }

        public void Validate(object value, CultureInfo cultureInfo) 
        {
            // Unlike LengthRule, null always fails here, whatever bounds are set.
            if (value == null)
                throw new ValidationException("Пустое поле не может быть проверено на диапозон значений.");

            decimal decimalValue = (decimal)0;

            // Strings are parsed with culture-aware decimal parsing; every other type goes through
            // Convert.ChangeType.
            if (value.GetType() == typeof(String))
            {
                if (((String)value).Length > 0)
                {
                    // Every '.' is first replaced by the culture's decimal separator, so "3.5"
                    // parses as 3.5 under a culture that uses a comma; with no culture passed, the
                    // thread's current culture is used.
                    try { CultureInfo culture = cultureInfo ?? CultureInfo.CurrentCulture; decimalValue = decimal.Parse(value.ToString().Replace(".", culture.NumberFormat.NumberDecimalSeparator), culture); }
                    catch (System.Threading.ThreadAbortException) { throw; }
                    catch (Exception ex) { throw new ValidationException("В строковом поле содержатся некорректные символы. Поле не может быть проверено на диапозон значений.", ex); }
                }
                else throw new ValidationException("Пустое строковое поле не может быть проверено на диапозон значений.");
            }
            else
            {
                // An int 42 becomes 42m; a value with no decimal conversion, such as a DateTime,
                // throws and is reported as invalid content.
                try { decimalValue = (decimal)Convert.ChangeType(value, typeof(decimal)); }
                catch (System.Threading.ThreadAbortException) { throw; }
                catch (Exception ex) { throw new ValidationException("В поле содержатся некорректные символы. Поле не может быть проверено на диапозон значений.", ex); }
            }

            try 
            {
                // When both bounds are set, this check fires first with the combined message, so
                // the single-bound checks below can only throw when the other bound is null.
                // Example: MinValue 1, MaxValue 10 and value 0 fail here with the range message; 1
                // and 10 pass, since bounds are inclusive.
                if (null != MinValue && null != MaxValue)
                    if (decimalValue < MinValue.GetValueOrDefault() ||
                        decimalValue > MaxValue.GetValueOrDefault())
                        throw new ValidationException(
                            !String.IsNullOrEmpty(Message) ? Message :
                            String.Format("Значение должно находиться в пределах от '{0}' до '{1}'", MinValue, MaxValue));

                if (null != MinValue)
                    if (decimalValue < MinValue.GetValueOrDefault())
                        throw new ValidationException(
                            !String.IsNullOrEmpty(Message) ? Message :
                            String.Format("Значение должно быть больше или ровно '{0}'", MinValue));

                if (null != MaxValue)
                    if (decimalValue > MaxValue.GetValueOrDefault())
                        throw new ValidationException(
                            !String.IsNullOrEmpty(Message) ? Message :
                            String.Format("Значение должно быть меньше или ровно '{0}'", MaxValue));
            }
            catch (ValidationException) { throw; }
            catch (Exception ex)
            {
                throw new ValidationException("Ошибка проверки диапозона значения поля.", ex);
            }
        }

        public IRule Clone()
        {
            // Clone copies MinValue, MaxValue, Precision and Message with the property type.
            return new RangeRule(PropertyType) { MinValue = MinValue, MaxValue = MaxValue, Precision = Precision, Message = Message };
        }

        #region Свойства

        [DataMember]
        public decimal? MinValue { get; set; }

        [DataMember]
        public decimal? MaxValue { get; set; }

        [DataMember]
        public int Precision { get; set; }

        [DataMember]
        public string Message { get; set; }

        #endregion Свойства

        #region Служебные

        /// <summary>
        /// Same lazy name-based type resolution as in LengthRule.
        /// </summary>
        private Type PropertyType
        {
            get
            {
                if (null == propertyTypeInternal && !String.IsNullOrEmpty(propertyTypeName))
                    propertyTypeInternal = Type.GetType(propertyTypeName);
                return propertyTypeInternal;
            }
            set
            {
                propertyTypeInternal = value;
                propertyTypeName = propertyTypeInternal.AssemblyQualifiedName;
            }
        }
        private Type propertyTypeInternal;
        [DataMember]
        private string propertyTypeName;

        #endregion Служебные
    }

    [DataContract]
    [RegisterAsKnownType]
    public class RequiredRule : IRule
    {
        public RequiredRule(Type propertyType)
        {
            PropertyType = propertyType;
        }

        public void Validate(object value, CultureInfo cultureInfo)
        {
            // Only null fails; an empty string or 0 counts as a present value.
            if (value == null)
                throw new ValidationException("Поле не может быть пустым.");
        }

        public IRule Clone()
        {
            return new RequiredRule(PropertyType) { Message = Message };
        }

        #region Свойства

        [DataMember]
        public string Message { get; set; }

        #endregion Свойства

        #region Служебные

        private Type PropertyType
        {
            get
            {
                // Same lazy name-based type resolution as in LengthRule.
                if (null == propertyTypeInternal && !String.IsNullOrEmpty(propertyTypeName))
                    propertyTypeInternal = Type.GetType(propertyTypeName);
                return propertyTypeInternal;
            }
            set
            {
                propertyTypeInternal = value;
                propertyTypeName = propertyTypeInternal.AssemblyQualifiedName;
            }
        }
        private Type propertyTypeInternal;
        [DataMember]
        private string propertyTypeName;

        #endregion Служебные
    }

    [DataContract]
    [RegisterAsKnownType]
    public class TypeRule : IRule
    {

        public TypeRule(Type propertyType)
        {
            PropertyType = propertyType;
        }

        public void Validate(object value, CultureInfo cultureInfo)
        {
        }

        public IRule Clone()
        {
            // Value and Message are copied along with the property type.
            return new TypeRule(PropertyType) { Value = Value, Message = Message };
        }

        #region Свойства

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public string Message { get; set; }

        #endregion Свойства

        #region Служебные

        private Type PropertyType
        {
            get
            {
                // Same lazy name-based type resolution as in LengthRule.
                if (null == propertyTypeInternal && !String.IsNullOrEmpty(propertyTypeName))
                    propertyTypeInternal = Type.GetType(propertyTypeName);
                return propertyTypeInternal;
            }
            set
            {
                propertyTypeInternal = value;
                propertyTypeName = propertyTypeInternal.AssemblyQualifiedName;
            }
        }
        private Type propertyTypeInternal;
        [DataMember]
        private string propertyTypeName;

        #endregion Служебные
    }
}
