using System;
using Interfaces.Plugin;

namespace Interfaces
{
    /// <summary>
    /// Интерфейс MainForm (его обертки) сервера синхронизации
    /// </summary>
    public interface ISyncServerMainForm
    {
        /// <summary>
        /// Устанавливает активную страницу (если она имеется)
        /// </summary>
        /// <param name="p_activePageAliase">Псевдоним страницы</param>
        void SetActivePage(string p_activePageAliase);
        /// <summary>
        /// Устанавливает активную страницу (если она имеется)
        /// </summary>
        /// <param name="p_pluginType">Тип типпов</param>
        void SetActivePage(Type p_pluginType);

        /// <summary>
        /// The signature fits EventHandler, so it can be subscribed directly to change events of
        /// settings that need a restart to take effect.
        /// </summary>
        void RestartNeededWhenThisValueChanged( object sender, EventArgs e );
    } //iSyncServerMainForm
} //Interfaces
