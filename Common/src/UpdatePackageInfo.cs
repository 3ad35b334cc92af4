using System;

namespace Common
{
    // Класс информации о пакете обновлений 
    public class UpdatePackageInfo
    {
        /// <summary>
        /// Plain data holder for an update package. Each field is null until assigned.
        /// </summary>
        public string Version;
        public string NeedVersion;
        public string Description;
        public string Distributor;
    }
}
