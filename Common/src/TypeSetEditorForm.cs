/*
 * Shows a dialog in which a TypeSetEditor edits the settings for one alias, and decides whether
 * the edits are applied. ShowTypeSet creates the form, passes the row widths, loads the alias and
 * shows it modally over the global main form. Load then fits the form to the editor and centres
 * it. On OK the user confirms, the optional TypeSetSavingValues handler may veto, and only then is
 * MainEditor.Apl called. Closing the form in any way rolls back a transaction still open in
 * DataBaseSQLite.VDB.
 */
using System;
using IMsgBox = Interfaces.IMsgBox;
using System.Windows.Forms;
using Sets;

namespace Common
{
    public partial class TypeSetEditorForm : Forms.BaseForm
    {
        // Делегаты для формы


        /// <summary>
        /// Делегат передаваемый в форму, для сохранения настроек
        /// </summary>
        /// <param name="Form">Форма на которой содержаться кнопки OK и Cancel</param>
        /// <returns>Истину, или Ложь, взависимости от того, какое действие нужно выполнить</returns>
        public delegate bool TypeSetSavingValuesDelegate(TypeSetEditorForm Form);
        /// <summary>
        /// The handler gets the form and returns false to keep it open without applying; with no
        /// handler, Yes applies directly.
        /// </summary>
        public event TypeSetSavingValuesDelegate TypeSetSavingValues;
        string ActiveAliase = string.Empty;

        public void AddRowEdit(RowEdit RE)
        {
            if (RE != null)
            {
                // The row is hidden while it is registered, added and docked, and shown once it is
                // in place.
                RE.Visible = false;
                MainEditor.RECI.ControlCollect.Add(RE);
                MainEditor.Controls.Add(RE);
                RE.Dock = DockStyle.Top;
                RE.Parent = MainEditor;
                RE.Visible = true;
            }
        }

        // Конструктор, инициализация формы, загрузка данных
        public TypeSetEditorForm()
        {
            InitializeComponent();

            // InitializeComponent creates MainEditor but does not place it; here it goes into the
            // auto-sizing panel2.
            panel2.Controls.Add(MainEditor);
        }


        /// <summary>
        /// Перед закрытием формы, если это было окно с транзакцией внутри
        /// </summary>
        /// <param name="e">параметры события закрытия формы</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Runs after the base close handling, whether or not the edits were applied, so a
            // transaction still open is abandoned.
            if (DataBaseSQLite.VDB.IsInTransaction)
            {
                DataBaseSQLite.VDB.rollback();
            }
        }

        /// <summary>
        /// Процедура сделана для открытия не только на основную Переменную, но и на тест - режиме и тд
        /// </summary>
        /// <param name="Aliase">псевдоним</param>
        private void DoLoad(string Aliase)
        {
            if (!String.IsNullOrEmpty(Aliase))
            {
                // Earlier rows are cleared so Prepare fills an empty collection; a null or empty
                // alias throws instead.
                MainEditor.RECI.ControlCollect.Clear();
                MainEditor.Prepare(Aliase);
            }
            else
            {
                throw new Exception("Псевдоним не может быть пустым...");
            }
        }



        public static void ShowTypeSet(string NeedAliase, int RowEditLabelWidth, int RowEditControlWidth, bool Modal, TypeSetSavingValuesDelegate savingdelegate)
        {
            TypeSetEditorForm tempform = new TypeSetEditorForm();
            tempform.TypeSetSavingValues += savingdelegate;
           
            // The widths are set before DoLoad so they are in place when Prepare runs; ShowDialog
            // then blocks until the form closes.
            tempform.MainEditor.LabelWidth = RowEditLabelWidth;
            tempform.MainEditor.ControlWidth = RowEditControlWidth;
            tempform.DoLoad(NeedAliase);

            tempform.StartPosition = FormStartPosition.CenterParent;

            tempform.ShowDialog(Sets.GlobSet.CMFC.TheForm);
        }


        private void SaveBtn_Click(object sender, System.EventArgs e)
        {
            string messageBoxText = "Вы действительно хотите сохранить изменения?";

            // Yes saves, No closes without applying, and Cancel or any other result leaves the
            // form open.
            switch (Common.MsgBox.MsgBox.Show(Sets.GlobSet.CMFC.TheForm, messageBoxText, Interfaces.IMsgBox.MsgBoxType.Question, 
                Interfaces.IMsgBox.MsgBoxBtns.YesNoCancel))
            {

                case Interfaces.IMsgBox.MsgBoxResult.Yes:
                    if (TypeSetSavingValues != null)
                    {
                        if (TypeSetSavingValues(this))
                        {
                            MainEditor.Apl();
                            Close();
                        }
                    }
                    else
                    {
                        MainEditor.Apl();
                        Close();
                    }
                    break;
                case Interfaces.IMsgBox.MsgBoxResult.No:
                    Close();
                    break;
                default:
                    break;
            }
        }

        private void CancelBtn_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void TypeSetEditorForm_Load(object sender, EventArgs e)
        {
            // Grows the form by the difference between the editor and panel1, which is anchored on
            // all sides and so follows. For example, an editor 40 pixels wider than panel1 widens
            // the form by 40.
            Width = Width + ( MainEditor.Width - panel1.Width);
            Height = Height + (MainEditor.Height - panel1.Height) + 6;

            MainEditor.Location = new System.Drawing.Point(0, 0);

            // Centres the form on the working area of the screen that holds its current location,
            // replacing the CenterParent placement.
            System.Drawing.Rectangle ScreenRect = System.Windows.Forms.Screen.GetWorkingArea(Location);

            Location = new System.Drawing.Point(ScreenRect.X + (ScreenRect.Width - Width) / 2, 
                ScreenRect.Y + (ScreenRect.Height - Height) / 2);
        
        }


    }
}
