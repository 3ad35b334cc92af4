/*
 * A data-entry form built on SellaBex_Add that saves one record keyed by Year, TerId and MarkaId,
 * plus several count and hours fields. The constructor runs FireEditor_OnEditorEndLoad, which
 * marks those three fields required with blue captions and subscribes table_7_LogControl1 to every
 * edit's value-changed event. OnSave proceeds only when table_7_LogControl2 finds all three
 * present. It then copies the control values into a Hashtable and hands it to SaveAndClose;
 * otherwise it shows an error box.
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
    using IMsgBox = Interfaces.IMsgBox;

    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public partial class table_7_2012_Add : SellaBex_Add
    {
        /// <summary>
        /// Form for aircraft counts and flight hours by territory and aircraft model; it only
        /// requires Year, TerId and MarkaId to be present before saving.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Saving is gated only on the three key fields; none of the count or hours values are
        /// checked here.
        /// </summary>
        protected override void OnSave()
        {
           
            #region Сохранение

            if (table_7_LogControl2())
            {
                Hashtable dicrow = new Hashtable();
                // A null or empty id gets a new value from cGuid.Guid(); an id that is already set
                // is reused in its string form.
                if (string.IsNullOrEmpty(Convert.ToString(this.FireEditor.RECI.MyVals.ByName("id").Value)))
                { dicrow["id"] = DataBaseSQLite.cGuid.Guid(); }
                else
                { dicrow["id"] = this.FireEditor.RECI.MyVals.ByName("id").Value.ToString(); }

                // Values are copied straight from the controls under keys equal to the control
                // names. A missing control would make the as-cast null and the GetValue call
                // throw.
                dicrow["Year"] = (this.FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue();
                dicrow["TerId"] = (this.FireEditor.RECI.MyControls["TerId"] as RowEdit).GetValue();
                dicrow["MarkaId"] = (this.FireEditor.RECI.MyControls["MarkaId"] as RowEdit).GetValue();
                dicrow["VsTotalCount"] = (this.FireEditor.RECI.MyControls["VsTotalCount"] as RowEdit).GetValue();
                dicrow["VsOkayToAprilCount"] = (this.FireEditor.RECI.MyControls["VsOkayToAprilCount"] as RowEdit).GetValue();
                dicrow["VsUsedCount"] = (this.FireEditor.RECI.MyControls["VsUsedCount"] as RowEdit).GetValue();
                dicrow["HoursTotal"] = (this.FireEditor.RECI.MyControls["HoursTotal"] as RowEdit).GetValue();
                dicrow["HoursPatrol"] = (this.FireEditor.RECI.MyControls["HoursPatrol"] as RowEdit).GetValue();
                dicrow["HoursFireFight"] = (this.FireEditor.RECI.MyControls["HoursFireFight"] as RowEdit).GetValue();
                dicrow["HoursOther"] = (this.FireEditor.RECI.MyControls["HoursOther"] as RowEdit).GetValue();
                dicrow["VsOkayToOctoberCount"] = (this.FireEditor.RECI.MyControls["VsOkayToOctoberCount"] as RowEdit).GetValue();

                

                // Reached only when Year, TerId and MarkaId all returned non-null values.
                SaveAndClose(dicrow);
            }
            else
            {
                // SaveAndClose is skipped, and an error box reports that required fields are not
                // filled.
                MsgBox.Show(this, string.Format("{0}{1}", "При добавлении\\изменении информации возникла ошибка: ", "\"Не заполнены обязательные поля\""), IMsgBox.MsgBoxType.Error);
            }

            #endregion
        }

        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public table_7_2012_Add(SimpleForm parentForm, CommonEnums.RowEditorState EditState)
            : base(parentForm, EditState)
        {
            // Called directly, once, after the base constructor instead of being triggered by an
            // editor event.
            FireEditor_OnEditorEndLoad(this.FireEditor, null);
        }

        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            // Everything is made nullable, then Year, TerId and MarkaId are set back to required.
            // Save itself checks Year, TerId and MarkaId.
            for (int i = 0; i < this.FireEditor.RECI.MyVals.Count; i++)
            { this.FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true; }

            // Resetting every caption to the form's foreground colour first leaves only the three
            // required captions blue.
            for (int Z0Count = 0; Z0Count < this.FireEditor.RECI.ControlCollect.Count; Z0Count++)
            { this.FireEditor.RECI.ControlCollect[Z0Count].FieldCaption.ForeColor = this.ForeColor; }

            this.FireEditor.RECI.MyVals.ByName("Year").IsNullable = false;
            this.FireEditor.RECI.MyVals.ByName("TerId").IsNullable = false;
            this.FireEditor.RECI.MyVals.ByName("MarkaId").IsNullable = false;

            (this.FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["TerId"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["MarkaId"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            


            //Обработчик событий для Check Control
            foreach (KeyValuePair<string, RowEdit> curEdit in Edits)
            { curEdit.Value.OnValueChanged += this.table_7_LogControl1; }
        }

        /// <summary>
        /// True only when all three controls return non-null; an empty string from a control would
        /// still pass.
        /// </summary>
        private bool table_7_LogControl2()
        {
            return ((this.FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue() != null
                && (this.FireEditor.RECI.MyControls["TerId"] as RowEdit).GetValue() != null
                && (this.FireEditor.RECI.MyControls["MarkaId"] as RowEdit).GetValue() != null);
        }


        protected override void Dispose(bool disposing)
        {
            // Disposes components only on explicit disposal and only when it has been assigned,
            // then always defers to the base form.
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }
    }
}
