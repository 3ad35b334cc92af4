using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Common.CustomControls;
using Interfaces.IMsgBox;

namespace Common
{
    /// <summary>
    /// Строка карточки редактирования: подпись поля слева, поле ввода (добавляет наследник) справа,
    /// рамка снизу и по бокам. Основа всех RowEdit*.
    /// </summary>
    public class RowEdit : UserControl
    {
        #region Переменные

        /// <summary> общий описатель редактора, к которому относится поле </summary>
        public RowEditorCommonInfo RECIe;
        /// <summary> описатель колонки, из которой создано поле </summary>
        public MyVal SrcVal;

        public Panel MainPanel;
        public NorlafenLabel FieldCaption;
        public ABevel bBottomBorder;
        protected ToolTip toolTip;
        protected PoupUpMn SysPoupUp;

        /// <summary> поле изменено пользователем </summary>
        public bool HasChanged;
        /// <summary> поле можно очистить (меню "Очистить поле", клавиша Delete) </summary>
        public bool isClearedField;
        /// <summary> поле может быть пустым </summary>
        public bool AllowNulls = true;

        public string UnionName;
        public bool IsUnionParent;
        /// <summary> имя параметра (для набора типизированных значений) </summary>
        public string ReqKey;
        /// <summary> ключ набора, к которому относится параметр </summary>
        public string SelfKey;
        /// <summary> номер страницы карточки </summary>
        public int PageID;

        private string _myHint;
        private RowEditDisplayState _DisplayState = RowEditDisplayState.Normal;
        private Color _CaptionBackColor;

        #endregion

        #region Конструкторы

        public RowEdit()
        {
            InitializeComponent();
            _CaptionBackColor = FieldCaption.BackColor;
        }

        public RowEdit(RowEditorCommonInfo RECIe)
            : this()
        {
            this.RECIe = RECIe;
        }

        #endregion

        #region События

        public virtual event EventHandler OnValueChanged;
        public new virtual event EventHandler LostFocus
        {
            add { base.LostFocus += value; }
            remove { base.LostFocus -= value; }
        }
        /// <summary> значение поля изменено (после ухода из поля) </summary>
        public event EventHandler ProperyChanged;

        protected void RaiseProperyChanged()
        {
            if (ProperyChanged != null)
                ProperyChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Свойства

        /// <summary> подпись поля </summary>
        public string Caption
        {
            get { return FieldCaption.Text; }
            set { FieldCaption.Text = value; }
        }

        /// <summary> подсказка к подписи поля </summary>
        public string myHint
        {
            get { return _myHint; }
            set
            {
                _myHint = value;
                toolTip.SetToolTip(FieldCaption, value);
            }
        }

        public bool ShowCaption
        {
            get { return FieldCaption.Visible; }
            set { FieldCaption.Visible = value; }
        }

        public bool ShowLeftBorder
        {
            get { return Padding.Left > 0; }
            set { Padding = new Padding(value ? 1 : 0, Padding.Top, Padding.Right, Padding.Bottom); }
        }

        public bool ShowRightBorder
        {
            get { return Padding.Right > 0; }
            set { Padding = new Padding(Padding.Left, Padding.Top, value ? 1 : 0, Padding.Bottom); }
        }

        public bool ShowBottomBorder
        {
            get { return bBottomBorder.Visible; }
            set { bBottomBorder.Visible = value; }
        }

        public virtual bool ReadOnly
        {
            get { return !Enabled; }
            set { Enabled = !value; }
        }

        protected virtual RowEditDisplayState DisplayState
        {
            get { return _DisplayState; }
            set { _DisplayState = value; }
        }

        #endregion

        #region Значение поля

        public virtual object GetValue()
        {
            return null;
        }

        /// <summary> значение, приведенное к ожидаемому типу </summary>
        public virtual object GetValue(Type ExpectedType)
        {
            return GetValue();
        }

        /// <summary> значение, приведенное к типу T (default(T), если поле пусто) </summary>
        public T GetValue<T>()
        {
            object value = GetValue(typeof(T));
            return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary> загрузка поля: набор параметров зависит от вида поля </summary>
        public virtual void SetValue(object[] vVal)
        {
        }

        /// <summary> установка значения; false - значение не подошло полю </summary>
        public virtual bool SetValue(object obj)
        {
            SetValue(new object[] { obj });
            return true;
        }

        public virtual void ClearRecord()
        {
            HasChanged = true;
        }

        /// <summary>
        /// Спрашивает подтверждение и очищает поле
        /// </summary>
        public void ClearWithDialog()
        {
            if (!isClearedField || ReadOnly)
                return;
            if (Common.MsgBox.MsgBox.Show(FindForm(), "Очистить поле \"" + Caption + "\"?", MsgBoxType.Подтверждение,
                    MsgBoxBtns.mbYes | MsgBoxBtns.mbNo) == MsgBoxResult.mbrYes)
            {
                ClearRecord();
                if (OnValueChanged != null)
                    OnValueChanged(this, EventArgs.Empty);
            }
        }

        public virtual void MaxChar(string nMaxC)
        {
        }

        public virtual void SetTabIndex(int NewTabIndex)
        {
            TabIndex = NewTabIndex;
        }

        #endregion

        #region Оформление

        /// <summary>
        /// Контекстное меню поля: "Очистить поле" есть только у очищаемых полей
        /// </summary>
        public PoupUpMn getPoupUp()
        {
            if (SysPoupUp == null)
            {
                SysPoupUp = new PoupUpMn();
                SysPoupUp.IsRefreshExist = false;
                SysPoupUp.OnClear += ClearWithDialog;
                SysPoupUp.Popup += SysPoupUp_Popup;
            }
            return SysPoupUp;
        }

        private void SysPoupUp_Popup(object sender, EventArgs e)
        {
            SysPoupUp.IsClearExist = isClearedField && !ReadOnly;
        }

        public virtual void ActivateIt()
        {
            Enabled = true;
            DisplayState = RowEditDisplayState.Activated;
        }

        public virtual void DeactivateIt()
        {
            Enabled = false;
            DisplayState = RowEditDisplayState.Deactivated;
        }

        /// <summary> пометка значения, подставленного автоматически </summary>
        public virtual void MarkAutoSet()
        {
            DisplayState = RowEditDisplayState.AutoSet;
        }

        public virtual void MarkAutoSet(Color color, string toolTipText)
        {
            DisplayState = RowEditDisplayState.AutoSet;
            toolTip.SetToolTip(this, toolTipText);
        }

        public virtual void UnMarkAutoSet()
        {
            DisplayState = RowEditDisplayState.Normal;
        }

        /// <summary> пометка неверного значения цветом подписи </summary>
        public void MarkBadValue(Color color)
        {
            FieldCaption.BackColor = color;
            DisplayState = RowEditDisplayState.BadValue;
        }

        public void UnMarkBadValue()
        {
            FieldCaption.BackColor = _CaptionBackColor;
            DisplayState = RowEditDisplayState.Normal;
        }

        public virtual void SetBackColor(Color colSet)
        {
            MainPanel.BackColor = colSet;
        }

        #endregion

        #region Designer

        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && SysPoupUp != null)
            {
                SysPoupUp.Dispose();
                SysPoupUp = null;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.MainPanel = new System.Windows.Forms.Panel();
            this.FieldCaption = new NorlafenLabel();
            this.bBottomBorder = new Common.CustomControls.ABevel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.MainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
            this.MainPanel.Controls.Add(this.FieldCaption);
            this.MainPanel.Controls.Add(this.bBottomBorder);
            this.MainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainPanel.Location = new System.Drawing.Point(0, 0);
            this.MainPanel.Name = "MainPanel";
            this.MainPanel.Size = new System.Drawing.Size(362, 24);
            this.MainPanel.TabIndex = 0;
            // 
            // FieldCaption
            // 
            this.FieldCaption.BackColor = System.Drawing.SystemColors.Control;
            this.FieldCaption.Dock = System.Windows.Forms.DockStyle.Left;
            this.FieldCaption.Location = new System.Drawing.Point(0, 0);
            this.FieldCaption.Name = "FieldCaption";
            this.FieldCaption.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.FieldCaption.Size = new System.Drawing.Size(148, 22);
            this.FieldCaption.TabIndex = 0;
            this.FieldCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // bBottomBorder
            // 
            this.bBottomBorder.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bBottomBorder.Location = new System.Drawing.Point(0, 22);
            this.bBottomBorder.Name = "bBottomBorder";
            this.bBottomBorder.Orient = Common.CustomControls.BevelOrient.DownHorizontal;
            this.bBottomBorder.Size = new System.Drawing.Size(362, 2);
            this.bBottomBorder.TabIndex = 1;
            // 
            // RowEdit
            // 
            this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.Controls.Add(this.MainPanel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.Name = "RowEdit";
            this.Size = new System.Drawing.Size(362, 24);
            this.MainPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
