/*
 * Edits one avia_4 record on top of SellaBex_Add. At construction, every field is made optional
 * except four key fields (year, pri_kpri, ter, alo), whose captions are shown in blue. On save,
 * those four are checked first. The id and every field value are then copied from the named
 * RowEdit controls into a Hashtable, which SaveAndClose receives. Each field name used here must
 * match a field and control that the editor defines.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Common;
using Common.MsgBox;
using DataBaseSQLite;
using Interfaces;
using IMsgBox = Interfaces.IMsgBox;

namespace ObleNix.Forms.User
{
    /// <summary>
    /// Редактор записи формы 4-авиа (возникшие, обнаруженные и потушенные пожары по
    /// лесофондодержателю, субъекту и авиаотделению за год).
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class Avia_4_Add : SellaBex_Add
    {
        /// <summary>
        /// Components are disposed only if this field has been set.
        /// </summary>
        private IContainer components;

        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public Avia_4_Add(Avia_4 avia_4, CommonEnums.RowEditorState EditState)
            : base(avia_4, EditState)
        {
            // The setup handler is called directly, once, after the base constructor has built
            // FireEditor. Null event arguments are passed because the handler does not read them.
            FireEditor_OnEditorEndLoad(FireEditor, null);
        }

        /// <summary>
        /// Все поля необязательны, кроме года, лесофондодержателя, субъекта и авиаотделения
        /// (подписи синим).
        /// </summary>
        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            // Every field is reset to nullable, and every caption to the form's ForeColor, before
            // the required ones are marked. This keeps the required set exactly the four names
            // below.
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
                FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = ForeColor;
            foreach (var name in new[] { "nYear", "pri_kpri", "ter", "alo" })
            {
                // The lookups are by name, and the control must be a RowEdit or the cast throws.
                FireEditor.RECI.MyVals.ByName(name).IsNullable = false;
                ((RowEdit)FireEditor.RECI.MyControls[name]).FieldCaption.ForeColor = Color.Blue;
            }
        }

        protected override void OnSave()
        {
            // The check reads the controls rather than MyVals. If any of the four is null, the
            // error is shown and the editor stays open without saving.
            if (((RowEdit)FireEditor.RECI.MyControls["nYear"]).GetValue() == null
                || ((RowEdit)FireEditor.RECI.MyControls["pri_kpri"]).GetValue() == null
                || ((RowEdit)FireEditor.RECI.MyControls["ter"]).GetValue() == null
                || ((RowEdit)FireEditor.RECI.MyControls["alo"]).GetValue() == null)
            {
                MsgBox.Show(this, "При добавлении\\изменении информации возникла ошибка: \"Не заполнены обязательные поля\"",
                    IMsgBox.MsgBoxType.Error, IMsgBox.MsgBoxBtns.OK);
                return;
            }
            Hashtable ht = new Hashtable();
            // Convert.ToString turns a null id into an empty string. So both a missing id and an
            // empty id get a new value from cGuid.Guid(), while an existing record keeps its id.
            if (string.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
                ht["id"] = cGuid.Guid();
            else
                ht["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
            ht["nYear"] = ((RowEdit)FireEditor.RECI.MyControls["nYear"]).GetValue();
            ht["pri_kpri"] = ((RowEdit)FireEditor.RECI.MyControls["pri_kpri"]).GetValue();
            ht["ter"] = ((RowEdit)FireEditor.RECI.MyControls["ter"]).GetValue();
            ht["alo"] = ((RowEdit)FireEditor.RECI.MyControls["alo"]).GetValue();
            // Optional fields are copied exactly as GetValue returns them, null included.
            ht["nVoznKol"] = ((RowEdit)FireEditor.RECI.MyControls["nVoznKol"]).GetValue();
            ht["nVoznKolAss"] = ((RowEdit)FireEditor.RECI.MyControls["nVoznKolAss"]).GetValue();
            ht["nVoznPl"] = ((RowEdit)FireEditor.RECI.MyControls["nVoznPl"]).GetValue();
            ht["nVoznPlAss"] = ((RowEdit)FireEditor.RECI.MyControls["nVoznPlAss"]).GetValue();
            ht["nVoznPokr"] = ((RowEdit)FireEditor.RECI.MyControls["nVoznPokr"]).GetValue();
            ht["nVoznPokrAss"] = ((RowEdit)FireEditor.RECI.MyControls["nVoznPokrAss"]).GetValue();
            ht["nObnAv"] = ((RowEdit)FireEditor.RECI.MyControls["nObnAv"]).GetValue();
            ht["nObnAvAss"] = ((RowEdit)FireEditor.RECI.MyControls["nObnAvAss"]).GetValue();
            ht["nPotushKol"] = ((RowEdit)FireEditor.RECI.MyControls["nPotushKol"]).GetValue();
            ht["nPotushKolAss"] = ((RowEdit)FireEditor.RECI.MyControls["nPotushKolAss"]).GetValue();
            ht["nPotushPl"] = ((RowEdit)FireEditor.RECI.MyControls["nPotushPl"]).GetValue();
            ht["nPotushPlAss"] = ((RowEdit)FireEditor.RECI.MyControls["nPotushPlAss"]).GetValue();
            ht["nPotushPokr"] = ((RowEdit)FireEditor.RECI.MyControls["nPotushPokr"]).GetValue();
            ht["nPotushPokrAss"] = ((RowEdit)FireEditor.RECI.MyControls["nPotushPokrAss"]).GetValue();
            ht["nPdpsKol"] = ((RowEdit)FireEditor.RECI.MyControls["nPdpsKol"]).GetValue();
            ht["nPdpsKolAss"] = ((RowEdit)FireEditor.RECI.MyControls["nPdpsKolAss"]).GetValue();
            ht["nPdpsPl"] = ((RowEdit)FireEditor.RECI.MyControls["nPdpsPl"]).GetValue();
            ht["nPdpsPlAss"] = ((RowEdit)FireEditor.RECI.MyControls["nPdpsPlAss"]).GetValue();
            ht["nPoluch"] = ((RowEdit)FireEditor.RECI.MyControls["nPoluch"]).GetValue();
            ht["nPoluchAss"] = ((RowEdit)FireEditor.RECI.MyControls["nPoluchAss"]).GetValue();
            ht["nZatr"] = ((RowEdit)FireEditor.RECI.MyControls["nZatr"]).GetValue();
            ht["nZatrAss"] = ((RowEdit)FireEditor.RECI.MyControls["nZatrAss"]).GetValue();
            // SaveAndClose receives the id plus all 26 field values.
            SaveAndClose(ht);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
    }
}
