/*
 * Application-scoped settings from the program's config file, each falling back to its attribute
 * default when the file omits it. Values are read-only strings fetched by key through the
 * ApplicationSettingsBase indexer. All callers share the single instance exposed by Default.
 */
using System.Configuration;

namespace ObleNix.Properties
{
    /// <summary>
    /// Настройки программы (ObleNix.exe.config): адрес сервера ИАС, с которого загружаются
    /// справочники (Download/GalnoLinDownloader). По умолчанию - этот компьютер.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one shared instance so that concurrent reads through Default are
        /// serialized.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("127.0.0.1")]
        public string RemoteIpAddress
        {
            get { return (string)this["RemoteIpAddress"]; }
        }

        /// <summary>
        /// Kept as a string, not a number, so it can be substituted as text into RemoteWcfAddress.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("8733")]
        public string RemotePort
        {
            get { return (string)this["RemotePort"]; }
        }

        /// <summary>Корень служб: {0} - адрес, {1} - порт.</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("net.tcp://{0}:{1}/")]
        public string RemoteWcfAddress
        {
            get { return (string)this["RemoteWcfAddress"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("WcfAuthentication")]
        public string RemoteAuthWcfAddress
        {
            get { return (string)this["RemoteAuthWcfAddress"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("WcfContextDataService")]
        public string RemoteClientContextWcfAddress
        {
            get { return (string)this["RemoteClientContextWcfAddress"]; }
        }
    }
}
