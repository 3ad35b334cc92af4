/*
 * Turns an object into an XML string with XmlSerializer and back again. Null or an empty string
 * yields null in both directions. Writing builds the serializer from the object's runtime type,
 * and reading builds it from the type passed in.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Common.Settings
{
    /// <summary>
    /// Перевод объекта настроек в XML-строку и обратно (XmlSerializer)
    /// </summary>
    public static class XmlSerializationHelper
    {
        public static string Obj2XmlStr(object obj)
        {
            if (obj == null)
                return null;
            // The runtime type is used, so XmlStr2Obj must be given that same type for a round
            // trip to succeed.
            XmlSerializer ser = new XmlSerializer(obj.GetType());
            using (StringWriter sw = new StringWriter())
            {
                ser.Serialize(sw, obj);
                return sw.ToString();
            }
        }

        public static object XmlStr2Obj(Type type, string xml)
        {
            // Both null and "" return null without creating a serializer. Malformed XML makes
            // Deserialize throw.
            if (string.IsNullOrEmpty(xml))
                return null;
            XmlSerializer ser = new XmlSerializer(type);
            using (StringReader sr = new StringReader(xml))
                return ser.Deserialize(sr);
        }
    }
}
