using System;
using System.Windows.Forms;

namespace Interfaces
{
    #region Перечисления и делегаты
     
    /// <summary>
    /// Интерфейс доступа к модулю для выполнения сервисных функций, а также автоматических
    /// действий в составе всей системы
    /// </summary>
    public interface IClassEdit
    {
        string getMessage();
        bool onAfterDelete();
        bool onAfterInsert(string s_last_id);
        bool onAfterUpdate();
        bool onBeforeDelete();
        bool onBeforeInsert();
        bool onBeforeUpdate();
        void setLastResult(bool a_result);
        void setParam(string param_list, object[] vVal, bool is_before);
        void setTblName(string tbl_name);

        new Object this[String ParamName] { get; set; }
        /// <summary>
        /// CostomFormat is passed by ref so the implementation can report whether it formatted the
        /// value itself.
        /// </summary>
        string onCustomFormat(string FilterKey, string ReturnColumn, object value, ref bool CostomFormat);
        string onCustomSwitchFormat(string FilterKey, string ReturnColumn, object value);
    }
    #endregion
}
