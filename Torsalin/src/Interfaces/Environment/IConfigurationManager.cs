using System.Xml.Linq;

namespace Torsalin.Interfaces.Environment
{
    /// <summary>
    ///     Интерфейс менеджера конфигурации
    /// </summary>
    public interface IConfigurationManager
    {
        /// <summary>
        ///     Метод получения узла конфигурации из каталога пермишенов.
        /// </summary>
        /// <param name="xName">Имя запрашиваемого узла</param>
        /// <returns>Элемент запрашиваемой конфигурации</returns>
        XElement GetElement(string xName);

        /// <summary>
        /// Метод сохранения пермишена для пользователя
        /// </summary>
        /// <param name="NameSpace">Имя пользователя</param>
        /// <param name="Element">элемент с полями пермишенов</param>
        void SaveDocument(string NameSpace, XElement Element);
    }
}
