/*
 * Edits one Avia_6 row through the inherited SellaBex_Add editor, checking the period, the
 * required fields and two sums before saving. The constructor runs the load handler once. That
 * handler makes every value nullable, colours the four required captions blue and hooks
 * value-change checks onto the year, the five fire counts and the nObnAvia total. Those checks
 * keep their messages in the shared bw list, tint failing captions pink, and enable SaveBtn only
 * when bw is empty after their update. OnSave clears bw, re-runs the required-field and day-sum
 * checks, then gathers sixteen keys into a Hashtable for SaveAndClose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

using Common;
using Common.MsgBox;

using Interfaces;
using Interfaces.IMsgBox;

using DataBaseSQLite;


namespace ObleNix.Forms.User
{
    /// <summary>
    /// Editor form for Avia_6 rows; the attribute silences the naming rule that the underscores in
    /// the class name would trigger.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class Avia_6_Add : SellaBex_Add
    {
        /// <summary>
        /// Released in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public Avia_6_Add(Avia_6 avia_6, CommonEnums.RowEditorState EditState)
            : base(avia_6, EditState)
        {
            // Runs the setup handler directly with null event arguments, after the base
            // constructor has built FireEditor and its controls.
            FireEditor_OnEditorEndLoad(this.FireEditor, null);
        }
        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            // Every value is marked nullable, so emptiness of the required fields is checked by
            // OnSave rather than by the value layer.
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++) FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;

            // Resets every caption to the form's text colour, then marks the four fields that the
            // required-field check tests in blue.
            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++) FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = ForeColor;
            (FireEditor.RECI.MyControls["nMes"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (FireEditor.RECI.MyControls["ter"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (FireEditor.RECI.MyControls["alo"] as RowEdit).FieldCaption.ForeColor = Color.Blue;

            (FireEditor.RECI.MyControls["nYear"] as RowEdit).OnValueChanged += new EventHandler(Avia_6_LogControl1);
            (FireEditor.RECI.MyControls["nFiresKPO1"] as RowEdit).OnValueChanged += new EventHandler(Avia_6_LogControl5);
            (FireEditor.RECI.MyControls["nFiresKPO2"] as RowEdit).OnValueChanged += new EventHandler(Avia_6_LogControl5);
            (FireEditor.RECI.MyControls["nFiresKPO3"] as RowEdit).OnValueChanged += new EventHandler(Avia_6_LogControl5);
            (FireEditor.RECI.MyControls["nFiresKPO4"] as RowEdit).OnValueChanged += new EventHandler(Avia_6_LogControl5);
            (FireEditor.RECI.MyControls["nFiresKPO5"] as RowEdit).OnValueChanged += new EventHandler(Avia_6_LogControl5);
            (FireEditor.RECI.MyControls["nObnAvia"] as RowEdit).OnValueChanged += new EventHandler(Avia_6_LogControl5);
        }
        // -------------------------------------------------------------------
        protected override void OnSave()
        {
            // Drops every queued message, including those left by the value-change checks, so that
            // only this save attempt's findings remain.
            bw.Clear(); Errors_Change();
            Hashtable htRow;
            // The required-field check runs first; if it fails, the day-sum check is skipped and a
            // message box is shown instead.
            if (Avia_6_LogControl3())
            {
                // The period's day count must cover the summed days of the five groups before
                // anything is written.
                if (Avia_6_LogControl6())
                {
                    htRow = new Hashtable();
                    // An empty existing id means a new row, so a fresh key is taken from
                    // cGuid.Guid(); otherwise the stored id is kept as a string.
                    if (String.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value))) htRow["id"] = cGuid.Guid();
                    else htRow["id"] = (FireEditor.RECI.MyVals.ByName("id").Value + "").ToString();
                    // Each field is read from its RowEdit control rather than from MyVals, so the
                    // current on-screen values are saved.
                    htRow["nYear"] = (FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue();
                    htRow["nMes"] = (FireEditor.RECI.MyControls["nMes"] as RowEdit).GetValue();
                    htRow["ter"] = (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue();
                    htRow["alo"] = (FireEditor.RECI.MyControls["alo"] as RowEdit).GetValue();
                    htRow["nDaysKPO1"] = (FireEditor.RECI.MyControls["nDaysKPO1"] as RowEdit).GetValue();
                    htRow["nFiresKPO1"] = (FireEditor.RECI.MyControls["nFiresKPO1"] as RowEdit).GetValue();
                    htRow["nDaysKPO2"] = (FireEditor.RECI.MyControls["nDaysKPO2"] as RowEdit).GetValue();
                    htRow["nFiresKPO2"] = (FireEditor.RECI.MyControls["nFiresKPO2"] as RowEdit).GetValue();
                    htRow["nDaysKPO3"] = (FireEditor.RECI.MyControls["nDaysKPO3"] as RowEdit).GetValue();
                    htRow["nFiresKPO3"] = (FireEditor.RECI.MyControls["nFiresKPO3"] as RowEdit).GetValue();
                    htRow["nDaysKPO4"] = (FireEditor.RECI.MyControls["nDaysKPO4"] as RowEdit).GetValue();
                    htRow["nFiresKPO4"] = (FireEditor.RECI.MyControls["nFiresKPO4"] as RowEdit).GetValue();
                    htRow["nDaysKPO5"] = (FireEditor.RECI.MyControls["nDaysKPO5"] as RowEdit).GetValue();
                    htRow["nFiresKPO5"] = (FireEditor.RECI.MyControls["nFiresKPO5"] as RowEdit).GetValue();
                    htRow["nObnAvia"] = (FireEditor.RECI.MyControls["nObnAvia"] as RowEdit).GetValue();
                    // Hands the collected row to the base form to store and close.
                    SaveAndClose(htRow);
                }
                else
                {
                    string errors = "кол-во дней в указанном месяце >= " +
                        "число дней: гр.1 + гр.2 + гр.3 + гр.4 + гр.5 ";
                    // Errors_Change is called after the conditional add, whether or not the
                    // message was already in bw.
                    if (bw.Contains(errors) == false) bw.Add(errors); Errors_Change();
                }
            }
            else
            {
                // The doubled backslash puts a single backslash between the two words of the
                // message.
                string s1 = "При добавлении\\изменении информации возникла ошибка:" +
                " \"Не заполнены обязательные поля\"";
                // A blocking dialog is used here rather than bw, so this failure does not appear
                // in the error list.
                MsgBox.Show(this, s1, MsgBoxType.Stop, MsgBoxBtns.OK);
            }
        }
        // -------------------------------------------------------------------
        private void Avia_6_LogControl1(object sender, EventArgs e)
        {
            // Only reacts when the year control reports a change.
            if ((FireEditor.RECI.MyControls["nYear"] as RowEdit).HasChanged)
            {
                int i0; bool b = false;
                // A null value converts to 0 and so fails the range test below.
                i0 = Convert.ToInt32((FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue());
                // Both bounds are exclusive: 1900 and 2079 fail, 1901 and 2078 pass.
                if (i0 > 1900 && i0 < 2079) b = true;
                // The caption goes back to the system Control colour when valid and turns light
                // pink when not.
                Color c = (b) ? Color.FromName("Control") : Color.LightPink;
                (FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.BackColor = c;
                string errors = " значение года должно быть больше 1900 и меньше 2079";
                // The message is added once and removed once the year is valid, so repeated edits
                // never duplicate it.
                if (b == false && bw.Contains(errors) == false) { bw.Add(errors); }
                else if (b) { bw.Remove(errors); }

                // Save stays disabled while any message from any check remains in bw, not only the
                // year message.
                if (bw.Count == 0) SaveBtn.Enabled = true; else SaveBtn.Enabled = false;
                Errors_Change();
            }
        }
        // -------------------------------------------------------------------
        private bool Avia_6_LogControl3()
        {
            // True only when month, year, ter and alo all return non-null values.
            bool b = true;
            if ((FireEditor.RECI.MyControls["nMes"] as RowEdit).GetValue() == null ||
                (FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue() == null ||
                (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue() == null ||
                (FireEditor.RECI.MyControls["alo"] as RowEdit).GetValue() == null)
            {
                b = false;
            }
            return b;
        }
        // -------------------------------------------------------------------
        private void Avia_6_LogControl5(object sender, EventArgs e)
        {
            // Recomputes only when at least one of the six values in the check has changed.
            if ((FireEditor.RECI.MyControls["nObnAvia"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nFiresKPO1"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nFiresKPO2"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nFiresKPO3"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nFiresKPO4"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nFiresKPO5"] as RowEdit).HasChanged)
            {
                decimal[] d;
                bool b = false;

                // d[0] is the nObnAvia total and d[1] to d[5] are the five fire counts; if
                // IsArrayOfNumbersOk returns false, b stays false and the group is marked as
                // failing.
                if (IsArrayOfNumbersOk(out d,
                    (FireEditor.RECI.MyControls["nObnAvia"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nFiresKPO1"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nFiresKPO2"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nFiresKPO3"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nFiresKPO4"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nFiresKPO5"] as RowEdit).GetValue()))
                {
                    // The total may not exceed the sum: counts 2, 2, 2, 2, 2 allow a total of 10,
                    // while 11 fails.
                    if (d[0] <= d[1] + d[2] + d[3] + d[4] + d[5]) b = true;
                }
                (FireEditor.RECI.MyControls["nObnAvia"] as RowEdit).FieldCaption.BackColor =
                (FireEditor.RECI.MyControls["nFiresKPO1"] as RowEdit).FieldCaption.BackColor =
                (FireEditor.RECI.MyControls["nFiresKPO2"] as RowEdit).FieldCaption.BackColor =
                (FireEditor.RECI.MyControls["nFiresKPO3"] as RowEdit).FieldCaption.BackColor =
                (FireEditor.RECI.MyControls["nFiresKPO4"] as RowEdit).FieldCaption.BackColor =
                (FireEditor.RECI.MyControls["nFiresKPO5"] as RowEdit).FieldCaption.BackColor = Color.FromName("Control");
                // All six captions share one colour, so a failure marks the whole group rather
                // than a single field.
                Color c = (b) ? Color.FromName("Control") : Color.LightPink;
                (FireEditor.RECI.MyControls["nObnAvia"] as RowEdit).FieldCaption.BackColor =
                (FireEditor.RECI.MyControls["nFiresKPO1"] as RowEdit).FieldCaption.BackColor =
                (FireEditor.RECI.MyControls["nFiresKPO2"] as RowEdit).FieldCaption.BackColor =
                (FireEditor.RECI.MyControls["nFiresKPO3"] as RowEdit).FieldCaption.BackColor =
                (FireEditor.RECI.MyControls["nFiresKPO4"] as RowEdit).FieldCaption.BackColor =
                (FireEditor.RECI.MyControls["nFiresKPO5"] as RowEdit).FieldCaption.BackColor = c;
                // The same text is used for Contains and Remove, so it must stay identical in both
                // branches.
                string errors = " гр.7 всего <= возникло пож.: гр.1 + гр.2 + гр.3 + гр.4 + гр.5 ";
                if (b == false && bw.Contains(errors) == false) { bw.Add(errors); }
                else if (b) { bw.Remove(errors); }
                // As in the year check, Save is enabled only when no message of any kind is left
                // in bw.
                if (bw.Count == 0) SaveBtn.Enabled = true; else SaveBtn.Enabled = false;
                Errors_Change();
            }
        }
        // -------------------------------------------------------------------
        private bool Avia_6_LogControl6()
        {
            // Starts false, so an invalid period or a failed numeric read returns false.
            bool b = false;
            decimal[] d;
            // OnSave calls this only after the required-field check, so neither value is null
            // here. A period DateTime.DaysInMonth cannot take (a month outside 1 to 12, a year
            // outside 1 to 9999) has no day count, so it blocks saving as an oversized sum does.
            int nYear = Convert.ToInt32((FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue());
            // GetValue results are converted with Convert.ToInt32, so they must be whole-number
            // values.
            int nMes = Convert.ToInt32((FireEditor.RECI.MyControls["nMes"] as RowEdit).GetValue());
            // Returning before DaysInMonth keeps an out-of-range period from raising an exception.
            if (nYear < 1 || nYear > 9999 || nMes < 1 || nMes > 12) return b;
            int i0 = DateTime.DaysInMonth(nYear, nMes);

            if (IsArrayOfNumbersOk(out d,
                (FireEditor.RECI.MyControls["nDaysKPO1"] as RowEdit).GetValue(),
                (FireEditor.RECI.MyControls["nDaysKPO2"] as RowEdit).GetValue(),
                (FireEditor.RECI.MyControls["nDaysKPO3"] as RowEdit).GetValue(),
                (FireEditor.RECI.MyControls["nDaysKPO4"] as RowEdit).GetValue(),
                (FireEditor.RECI.MyControls["nDaysKPO5"] as RowEdit).GetValue()))
            {
                // The days of the five groups must fit in the month: for month 4 (30 days), 10 +
                // 10 + 5 + 5 + 0 = 30 passes and 31 would fail.
                if (i0 >= d[0] + d[1] + d[2] + d[3] + d[4]) b = true;
            }
            return b;
        }
        // -------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released, and only on an explicit dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base form's resources are always released, whether or not components was set.
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }
    }
}
