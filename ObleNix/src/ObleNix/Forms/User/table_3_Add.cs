/*
 * Edits a table_3 row. On construction, every value is made nullable except three required fields
 * (nYear, ter, nDolgSpec), whose captions are coloured blue, and a range check is hooked to the
 * nYear control. Each change to the year adds or removes an error message, and the save button is
 * enabled only while no messages remain. On save, the three required fields are checked for null;
 * if all are set, an id and twelve control values go into a Hashtable passed to SaveAndClose,
 * otherwise a warning box is shown.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Common;
using DataBaseSQLite;
using Interfaces;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Common.Forms;
using Common.MsgBox;

namespace ObleNix.Forms.User
{
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class table_3_Add : SellaBex_Add
    {
        private IContainer components;
        /// <summary>
        /// Messages from year validation; Contains checks keep each message at most once, and an
        /// empty list is what enables the save button.
        /// </summary>
        StringCollection ErrorList = new StringCollection();
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public table_3_Add(table_3 table_3, CommonEnums.RowEditorState EditState)
             : base(table_3, EditState)
        {
            // The handler is called directly once, after the base constructor has set up
            // FireEditor, rather than being subscribed; it ignores both arguments, so null is
            // fine.
            FireEditor_OnEditorEndLoad(FireEditor, null);
        }

        void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            // Everything is reset to nullable first so the three non-nullable settings below take
            // precedence; swapping the order would undo them.
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
            {
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            }

            // Each caption gets the form's fore colour before the required captions are
            // overwritten with blue.
            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
            {
                (FireEditor.RECI.ControlCollect[i].FieldCaption as System.Windows.Forms.Control).ForeColor = this.ForeColor;
            }

            // Only nYear also gets a value-change handler; ter and nDolgSpec are checked just for
            // null at save time.
            FireEditor.RECI.MyVals.ByName("nYear").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("ter").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("nDolgSpec").IsNullable = false;
            ((FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption as System.Windows.Forms.Control).ForeColor = System.Drawing.Color.Blue;
            ((FireEditor.RECI.MyControls["ter"] as RowEdit).FieldCaption as System.Windows.Forms.Control).ForeColor = System.Drawing.Color.Blue;
            ((FireEditor.RECI.MyControls["nDolgSpec"] as RowEdit).FieldCaption as System.Windows.Forms.Control).ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["nYear"] as RowEdit).OnValueChanged += new EventHandler(table_3_LogControl1);
        }

        protected override void OnSave()
        {
            // Only nulls block the save here; an out-of-range year is blocked instead by the save
            // button being disabled.
            if (table_3_LogControl2())
            {
                var hashtable = new Hashtable();
                // Convert.ToString turns a null value into an empty string, so both a null and an
                // empty id get a new value from cGuid.Guid().
                if (string.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
                    hashtable["id"] = cGuid.Guid();
                else
                    hashtable["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                // Values are read from the edit controls with GetValue, not from MyVals, so they
                // reflect what is currently entered.
                hashtable["nYear"] = (FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue();
                hashtable["ter"] = (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue();
                hashtable["nDolgSpec"] = (FireEditor.RECI.MyControls["nDolgSpec"] as RowEdit).GetValue();
                hashtable["nKadrPlan"] = (FireEditor.RECI.MyControls["nKadrPlan"] as RowEdit).GetValue();
                hashtable["nKadrFact"] = (FireEditor.RECI.MyControls["nKadrFact"] as RowEdit).GetValue();
                hashtable["nKadrPotr"] = (FireEditor.RECI.MyControls["nKadrPotr"] as RowEdit).GetValue();
                hashtable["nKvalPlan"] = (FireEditor.RECI.MyControls["nKvalPlan"] as RowEdit).GetValue();
                hashtable["nKvalFact"] = (FireEditor.RECI.MyControls["nKvalFact"] as RowEdit).GetValue();
                hashtable["nKvalPotr"] = (FireEditor.RECI.MyControls["nKvalPotr"] as RowEdit).GetValue();
                hashtable["nDopPlan"] = (FireEditor.RECI.MyControls["nDopPlan"] as RowEdit).GetValue();
                hashtable["nDopFact"] = (FireEditor.RECI.MyControls["nDopFact"] as RowEdit).GetValue();
                hashtable["nDopPotr"] = (FireEditor.RECI.MyControls["nDopPotr"] as RowEdit).GetValue();
                SaveAndClose(hashtable);
            }
            else
            {
                // The form stays open after this OK-only warning, so the user can fill the missing
                // fields and save again.
                string strError = @"При добавлении\изменении информации возникла ошибка: ""Не заполнены обязательные поля""";
                MsgBox.Show(this, strError, Interfaces.IMsgBox.MsgBoxType.Warning, Interfaces.IMsgBox.MsgBoxBtns.OK);
            }
        }

        private void table_3_LogControl1(object sender, EventArgs e)
        {
            // Skips the check when the nYear control reports no change.
            if ((FireEditor.RECI.MyControls["nYear"] as RowEdit).HasChanged)
            {
                int year = 0;
                bool isValid = false;
                // Convert.ToInt32 turns a null value into 0, which then fails the range test.
                year = Convert.ToInt32((FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue());
                // Both bounds are exclusive: 1901 through 2078 pass, while 1900 and 2079 fail.
                if (year > 1900 && year < 2079)
                {
                    isValid = true;
                }
                // A valid year restores the system Control colour on the caption; an invalid one
                // turns it light pink.
                Color colr = isValid ? Color.FromName("Control") : Color.LightPink;
                ((FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption as System.Windows.Forms.Control).BackColor = colr;
                string strError = " значение года должно быть больше 1900 и меньше 2079";
                // When the year is valid, the message is removed; if it was never added, the list
                // is unchanged.
                if (!isValid && !ErrorList.Contains(strError)) ErrorList.Add(strError);
                else if (isValid) ErrorList.Remove(strError);
                // The button state is set from the list before Errors_Change is called.
                SaveBtn.Enabled = ErrorList.Count == 0;
                Errors_Change();
            }
        }

        private bool table_3_LogControl2()
        {
            bool isFilled = true;
            // Only null counts as missing; any non-null value, even an empty string, passes.
            if ((FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue() == null
                    || (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue() == null
                    || (FireEditor.RECI.MyControls["nDolgSpec"] as RowEdit).GetValue() == null)
            {
                isFilled = false;
            }
            return isFilled;
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose call, and then the base class
            // cleans up.
            if (disposing && (components != null))
            {
                components.Dispose();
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
