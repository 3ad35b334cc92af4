/*
 * Sets up and saves an editor for table_8 rows, built on SellaBex_Add. At construction it marks
 * nYear and ter as required, colors their captions blue and subscribes a year validator to nYear.
 * The validator adds or removes its message in this form's ErrorList and enables SaveBtn only
 * while the list is empty. OnSave requires non-null nYear and ter, then passes the id and fourteen
 * field values to SaveAndClose as a Hashtable. If either is empty, it shows a critical message box
 * instead.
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
    public class table_8_Add : SellaBex_Add
    {
        private IContainer components = null;
        /// <summary>
        /// Holds validation messages for this form. It is read only to decide whether SaveBtn is
        /// enabled.
        /// </summary>
        private StringCollection ErrorList = new StringCollection();

        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public table_8_Add(table_8 table_8, CommonEnums.RowEditorState EditState)
            : base(table_8, EditState)
        {
            // Runs the field setup once, right after the base constructor. The handler ignores its
            // sender and event arguments.
            this.FireEditor_OnEditorEndLoad(this.FireEditor, null);
        }

        /// <summary>
        /// The reset loops must run first. Every field becomes nullable with a default caption
        /// color, and only nYear and ter are then flagged as required.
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
            (this.FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["ter"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["nYear"] as RowEdit).OnValueChanged += new EventHandler(this.table_8_LogControl1);
        }

        protected override void OnSave()
        {
            // Only the null check gates saving here; ErrorList is not consulted.
            if (this.table_8_LogControl2())
            {
                Hashtable HT = new Hashtable();
                // Convert.ToString yields an empty string for null, so both cases take a new Guid.
                // Otherwise the existing id is kept as a string so an edit updates the same row.
                if (string.IsNullOrEmpty(Convert.ToString(this.FireEditor.RECI.MyVals.ByName("id").Value)))
                {
                    HT["id"] = cGuid.Guid();
                }
                else
                {
                    HT["id"] = this.FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                }
                // Every saved value is read from its control with GetValue, so optional fields may
                // go into the hashtable as null.
                HT["nYear"] = (this.FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue();
                HT["ter"] = (this.FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue();
                HT["nMot"] = (this.FireEditor.RECI.MyControls["nMot"] as RowEdit).GetValue();
                HT["nMEmk"] = (this.FireEditor.RECI.MyControls["nMEmk"] as RowEdit).GetValue();
                HT["nVodosliv"] = (this.FireEditor.RECI.MyControls["nVodosliv"] as RowEdit).GetValue();
                HT["nTr"] = (this.FireEditor.RECI.MyControls["nTr"] as RowEdit).GetValue();
                HT["nBuld"] = (this.FireEditor.RECI.MyControls["nBuld"] as RowEdit).GetValue();
                HT["nPm"] = (this.FireEditor.RECI.MyControls["nPm"] as RowEdit).GetValue();
                HT["nSostav"] = (this.FireEditor.RECI.MyControls["nSostav"] as RowEdit).GetValue();
                HT["nVhod"] = (this.FireEditor.RECI.MyControls["nVhod"] as RowEdit).GetValue();
                HT["nVduv"] = (this.FireEditor.RECI.MyControls["nVduv"] as RowEdit).GetValue();
                HT["nMotor"] = (this.FireEditor.RECI.MyControls["nMotor"] as RowEdit).GetValue();
                HT["nApp"] = (this.FireEditor.RECI.MyControls["nApp"] as RowEdit).GetValue();
                HT["nOther"] = (this.FireEditor.RECI.MyControls["nOther"] as RowEdit).GetValue();
                this.SaveAndClose(HT);
            }
            else
            {
                // Required-field error text, shown modally with an OK button. Nothing is saved and
                // the form stays open.
                string message = "При добавлении\\изменении информации возникла ошибка: \"Не заполнены обязательные поля\"";
                Common.MsgBox.MsgBox.Show(this, message, IMsgBox.MsgBoxType.Critical, IMsgBox.MsgBoxBtns.OK);
            }
        }

        private void table_8_LogControl1(object sender, EventArgs e)
        {
            // The check runs only when nYear reports a change, so repeated events with an
            // unchanged value have no effect.
            if ((FireEditor.RECI.MyControls["nYear"] as RowEdit).HasChanged)
            {
                int SelectValue = 0;
                bool LogControl = false;
                // A null year converts to 0 and fails the test. A non-numeric string throws a
                // FormatException from Convert.ToInt32.
                SelectValue = Convert.ToInt32((FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue());
                // Strict inequalities: 1901 through 2078 pass, while 1900 and 2079 are rejected
                // and tint the caption pink.
                if (SelectValue > 1900 && SelectValue < 2079)
                {
                    LogControl = true;
                }
                Color BColor = (LogControl) ? Color.FromName("Control") : Color.LightPink;
                (FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.BackColor = BColor;
                string ErrorText = " значение года должно быть больше 1900 и меньше 2079";
                // Contains keeps the message from being listed twice. A valid year removes it
                // again.
                if (!LogControl && !ErrorList.Contains(ErrorText))
                {
                    ErrorList.Add(ErrorText);
                }
                else if (LogControl)
                {
                    ErrorList.Remove(ErrorText);
                }
                // SaveBtn is re-enabled only once every listed message is gone.
                SaveBtn.Enabled = (ErrorList.Count == 0);
                Errors_Change();
            }
        }

        /// <summary>
        /// Returns false when nYear or ter yields null. Non-null values of any kind pass.
        /// </summary>
        private bool table_8_LogControl2()
        {
            bool LogControlButton = true;
            if (
                (FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue() == null ||
                (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue() == null
               )
            {
                LogControlButton = false;
            }
            return LogControlButton;
        }

        /// <summary>
        /// Disposes the container only on the managed path when it is set. The base class disposes
        /// itself in every case.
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
