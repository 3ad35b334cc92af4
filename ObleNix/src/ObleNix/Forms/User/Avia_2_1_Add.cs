/*
 * A record editor for one row of the avia_2_1 data: it prepares the inherited FireEditor fields,
 * checks five numeric consistency rules whenever one of seven count fields changes, and writes
 * fifteen field values back on save. The constructor runs the setup step itself, right after the
 * base constructor has built FireEditor. That setup subscribes Avia_2_1_LogControl2 to the seven
 * count fields. The check highlights captions, keeps the list of failed-rule messages in bw in
 * step with the data, and enables SaveBtn only while bw is empty. OnSave collects a Hashtable of
 * values keyed by field name and passes it to SaveAndClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Common;
using Common.Forms;
using Interfaces;
using DataBaseSQLite;

namespace ObleNix.Forms.User
{
	/// <summary>
	/// Suppresses the underscore-naming warning that the class name would otherwise raise.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
	public class Avia_2_1_Add : SellaBex_Add
	{
	    #region const
		#endregion

		#region private fields
        private IContainer components;
        #endregion

		#region methods
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public Avia_2_1_Add(Avia_2_1 avia_2_1, CommonEnums.RowEditorState EditState)
			: base(avia_2_1, EditState)
		{
			// The setup method is called directly with a null EventArgs rather than through an
			// event, so it runs once and relies on FireEditor and its controls already existing
			// after the base constructor.
			FireEditor_OnEditorEndLoad(FireEditor, null);
		}

        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
		{
            // Marks every value as nullable, so the editor accepts any field left empty.
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
			    FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;

		    // Resets every caption to the form's ForeColor first, so that only the four key fields
		    // set blue below stand out.
		    for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
		        FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = ForeColor;

		    ((RowEdit) FireEditor.RECI.MyControls["nYear"]).FieldCaption.ForeColor = Color.Blue;
            ((RowEdit)FireEditor.RECI.MyControls["pri_kpri"]).FieldCaption.ForeColor = Color.Blue;
            ((RowEdit)FireEditor.RECI.MyControls["ter"]).FieldCaption.ForeColor = Color.Blue;
            ((RowEdit)FireEditor.RECI.MyControls["alo"]).FieldCaption.ForeColor = Color.Blue;

            ((RowEdit)FireEditor.RECI.MyControls["nVsego"]).OnValueChanged += Avia_2_1_LogControl2;
            ((RowEdit)FireEditor.RECI.MyControls["nObn"]).OnValueChanged += Avia_2_1_LogControl2;
            ((RowEdit)FireEditor.RECI.MyControls["nOsm"]).OnValueChanged += Avia_2_1_LogControl2;
            ((RowEdit)FireEditor.RECI.MyControls["nOhrVsego"]).OnValueChanged += Avia_2_1_LogControl2;
            ((RowEdit)FireEditor.RECI.MyControls["nOhrBorba"]).OnValueChanged += Avia_2_1_LogControl2;
            ((RowEdit)FireEditor.RECI.MyControls["nProchVsego"]).OnValueChanged += Avia_2_1_LogControl2;
            ((RowEdit)FireEditor.RECI.MyControls["nProchTrain"]).OnValueChanged += Avia_2_1_LogControl2;
        }

		protected override void OnSave()
		{
			// Keys in this table are the field names that SaveAndClose receives; the set written
			// here is the full set of saved fields.
			Hashtable RecordParameters = new Hashtable();

			// Convert.ToString turns a null value into an empty string, so both a null id and an
			// empty id count as a new record.
			if (string.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
			{
				// A new record gets a freshly generated id; an existing one keeps its own id, so
				// the save updates that row rather than adding another.
				RecordParameters["id"] = cGuid.Guid();
			}
			else
			{
				RecordParameters["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
			}

            RecordParameters["nYear"] = ((RowEdit)FireEditor.RECI.MyControls["nYear"]).GetValue();
            RecordParameters["pri_kpri"] = ((RowEdit)FireEditor.RECI.MyControls["pri_kpri"]).GetValue();
            RecordParameters["ter"] = ((RowEdit)FireEditor.RECI.MyControls["ter"]).GetValue();
            RecordParameters["alo"] = ((RowEdit)FireEditor.RECI.MyControls["alo"]).GetValue();
            RecordParameters["nVsego"] = ((RowEdit)FireEditor.RECI.MyControls["nVsego"]).GetValue();
            RecordParameters["nObn"] = ((RowEdit)FireEditor.RECI.MyControls["nObn"]).GetValue();
            RecordParameters["nOsm"] = ((RowEdit)FireEditor.RECI.MyControls["nOsm"]).GetValue();
            RecordParameters["nOtsAvia"] = ((RowEdit)FireEditor.RECI.MyControls["nOtsAvia"]).GetValue();
            RecordParameters["nOtsPog"] = ((RowEdit)FireEditor.RECI.MyControls["nOtsPog"]).GetValue();
            RecordParameters["nOtsProch"] = ((RowEdit)FireEditor.RECI.MyControls["nOtsProch"]).GetValue();
            RecordParameters["nOtsNeobh"] = ((RowEdit)FireEditor.RECI.MyControls["nOtsNeobh"]).GetValue();
            RecordParameters["nOhrVsego"] = ((RowEdit)FireEditor.RECI.MyControls["nOhrVsego"]).GetValue();
            RecordParameters["nOhrBorba"] = ((RowEdit)FireEditor.RECI.MyControls["nOhrBorba"]).GetValue();
            RecordParameters["nProchVsego"] = ((RowEdit)FireEditor.RECI.MyControls["nProchVsego"]).GetValue();
            RecordParameters["nProchTrain"] = ((RowEdit)FireEditor.RECI.MyControls["nProchTrain"]).GetValue();

            // Hands the collected values to the base class, which saves them and closes the
            // editor.
            this.SaveAndClose(RecordParameters);
        }

        /// <summary>
        /// Recomputes the five consistency rules, repaints the captions of the fields involved,
        /// syncs the rule messages in bw and enables Save only when the list is empty.
        /// </summary>
        private void Avia_2_1_LogControl2(object sender, EventArgs e)
        {
            string pri_kpri = "";
            // The checks run only if at least one of the seven watched count fields reports
            // HasChanged; otherwise captions, bw and SaveBtn are left as they were.
            if (((RowEdit)FireEditor.RECI.MyControls["nVsego"]).HasChanged ||
                ((RowEdit)FireEditor.RECI.MyControls["nObn"]).HasChanged ||
                ((RowEdit)FireEditor.RECI.MyControls["nOsm"]).HasChanged ||
                ((RowEdit)FireEditor.RECI.MyControls["nOhrVsego"]).HasChanged ||
                ((RowEdit)FireEditor.RECI.MyControls["nOhrBorba"]).HasChanged ||
                ((RowEdit)FireEditor.RECI.MyControls["nProchVsego"]).HasChanged ||
                ((RowEdit)FireEditor.RECI.MyControls["nProchTrain"]).HasChanged)
            {
                if (((RowEdit)FireEditor.RECI.MyControls["pri_kpri"]).GetValue() != null)
                {
                    pri_kpri = ((RowEdit)FireEditor.RECI.MyControls["pri_kpri"]).GetValue().ToString();
                }
                // The default code "1" applies whenever pri_kpri is empty, so rule 16 is then
                // checked in its strict form.
                string cod_pri = "1";
                if (!String.IsNullOrEmpty(pri_kpri))
                {
                    // Looks up the cod column of the prinad row whose id is the selected pri_kpri,
                    // doubling single quotes before placing the value in the query text.
                    cod_pri = VDB.SQLExec(string.Format(@"select cod from prinad where id = '{0}'", pri_kpri.Replace("'", "''"))).GC(0, 0).ToString(); 
                }
                decimal[] result;
                // Each of the seven values comes back in result at the same position it was
                // passed: result[0] nVsego through result[6] nProchTrain.
                IsArrayOfNumbersOk(out result,
                    ((RowEdit)FireEditor.RECI.MyControls["nVsego"]).GetValue(), 
                    ((RowEdit)FireEditor.RECI.MyControls["nObn"]).GetValue(),
                    ((RowEdit)FireEditor.RECI.MyControls["nOsm"]).GetValue(),
                    ((RowEdit)FireEditor.RECI.MyControls["nOhrVsego"]).GetValue(),
                    ((RowEdit)FireEditor.RECI.MyControls["nOhrBorba"]).GetValue(),
                    ((RowEdit)FireEditor.RECI.MyControls["nProchVsego"]).GetValue(),
                    ((RowEdit)FireEditor.RECI.MyControls["nProchTrain"]).GetValue()
                );
                bool q12_ok = false;
                bool q13_ok = false;
                bool q14_ok = false;
                bool q15_ok = false;
                bool q16_ok = false;
                // Example: nVsego 5 and nObn 7 give result[0] 5 < result[1] 7, so q12_ok stays
                // false and the rule fails.
                if (result[0] >= result[1])
                {
                    q12_ok = true;
                }
                if (result[0] >= result[2])
                {
                    q13_ok = true;
                }
                if (result[3] >= result[4])
                {
                    q14_ok = true;
                }
                if (result[5] >= result[6])
                {
                    q15_ok = true;
                }

                // Any cod other than "1" passes rule 16 without looking at the numbers.
                if (cod_pri != "1")
                {
                    q16_ok = true;
                }
                else
                {
                    // With cod "1", rule 16 passes when result[0] is nonzero and at least one of
                    // result[3], result[5] or result[6] is nonzero, or when all four are zero.
                    // Example: result[0] 4 with the other three all 0 fails, and so does result[0]
                    // 0 with result[3] 2.
                    if (result[0] != 0 && (result[3] != 0 || result[5] != 0 || result[6] != 0) ||
                        result[0] == 0 && result[3] == 0 && result[5] == 0 && result[6] == 0)
                    {
                        q16_ok = true;
                    }
                }

                var q12_c = ((RowEdit)FireEditor.RECI.MyControls["nVsego"]).FieldCaption;
                var q13_c = ((RowEdit)FireEditor.RECI.MyControls["nObn"]).FieldCaption;
                var q14_c = ((RowEdit)FireEditor.RECI.MyControls["nOsm"]).FieldCaption;
                var q15_c = ((RowEdit)FireEditor.RECI.MyControls["nOhrVsego"]).FieldCaption;
                var q16_c = ((RowEdit)FireEditor.RECI.MyControls["nOhrBorba"]).FieldCaption;

                var q15_c2 = ((RowEdit)FireEditor.RECI.MyControls["nProchVsego"]).FieldCaption;
                var q16_c2 = ((RowEdit)FireEditor.RECI.MyControls["nProchTrain"]).FieldCaption;

                // All seven captions go back to the system Control color before any painting, so a
                // rule that now passes loses the pink left by an earlier check.
                q16_c2.BackColor = q15_c2.BackColor = q16_c.BackColor = q15_c.BackColor = q14_c.BackColor = q13_c.BackColor = q12_c.BackColor = Color.FromName("Control");
                Color col12 = q12_ok ? Color.FromName("Control") : Color.LightPink;
                Color col13 = q13_ok ? Color.FromName("Control") : Color.LightPink;
                Color col14 = q14_ok ? Color.FromName("Control") : Color.LightPink;
                Color col15 = q15_ok ? Color.FromName("Control") : Color.LightPink;
                Color col16 = q16_ok ? Color.FromName("Control") : Color.LightPink;

                // Only failing rules repaint captions. nVsego belongs to rules 12, 13 and 16, but
                // every failing rule uses the same LightPink, so the order of these blocks does
                // not change the result.
                if (!q12_ok)
                {
                    var q12_c2 = ((RowEdit)FireEditor.RECI.MyControls["nVsego"]).FieldCaption;
                    ((RowEdit)FireEditor.RECI.MyControls["nObn"]).FieldCaption.BackColor = q12_c2.BackColor = col12;
                }
                if (!q13_ok)
                {
                    var q13_c2 = ((RowEdit)FireEditor.RECI.MyControls["nVsego"]).FieldCaption;
                    ((RowEdit) FireEditor.RECI.MyControls["nOsm"]).FieldCaption.BackColor = q13_c2.BackColor = col13;
                }
                if (!q14_ok)
                {
                    var q14_c2 = ((RowEdit)FireEditor.RECI.MyControls["nOhrVsego"]).FieldCaption;
                    ((RowEdit)FireEditor.RECI.MyControls["nOhrBorba"]).FieldCaption.BackColor = q14_c2.BackColor = col14;
                }
                if (!q15_ok)
                {
                    var q15_c3 = ((RowEdit)FireEditor.RECI.MyControls["nProchVsego"]).FieldCaption;
                    ((RowEdit)FireEditor.RECI.MyControls["nProchTrain"]).FieldCaption.BackColor = q15_c3.BackColor = col15;
                }
                if (!q16_ok)
                {
                    // Rule 16 highlights nVsego, nOhrVsego, nProchVsego and nProchTrain, not
                    // nOhrBorba.
                    var q16_c3 = ((RowEdit)FireEditor.RECI.MyControls["nVsego"]).FieldCaption;
                    var q16_c4 = ((RowEdit)FireEditor.RECI.MyControls["nOhrVsego"]).FieldCaption;
                    var q16_c5 = ((RowEdit)FireEditor.RECI.MyControls["nProchVsego"]).FieldCaption;
                    ((RowEdit)FireEditor.RECI.MyControls["nProchTrain"]).FieldCaption.BackColor = q16_c5.BackColor = q16_c4.BackColor = q16_c3.BackColor = col16;
                }

                // Each rule message is added to bw only if it is not there yet, so repeated checks
                // never duplicate it. When the rule passes, its message is removed.
                string q12 = "гр.1 >= гр.2";
                if (!q12_ok)
                {
                    if (!bw.Contains(q12))
                    {
                        bw.Add(q12);
                    }
                }
                else
                {
                    if (q12_ok)
                    {
                        bw.Remove(q12);
                    }
                }
                // Errors_Change is called after the messages for rules 12, 13 and 16 are updated.
                Errors_Change();

                string q13 = "гр.1 >= гр.3";
                if (!q13_ok)
                {
                    if (!bw.Contains(q13))
                    {
                        bw.Add(q13);
                    }
                }
                else
                {
                    if (q13_ok)
                    {
                        bw.Remove(q13);
                    }
                }
                Errors_Change();

                string q14 = "гр.8 >= гр.9";
                if (!q14_ok)
                {
                    if (!bw.Contains(q14))
                    {
                        bw.Add(q14);
                    }
                }
                else
                {
                    if (q14_ok)
                    {
                        bw.Remove(q14);
                    }
                }

                string q15 = "гр.10 >= гр.11";
                if (!q15_ok)
                {
                    if (!bw.Contains(q15))
                    {
                        bw.Add(q15);
                    }
                }
                else
                {
                    if (q15_ok)
                    {
                        bw.Remove(q15);
                    }
                }

                string q16 = "если гр.1 <> 0, то гр.8 <> 0 или гр.10 <> 0 или гр.12 <> 0 или гр.13 <> 0";
                if (!q16_ok)
                {
                    if (!bw.Contains(q16))
                    {
                        bw.Add(q16);
                    }
                }
                else
                {
                    if (q16_ok)
                    {
                        bw.Remove(q16);
                    }
                }
                // By this point bw holds exactly the messages of the rules currently failing, plus
                // anything else already in it.
                Errors_Change();
                // Save is gated on the whole list, so any message left in bw keeps the
                // button disabled.
                SaveBtn.Enabled = (bw.Count == 0);
            }
        }
        #endregion

	    /// <summary>
	    /// Disposes the components container when one is set, then lets the base class release its
	    /// own resources.
	    /// </summary>
	    protected override void Dispose(bool disposing)
	    {
	        if (disposing && (components != null))
	        {
	            components.Dispose();
	        }
	        base.Dispose(disposing);
	    }

	    /// <summary>
	    /// An empty body; every control on this editor comes from the base class and its
	    /// FireEditor.
	    /// </summary>
	    private void InitializeComponent() { }
    }
}
