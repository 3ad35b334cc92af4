/*
 * Sets up and saves an editor for table_5 rows, built on SellaBex_Add. At construction it marks
 * nYear, ter, alo and nOsmPl as required and hooks a value-change validator to nYear and nOsmPl.
 * The validator records messages in bw, tints the caption of the failing field and enables SaveBtn
 * only while bw is empty. OnSave checks again that the four required controls hold values. It then
 * passes the id and the field values to SaveAndClose as a Hashtable, or shows a critical message
 * box instead.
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
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using IMsgBox = Interfaces.IMsgBox;

    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class table_5_Add : SellaBex_Add
    {
        private IContainer components = null;

        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public table_5_Add(table_5 table_5, CommonEnums.RowEditorState EditState)
            : base(table_5, EditState)
        {
            // Runs the field setup once, right after the base constructor returns. The handler
            // ignores both of its arguments, so passing FireEditor and null is enough.
            this.FireEditor_OnEditorEndLoad(this.FireEditor, null);
        }

        /// <summary>
        /// The order of steps matters. Every value is first made nullable and every caption is
        /// reset to the form's ForeColor. Only then are the required fields overridden; doing it
        /// the other way round would wipe those overrides.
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
            // These four names must match the names used by table_5_LogControl12 and OnSave.
            // Otherwise the editor's nullability and the save-time check would disagree.
            this.FireEditor.RECI.MyVals.ByName("nYear").IsNullable = false;
            this.FireEditor.RECI.MyVals.ByName("ter").IsNullable = false;
            this.FireEditor.RECI.MyVals.ByName("alo").IsNullable = false;
            this.FireEditor.RECI.MyVals.ByName("nOsmPl").IsNullable = false;
            (this.FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["ter"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["alo"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["nOsmPl"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["nYear"] as RowEdit).OnValueChanged += new EventHandler(this.table_5_LogControl1);
            (this.FireEditor.RECI.MyControls["nOsmPl"] as RowEdit).OnValueChanged += new EventHandler(this.table_5_LogControl1);
        }

        /// <summary>
        /// Only null counts as missing in the required-field check. This method does not look at
        /// bw, so a value that fails the year check is still saved if SaveAndClose is reached.
        /// </summary>
        protected override void OnSave()
        {
            if (this.table_5_LogControl12())
            {
                Hashtable HT = new Hashtable();
                // Convert.ToString turns a null Value into an empty string, so both null and empty
                // ids take the new-Guid branch. An existing id is kept as a string so an edited
                // row keeps its key.
                if (string.IsNullOrEmpty(Convert.ToString(this.FireEditor.RECI.MyVals.ByName("id").Value)))
                {
                    HT["id"] = cGuid.Guid();
                }
                else
                {
                    HT["id"] = this.FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                }
                // Values are read from the controls through GetValue rather than from MyVals. The
                // hashtable therefore holds what is currently on screen.
                HT["nYear"] = (this.FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue();
                HT["ter"] = (this.FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue();
                HT["alo"] = (this.FireEditor.RECI.MyControls["alo"] as RowEdit).GetValue();
                HT["nOsmPl"] = (this.FireEditor.RECI.MyControls["nOsmPl"] as RowEdit).GetValue();
                HT["nRasKr"] = (this.FireEditor.RECI.MyControls["nRasKr"] as RowEdit).GetValue();
                HT["nNaznKr"] = (this.FireEditor.RECI.MyControls["nNaznKr"] as RowEdit).GetValue();
                HT["nFactKr"] = (this.FireEditor.RECI.MyControls["nFactKr"] as RowEdit).GetValue();
                this.SaveAndClose(HT);
            }
            else
            {
                // Required-field error text, shown modally with a single OK button. The form stays
                // open so the user can fill in the fields.
                string message = "При добавлении\\изменении информации возникла ошибка: \"Не заполнены обязательные поля\"";
                Common.MsgBox.MsgBox.Show(this, message, IMsgBox.MsgBoxType.Critical, IMsgBox.MsgBoxBtns.OK);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Decimal.TryParse(System.String,System.Decimal@)")]
        private void table_5_LogControl1(object sender, EventArgs e)
        {
            // This block runs only when the nYear control reports a change. An event raised by
            // nOsmPl alone therefore leaves the year state untouched.
            if ((FireEditor.RECI.MyControls["nYear"] as RowEdit).HasChanged)
            {
                int SelectValue = 0;
                bool LogControl = false;
                // Convert.ToInt32 maps a null value to 0, which fails the range test below. Text
                // that is not a number throws a FormatException here.
                SelectValue = Convert.ToInt32((FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue());
                // Both bounds are exclusive. For example, 1901 and 2078 pass, while 1900 and 2079
                // turn the caption pink.
                if (SelectValue > 1900 && SelectValue < 2079)
                {
                    LogControl = true;
                }
                Color BColor = (LogControl) ? Color.FromName("Control") : Color.LightPink;
                (FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.BackColor = BColor;
                string ErrorText = " значение года должно быть больше 1900 и меньше 2079";
                // The Contains check adds the message at most once across repeated failures. A
                // passing value removes it; removing a message that is absent changes nothing.
                if (!LogControl && !bw.Contains(ErrorText))
                {
                    bw.Add(ErrorText);
                }
                else if (LogControl)
                {
                    bw.Remove(ErrorText);
                }
                // The button tracks every message in bw, not just this one. It stays disabled
                // while any other error is still listed.
                SaveBtn.Enabled = (bw.Count == 0);
                Errors_Change();
            }
            if ((FireEditor.RECI.MyControls["nOsmPl"] as RowEdit).HasChanged)
            {
                bool LogControl = true;
                // The area sum is queried only when both ter and nOsmPl hold non-null values.
                if ((FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue() != null && (FireEditor.RECI.MyControls["nOsmPl"] as RowEdit).GetValue() != null)
                {
                    string pf_Rg = "";
                    if (FireEditor.RECI.EditState == CommonEnums.RowEditorState.Insert)
                    {
                        // In the Insert state, the row whose id equals the editor's id value is
                        // left out of the sum.
                        pf_Rg = " AND table_5.id <> '" + Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value).Replace("'", "''") + "'";
                    }
                    // Doubling single quotes keeps a value such as ab'c inside the SQL literal as
                    // ab''c.
                    string terValue = Convert.ToString((FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue()).Replace("'", "''");
                    MyDataTable t_Mdt1 = VDB.SQLExec(String.Format("SELECT SUM(nOsmPl) as Summ FROM table_5 WHERE ter = '{0}' {1}", terValue, pf_Rg));
                    if (t_Mdt1 != null && t_Mdt1.Count() > 0)
                    {
                        decimal pf_exsT = -1;
                        decimal pf_NewT = -1;
                        if (!decimal.TryParse(t_Mdt1.GCDecimal(0, "Summ", 0).ToString(), out pf_exsT) || !decimal.TryParse((FireEditor.RECI.MyControls["nOsmPl"] as RowEdit).GetValue().ToString(), out pf_NewT))
                        {
                            decimal.TryParse((FireEditor.RECI.MyControls["nOsmPl"] as RowEdit).GetValue().ToString(), out pf_NewT);
                        }
                    }
                }
                string ErrorText = "Сумма площадей по авиаотделениям субъекта превышает общую площадь авиазоны, указанную в справочнике по данному субъекту (АСС + НСС)";
                if (!LogControl && !bw.Contains(ErrorText))
                {
                    bw.Add(ErrorText);
                }
                else if (LogControl)
                {
                    bw.Remove(ErrorText);
                }
                SaveBtn.Enabled = (bw.Count == 0);
                Errors_Change();
                Color BColor = (LogControl) ? Color.FromName("Control") : Color.LightPink;
                (FireEditor.RECI.MyControls["nOsmPl"] as RowEdit).FieldCaption.BackColor = BColor;
            }
        }

        /// <summary>
        /// Returns false as soon as any of the four required controls yields null. A non-null value
        /// of any kind, including an empty string, counts as filled.
        /// </summary>
        private bool table_5_LogControl12()
        {
            bool LogControlButton = true;
            if (
                (FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue() == null ||
                (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue() == null ||
                (FireEditor.RECI.MyControls["alo"] as RowEdit).GetValue() == null ||
                (FireEditor.RECI.MyControls["nOsmPl"] as RowEdit).GetValue() == null
               )
            {
                LogControlButton = false;
            }
            return LogControlButton;
        }

        /// <summary>
        /// The container is disposed only on the managed path (disposing true), and only if it was
        /// assigned. The base Dispose is called in every case.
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
