/*
 * Edits one table_2 row on a form built on SellaBex_Add. The constructor runs the setup handler
 * directly; it makes every value nullable, colors the nYear, ter and nKat captions blue and
 * attaches one shared check to eleven numeric fields. That check compares the total in nVsego
 * against three groups of breakdown fields, tints captions light pink for failing rules, keeps one
 * message per failing rule in bw and enables the save button only while bw is empty. OnSave
 * collects the id and sixteen field values into a Hashtable and passes it to SaveAndClose.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using Interfaces;
using Common;

namespace ObleNix.Forms.User
{
    /// <summary>
    /// Summary description for table_2_Add.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
	public class table_2_Add : SellaBex_Add
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
        /// пожалуйста не назывы редактируемые поля одним и тем же именем, как и учетку, и группу, и компанию
        /// и другие таблицы, если они не имеют одинаковой структуры, а у вас одинаковая структура у одной из таблиц.
        /// Хороший выбор имени редактируемого поля - НE ИСПОЛЬЗОВАННОЕ в любой другой таблице имя, тогда сложнее будет запутаться. УДАЧИ
        /// </summary>
        /// <param name="table_2"></param>
        /// <param name="EditState"></param>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
	    public table_2_Add(table_2 table_2, Interfaces.CommonEnums.RowEditorState EditState)
			: base(table_2, EditState)
		{
			// Called directly rather than through an event, so setup is done before the
			// constructor returns; the handler does not read its arguments.
			FireEditor_OnEditorEndLoad(FireEditor, null);
			
		}
        #region ----GLOBAL_LOGIC----

        /// <summary>
        /// Unlike table_1_Add, no field is made non-nullable again afterwards, so every value here
        /// stays nullable and the blue captions are the only mark on nYear, ter and nKat. The last
        /// eleven lines subscribe the same handler to each field that the sum check reads.
        /// </summary>
        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
            {
                // Все параметры переведем в nullable
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            }
         
            
            // Resets each caption to the form's fore color before the three key captions are
            // turned blue.
            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
            {
                (FireEditor.RECI.ControlCollect[i].FieldCaption as Control).ForeColor = this.ForeColor;
            }           

            (FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["ter"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["nKat"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;

            (FireEditor.RECI.MyControls["nVsego"] as RowEdit).OnValueChanged += new System.EventHandler(this.table_2_LogControl1);
            (FireEditor.RECI.MyControls["nSrObr"] as RowEdit).OnValueChanged += new System.EventHandler(this.table_2_LogControl1);
            (FireEditor.RECI.MyControls["nSpecObr"] as RowEdit).OnValueChanged += new System.EventHandler(this.table_2_LogControl1);
            (FireEditor.RECI.MyControls["nVysh"] as RowEdit).OnValueChanged += new System.EventHandler(this.table_2_LogControl1);
            (FireEditor.RECI.MyControls["nClass1"] as RowEdit).OnValueChanged += new System.EventHandler(this.table_2_LogControl1);
            (FireEditor.RECI.MyControls["nClass2"] as RowEdit).OnValueChanged += new System.EventHandler(this.table_2_LogControl1);
            (FireEditor.RECI.MyControls["nClass3"] as RowEdit).OnValueChanged += new System.EventHandler(this.table_2_LogControl1);
            (FireEditor.RECI.MyControls["nVgr1"] as RowEdit).OnValueChanged += new System.EventHandler(this.table_2_LogControl1);
            (FireEditor.RECI.MyControls["nVgr2"] as RowEdit).OnValueChanged += new System.EventHandler(this.table_2_LogControl1);
            (FireEditor.RECI.MyControls["nVgr3"] as RowEdit).OnValueChanged += new System.EventHandler(this.table_2_LogControl1);
            (FireEditor.RECI.MyControls["nVgr4"] as RowEdit).OnValueChanged += new System.EventHandler(this.table_2_LogControl1);
        }
        /// <summary>
        /// Does not run the sum check or test for empty fields; whatever the controls hold is
        /// saved, so stopping a save on a failed rule depends on table_2_LogControl1 having
        /// disabled the save button.
        /// </summary>
        protected override void OnSave()
        {
            Hashtable htPars = new Hashtable();
            // A null, DBNull or empty id means a new row, which gets a fresh value from
            // DataBaseSQLite.cGuid.Guid(); otherwise the existing id is kept as a string.
            if (string.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
            {
                htPars["id"] = DataBaseSQLite.cGuid.Guid();
            }
            else
            {
                htPars["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
            }
            htPars["nYear"] = (FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue();
            htPars["ter"] = (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue();
            htPars["nKat"] = (FireEditor.RECI.MyControls["nKat"] as RowEdit).GetValue();
            // These eleven values are the ones the sum check watches.
            htPars["nVsego"] = (FireEditor.RECI.MyControls["nVsego"] as RowEdit).GetValue();
            htPars["nSrObr"] = (FireEditor.RECI.MyControls["nSrObr"] as RowEdit).GetValue();
            htPars["nSpecObr"] = (FireEditor.RECI.MyControls["nSpecObr"] as RowEdit).GetValue();
            htPars["nVysh"] = (FireEditor.RECI.MyControls["nVysh"] as RowEdit).GetValue();
            htPars["nClass1"] = (FireEditor.RECI.MyControls["nClass1"] as RowEdit).GetValue();
            htPars["nClass2"] = (FireEditor.RECI.MyControls["nClass2"] as RowEdit).GetValue();
            htPars["nClass3"] = (FireEditor.RECI.MyControls["nClass3"] as RowEdit).GetValue();
            htPars["nVgr1"] = (FireEditor.RECI.MyControls["nVgr1"] as RowEdit).GetValue();
            htPars["nVgr2"] = (FireEditor.RECI.MyControls["nVgr2"] as RowEdit).GetValue();
            htPars["nVgr3"] = (FireEditor.RECI.MyControls["nVgr3"] as RowEdit).GetValue();
            htPars["nVgr4"] = (FireEditor.RECI.MyControls["nVgr4"] as RowEdit).GetValue();
            // The two salary fields are saved but take no part in the sum check and have no change
            // handler.
            htPars["SalaryLastYear"] = (FireEditor.RECI.MyControls["SalaryLastYear"] as RowEdit).GetValue();
            htPars["SalaryCurrentYear"] = (FireEditor.RECI.MyControls["SalaryCurrentYear"] as RowEdit).GetValue();
            SaveAndClose(htPars);
           
        }

        /// <summary>
        /// Shared by all eleven fields, so it ignores sender and asks each RowEdit whether it
        /// changed; a change in any one of them re-runs all three rules.
        /// </summary>
        private void table_2_LogControl1(object sender, EventArgs e)
        {
            // HasChanged is asked of the fields in this order, and the || chain stops at the first
            // that reports true.
            if ((FireEditor.RECI.MyControls["nVsego"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nSrObr"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nSpecObr"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nVysh"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nClass1"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nClass2"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nClass3"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nVgr1"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nVgr2"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nVgr3"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls["nVgr4"] as RowEdit).HasChanged)
            {
                // All three flags start false, so a rule counts as passed only when its equation
                // is checked and holds exactly.
                decimal[] decarrValues;
                bool Check1 = false;
                bool Check2 = false;
                bool Check3 = false;              
                // The indexes below assume decarrValues holds the values in the order they are
                // passed: index 0 is nVsego, 1 to 3 are nSrObr, nSpecObr and nVysh, 4 to 6 are
                // nClass1 to nClass3, and 7 to 10 are nVgr1 to nVgr4. When this returns false
                // nothing below runs, so captions, bw and the save button keep their previous
                // state.
                if (IsArrayOfNumbersOk(out decarrValues,
                    (FireEditor.RECI.MyControls["nVsego"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nSrObr"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nSpecObr"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nVysh"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nClass1"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nClass2"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nClass3"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nVgr1"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nVgr2"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nVgr3"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls["nVgr4"] as RowEdit).GetValue()))
                {
                    // Rule one requires the total in nVsego to equal nSrObr + nSpecObr + nVysh;
                    // for example 10 against 3 + 4 + 3 passes, while 10 against 3 + 4 + 2 fails.
                    // The next two rules compare the same total with nClass1 to nClass3 and with
                    // nVgr1 to nVgr4.
                    if (decarrValues[0] == decarrValues[1] + decarrValues[2] + decarrValues[3])
                        Check1 = true;
                    if (decarrValues[0] == decarrValues[4] + decarrValues[5] + decarrValues[6])
                        Check2 = true;
                    if (decarrValues[0] == decarrValues[7] + decarrValues[8] + decarrValues[9] + decarrValues[10])
                        Check3 = true;

                    (FireEditor.RECI.MyControls["nVgr3"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls["nVgr4"] as RowEdit).FieldCaption.BackColor = System.Drawing.Color.FromName("Control");
                    ((FireEditor.RECI.MyControls["nVgr2"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nVgr1"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nClass3"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nClass2"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nClass1"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nVysh"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nSpecObr"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nSrObr"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nVsego"] as RowEdit).FieldCaption as Control).BackColor = System.Drawing.Color.FromName("Control");

                    // Every caption has just been reset to the system Control color; each of the
                    // three colors below stands for one rule, Control when it holds and light pink
                    // when it fails, and is applied in turn to the captions of that rule's group.
                    Color clrLabel;
                    Color clrLabel1;
                    Color clrLabel2;
                    clrLabel = (Check1) ? Color.FromName("Control") : Color.LightPink;
                    clrLabel1 = (Check2) ? Color.FromName("Control") : Color.LightPink;
                    clrLabel2 = (Check3) ? Color.FromName("Control") : Color.LightPink;

                    //таблица графа3
                    ((FireEditor.RECI.MyControls["nVsego"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nSrObr"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nSpecObr"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nVysh"] as RowEdit).FieldCaption as Control).BackColor = clrLabel;

                    //таблица графа 7
                    ((FireEditor.RECI.MyControls["nVsego"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nClass1"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nClass2"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nClass3"] as RowEdit).FieldCaption as Control).BackColor = clrLabel1;

                    //таблица графа 10
                    ((FireEditor.RECI.MyControls["nVsego"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nVgr1"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nVgr2"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nVgr3"] as RowEdit).FieldCaption as Control).BackColor =
                    ((FireEditor.RECI.MyControls["nVgr4"] as RowEdit).FieldCaption as Control).BackColor = clrLabel2;

                    // Each rule owns one fixed message in bw: it is added once when the rule
                    // fails, with Contains guarding against duplicates, and removed when the rule
                    // holds; Errors_Change is called after each update.
                    string strMessageErrors1 = "гр.3 = гр.4 + гр.5 + гр.6";
                    if ((!Check1) && (!bw.Contains(strMessageErrors1)))
                    {
                        bw.Add(strMessageErrors1);
                    }
                    else if (Check1)
                    {
                        bw.Remove(strMessageErrors1);
                    }
                    Errors_Change();

                    // Same add-or-remove pattern for the rule on nClass1 to nClass3.
                    string strMessageErrors2 = "гр.3 = гр.7 + гр.8 + гр.9";
                    if ((!Check2) && (!bw.Contains(strMessageErrors2)))
                    {
                        bw.Add(strMessageErrors2);
                    }
                    else if (Check2)
                    {
                        bw.Remove(strMessageErrors2);
                    }
                    Errors_Change();

                    // Same pattern for the rule on nVgr1 to nVgr4, whose message lists four
                    // columns.
                    string strMessageErrors3 = "гр.3 = гр.10 + гр.11 + гр.12 + гр.13";
                    if ((!Check3) && (!bw.Contains(strMessageErrors3)))
                    {
                        bw.Add(strMessageErrors3);
                    }
                    else if (Check3)
                    {
                        bw.Remove(strMessageErrors3);
                    }
                    Errors_Change();

                    // The save button is enabled only while bw holds no message at all, so a
                    // single failing rule is enough to disable it.
                    SaveBtn.Enabled = (bw.Count == 0);
                    Errors_Change();
                }
            }
        }
        /// <summary>
        /// Disposes the container only on an explicit dispose, then always calls the base form's
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion
        #endregion ---GLOBAL_LOGIC---
    }
}
