using System.Xml.Linq;
using System;
using System.Globalization;
using Torsalin.Exceptions;

namespace Torsalin.Common.Extensions
{
    public static class XAttributeExtension
    {
        /// <summary>
        /// A missing attribute gives null instead of throwing, so optional attributes can be read
        /// directly.
        /// </summary>
        public static string SafeValue(this XAttribute attr)
        {
            if (attr == null)
            {
                return null;
            }
            else
            {
                return attr.Value;
            }
        }

        /// <summary>
        /// The default applies only to a missing attribute; a present but empty attribute still
        /// returns an empty string.
        /// </summary>
        public static string SafeValue(this XAttribute attr, string DefaultValue)
        {
            if (attr == null)
            {
                return DefaultValue;
            }
            else
            {
                return attr.Value;
            }
        }

        /// <summary>
        /// A missing attribute gives default(T). A present one is converted, and any conversion
        /// failure is rethrown as TorsalinException naming the attribute, its value and the target
        /// type.
        /// </summary>
        public static T SafeValue<T>(this XAttribute attr)
        {
            if (attr == null)
            {
                return default(T);
            }
            else
            {
                try
                {
                    // Enums go through Enum.Parse, which accepts member names or numeric text.
                    // Other types go through Convert.ChangeType with the invariant culture, so a
                    // decimal reads "1.5" on any machine.
                    if (typeof(T).IsEnum)
                        return (T)Enum.Parse(typeof(T), attr.Value);
                    else
                        return (T)Convert.ChangeType(attr.Value, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception errorConvert)
                {
                    throw new TorsalinException(string.Format("Atribute {0} contains {1}; wish type is {2} :: {3}", 
                        attr.Name, attr.Value, typeof(T).FullName, errorConvert.Message));
                }
            }
        }

        /// <summary>
        /// DefaultValue covers only a missing attribute; a present but unparsable value still
        /// throws rather than falling back.
        /// </summary>
        public static T SafeValue<T>(this XAttribute attr, T DefaultValue)
        {
            if (attr == null)
            {
                return DefaultValue;
            }
            else
            {
                try
                {
                    if (typeof(T).IsEnum)
                        return (T)Enum.Parse(typeof(T), attr.Value);
                    else
                        return (T)Convert.ChangeType(attr.Value, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception errorConvert)
                {
                    throw new TorsalinException(string.Format("Atribute {0} contains {1}; wish type is {2} :: {3}",
                        attr.Name, attr.Value, typeof(T).FullName, errorConvert.Message));
                }
            }
        }
    }
}
