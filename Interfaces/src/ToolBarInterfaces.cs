using System;
using System.Collections;
using System.Windows.Forms;

namespace Interfaces
{
    /// <summary>
    /// Lets modules add their own items to the custom toolbar and remove them again.
    /// </summary>
    public interface IExtendedToolBox
    {
        void AddToolStripItem(ToolStripItem tsi);
        void RemoveToolStripItem(ToolStripItem tsi);
    }

    /// <summary>
    /// Контроллер форм. Функционал позволяет добавлять и удаляет формы из коллекции,
    /// а также предоставляет коллекцию и событие при добавлении новых форм.
    /// </summary>
    public interface IFormsControllerBar
    {
        void Update();
        void Add(Form frm);
        void Remove(Form frm);
        bool Contains(Form frm);
        CollectionBase Forms { get; }
        /// <summary>
        /// Raised when forms enter or leave the collection.
        /// </summary>
        event SimpleTemplateDelegate<Form> FormAdded;
        event SimpleTemplateDelegate<Form> FormRemoved;
        ToolStripMenuItem MdiWindowList { get; set; }
    }

    /// <summary>
    /// Класс панели кнопок. Эта панель является точкой обмена для кнопок управления.
    /// </summary>
    public interface IDToolBoxInterface
    {
        bool this[DToolBoxButton button] { get; set; }
        bool this[DToolNavigateBoxButton button] { get; set; }
        /// <summary>
        /// States of all toolbar buttons as one flag set.
        /// </summary>
        DToolBoxButton ToolBoxStates { get; }
        DToolNavigateBoxButton ToolNavigateStates { get; }
        void SetAllNavigate(Boolean bState);
        void SetAllToolBtns(Boolean bState);
        void SwitchState(Boolean state);
        void setVisibleSate(String name, Boolean state);
        ToolStripPanel PanelControl { get; }
    }
}
