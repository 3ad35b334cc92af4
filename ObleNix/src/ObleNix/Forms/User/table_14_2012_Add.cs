/*
 * A data-entry form built on SellaBex_Add that checks and saves one record with fields such as
 * Year, Ter, OrgName and two mission dates. The constructor runs FireEditor_OnEditorEndLoad, which
 * marks five fields as required and hooks table_14_LogControl1 to every edit's value-changed
 * event, so any change re-runs the whole validation. That handler keeps the shared list bw of
 * error messages in step with the current values, tints failing captions pink and enables SaveBtn
 * only while bw is empty. OnSave checks only that Year and Ter are set, then copies the control
 * values into a Hashtable and hands it to SaveAndClose.
 */
namespace ObleNix.Forms.User
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq.Expressions;
    using DataBaseSQLite;
    using Common;
    using Interfaces;
    using Common.MsgBox;
    using System.Windows.Forms;
    using Common.Forms;
    using System.ComponentModel;
    using Common.Properties;
    using System.Drawing;
    using System.Linq;
    using IMsgBox = Interfaces.IMsgBox;

    /// <summary>
    /// Suppresses the code-analysis rule against underscores in identifiers for this class name.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class table_14_2012_Add : SellaBex_Add
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Runs after any edit changes its value, so every check below is evaluated again each
        /// time. bw persists across calls, and each message is added at most once and removed once
        /// its condition holds again.
        /// </summary>
        private void table_14_LogControl1(object sender, EventArgs e)
        {
            // Because && binds tighter than ||, this passes in exactly two cases: Aviales is 1
            // with OuterTer and OrgName both empty, or Aviales is 0 with both filled. For example,
            // Aviales 1 with OrgName filled fails, Aviales 0 with only OuterTer filled fails, and
            // any Aviales value other than 0 or 1 always fails.
            Require(() =>
                        string.IsNullOrEmpty(Edits["OuterTer"].GetValue<string>())
                        && string.IsNullOrEmpty(Edits["OrgName"].GetValue<string>())
                        && Edits["Aviales"].GetValue<int>() == 1
                        ||
                        !string.IsNullOrEmpty(Edits["OuterTer"].GetValue<string>())
                        && !string.IsNullOrEmpty(Edits["OrgName"].GetValue<string>())
                        && Edits["Aviales"].GetValue<int>() == 0,
                    "Если направляющий сторона не является ФБУ \"Авиалесоохрана\", то поля \"Направляющий субъект\" и \"Наименование организации\" являются обязательными.",
                    "OuterTer", "Aviales", "OrgName");

            #region Год - общая проверка

            // The year range check runs only when the Year edit reports a change, so changes to
            // other fields leave its message in bw as it was.
            if (Edits["Year"].HasChanged)
            {
                bool year_True = false;
                int year;
                // Convert.ToInt32 turns a null value into 0, which falls outside the range and so
                // marks the year as invalid.
                year = Convert.ToInt32((this.FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue());
                // Accepted years are 1901 through 2078; 1900 and 2079 themselves are rejected.
                if (year > 1900 && year < 2079) { year_True = true; }

                Color Year_Color;
                // A valid year restores the system Control colour on the caption; an invalid one
                // tints it light pink.
                Year_Color = year_True ? Color.FromName("Control") : Color.LightPink;
                (this.FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.BackColor = Year_Color;

                if (!year_True)
                {
                    // The exact message text is the key in bw, so Contains keeps it from being
                    // added twice, and the Remove below must use identical text.
                    if (!bw.Contains(" значение года должно быть больше 1900 и меньше 2079"))
                    {
                        bw.Add(" значение года должно быть больше 1900 и меньше 2079");
                    }
                }
                else
                {
                    bw.Remove(" значение года должно быть больше 1900 и меньше 2079");
                }
                // Save stays disabled while any message from any check remains in bw.
                SaveBtn.Enabled = (bw.Count == 0);
                Errors_Change();
            }


            #endregion


            #region Дата начала и окончания

            // The date checks compare against the record year, so they are skipped entirely while
            // Year has no value.
            if (this.FireEditor.RECI.GetControlValue("Year") != null)
            {
                // The flags start true so that an absent date does not by itself tint its caption;
                // the checks below overwrite them.
                bool date_Start = true; //дата начала
                bool date_End = true;//дата окончания
                bool date_Sravnenie = true;//сравнение две даты между собой по дню
                DateTime date_Now = DateTime.Now;//текущая дата
                int year;
                year = Convert.ToInt32((this.FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue());

                if (this.FireEditor.RECI.GetControlValue("StartMissionDate") != null)
                {
                    // Each of the three start-date checks follows the same pattern: compute a
                    // flag, add its message if false and absent, remove it if true, then recompute
                    // SaveBtn.
                    DateTime date_start = (DateTime)this.FireEditor.RECI.GetControlValue("StartMissionDate");
                    // Example: a record year of 2012 with a start date in 2011 adds the
                    // year-mismatch message.
                    date_Start = date_start.Year == year;
                    string key;
                    key = "Год даты начала командировки должен соответствовать году записи";
                    if (!date_Start && !bw.Contains(key))
                    {
                        bw.Add(key);
                    }
                    else if (date_Start)
                    {
                        bw.Remove(key);
                    }
                    SaveBtn.Enabled = (bw.Count == 0);

                    // Only the date parts are compared, ignoring time of day, so a start date of
                    // today passes.
                    date_Start = (date_start.Date <= date_Now.Date);
                    key = "Дата начала командировки не может быть больше текущей даты";
                    if (!date_Start && !bw.Contains(key))
                    {
                        bw.Add(key);
                    }
                    else if (date_Start)
                    {
                        bw.Remove(key);
                    }
                    SaveBtn.Enabled = (bw.Count == 0);

                    // A start date without a finish date is reported here; the reverse case, a
                    // finish date without a start date, is reported in the next block.
                    date_End = this.FireEditor.RECI.GetControlValue("FinishMissionDate") != null;
                    key = "Дата окончания командировки не установлена";
                    if (!date_End && !bw.Contains(key))
                    {
                        bw.Add(key);
                    }
                    else if (date_End)
                    {
                        bw.Remove(key);
                    }
                    SaveBtn.Enabled = (bw.Count == 0);
                }

                // Mirrors the start-date block for the finish date: same year as the record, not
                // after today, and the other date present.
                if (this.FireEditor.RECI.GetControlValue("FinishMissionDate") != null)
                {
                    DateTime date_end = (DateTime)this.FireEditor.RECI.GetControlValue("FinishMissionDate");
                    date_End = date_end.Year == year;
                    string key;
                    key = "Год даты окончания командировки должен соответствовать году записи";
                    if (!date_End && !bw.Contains(key))
                    {
                        bw.Add(key);
                    }
                    else if (date_End)
                    {
                        bw.Remove(key);
                    }
                    SaveBtn.Enabled = (bw.Count == 0);

                    date_End = date_end.Date <= date_Now.Date;
                    key = "Дата окончания командировки не может быть больше текущей даты";
                    if (!date_End && !bw.Contains(key))
                    {
                        bw.Add(key);
                    }
                    else if (date_End)
                    {
                        bw.Remove(key);
                    }
                    SaveBtn.Enabled = (bw.Count == 0);

                    date_Start = this.FireEditor.RECI.GetControlValue("StartMissionDate") != null;
                    key = "Дата начала командировки не установлена";
                    if (!date_Start && !bw.Contains(key))
                    {
                        bw.Add(key);
                    }
                    else if (date_Start)
                    {
                        bw.Remove(key);
                    }
                    SaveBtn.Enabled = (bw.Count == 0);
                }

                // The ordering check runs only when both dates are set; equal dates pass because
                // the test is <=.
                if (this.FireEditor.RECI.GetControlValue("StartMissionDate") != null && this.FireEditor.RECI.GetControlValue("FinishMissionDate") != null)
                {
                    DateTime date_start = (DateTime)this.FireEditor.RECI.GetControlValue("StartMissionDate");
                    DateTime date_end = (DateTime)this.FireEditor.RECI.GetControlValue("FinishMissionDate");
                    date_Sravnenie = date_start.Date <= date_end.Date;

                    if (date_Sravnenie)
                    {
                        string key;
                        key = "Дата начала командировки должна быть меньше даты окончания командировки";
                        // When the order is valid, SaveBtn is recomputed only if the message was
                        // actually present and removed.
                        if (bw.Contains(key))
                        {
                            bw.Remove(key);
                            SaveBtn.Enabled = (bw.Count == 0);
                        }
                    }
                    else
                    {
                        string key;
                        key = "Дата начала командировки должна быть меньше даты окончания командировки";
                        if (!date_Sravnenie && !bw.Contains(key))
                        {
                            bw.Add(key);
                        }
                        SaveBtn.Enabled = (bw.Count == 0);
                    }
                }

                // Each caption turns pink if its flag, as last assigned above, is false or the
                // dates are out of order. So the colour follows the last check made on each date
                // rather than every date message in bw.
                Color PickerStart_Color = (date_Start && date_Sravnenie) ? Color.FromName("Control") : Color.LightPink;
                Color PickerEnd_Color = (date_End && date_Sravnenie) ? Color.FromName("Control") : Color.LightPink;
                (this.FireEditor.RECI.MyControls["StartMissionDate"] as RowEdit).FieldCaption.BackColor = PickerStart_Color;
                (this.FireEditor.RECI.MyControls["FinishMissionDate"] as RowEdit).FieldCaption.BackColor = PickerEnd_Color;
            }
            #endregion

            // Errors_Change is called once more after both regions have updated bw, whether or not
            // either region ran.
            Errors_Change();
        }

        /// <summary>
        /// OnSave itself tests only Year and Ter, through table_14_LogControl2, and does not
        /// consult bw or the Require rule.
        /// </summary>
        protected override void OnSave()
        {
           
            #region Сохранение

            if (table_14_LogControl2())
            {
                Hashtable dicrow = new Hashtable();
                // Convert.ToString maps a null id to an empty string, so both null and empty ids
                // get a fresh value from cGuid.Guid(). An existing id is kept in its string form.
                if (string.IsNullOrEmpty(Convert.ToString(this.FireEditor.RECI.MyVals.ByName("id").Value)))
                { dicrow["id"] = DataBaseSQLite.cGuid.Guid(); }
                else
                { dicrow["id"] = this.FireEditor.RECI.MyVals.ByName("id").Value.ToString(); }

                // Keys match the control names. If a control is missing, the as-cast yields null
                // and the GetValue call throws a NullReferenceException.
                dicrow["Year"] = (this.FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue();
                dicrow["Ter"] = (this.FireEditor.RECI.MyControls["Ter"] as RowEdit).GetValue();
                dicrow["Aviales"] = (this.FireEditor.RECI.MyControls["Aviales"] as RowEdit).GetValue();
                dicrow["OuterTer"] = (this.FireEditor.RECI.MyControls["OuterTer"] as RowEdit).GetValue();
                // Type is not read from any control; every record saved by this form stores false.
                dicrow["Type"] = false;
                dicrow["Pdps"] = (this.FireEditor.RECI.MyControls["Pdps"] as RowEdit).GetValue();
                dicrow["LpsWorkerCount"] = (this.FireEditor.RECI.MyControls["LpsWorkerCount"] as RowEdit).GetValue();
                dicrow["OrgName"] = (this.FireEditor.RECI.MyControls["OrgName"] as RowEdit).GetValue();
                dicrow["StartMissionDate"] = (this.FireEditor.RECI.MyControls["StartMissionDate"] as RowEdit).GetValue();
                dicrow["FinishMissionDate"] =  (this.FireEditor.RECI.MyControls["FinishMissionDate"] as RowEdit).GetValue();
                dicrow["MissionTime"] =(this.FireEditor.RECI.MyControls["MissionTime"] as RowEdit).GetValue();
                dicrow["DestroyedFire"] = (this.FireEditor.RECI.MyControls["DestroyedFire"] as RowEdit).GetValue();
                dicrow["DestroyedFiresLps"] = (this.FireEditor.RECI.MyControls["DestroyedFiresLps"] as RowEdit).GetValue();
                dicrow["Jump"] = (this.FireEditor.RECI.MyControls["Jump"] as RowEdit).GetValue();
                dicrow["Descent"] = (this.FireEditor.RECI.MyControls["Descent"] as RowEdit).GetValue();
                dicrow["FirefightingTime"] =  (this.FireEditor.RECI.MyControls["FirefightingTime"] as RowEdit).GetValue();
                dicrow["AvailabilityComment"] = (this.FireEditor.RECI.MyControls["AvailabilityComment"] as RowEdit).GetValue();
                dicrow["WorkComment"] = (this.FireEditor.RECI.MyControls["WorkComment"] as RowEdit).GetValue();


                SaveAndClose(dicrow);
            }
            else
            {
                // SaveAndClose is not called; instead an error box reports that required fields
                // are not filled.
                MsgBox.Show(this, string.Format("{0}{1}", "При добавлении\\изменении информации возникла ошибка: ", "\"Не заполнены обязательные поля\""), IMsgBox.MsgBoxType.Error);
            }

            #endregion
        }

        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public table_14_2012_Add(SimpleForm parentForm, CommonEnums.RowEditorState EditState)
            : base(parentForm, EditState)
        {
            // The load routine is called directly, so it runs once, right after the base
            // constructor.
            FireEditor_OnEditorEndLoad(this.FireEditor, null);
        }

        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            // Every value is first made nullable and every caption is reset to the form's
            // foreground colour, so only the five fields set below end up required and blue.
            for (int i = 0; i < this.FireEditor.RECI.MyVals.Count; i++)
            { this.FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true; }

            for (int Z0Count = 0; Z0Count < this.FireEditor.RECI.ControlCollect.Count; Z0Count++)
            { this.FireEditor.RECI.ControlCollect[Z0Count].FieldCaption.ForeColor = this.ForeColor; }

            this.FireEditor.RECI.MyVals.ByName("Year").IsNullable = false;
            this.FireEditor.RECI.MyVals.ByName("Ter").IsNullable = false;
            this.FireEditor.RECI.MyVals.ByName("OuterTer").IsNullable = false;
            this.FireEditor.RECI.MyVals.ByName("Aviales").IsNullable = false;
            this.FireEditor.RECI.MyVals.ByName("OrgName").IsNullable = false;

            (this.FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["Ter"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["OuterTer"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["Aviales"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["OrgName"] as RowEdit).FieldCaption.ForeColor = Color.Blue;


            //Обработчик событий для Check Control
            foreach (KeyValuePair<string, RowEdit> curEdit in Edits)
            { curEdit.Value.OnValueChanged += this.table_14_LogControl1; }
        }

        private bool table_14_LogControl2()
        {
            // True only when both the Year and Ter controls return non-null; an empty string would
            // still count as present.
            return ((this.FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue() != null
                && (this.FireEditor.RECI.MyControls["Ter"] as RowEdit).GetValue() != null);
        }


        protected override void Dispose(bool disposing)
        {
            // components is disposed only on explicit disposal and only when it has been assigned;
            // the base form is always disposed afterwards.
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }
    }
}
