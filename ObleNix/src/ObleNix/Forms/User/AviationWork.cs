/*
 * Editor form for an airlines record on SellaBex_Add, with year, terId, markaId and airlinesName
 * required. The constructor runs the setup directly; the setup sets nullability and caption colors
 * and subscribes AviationWorkAirlinesLogicControl to value changes of every editor in Edits. On
 * save the four required values are checked for null; only if all are present are the id and nine
 * field values collected into a Hashtable for SaveAndClose, otherwise a critical message box is
 * shown.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Common;
using Common.Forms;
using Common.MsgBox;
using Interfaces;
using Interfaces.IMsgBox;
using DataBaseSQLite;

namespace ObleNix.Forms.User
{
    public partial class AviationWork : SellaBex_Add
    {
        public AviationWork(SimpleForm parentForm, CommonEnums.RowEditorState EditState)
            : base(parentForm, EditState)
        {
            // Called directly, so the setup runs once, right after the base constructor has built
            // FireEditor.
            FireEditor_OnEditorEndLoad(this.FireEditor, new EventArgs());
        }
        /// <summary>
        /// All values become nullable and all captions take the form's color before the four
        /// required fields are made non-nullable with blue captions; the reverse order would erase
        /// those marks.
        /// </summary>
        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
            {
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            }
            foreach (var item in FireEditor.RECI.ControlCollect)
            {
                item.FieldCaption.ForeColor = this.ForeColor;
            }
            FireEditor.RECI.MyVals.ByName("year").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("terId").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("markaId").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("airlinesName").IsNullable = false;


            // Each as cast is checked for null, so a control that is missing or not a RowEdit is
            // skipped instead of throwing.
            RowEdit c15 = FireEditor.RECI.MyControls["year"] as RowEdit;
            if (c15 != null) c15.FieldCaption.ForeColor = Color.Blue;

            RowEdit c23 = FireEditor.RECI.MyControls["terId"] as RowEdit;
            if (c23 != null) c23.FieldCaption.ForeColor = Color.Blue;

            RowEdit c50 = FireEditor.RECI.MyControls["markaId"] as RowEdit;
            if (c50 != null) c50.FieldCaption.ForeColor = Color.Blue;

            RowEdit c105 = FireEditor.RECI.MyControls["airlinesName"] as RowEdit;
            if (c105 != null) c105.FieldCaption.ForeColor = Color.Blue;

            // Edits comes from the base form; the Value of each entry has its value changes routed
            // to AviationWorkAirlinesLogicControl.
            foreach (var item in Edits)
            {
                item.Value.OnValueChanged += AviationWorkAirlinesLogicControl;
            }
        }
        protected override void OnSave()
        {
            bool t = this.AviationWorkAirlinesLogicControlOther();
            if (t)
            {
                Hashtable ht = new Hashtable();

                // A null or empty id marks a new record and gets a fresh GUID string; an existing
                // id is kept as the key.
                if (string.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
                {
                    ht["id"] = cGuid.Guid();
                }
                else
                {
                    ht["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                }

                ht["terId"] = (FireEditor.RECI.MyControls["terId"] as RowEdit).GetValue();
                ht["airlinesName"] = (FireEditor.RECI.MyControls["airlinesName"] as RowEdit).GetValue();
                ht["markaId"] = (FireEditor.RECI.MyControls["markaId"] as RowEdit).GetValue();
                ht["numberOfAircraft"] = (FireEditor.RECI.MyControls["numberOfAircraft"] as RowEdit).GetValue();
                ht["flightHourCost"] = (FireEditor.RECI.MyControls["flightHourCost"] as RowEdit).GetValue();
                ht["numberFlightHoursInContract"] = (FireEditor.RECI.MyControls["numberFlightHoursInContract"] as RowEdit).GetValue();
                ht["numberFlightHoursFact"] = (FireEditor.RECI.MyControls["numberFlightHoursFact"] as RowEdit).GetValue();
                ht["amountPaymentForActualFlights"] = (FireEditor.RECI.MyControls["amountPaymentForActualFlights"] as RowEdit).GetValue();
                ht["year"] = (FireEditor.RECI.MyControls["year"] as RowEdit).GetValue();
                                
                this.SaveAndClose(ht);
            }
            else
            {
                MsgBox.Show(this, "При добавлении\\изменении информации возникла ошибка: \"Не заполнены обязательные поля\"", MsgBoxType.Critical, MsgBoxBtns.Ok);
            }
        }

        private void AviationWorkAirlinesLogicControl(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Returns true only when all four required controls give non-null values; a non-null empty
        /// string still counts as filled.
        /// </summary>
        private bool AviationWorkAirlinesLogicControlOther()
        {
            bool temp = false;

            object v1 = (FireEditor.RECI.MyControls["year"] as RowEdit).GetValue();
            object v2 = (FireEditor.RECI.MyControls["terId"] as RowEdit).GetValue();
            object v3 = (FireEditor.RECI.MyControls["markaId"] as RowEdit).GetValue();
            object v4 = (FireEditor.RECI.MyControls["airlinesName"] as RowEdit).GetValue();
            if (v1 != null && v2 != null && v3 != null && v4 != null)
            {
                temp = true;
            }

            return temp;
        }
    }
}
