namespace Torsalin.Interfaces.Environment
{
    /// <summary>
    /// Reads the database connection string from a config file, either the default one or a given
    /// path.
    /// </summary>
    public interface IConnectionStringsManager
    {
        /// <summary>
        /// Получаем строку подключения к БД из дефолтного пути к конфигу.
        /// </summary>
        /// <returns></returns>
        string GetConnectionString();

        /// <summary>
        /// Получаем строку подключения к БД из указанного пути к конфигу.
        /// </summary>
        /// <param name="pathToIni"> Путь к файлу конфигурации</param>
        /// <returns></returns>
        string GetConnectionString(string pathToIni);
    }
}
