/*
 * Edits one Avia_1 record, checks three arithmetic rules across twelve numeric fields while the
 * user types, and saves the record as a name-to-value table. The constructor passes the record to
 * the base editor and then runs the setup routine. That routine colors the captions and attaches
 * one shared change handler to all twelve numeric fields. On each change the handler converts the
 * fields to numbers and tests the rules. It paints the captions of a failed rule light pink and
 * keeps one message per failed rule in bw. The save button is enabled only while bw is empty, and
 * OnSave sends the id plus fifteen field values to SaveAndClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Common;
using static Interfaces.CommonEnums;
using DataBaseSQLite;
using ObleNix;
using Data.SellaBex.Model;
using System.Diagnostics.CodeAnalysis;

namespace ObleNix.Forms.User
{
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public partial class Avia_1_Add : SellaBex_Add
    {
        /// <summary>
        /// FireEditor must already hold its controls when this body runs, because the setup call
        /// below looks them up by name straight away.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public Avia_1_Add(Avia_1 avia_1, RowEditorState EditState)
            : base(avia_1, EditState)
        {

            // The setup routine is called directly, not raised as an event, so it runs exactly
            // once per form, with FireEditor as sender and null arguments.
            FireEditor_OnEditorEndLoad(FireEditor, null);
        }
    


        /// <summary>
        /// Sets IsNullable on every value, resets every caption to the form's text color and then
        /// highlights nYear, ter and alo in blue. It also subscribes Avia_1_LogControl1 to the
        /// twelve numeric fields. Each looked-up name must exist and be a RowEdit, or the as-cast
        /// gives null and the member access throws.
        /// </summary>
        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
            {
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;

            }
            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
            {
                FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = this.ForeColor;
            }

            ((((FireEditor.RECI.MyControls["nYear"]) as RowEdit).FieldCaption) as Control).ForeColor = Color.Blue;
            ((((FireEditor.RECI.MyControls["ter"]) as RowEdit).FieldCaption) as Control).ForeColor = Color.Blue;
            ((((FireEditor.RECI.MyControls["alo"]) as RowEdit).FieldCaption) as Control).ForeColor = Color.Blue;


            ((FireEditor.RECI.MyControls[@"nOsmPl"] as RowEdit)).OnValueChanged += new EventHandler(Avia_1_LogControl1);
            ((FireEditor.RECI.MyControls[@"nAll_RF"] as RowEdit)).OnValueChanged += new EventHandler(Avia_1_LogControl1);
            ((FireEditor.RECI.MyControls[@"nlDogAll_RF"] as RowEdit)).OnValueChanged += new EventHandler(Avia_1_LogControl1);
            ((FireEditor.RECI.MyControls[@"nlDogAvia_RF"] as RowEdit)).OnValueChanged += new EventHandler(Avia_1_LogControl1);
            ((FireEditor.RECI.MyControls[@"nlDogASS_RF"] as RowEdit)).OnValueChanged += new EventHandler(Avia_1_LogControl1);
            ((FireEditor.RECI.MyControls[@"nDog_FSN"] as RowEdit)).OnValueChanged += new EventHandler(Avia_1_LogControl1);
            ((FireEditor.RECI.MyControls[@"nAll_FSN"] as RowEdit)).OnValueChanged += new EventHandler(Avia_1_LogControl1);
            ((FireEditor.RECI.MyControls[@"nAll_MSH"] as RowEdit)).OnValueChanged += new EventHandler(Avia_1_LogControl1);
            ((FireEditor.RECI.MyControls[@"nAll_MO"] as RowEdit)).OnValueChanged += new EventHandler(Avia_1_LogControl1);
            ((FireEditor.RECI.MyControls[@"nAll_pr"] as RowEdit)).OnValueChanged += new EventHandler(Avia_1_LogControl1);
            ((FireEditor.RECI.MyControls[@"nlDogCosm_RF"] as RowEdit)).OnValueChanged += new EventHandler(Avia_1_LogControl1);
            ((FireEditor.RECI.MyControls[@"nlDogCosmZk_RF"] as RowEdit)).OnValueChanged += new EventHandler(Avia_1_LogControl1);

        }

        /// <summary>
        /// Сохранение.
        /// </summary>
        protected override void OnSave()
        {
            // The keys match the control names, so the save layer receives field-name and value
            // pairs.
            Hashtable ht = new Hashtable();

            // Convert.ToString turns a null value into an empty string, so a missing id and an
            // empty id both count as a new record and get a fresh identifier.
            if (string.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
            {
                ht["id"] = cGuid.Guid();
            }else
            {
                // An existing id is kept as a string, so the saved table carries the record's own
                // identifier.
                ht["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
            }

            // The values are read as the controls hold them now. This includes nYear, ter and alo,
            // which no rule checks and which have no change handler.
            ht["nYear"] = ((FireEditor.RECI.MyControls[@"nYear"] as RowEdit)).GetValue();
            ht["ter"] = ((FireEditor.RECI.MyControls[@"ter"] as RowEdit)).GetValue();
            ht["alo"] = ((FireEditor.RECI.MyControls[@"alo"] as RowEdit)).GetValue();
            ht["nOsmPl"] = ((FireEditor.RECI.MyControls[@"nOsmPl"] as RowEdit)).GetValue();
            ht["nAll_RF"] = ((FireEditor.RECI.MyControls[@"nAll_RF"] as RowEdit)).GetValue();
            ht["nlDogAll_RF"] = ((FireEditor.RECI.MyControls[@"nlDogAll_RF"] as RowEdit)).GetValue();
            ht["nlDogAvia_RF"] = ((FireEditor.RECI.MyControls[@"nlDogAvia_RF"] as RowEdit)).GetValue();
            ht["nlDogASS_RF"] = ((FireEditor.RECI.MyControls[@"nlDogASS_RF"] as RowEdit)).GetValue();
            ht["nlDogCosm_RF"] = ((FireEditor.RECI.MyControls[@"nlDogCosm_RF"] as RowEdit)).GetValue();
            ht["nlDogCosmZk_RF"] = ((FireEditor.RECI.MyControls[@"nlDogCosmZk_RF"] as RowEdit)).GetValue();
            ht["nAll_FSN"] = ((FireEditor.RECI.MyControls[@"nAll_FSN"] as RowEdit)).GetValue();
            ht["nDog_FSN"] = ((FireEditor.RECI.MyControls[@"nDog_FSN"] as RowEdit)).GetValue();
            ht["nAll_MSH"] = ((FireEditor.RECI.MyControls[@"nAll_MSH"] as RowEdit)).GetValue();
            ht["nAll_MO"] = ((FireEditor.RECI.MyControls[@"nAll_MO"] as RowEdit)).GetValue();
            ht["nAll_pr"] = ((FireEditor.RECI.MyControls[@"nAll_pr"] as RowEdit)).GetValue();

            // Nothing here looks at bw, so the only thing that stops a save with failed rules is
            // the save button being disabled.
            SaveAndClose(ht);

        }



        /// <summary>
        /// Paints the captions of one rule group. The chained assignments run right to left, so
        /// Color2 ends up equal to newColor and passes it on to the last caption. A tip outside 1–4
        /// changes nothing.
        /// </summary>
        private void Usl(int tip, Color newColor)
        {
            Color Color2;
            switch (tip)
            {
                case 1:
                    {


                        // Group 1 covers nOsmPl, nAll_RF and nlDogAll_RF, the three fields of the
                        // first rule.
                        Color2 = (FireEditor.RECI.MyControls[@"nAll_RF"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls[@"nlDogAll_RF"] as RowEdit).FieldCaption.BackColor = newColor;
                        (FireEditor.RECI.MyControls[@"nOsmPl"] as RowEdit).FieldCaption.BackColor = Color2;
                    }



                      break;
                case 2:
                    {

                        Color2 = (FireEditor.RECI.MyControls[@"nlDogAll_RF"] as RowEdit).FieldCaption.BackColor = newColor;
                        (FireEditor.RECI.MyControls[@"nAll_RF"] as RowEdit).FieldCaption.BackColor = Color2;

                    }

                    break;
                case 3:
                    {

                        // Group 3 covers the total nlDogAll_RF and its three parts: nlDogAvia_RF,
                        // nlDogASS_RF and nlDogCosm_RF.
                        Color2 = (FireEditor.RECI.MyControls[@"nlDogAvia_RF"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls[@"nlDogASS_RF"] as RowEdit).FieldCaption.BackColor =
                        (FireEditor.RECI.MyControls[@"nlDogCosm_RF"] as RowEdit).FieldCaption.BackColor = newColor;
                        (FireEditor.RECI.MyControls[@"nlDogAll_RF"] as RowEdit).FieldCaption.BackColor = Color2;

                    }

                    break;
                case 4:
                    {

                        // Group 4 covers nlDogCosmZk_RF and nlDogCosm_RF, the two fields of the
                        // third rule.
                        Color2 = (FireEditor.RECI.MyControls[@"nlDogCosmZk_RF"] as RowEdit).FieldCaption.BackColor = newColor;
                        (FireEditor.RECI.MyControls[@"nlDogCosm_RF"] as RowEdit).FieldCaption.BackColor = Color2;

                    }

                    break;
            }
        }

        /// <summary>
        /// Вычисление
        /// </summary>
        void Avia_1_LogControl1(object sender, EventArgs e)
        {

            // The recompute runs only if at least one of the twelve fields reports HasChanged.
            // Otherwise the captions and bw stay as they were.
            if ((FireEditor.RECI.MyControls[@"nOsmPl"] as RowEdit).HasChanged || (FireEditor.RECI.MyControls[@"nAll_RF"] as RowEdit).HasChanged || (FireEditor.RECI.MyControls[@"nlDogAll_RF"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls[@"nlDogAvia_RF"] as RowEdit).HasChanged || (FireEditor.RECI.MyControls[@"nDog_FSN"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls[@"nAll_FSN"] as RowEdit).HasChanged ||

                (FireEditor.RECI.MyControls[@"nAll_MSH"] as RowEdit).HasChanged || (FireEditor.RECI.MyControls[@"nAll_MO"] as RowEdit).HasChanged || (FireEditor.RECI.MyControls[@"nAll_pr"] as RowEdit).HasChanged ||
                (FireEditor.RECI.MyControls[@"nlDogASS_RF"] as RowEdit).HasChanged || (FireEditor.RECI.MyControls[@"nlDogCosm_RF"] as RowEdit).HasChanged || (FireEditor.RECI.MyControls[@"nlDogCosmZk_RF"] as RowEdit).HasChanged

)
            {

                decimal[] result;
                // Each condition starts false, so a rule counts as failed unless its check proves
                // it holds.
                bool condition1 = false;
                bool condition2 = false;
                bool condition3 = false;
             


                // The argument order fixes the indexes: 0 nOsmPl, 1 nAll_RF, 2 nlDogAll_RF, 3
                // nlDogAvia_RF, 4 nlDogASS_RF, 5 nDog_FSN, 6 nAll_MSH, 7 nAll_MO, 8 nAll_pr, 9
                // nAll_FSN, 10 nlDogCosm_RF, 11 nlDogCosmZk_RF. Reordering the arguments shifts
                // every check below.
                if (IsArrayOfNumbersOk(out result, (FireEditor.RECI.MyControls[@"nOsmPl"] as RowEdit).GetValue(), (FireEditor.RECI.MyControls[@"nAll_RF"] as RowEdit).GetValue(), (FireEditor.RECI.MyControls[@"nlDogAll_RF"] as RowEdit).GetValue(), 
                   (FireEditor.RECI.MyControls[@"nlDogAvia_RF"] as RowEdit).GetValue(), (FireEditor.RECI.MyControls[@"nlDogASS_RF"] as RowEdit).GetValue(), (FireEditor.RECI.MyControls[@"nDog_FSN"] as RowEdit).GetValue(), 
                   (FireEditor.RECI.MyControls[@"nAll_MSH"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls[@"nAll_MO"] as RowEdit).GetValue(), (FireEditor.RECI.MyControls[@"nAll_pr"] as RowEdit).GetValue(), (FireEditor.RECI.MyControls[@"nAll_FSN"] as RowEdit).GetValue(), (FireEditor.RECI.MyControls[@"nlDogCosm_RF"] as RowEdit).GetValue(),
                    (FireEditor.RECI.MyControls[@"nlDogCosmZk_RF"] as RowEdit).GetValue()))
                {

                    // Rule 1 is tested only when the conversion succeeds. For example, nOsmPl 10
                    // with nAll_RF 4 and nlDogAll_RF 6 gives 10 = 4 + 6, which holds.
                    if (result[0] == result[1] + result[2]) condition1 = true;
                }


                // Rule 2 requires nlDogAll_RF to equal the sum of its three parts. For example, 6
                // = 2 + 1 + 3 holds. Indexes 5 to 9 take part in no rule.
                if (result[2] == result[3] + result[4]+ result[10] ) condition2 = true;

                // Rule 3 requires nlDogCosm_RF to be at least nlDogCosmZk_RF. Equal values pass,
                // so 3 against 2 holds and 3 against 5 fails.
                if (result[10]  >= result[11] ) condition3 = true;



              
                Color Color1, Color2 = new Color(), Color3 = new Color(), Color4, ColorEmpty;
                 string strFizc1d;
                string strFizc3d;

                // The system Control color is the neutral background. Every checked caption is
                // reset to it first, so pink from a rule that now holds does not linger.
                ColorEmpty = ((Color.FromName("Control")));

                (FireEditor.RECI.MyControls[@"nlDogCosmZk_RF"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls[@"nlDogCosm_RF"] as RowEdit).FieldCaption.BackColor = ColorEmpty;
              
                (FireEditor.RECI.MyControls[@"nAll_FSN"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls[@"nlDogASS_RF"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls[@"nlDogCosm_RF"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls[@"nAll_pr"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls[@"nAll_MO"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls[@"nAll_MSH"] as RowEdit).FieldCaption.BackColor =
                (FireEditor.RECI.MyControls[@"nDog_FSN"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls[@"nlDogAvia_RF"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls[@"nlDogAll_RF"] as RowEdit).FieldCaption.BackColor = (FireEditor.RECI.MyControls[@"nAll_RF"] as RowEdit).FieldCaption.BackColor = Color2 =
                    (FireEditor.RECI.MyControls[@"nOsmPl"] as RowEdit).FieldCaption.BackColor = ColorEmpty;

                

                             
                // A passed rule maps to the neutral color and a failed one to LightPink. Usl is
                // called only on failure, so it always receives LightPink.
                Color1 = (condition1) ? Color.FromName("Control") : Color.LightPink;
                Color3 =  (condition2) ? Color.FromName("Control") : Color.LightPink;
                Color4 = (condition3) ? Color.FromName("Control") : Color.LightPink;



                // The groups overlap at nlDogAll_RF (rules 1 and 2) and nlDogCosm_RF (rules 2 and
                // 3). Such a caption stays pink while any rule that touches it fails.
                if (!condition1) Usl(1, Color1);




                if (!condition2) Usl(3, Color3);
                if (!condition3) Usl(4, Color4);




                // The message text is also its key in bw. It is added only when absent, so
                // repeated edits do not duplicate it, and it is removed once the rule holds.
                strFizc1d = "гр.1 = гр.2 + гр.3";
                if (!condition1 && !bw.Contains(strFizc1d)) bw.Add(strFizc1d);
                else if (condition1) bw.Remove(strFizc1d);
                // Errors_Change is called after each update to bw, so it sees the list in its
                // current state.
                Errors_Change();


               

                strFizc3d = "гр.3 = гр.4 + гр.5 + гр.6 ";
                if (!condition2 && !bw.Contains(strFizc3d)) bw.Add(strFizc3d);
                else if (condition2) bw.Remove(strFizc3d);
                Errors_Change();

               
                // strFizc3d is reused to hold the third rule's message.
                strFizc3d = "гр.6 ≥ гр.7 ";
                if (!condition3 && !bw.Contains(strFizc3d)) bw.Add(strFizc3d);
                else if (condition3) bw.Remove(strFizc3d);
                Errors_Change();
                
                Errors_Change();
           
                // Save is allowed only while bw holds no entry. For example, if only rule 3 fails,
                // bw has one message and the button stays disabled.
                SaveBtn.Enabled = ( bw.Count == 0);


            }
        }




    }
}
