using System;
using System.Reflection;
using System.Xml;

[assembly: AssemblyTitle("Data.SellaBex.Importer")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]

namespace Data.SellaBex.Importer
{
    /// <summary>
    /// Приведение файла импорта МФО «Авиа» (корень с элементами Ter, year и table/row) к формату
    /// текущей версии импорта.
    /// </summary>
    public static class XmlConverter
    {
        /// <summary>
        /// Возвращает документ в формате версии <paramref name="actualVersion"/>. Формат файла у всех
        /// известных версий один, поэтому документ возвращается как есть.
        /// </summary>
        public static XmlDocument ConvertXmlToActualVersion(XmlDocument document, Version actualVersion)
        {
            return document;
        }
    }
}
