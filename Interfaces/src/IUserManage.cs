using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Interfaces
{
    /// <summary>
    /// Разделение определения по типам пользователей
    /// </summary>
    public enum ObleNixUserType
    {
        /// <summary>
        /// Гость
        /// </summary>
        Guest = 2,
        /// <summary>
        /// Оператор
        /// </summary>
        Operator = 1,
        /// <summary>
        /// Администратор
        /// </summary>
        Admin = 0,
        /// <summary>
        /// зпрет доступа для всех
        /// </summary>
        Nope = -1,
        /// <summary>
        /// Те же типы под другими именами
        /// </summary>
        Administrator = Admin,
        ADMIN = Admin,
        notLogined = Nope,
        NotArmitage = Nope,
        Unauthorized = Nope,
        /// <summary>
        /// Консультант
        /// </summary>
        Consultant_ACT = 3,
        /// <summary>
        /// Каталог отчетов читается из локального файла
        /// </summary>
        Константа = 4

    }
    /// <summary>
    /// Builds the set of toolbar and menu items that each user type may reach, and switches their
    /// availability when the access level changes.
    /// </summary>
    public interface IUserManage
    {

        void AddDefaultItem(ToolStripItem mItm);
        /// <summary>
        /// The four flags allow the item for Guest, Operator, Admin and Nope in that order,
        /// matching the members of ObleNixUserType.
        /// </summary>
        void AddItemForControl(ToolStripItem mItm, bool _Guest, bool _Operator, bool _Admin, bool _Nope);
        event EventHandler AfterAccessRefreshed;
        List<ToolStripItem> GetToolItemsAvForUserType(ObleNixUserType ITSU);
        List<ToolStripItem> GetToolItemsNOTAvForUserType(ObleNixUserType ITSU);
        void RefreshAccess();
        void SetConnectionState();

        /// <summary>
        /// Lower numeric values of ObleNixUserType mean wider rights (Admin 0, Operator 1, Guest
        /// 2), and Nope is -1, which is below Admin, so an ordering comparison on these values
        /// alone would wrongly rank it above everyone.
        /// </summary>
        void ActualizeCurrentUserState(ObleNixUserType ITSU);
        ObleNixUserType LastUser { get; }
    } // interface iUserManage
} // Namespace Interfaces
