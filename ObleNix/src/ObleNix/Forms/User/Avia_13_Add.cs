/*
 * Editor form for one record with fields such as nYear, ter, alo and the works dates, built on
 * SellaBex_Add, which supplies FireEditor, the message list bw, SaveBtn and SaveAndClose. The
 * constructor runs the setup directly; the setup marks six required fields and attaches a year
 * range check to changes of nYear. Saving runs three checks in order: required fields are
 * non-null, the begin date is not after the end date, and the works period covers the min/max
 * dates in this record's avia_13_tech rows. Only if all three pass are the values put into a
 * Hashtable and handed to SaveAndClose, after VDB.begin is called with ReadUncommitted.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Common;
using Common.Forms;
using Common.MsgBox;
using Interfaces;
using Interfaces.IMsgBox;
using DataBaseSQLite;

namespace ObleNix.Forms.User
{

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class Avia_13_Add : SellaBex_Add
    {
        private System.ComponentModel.IContainer components = null;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public Avia_13_Add(Avia13Form avia_13, CommonEnums.RowEditorState EditState)
            : base(avia_13, EditState)
        {
            // The setup method is called directly rather than subscribed to an event, so it runs
            // once, right after the base constructor has built FireEditor and its controls.
            FireEditor_OnEditorEndLoad(this.FireEditor, new EventArgs());
        }

        /// <summary>
        /// Order matters here: every value is first made nullable and every caption reset to the
        /// form's color, then the six required fields are made non-nullable and given blue
        /// captions; doing the reset last would erase those marks.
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
            // These six non-nullable fields are the same six controls that Avia_13_LogControl1
            // checks for null on save.
            FireEditor.RECI.MyVals.ByName("nYear").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("pri_kpri").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("ter").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("alo").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("nTipPodr").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("cPodr").IsNullable = false;

            (FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["pri_kpri"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["ter"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["alo"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["nTipPodr"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["cPodr"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;

            (FireEditor.RECI.MyControls["nYear"] as RowEdit).OnValueChanged += Avia_13_LogControl3;
        }

        /// <summary>
        /// Clearing bw first means that after a save attempt bw holds only the message this attempt
        /// adds; it also drops any year-range message left by Avia_13_LogControl3. Errors_Change is
        /// called right after each change to bw, including this clear.
        /// </summary>
        protected override void OnSave()
        {
            bw.Clear();
            Errors_Change();
            // The checks are nested, so a failure stops the later ones and at most one of the
            // three problems is reported per attempt.
            if (Avia_13_LogControl1())
            {
                if (Avia_13_LogControl4())
                {
                    if (Avia_13_LogControl5())
                    {
                        Hashtable ht = new Hashtable();
                        // VDB.begin is reached only after all three checks pass, so a failed check
                        // never calls it.
                        VDB.begin(System.Data.IsolationLevel.ReadUncommitted);
                        // A null or empty id means a new record and a fresh GUID string becomes
                        // its key; otherwise the existing id is kept as the key.
                        if (string.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
                        {
                            ht["id"] = cGuid.Guid();
                        }
                        else
                        {
                            ht["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                        }

                        // Values are read from the controls, not from MyVals, so the hashtable
                        // holds what the user currently sees; each of the twelve field keys
                        // matches its control name.
                        ht["nYear"] = (FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue();
                        ht["pri_kpri"] = (FireEditor.RECI.MyControls["pri_kpri"] as RowEdit).GetValue();
                        ht["ter"] = (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue();
                        ht["alo"] = (FireEditor.RECI.MyControls["alo"] as RowEdit).GetValue();
                        ht["nTipPodr"] = (FireEditor.RECI.MyControls["nTipPodr"] as RowEdit).GetValue();
                        ht["cPodr"] = (FireEditor.RECI.MyControls["cPodr"] as RowEdit).GetValue();
                        ht["dtBegRab"] = (FireEditor.RECI.MyControls["dtBegRab"] as RowEdit).GetValue();
                        ht["dtEndRab"] = (FireEditor.RECI.MyControls["dtEndRab"] as RowEdit).GetValue();
                        ht["nZatr"] = (FireEditor.RECI.MyControls["nZatr"] as RowEdit).GetValue();
                        ht["cPrim"] = (FireEditor.RECI.MyControls["cPrim"] as RowEdit).GetValue();
                        ht["nKolPodr"] = (FireEditor.RECI.MyControls["nKolPodr"] as RowEdit).GetValue();
                        ht["nOb"] = (FireEditor.RECI.MyControls["nOb"] as RowEdit).GetValue();

                        this.SaveAndClose(ht);
                    }
                    else
                    {
                        string bwitem = "проверьте графы 4.2 и 4.3 на вхождение в диапазон между датами в графах 1.3 и 1.4";
                        // The Contains check keeps the same message from being added to bw twice.
                        if (!bw.Contains(bwitem))
                            bw.Add(bwitem);
                        Errors_Change();
                    }
                }
                else
                {
                    string bwItem = "гр.1.4 >= гр.1.3";
                    if (!bw.Contains(bwItem))
                        bw.Add(bwItem);
                    Errors_Change();
                }
            }
            else
            {
                // Missing required fields are reported in a modal critical message box, not
                // through bw.
                string message = "При добавлении\\изменении информации возникла ошибка: \"Не заполнены обязательные поля\"";
                MsgBox.Show(this, message, MsgBoxType.Critical, MsgBoxBtns.Ok);
            }
        }

        /// <summary>
        /// Only null counts as missing; a non-null value such as an empty string passes.
        /// </summary>
        private bool Avia_13_LogControl1()
        {
            bool tResult = true;

            object v1 = (FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue();
            object v2 = (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue();
            object v3 = (FireEditor.RECI.MyControls["alo"] as RowEdit).GetValue();
            object v4 = (FireEditor.RECI.MyControls["pri_kpri"] as RowEdit).GetValue();
            object v5 = (FireEditor.RECI.MyControls["nTipPodr"] as RowEdit).GetValue();
            object v6 = (FireEditor.RECI.MyControls["cPodr"] as RowEdit).GetValue();

            if (v1 == null || v2 == null || v3 == null || v4 == null || v5 == null || v6 == null)
            {
                tResult = false;
            }

            return tResult;
        }

        /// <summary>
        /// Valid years lie strictly between 1900 and 2079: 1901 and 2078 pass, 1900 and 2079 fail.
        /// A null value converts to 0 through Convert.ToInt32 and so fails. A failing year turns
        /// the caption light pink and adds the message to bw; a passing one restores the Control
        /// color and removes the message.
        /// </summary>
        private void Avia_13_LogControl3(object sender, EventArgs e)
        {
            //выполнить только, когда будет реальное изменение данных, а не изначальная установка
            if ((FireEditor.RECI.MyControls["nYear"] as RowEdit).HasChanged == true)
            {
                int year = 0;
                bool logicTrue = false;
                year = Convert.ToInt32((FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue());
                if (year > 1900 && year < 2079) logicTrue = true;
                System.Drawing.Color c = logicTrue ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                (FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.BackColor = c;
                //ошибки
                string bwItem = (" значение года должно быть больше 1900 и меньше 2079");
                if (!logicTrue && !bw.Contains(bwItem))
                    bw.Add(bwItem);
                else if (logicTrue)
                    bw.Remove(bwItem);
                // SaveBtn is enabled only when bw is empty, so any other message still in bw keeps
                // it disabled even after a valid year.
                SaveBtn.Enabled = bw.Count > 0 ? false : true;
                Errors_Change();
            }
        }

        /// <summary>
        /// Times are compared by ticks, so the time of day counts and equal values pass.
        /// Convert.ToDateTime turns a null value into DateTime.MinValue, so an empty begin date
        /// never fails, while an empty end date fails against any real begin date.
        /// </summary>
        private bool Avia_13_LogControl4()
        {
            bool tResult = true;
            DateTime tStart = Convert.ToDateTime((FireEditor.RECI.MyControls["dtBegRab"] as RowEdit).GetValue());
            DateTime tEnd = Convert.ToDateTime((FireEditor.RECI.MyControls["dtEndRab"] as RowEdit).GetValue());
            if (tStart.Ticks > tEnd.Ticks)
            {
                tResult = false;
            }
            return tResult;
        }

        //Должны ли дата начала и окончания техобслуживания входить в отрезок
        //начала и окончания работ технологической операции?
        private bool Avia_13_LogControl5()
        {
            // Runs only when the record has a non-null id; if no tech rows exist for it, the
            // grouped query returns no row and the check passes.
            bool rezult = true;
            
            if (FireEditor.RECI.MyVals.ByName("id").Value != null)
            {
                // Single quotes in the id are doubled before it is placed in the SQL text; the
                // query returns the earliest dtBegTech and the latest dtEndTech over all tech rows
                // of this record.
                MyDataTable tbTech = VDB.SQLExec("select min(dtBegTech) as techBegin, max(dtEndTech) as techEnd from avia_13_tech where id_main = '" + FireEditor.RECI.MyVals.ByName("id").Value.ToString().Replace("'", "''") + "' group by id_main");
                if (tbTech.Rows.Count != 0)
                {
                    DateTime tBeg = Convert.ToDateTime((FireEditor.RECI.MyControls["dtBegRab"] as RowEdit).GetValue());
                    DateTime tEnd = Convert.ToDateTime((FireEditor.RECI.MyControls["dtEndRab"] as RowEdit).GetValue());
                    // Each bound is tested on its own and only when its aggregate is not empty.
                    // Dates are compared by day only: for works from March 10 to March 20, tech
                    // dates within those days pass, but a tech row starting March 9 or ending
                    // March 21 fails.
                    if (!string.IsNullOrEmpty(tbTech.GC(0, "techBegin").ToString()))
                    {
                        DateTime tTechBeg = Convert.ToDateTime(tbTech.GC(0, "techBegin")).Date;
                        if (tTechBeg.Ticks < tBeg.Date.Ticks)
                        {
                            rezult = false;
                        }
                    }
                    if (!string.IsNullOrEmpty(tbTech.GC(0, "techEnd").ToString()))
                    {
                        DateTime tTechEnd = Convert.ToDateTime(tbTech.GC(0, "techEnd")).Date;
                        if (tTechEnd.Ticks > tEnd.Date.Ticks)
                        {
                            rezult = false;
                        }
                    }
                }
            }

            return rezult;
        }        

        /// <summary>
        /// Disposes components only when called with disposing true and the container exists, then
        /// lets the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }
    }
}
