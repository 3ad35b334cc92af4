/*
 * Exception describing a plugin failure. Its constructor builds readable text from the plugin's
 * name and the error text, filling in a placeholder for whichever one is missing.
 */
using System;

namespace Interfaces.Plugin
{
    public class PluginError:Exception
    {
        private static string ErrBaseMesage = "Сбой в работе подключаемого модуля!";
        private static string ErrMessageFormat = "\n{0}\n\nСообщение:\n {1}";

        public string ErrMessage { get { return _ErrMessage; } }
        private string _ErrMessage = string.Empty;

        private IPluginBaseInfo _keyPluginInfo;
        public IPluginBaseInfo ErrPluginInfo { get { return _keyPluginInfo; } }

        public PluginError(IPluginBaseInfo keyPluginInfo, string errorText)
        {
            _keyPluginInfo = keyPluginInfo;
            // With neither error text nor plugin info, a fixed notice is used; otherwise the
            // formatted message names the plugin or a placeholder. The text is kept in ErrMessage
            // only, so the base Exception message stays at its default.
            if (!string.IsNullOrEmpty(errorText) || keyPluginInfo != null)
                _ErrMessage = string.Format(ErrBaseMesage + ErrMessageFormat,
                    (keyPluginInfo == null || string.IsNullOrEmpty(keyPluginInfo.Name) ? "Модуль-источник неопределен..." : keyPluginInfo.Name),
                    (!string.IsNullOrEmpty(errorText) ? errorText : "Тип ошибки неизвестен...")
                );
            else
                _ErrMessage = "Обноружена ошибка!\nОпределение подробной информации невозможно..." +
                    (string.IsNullOrEmpty(errorText) ? string.Empty : errorText);
        }
    }
}
