/*
 * Edits one record on top of SellaBex_Add. The constructor prepares the editor and attaches
 * table_15_LogControl1 to every editor in Edits. On each value change that handler adds or removes
 * year and date messages in bw, and SaveBtn is enabled only while bw is empty. Year, Ter, Alo and
 * OuterAlo are the only values left non-nullable and given blue captions, and table_15_LogControl2
 * checks exactly these four when OnSave runs. OnSave then builds a Hashtable of column values,
 * keeping the record id or creating a new one, and passes it to SaveAndClose.
 */
using System;
using System.Collections.Generic;
using Interfaces;
using Common;
using DataBaseSQLite;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Common.MsgBox;
using Reporting;
using IMsgBox = Interfaces.IMsgBox;

namespace ObleNix.Forms.User
{
	/// <summary>
	/// Тушение лесных пожаров
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage(@"Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
	public class table_15_2012_Add : SellaBex_Add
	{
        /// <summary>
        /// Dispose releases this container only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;

		/// <summary>
		/// The base constructor runs first, so FireEditor and Edits are read only after it has
		/// finished. The direct call sets nullability, caption colours and the change handlers
		/// before the form is used.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage(@"Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		public table_15_2012_Add(Common.Forms.SimpleForm parentForm, CommonEnums.RowEditorState EditState):base(parentForm, EditState)
		{
            FireEditor_OnEditorEndLoad(this.FireEditor, new EventArgs());
        }
        #region old

        /// <summary>
        /// Makes every value nullable and resets every caption to the form's ForeColor, then
        /// narrows the required set to the four key fields. The order matters, because the reset
        /// loops would otherwise overwrite the non-nullable flags and blue captions set after them.
        /// Each call also adds another OnValueChanged subscription, so calling this method twice
        /// would run the handler twice per change.
        /// </summary>
        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            for (int i = 0; i < this.FireEditor.RECI.MyVals.Count; i++)
                this.FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;

            for (int i = 0; i < this.FireEditor.RECI.ControlCollect.Count; i++)
                this.FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = this.ForeColor;

            this.FireEditor.RECI.MyVals.ByName("Year").IsNullable = false;
            this.FireEditor.RECI.MyVals.ByName("Ter").IsNullable = false;
            this.FireEditor.RECI.MyVals.ByName("Alo").IsNullable = false;
            this.FireEditor.RECI.MyVals.ByName("OuterAlo").IsNullable = false;

            (this.FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["Ter"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["Alo"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["OuterAlo"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
           
            foreach (KeyValuePair<string, RowEdit> itm in Edits)
            {
                itm.Value.OnValueChanged += new EventHandler(table_15_LogControl1);
            }
        }     

        /// <summary>
        /// Saves only when table_15_LogControl2 finds all four required values. It does not look at
        /// bw, so the year and date rules block saving only through SaveBtn.Enabled. On failure it
        /// shows the required-fields message and leaves the form open.
        /// </summary>
        protected override void OnSave()
        {
            Hashtable param;

            if (table_15_LogControl2())
            {
                param = new Hashtable();

                // Convert.ToString turns a null id into an empty string, so a missing id and an
                // empty id both get a fresh value from cGuid.Guid(). An existing id is passed on
                // as text.
                if (string.IsNullOrEmpty(Convert.ToString(this.FireEditor.RECI.MyVals.ByName("id").Value)))
                    param["id"] = cGuid.Guid();
                else
                    param["id"] = this.FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                
                // Each key matches the control name it is read from. The two mission dates are
                // read straight from their RowEdit, and the other values go through
                // ReportHandlers.CheckIsRowEditAndGetValue.
                param["Year"] = ReportHandlers.CheckIsRowEditAndGetValue(this.FireEditor.RECI.MyControls, "Year");
                param["Ter"] = ReportHandlers.CheckIsRowEditAndGetValue(this.FireEditor.RECI.MyControls, "Ter");
                param["Alo"] = ReportHandlers.CheckIsRowEditAndGetValue(this.FireEditor.RECI.MyControls, "Alo");
                param["OuterAlo"] = ReportHandlers.CheckIsRowEditAndGetValue(this.FireEditor.RECI.MyControls, "OuterAlo");
                param["Pdps"] = ReportHandlers.CheckIsRowEditAndGetValue(this.FireEditor.RECI.MyControls, "Pdps");
                param["LpsWorkerCount"] = ReportHandlers.CheckIsRowEditAndGetValue(this.FireEditor.RECI.MyControls, "LpsWorkerCount");
                param["StartMissionDate"] = (this.FireEditor.RECI.MyControls["StartMissionDate"] as RowEdit).GetValue();
                param["FinishMissionDate"] = (this.FireEditor.RECI.MyControls["FinishMissionDate"] as RowEdit).GetValue();
                param["MissionTime"] = ReportHandlers.CheckIsRowEditAndGetValue(this.FireEditor.RECI.MyControls, "MissionTime");
                param["DestroyedFire"] = ReportHandlers.CheckIsRowEditAndGetValue(this.FireEditor.RECI.MyControls, "DestroyedFire");
                param["DestroyedFiresLps"] = ReportHandlers.CheckIsRowEditAndGetValue(this.FireEditor.RECI.MyControls, "DestroyedFiresLps");                
                param["Jump"] = ReportHandlers.CheckIsRowEditAndGetValue(this.FireEditor.RECI.MyControls, "Jump");
                param["Descent"] = ReportHandlers.CheckIsRowEditAndGetValue(this.FireEditor.RECI.MyControls, "Descent");
                param["FirefightingTime"] = ReportHandlers.CheckIsRowEditAndGetValue(this.FireEditor.RECI.MyControls, "FirefightingTime");                

                // SaveAndClose receives every key listed above, including those whose value is
                // null.
                SaveAndClose(param);
            }
            else
            {
                string msg =   "При добавлении\\изменении информации возникла ошибка: \"Не заполнены обязательные поля\"";
                MsgBox.Show(this, msg, IMsgBox.MsgBoxType.OkOnly,IMsgBox.MsgBoxBtns.OK);
            }
        }
        #endregion        

        /// <summary>
        /// Re-evaluates all rules from the current control values after any change. Each rule adds
        /// its message to bw when broken and removes it when satisfied. SaveBtn.Enabled is
        /// recomputed after each step as bw.Count == 0.
        /// </summary>
        private void table_15_LogControl1(object sender, EventArgs e)
        {
            
            // The year rule runs only when the Year editor reports a change, not on changes to
            // other fields.
            if (Edits["Year"].HasChanged)
            {
                int year = 0;
                bool result = false;
                // Convert.ToInt32 turns a null year into 0, which fails the range check. Accepted
                // years are 1901 through 2078: 2012 passes, while 1900 or 2079 turn the caption
                // light pink.
                year = Convert.ToInt32((this.FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue());
                if (year > 1900 && year < 2079) result = true;
                System.Drawing.Color color = result ? Color.FromName("Control") : Color.LightPink;
                (this.FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.BackColor = color;
                string msg2 = " значение года должно быть больше 1900 и меньше 2079";
                // The Contains check stops the same message from being added again when the
                // handler fires repeatedly with an invalid year.
                if (!result && !bw.Contains(msg2)) { bw.Add(msg2); }
                else if (result) { bw.Remove(msg2); }
                this.SaveBtn.Enabled = bw.Count == 0;
                Errors_Change();
            }
            
            // Date rules need a record year to compare against. While Year has no value this whole
            // block is skipped, and any date messages already in bw are left as they are.
            if (this.FireEditor.RECI.GetControlValue("Year") != null)
            {
                bool phone11 = true;
                bool phone22 = true;
                bool phone3 = true;
                // Today is read once, so every comparison in this pass uses the same instant.
                DateTime today = DateTime.Now;                
                int currentYear = Convert.ToInt32((this.FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue());

                // With a start date present, its year must equal the record year, it must not be
                // after today, and a finish date must also be set.
                if (this.FireEditor.RECI.GetControlValue("StartMissionDate") != null)
                {
                    DateTime dd = (DateTime)this.FireEditor.RECI.GetControlValue("StartMissionDate");
                    phone11 = dd.Year == currentYear;
                    string msg = "Год даты начала командировки должен соответствовать году записи";
                        if (!phone11 && !this.bw.Contains(msg))
                            this.bw.Add(msg);
                        else if (phone11)
                            this.bw.Remove(msg);
                    this.SaveBtn.Enabled = this.bw.Count == 0;

                    // Comparing .Date values ignores the time of day, so a start date equal to
                    // today passes at any hour.
                    phone11 = dd.Date <= today.Date;
                    msg = "Дата начала командировки не может быть больше текущей даты";
                        if (!phone11 && !this.bw.Contains(msg))
                            this.bw.Add(msg);
                        else if (phone11)
                            this.bw.Remove(msg);
                    this.SaveBtn.Enabled = this.bw.Count == 0;

                    phone22 = this.FireEditor.RECI.GetControlValue("FinishMissionDate") != null;
                    msg = "Дата окончания командировки не установлена";
                        if (!phone22 && !this.bw.Contains(msg))
                            this.bw.Add(msg);
                        else if (phone22)
                            this.bw.Remove(msg);
                    this.SaveBtn.Enabled = this.bw.Count == 0;
                }
               
                else
                {
                    // Without a start date none of its three rules apply, so all three messages
                    // are removed and the button state is recomputed.
                    this.bw.Remove("Год даты начала командировки должен соответствовать году записи");
                    this.bw.Remove("Дата начала командировки не может быть больше текущей даты");
                    this.bw.Remove("Дата окончания командировки не установлена");
                    this.SaveBtn.Enabled = this.bw.Count == 0;
                }

                // Mirrors the start-date block. The finish date must fall in the record year and
                // not be after today, and a start date must be set alongside it.
                if (this.FireEditor.RECI.GetControlValue("FinishMissionDate") != null)
                {
                    DateTime dd = (DateTime)this.FireEditor.RECI.GetControlValue("FinishMissionDate");
                    phone22 = dd.Year == currentYear;
                    string msg = "Год даты окончания командировки должен соответствовать году записи";
                        if (!phone22 && !this.bw.Contains(msg))
                            this.bw.Add(msg);
                        else if (phone22)
                            this.bw.Remove(msg);
                    this.SaveBtn.Enabled = this.bw.Count == 0;

                    phone22 = dd.Date <= today.Date;
                    msg = "Дата окончания командировки не может быть больше текущей даты";
                        if (!phone22 && !this.bw.Contains(msg))
                            this.bw.Add(msg);
                        else if (phone22)
                            this.bw.Remove(msg);
                    this.SaveBtn.Enabled = this.bw.Count == 0;

                    // After this line phone11 holds only whether a start date exists, and that is
                    // the value the start caption colour uses below.
                    phone11 = this.FireEditor.RECI.GetControlValue("StartMissionDate") != null;
                    msg = "Дата начала командировки не установлена";
                        if (!phone11 && !this.bw.Contains(msg))
                            this.bw.Add(msg);
                        else if (phone11)
                            this.bw.Remove(msg);
                    this.SaveBtn.Enabled = this.bw.Count == 0;
                }
                else
                {
                    // Without a finish date its three messages are removed, matching the
                    // start-date else branch.
                    this.bw.Remove("Год даты окончания командировки должен соответствовать году записи");
                    this.bw.Remove("Дата окончания командировки не может быть больше текущей даты");
                    this.bw.Remove("Дата начала командировки не установлена");
                    this.SaveBtn.Enabled = this.bw.Count == 0;
                }

                // The ordering rule needs both dates. Equal dates pass because only the date parts
                // are compared with <=. Example: start 2012-05-03 with finish 2012-04-30 adds the
                // ordering message.
                if (this.FireEditor.RECI.GetControlValue("StartMissionDate") != null && this.FireEditor.RECI.GetControlValue("FinishMissionDate") != null)
                {
                    DateTime dd = (DateTime)this.FireEditor.RECI.GetControlValue("StartMissionDate");
                    DateTime df = (DateTime)this.FireEditor.RECI.GetControlValue("FinishMissionDate");
                    phone3 = dd.Date <= df.Date;
                    // Both branches end with the ordering message absent when the order is valid
                    // and present exactly once when it is not.
                    if (phone3)
                    {
                        string msg = "Дата начала командировки должна быть меньше даты окончания командировки";
                        if (this.bw.Contains(msg))
                        {
                            this.bw.Remove(msg);
                            this.SaveBtn.Enabled = this.bw.Count == 0;
                        }
                    }
                    else
                    {
                        string msg = "Дата начала командировки должна быть меньше даты окончания командировки";
                        if (!phone3 && !this.bw.Contains(msg))
                            this.bw.Add(msg);
                        else if (phone3)
                            this.bw.Remove(msg);
                        this.SaveBtn.Enabled = this.bw.Count == 0;
                    }
                }

                else
                {
                    // With either date missing the order cannot be checked, so its message is
                    // removed.
                    this.bw.Remove("Дата начала командировки должна быть меньше даты окончания командировки");
                    this.SaveBtn.Enabled = this.bw.Count == 0;
                }

                // Colours use each flag as last assigned above. With both dates set, phone11 is
                // true, phone22 says whether the finish is not after today, and phone3 is the
                // ordering result. Start 2012-05-03 with finish 2012-04-30 therefore colours both
                // captions light pink.
                System.Drawing.Color color1 = phone11 && phone3 ? Color.FromName("Control") : Color.LightPink;
                System.Drawing.Color color2 = phone22 && phone3 ? Color.FromName("Control") : Color.LightPink;
                (this.FireEditor.RECI.MyControls["StartMissionDate"] as RowEdit).FieldCaption.BackColor = color1;
                (this.FireEditor.RECI.MyControls["FinishMissionDate"] as RowEdit).FieldCaption.BackColor = color2;
            }
            
            // Runs after every date rule has updated bw; when Year changed it has already run once
            // above.
            Errors_Change();
        }

        /// <summary>
        /// Returns false when any of the four required controls gives null. It checks presence
        /// only, not the year range or the dates held in bw.
        /// </summary>
        private bool table_15_LogControl2()
		{
            bool result = true;
            if ((this.FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue() == null ||
                (this.FireEditor.RECI.MyControls["Ter"] as RowEdit).GetValue() == null ||
                (this.FireEditor.RECI.MyControls["Alo"] as RowEdit).GetValue() == null ||
                (this.FireEditor.RECI.MyControls["OuterAlo"] as RowEdit).GetValue() == null)
            {
                result = false;
            }
            return result;
		}

        #region Windows Form Designer generated code

        /// <summary>
        /// Releases components only on an explicit dispose, not on the finalizer path, and always
        /// passes on to the base class afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion
	}
}
