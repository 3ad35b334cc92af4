using System.Xml;

namespace Common
{
    /// <summary>
    /// Чтение атрибутов узла XML-описания таблицы по имени
    /// </summary>
    public class MyAttbs
    {
        private XmlAttributeCollection _Attributes;

        public MyAttbs(XmlAttributeCollection Attributes)
        {
            _Attributes = Attributes;
        }

        /// <summary>
        /// Значение атрибута Name или null, если атрибута нет
        /// </summary>
        public string GV(string Name)
        {
            if (_Attributes == null || _Attributes[Name] == null)
                return null;
            return _Attributes[Name].Value;
        }
    }
}
