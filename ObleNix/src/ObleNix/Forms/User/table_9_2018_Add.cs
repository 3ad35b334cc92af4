/*
 * Add/edit form for a record with the fields Year, TerId, Name, TypePlate, TypeVs and Planed,
 * built on SellaBex_Add. The constructor runs the setup handler directly. That handler makes every
 * value optional, then marks five fields as required and gives them blue captions, and hooks a
 * year check to every editor's value change. The year check tints the Year caption, adds or
 * removes its message in bw, and enables the save button only while bw is empty. OnSave confirms
 * that the five required values are present, reuses or creates an id, and passes all collected
 * values to SaveAndClose.
 */
#define CODE_ANALYSIS

using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Common;
using Common.MsgBox;
using DataBaseSQLite;
using ObleNix.Properties;
using Interfaces;
using IMsgBox = Interfaces.IMsgBox;

namespace ObleNix.Forms.User
{
    // ReSharper disable once InconsistentNaming
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class table_9_2018_Add : SellaBex_Add
    {
        private System.ComponentModel.IContainer components;

        public table_9_2018_Add(Common.Forms.SimpleForm parentForm, CommonEnums.RowEditorState EditState)
            : base(parentForm, EditState)
        {

            // The handler is called directly, with FireEditor as sender and no event args, so the
            // field setup runs once during construction, after the base constructor has built
            // FireEditor and its controls.
            FireEditor_OnEditorEndLoad(FireEditor, null);
        }

        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            // Every value is first reset to nullable and every caption to the form's fore color,
            // so only the fields named below end up required and highlighted.
            for (var i = 0; i < FireEditor.RECI.MyVals.Count; i++)
            {
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            }
            for (var i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
            {
                FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = ForeColor;
            }
            // These names must match entries in MyVals and MyControls, because ByName and the
            // as-casts below have no fallback.
            FireEditor.RECI.MyVals.ByName("Year").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("TerId").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("Name").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("TypePlate").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("TypeVs").IsNullable = false;

            ((FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption).ForeColor = Color.Blue;
            ((FireEditor.RECI.MyControls["TerId"] as RowEdit).FieldCaption).ForeColor = Color.Blue;
            ((FireEditor.RECI.MyControls["Name"] as RowEdit).FieldCaption).ForeColor = Color.Blue;
            ((FireEditor.RECI.MyControls["TypePlate"] as RowEdit).FieldCaption).ForeColor = Color.Blue;
            ((FireEditor.RECI.MyControls["TypeVs"] as RowEdit).FieldCaption).ForeColor = Color.Blue;


            // Every editor gets the same handler, so a change to any field re-runs the year check,
            // which acts only while Year reports HasChanged.
            foreach (var edit in Edits)
            {
                edit.Value.OnValueChanged += table_9_2018_LogControl1;
            }
        }

        protected override void OnSave()
        {
            // The required check reads the current control values, not the IsNullable flags set
            // during setup.
            if (table_9_2018_LogControl2())
            {
                var parameters = new System.Collections.Hashtable();

                // Convert.ToString turns a null id into an empty string, so a null or empty id
                // both get a new value from cGuid.Guid(), while an existing record keeps its id as
                // a string.
                if (string.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
                {
                    parameters["id"] = cGuid.Guid();
                }
                else
                    parameters["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();

                parameters["Year"] = (FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue();
                parameters["TerId"] = (FireEditor.RECI.MyControls["TerId"] as RowEdit).GetValue();
                parameters["Name"] = (FireEditor.RECI.MyControls["Name"] as RowEdit).GetValue();
                parameters["TypePlate"] = (FireEditor.RECI.MyControls["TypePlate"] as RowEdit).GetValue();
                parameters["TypeVs"] = (FireEditor.RECI.MyControls["TypeVs"] as RowEdit).GetValue();
                // Planed is optional and is sent even when its value is null.
                parameters["Planed"] = (FireEditor.RECI.MyControls["Planed"] as RowEdit).GetValue();

                SaveAndClose(parameters);
            }
            else
                MsgBox.Show(this, "При добавлении\\изменении информации возникла ошибка: \"Не заполнены обязательные поля\"", IMsgBox.MsgBoxType.Error);
        }


        //Год 1900 - 2079
        private void table_9_2018_LogControl1(object sender, EventArgs e)
        {

            if (Edits["Year"].HasChanged)
            {
                bool goodY = false;
                // A null value converts to 0 and fails the range test. The bounds are exclusive,
                // so 1901 to 2078 pass, while 1900 or 2079 turn the caption pink.
                int year = Convert.ToInt32((FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue());
                if (year > 1900 && year < 2079)
                {
                    goodY = true;
                }

                Color c;
                c = goodY ? Color.FromName("Control") : Color.LightPink;
                (FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.BackColor = c;
                // The Contains test keeps the message from being added again when further edits
                // fire while the year stays invalid, and a valid year removes it.
                if (!goodY && !bw.Contains(" значение года должно быть больше 1900 и меньше 2079"))
                {
                    bw.Add(" значение года должно быть больше 1900 и меньше 2079");
                }
                else if (goodY)
                {
                    bw.Remove(" значение года должно быть больше 1900 и меньше 2079");
                }

                // Save is enabled only when bw is empty, so a corrected year re-enables it only if
                // no other entry remains. Errors_Change runs after that state is updated.
                SaveBtn.Enabled = (bw.Count == 0);
                Errors_Change();
            }
        }


        private bool table_9_2018_LogControl2()
        {
            // The && chain stops at the first null value. Only null is rejected, so any non-null
            // value counts as filled.
            return (FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue() != null &&
                (FireEditor.RECI.MyControls["TerId"] as RowEdit).GetValue() != null &&
                (FireEditor.RECI.MyControls["Name"] as RowEdit).GetValue() != null &&
                (FireEditor.RECI.MyControls["TypePlate"] as RowEdit).GetValue() != null &&
                (FireEditor.RECI.MyControls["TypeVs"] as RowEdit).GetValue() != null;
        }


        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here, and only when disposing is true. The
            // base class handles the rest.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Text = "table_9_2018_Add";
        }
    }
}
