namespace Common.Settings
{
    /// <summary>
    /// Где хранятся значения группы настроек
    /// </summary>
    public enum SetsValuesStoreTypeEnum
    {
        /// <summary>
        /// В локальном файле настроек (ini.xml)
        /// </summary>
        Locally = 0,
        FilePropertys = Locally,
        /// <summary>
        /// В базе данных (таблица _Settings)
        /// </summary>
        ReadWrite = 1,
        DataBase = ReadWrite,
        /// <summary>
        /// По схеме применения (значения массивами, GetArray/SetArray)
        /// </summary>
        ApplyScheme = 2
    }
}
