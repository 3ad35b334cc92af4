/*
 * Sets up and saves an editor for table_7 rows, built on SellaBex_Add. At construction it marks
 * nYear, ter and cVed as required, subscribes a year validator to nYear and then calls
 * SetDisableLogicConrol. The validator keeps its message in this form's own ErrorList and enables
 * SaveBtn only while that list is empty. OnSave checks the three required controls for null, then
 * passes the id and seven field values to SaveAndClose as a Hashtable. If a required control is
 * empty, it shows a critical message box instead.
 */
namespace ObleNix.Forms.User
{
    using Common;
    using Common.Forms;
    using Common.MsgBox;
    using DataBaseSQLite;
    using Interfaces;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using IMsgBox = Interfaces.IMsgBox;

    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class table_7_Add : SellaBex_Add
    {
        private IContainer components = null;
        /// <summary>
        /// Holds the validation messages for this form. SaveBtn is enabled only while it is empty.
        /// </summary>
        private StringCollection ErrorList = new StringCollection();

        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public table_7_Add(table_7 table_7, CommonEnums.RowEditorState EditState)
            : base(table_7, EditState)
        {
            // Field setup runs before SetDisableLogicConrol, so the required flags and caption
            // colors are already in place when that call runs.
            this.FireEditor_OnEditorEndLoad(this.FireEditor, null);
            this.SetDisableLogicConrol();
        }

        /// <summary>
        /// All values are made nullable and all captions are reset before the three required fields
        /// are overridden. Reversing that order would undo the overrides.
        /// </summary>
        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            for (int i = 0; i < this.FireEditor.RECI.MyVals.Count; i++)
            {
                this.FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            }
            for (int i = 0; i < this.FireEditor.RECI.ControlCollect.Count; i++)
            {
                this.FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = this.ForeColor;
            }
            this.FireEditor.RECI.MyVals.ByName("nYear").IsNullable = false;
            this.FireEditor.RECI.MyVals.ByName("ter").IsNullable = false;
            this.FireEditor.RECI.MyVals.ByName("cVed").IsNullable = false;
            (this.FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["ter"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["cVed"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["nYear"] as RowEdit).OnValueChanged += new EventHandler(this.table_7_LogControl1);
        }

        protected override void OnSave()
        {
            // The save path checks only for nulls, not ErrorList.
            if (this.table_7_LogControl2())
            {
                Hashtable HT = new Hashtable();
                // A null Value converts to an empty string, so both null and empty ids receive a
                // new Guid. An existing id is kept as a string.
                if (string.IsNullOrEmpty(Convert.ToString(this.FireEditor.RECI.MyVals.ByName("id").Value)))
                {
                    HT["id"] = cGuid.Guid();
                }
                else
                {
                    HT["id"] = this.FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                }
                // Values come from the controls through GetValue, so the hashtable reflects the
                // screen rather than the stored row.
                HT["nYear"] = (this.FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue();
                HT["ter"] = (this.FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue();
                HT["PrinadId"] = (this.FireEditor.RECI.MyControls["PrinadId"] as RowEdit).GetValue();
                HT["cVed"] = (this.FireEditor.RECI.MyControls["cVed"] as RowEdit).GetValue();
                HT["nPl"] = (this.FireEditor.RECI.MyControls["nPl"] as RowEdit).GetValue();
                HT["nZatr"] = (this.FireEditor.RECI.MyControls["nZatr"] as RowEdit).GetValue();
                HT["nPoluch"] = (this.FireEditor.RECI.MyControls["nPoluch"] as RowEdit).GetValue();
                this.SaveAndClose(HT);
            }
            else
            {
                // Required-field error text, shown with an OK button. The form stays open for
                // correction.
                string message = "При добавлении\\изменении информации возникла ошибка: \"Не заполнены обязательные поля\"";
                Common.MsgBox.MsgBox.Show(this, message, IMsgBox.MsgBoxType.Critical, IMsgBox.MsgBoxBtns.OK);
            }
        }

        private void table_7_LogControl1(object sender, EventArgs e)
        {
            // HasChanged guards the check, so an event that leaves nYear unchanged does nothing.
            if ((FireEditor.RECI.MyControls["nYear"] as RowEdit).HasChanged)
            {
                int SelectValue = 0;
                bool LogControl = false;
                // A null value converts to 0 and fails the range test. Text that is not a number
                // throws a FormatException.
                SelectValue = Convert.ToInt32((FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue());
                // Exclusive bounds: 2078 passes, but 2079 and 1900 fail and turn the caption pink.
                if (SelectValue > 1900 && SelectValue < 2079)
                {
                    LogControl = true;
                }
                Color BColor = (LogControl) ? Color.FromName("Control") : Color.LightPink;
                (FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.BackColor = BColor;
                string ErrorText = " значение года должно быть больше 1900 и меньше 2079";
                // The message is added once and removed when the year passes.
                if (!LogControl && !ErrorList.Contains(ErrorText))
                {
                    ErrorList.Add(ErrorText);
                }
                else if (LogControl)
                {
                    ErrorList.Remove(ErrorText);
                }
                // SaveBtn is enabled only when no messages are listed.
                SaveBtn.Enabled = (ErrorList.Count == 0);
                Errors_Change();
            }
        }

        /// <summary>
        /// Returns false if nYear, ter or cVed yields null. Other fields may be empty.
        /// </summary>
        private bool table_7_LogControl2()
        {
            bool LogControlButton = true;
            if (
                (FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue() == null ||
                (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue() == null ||
                (FireEditor.RECI.MyControls["cVed"] as RowEdit).GetValue() == null
               )
            {
                LogControlButton = false;
            }
            return LogControlButton;
        }

        /// <summary>
        /// The container is disposed only when disposing is true and it is non-null. The base
        /// Dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }
    }
}
