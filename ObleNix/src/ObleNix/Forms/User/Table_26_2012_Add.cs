/*
 * Edits one record on top of SellaBex_Add. The constructor runs FireEditor_OnEditorEndLoad and
 * then SetDisableLogicConrol. While values change, table_26_LogControl1 checks only the year range
 * and keeps its message in bw, so SaveBtn is enabled only while bw is empty. On save,
 * table_26_LogControl2 requires just Year and TerId, and OnSave then passes every column to
 * SaveAndClose in a Hashtable.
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
using IMsgBox = Interfaces.IMsgBox;

namespace ObleNix.Forms.User
{
	/// <summary>
	/// возникновения пожаров и гибели и травматизма  структурного подразделения 
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage(@"Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
	public class table_26_2012_Add : SellaBex_Add
	{
        /// <summary>
        /// Dispose releases this container only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;

		/// <summary>
		/// Set-up runs only after the base constructor has built FireEditor. SetDisableLogicConrol
		/// is called after the captions and change handlers are in place.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage(@"Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		public table_26_2012_Add(Common.Forms.SimpleForm parentForm, CommonEnums.RowEditorState EditState):base(parentForm, EditState)
		{
            FireEditor_OnEditorEndLoad(this.FireEditor, new EventArgs());
            SetDisableLogicConrol();
        }
        #region old

        /// <summary>
        /// Starts with every value nullable and every caption in the form's ForeColor, then makes
        /// only Year and TerId non-nullable. The blue captions cover many more fields than these
        /// two, so a blue caption here does not mean the value is checked on save.
        /// </summary>
        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            for (int i = 0; i < this.FireEditor.RECI.MyVals.Count; i++)
                this.FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;

            for (int i = 0; i < this.FireEditor.RECI.ControlCollect.Count; i++)
                this.FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = this.ForeColor;

            this.FireEditor.RECI.MyVals.ByName("Year").IsNullable = false;
            this.FireEditor.RECI.MyVals.ByName("TerId").IsNullable = false;

            (this.FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["TerId"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["OrgName"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["Location"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["WorkHourTiming"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["MarkaId"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["DescenderType"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["TrooperFIO"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["Birthday"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["DolgId"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["WorkDuration"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["WorkDurationThisCompany"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["DescendingCounts"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["DescendingPurpose"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["VsSpeedAndHeight"] as RowEdit).FieldCaption.ForeColor = Color.Blue;

            // Every editor in Edits gets table_26_LogControl1. Any value change therefore calls
            // it, but it acts only when Year itself reports a change.
            foreach (KeyValuePair<string, RowEdit> itm in Edits)
            {
                itm.Value.OnValueChanged += new EventHandler(table_26_LogControl1);
            }           
        }     

        /// <summary>
        /// Saves only when Year and TerId are present; otherwise it shows the required-fields
        /// message and leaves the form open. It does not look at bw.
        /// </summary>
        protected override void OnSave()
        {
            Hashtable param;

            if (table_26_LogControl2())
            {
                param = new Hashtable();

                // A null or empty id gets a new value from cGuid.Guid(); otherwise the existing id
                // is kept as text.
                if (string.IsNullOrEmpty(Convert.ToString(this.FireEditor.RECI.MyVals.ByName("id").Value)))
                    param["id"] = cGuid.Guid();
                else
                    param["id"] = this.FireEditor.RECI.MyVals.ByName("id").Value.ToString();

                // All values come straight from RowEdit.GetValue, and each key must match its
                // control name. If a control is not a RowEdit, the as-cast gives null and the
                // GetValue call throws a NullReferenceException.
                param["Year"] = (this.FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue();
                param["TerId"] = (this.FireEditor.RECI.MyControls["TerId"] as RowEdit).GetValue();
                param["OrgName"] = (this.FireEditor.RECI.MyControls["OrgName"] as RowEdit).GetValue();
                param["Location"] = (this.FireEditor.RECI.MyControls["Location"] as RowEdit).GetValue();
                param["WorkHourTiming"] = (this.FireEditor.RECI.MyControls["WorkHourTiming"] as RowEdit).GetValue();
                param["MarkaId"] = (this.FireEditor.RECI.MyControls["MarkaId"] as RowEdit).GetValue();
                param["DescenderType"] = (this.FireEditor.RECI.MyControls["DescenderType"] as RowEdit).GetValue();
                param["MeteoConditions"] = (this.FireEditor.RECI.MyControls["MeteoConditions"] as RowEdit).GetValue();
                param["TrooperFIO"] = (this.FireEditor.RECI.MyControls["TrooperFIO"] as RowEdit).GetValue();
                param["Birthday"] = (this.FireEditor.RECI.MyControls["Birthday"] as RowEdit).GetValue();
                param["DolgId"] = (this.FireEditor.RECI.MyControls["DolgId"] as RowEdit).GetValue();
                param["WorkDuration"] = (this.FireEditor.RECI.MyControls["WorkDuration"] as RowEdit).GetValue();
                param["WorkDurationThisCompany"] = (this.FireEditor.RECI.MyControls["WorkDurationThisCompany"] as RowEdit).GetValue();
                param["DescendingCounts"] = (this.FireEditor.RECI.MyControls["DescendingCounts"] as RowEdit).GetValue();
                param["DescendingPurpose"] = (this.FireEditor.RECI.MyControls["DescendingPurpose"] as RowEdit).GetValue();
                param["VsSpeedAndHeight"] = (this.FireEditor.RECI.MyControls["VsSpeedAndHeight"] as RowEdit).GetValue();
                param["Circumstances"] = (this.FireEditor.RECI.MyControls["Circumstances"] as RowEdit).GetValue();
                param["DamageDescription"] = (this.FireEditor.RECI.MyControls["DamageDescription"] as RowEdit).GetValue();
                param["Finding"] = (this.FireEditor.RECI.MyControls["Finding"] as RowEdit).GetValue();
                param["Guilties"] = (this.FireEditor.RECI.MyControls["Guilties"] as RowEdit).GetValue();
                param["Defects"] = (this.FireEditor.RECI.MyControls["Defects"] as RowEdit).GetValue();
                param["FightMeasures"] = (this.FireEditor.RECI.MyControls["FightMeasures"] as RowEdit).GetValue();
                param["Remedies"] = (this.FireEditor.RECI.MyControls["Remedies"] as RowEdit).GetValue();
                param["ChildrenInfo"] = (this.FireEditor.RECI.MyControls["ChildrenInfo"] as RowEdit).GetValue();
                param["Notes"] = (this.FireEditor.RECI.MyControls["Notes"] as RowEdit).GetValue();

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
        /// Uses the same rule as the Year check in the range handler. Convert.ToInt32 turns a null
        /// year into 0, so an empty year is flagged. Years 1901 through 2078 are accepted: 2012
        /// clears the message and 2079 adds it.
        /// </summary>
        private void table_26_LogControl1(object sender, EventArgs e)
        {
            {
                if (Edits["Year"].HasChanged)
                {
                    int year = 0;
                    bool result = false;
                    year = Convert.ToInt32((this.FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue());                               
                    if (year > 1900 && year < 2079) result = true;
                    System.Drawing.Color color = result ? Color.FromName("Control") : Color.LightPink;
                    (this.FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.BackColor = color;
                    string msg2 = " значение года должно быть больше 1900 и меньше 2079";
                    // Contains keeps the message from being added twice when the handler fires
                    // again with a year that is still invalid.
                    if (!result && !bw.Contains(msg2)) { bw.Add(msg2); }
                    else if (result) { bw.Remove(msg2); }
                    this.SaveBtn.Enabled = bw.Count == 0;
                    Errors_Change();
                }
            }
        }

        /// <summary>
        /// Returns false if Year or TerId is null; every other field may be empty.
        /// </summary>
        private bool table_26_LogControl2()
		{			
            if ((this.FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue() == null ||
                (this.FireEditor.RECI.MyControls["TerId"] as RowEdit).GetValue() == null)           
                   return false;
            return true;
		}

        #region Windows Form Designer generated code

        /// <summary>
        /// Releases components only on an explicit dispose, then always calls the base class.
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
