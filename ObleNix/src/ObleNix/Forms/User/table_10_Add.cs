/*
 * Add and edit form for one record with a year, a territory and a set of numeric fields, with live
 * cross-field checks and a save that passes the values on as a Hashtable. The constructor runs the
 * setup handler directly: it makes every value nullable, marks three required captions blue and
 * subscribes five numeric controls to a shared validation handler. The validation handler checks
 * two rules on those five values, tints failing captions pink and keeps one message per broken
 * rule in bw. Save stays enabled only while bw is empty. OnSave clears bw, collects the id and
 * eleven field values, and hands them to SaveAndClose.
 */
using Common;
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ObleNix.Forms.User
{
    /// <summary>
    /// Форма добавления для таблицы таблица 10
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class table_10_Add : SellaBex_Add
    {
        /// <summary>
        /// Container disposed in Dispose when not null; nothing shown adds components to it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Конструктор класса для добавления
        /// </summary>
        /// <param name="EditState">Состояние грида SelectState - выбор, AddState - добавление, ChangeState - изменение</param>
        /// <param name="table_10">Форма, из которой вызывается форма добавления</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public table_10_Add(table_10 table_10, Interfaces.CommonEnums.RowEditorState EditState) :
            base(table_10, EditState)
        {
            // The handler is called directly, with FireEditor as sender and no event args, so
            // setup runs once during construction. It must follow the base constructor because it
            // reads FireEditor.RECI.
            FireEditor_OnEditorEndLoad(this.FireEditor, null);
        }

        /// <summary>
        /// Each name looked up here must resolve to a RowEdit. The 'as' cast gives null otherwise,
        /// and the member access that follows would then throw.
        /// </summary>
        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            // Every value is made nullable, so no field is enforced as required at this level.
            for (int i = 0; i < this.FireEditor.RECI.MyVals.Count; i++)
                this.FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;


            // All captions are first reset to the form's ForeColor, so only the three set below
            // stand out.
            for (int i = 0; i < this.FireEditor.RECI.ControlCollect.Count; i++)
            {
                this.FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = this.ForeColor;
            }

            //выделение обязательных цветом.
            (this.FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["ter"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["nVs"] as RowEdit).FieldCaption.ForeColor = Color.Blue;
            (this.FireEditor.RECI.MyControls["nVoda"] as RowEdit).OnValueChanged += new EventHandler(table_10_LogControl3);
            (this.FireEditor.RECI.MyControls["nRastv"] as RowEdit).OnValueChanged += new EventHandler(table_10_LogControl3);
            (this.FireEditor.RECI.MyControls["nNalet"] as RowEdit).OnValueChanged += new EventHandler(table_10_LogControl3);
            (this.FireEditor.RECI.MyControls["nObslKol"] as RowEdit).OnValueChanged += new EventHandler(table_10_LogControl3);
            (this.FireEditor.RECI.MyControls["nObslPl"] as RowEdit).OnValueChanged += new EventHandler(table_10_LogControl3);
        }

        /// <summary>
        /// Сохранить запись
        /// </summary>
        protected override void OnSave()
        {
            bw.Clear();
            Errors_Change();
        
            Hashtable SaveAddRow = new Hashtable();
            // Convert.ToString turns a null value into an empty string, so a null id and an empty
            // id both lead to a freshly generated id.
            if (string.IsNullOrEmpty(Convert.ToString(this.FireEditor.RECI.MyVals.ByName("id").Value)))
            {
                SaveAddRow["id"] = DataBaseSQLite.cGuid.Guid();
            }
            else
            {
              // An existing id is kept, so the record keeps the same key when it is edited.
              SaveAddRow["id"] = this.FireEditor.RECI.MyVals.ByName("id").Value.ToString();
            }
            // Each value comes from its control's GetValue. nSliv, nKrom and nOpor are saved but
            // take no part in the checks below.
            SaveAddRow["nYear"] = (this.FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue();
            SaveAddRow["ter"] = (this.FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue();
            SaveAddRow["nVs"] = (this.FireEditor.RECI.MyControls["nVs"] as RowEdit).GetValue();
            SaveAddRow["nNalet"] = (this.FireEditor.RECI.MyControls["nNalet"] as RowEdit).GetValue();
            SaveAddRow["nObslKol"] = (this.FireEditor.RECI.MyControls["nObslKol"] as RowEdit).GetValue();
            SaveAddRow["nObslPl"] = (this.FireEditor.RECI.MyControls["nObslPl"] as RowEdit).GetValue();
            SaveAddRow["nSliv"] = (this.FireEditor.RECI.MyControls["nSliv"] as RowEdit).GetValue();
            SaveAddRow["nVoda"] = (this.FireEditor.RECI.MyControls["nVoda"] as RowEdit).GetValue();
            SaveAddRow["nRastv"] = (this.FireEditor.RECI.MyControls["nRastv"] as RowEdit).GetValue();
            SaveAddRow["nKrom"] = (this.FireEditor.RECI.MyControls["nKrom"] as RowEdit).GetValue();
            SaveAddRow["nOpor"] = (this.FireEditor.RECI.MyControls["nOpor"] as RowEdit).GetValue();

            this.SaveAndClose(SaveAddRow); 
        }
        /// <summary>
        /// Shared handler for the value changes of nVoda, nRastv, nNalet, nObslKol and nObslPl.
        /// </summary>
        private void table_10_LogControl3(object sender, EventArgs e)
        {
            // The checks run only when at least one of the five controls reports HasChanged.
            if ((this.FireEditor.RECI.MyControls["nVoda"] as RowEdit).HasChanged ||
               (this.FireEditor.RECI.MyControls["nRastv"] as RowEdit).HasChanged ||                
               (this.FireEditor.RECI.MyControls["nNalet"] as RowEdit).HasChanged ||
               (this.FireEditor.RECI.MyControls["nObslKol"] as RowEdit).HasChanged ||
               (this.FireEditor.RECI.MyControls["nObslPl"] as RowEdit).HasChanged)
            {
                decimal[] x;
                bool bl_y = false, bl_z = false;
                // x takes the values in array order: x[0] nVoda, x[1] nRastv, x[2] nNalet, x[3]
                // nObslKol, x[4] nObslPl. The return value is ignored, and x[2] is not used in
                // either rule.
                IsArrayOfNumbersOk(out x, new object[]
                {
                    (this.FireEditor.RECI.MyControls["nVoda"] as RowEdit).GetValue(),
                    (this.FireEditor.RECI.MyControls["nRastv"] as RowEdit).GetValue(),
                    (this.FireEditor.RECI.MyControls["nNalet"] as RowEdit).GetValue(),
                    (this.FireEditor.RECI.MyControls["nObslKol"] as RowEdit).GetValue(),
                    (this.FireEditor.RECI.MyControls["nObslPl"] as RowEdit).GetValue()
                });


                // Rule one is nVoda >= nRastv. For example, 10 and 4 passes, while 3 and 4 fails.
                if (x[0] >= x[1])
                {
                    bl_y = true;
                }

                // Rule two is that nObslKol and nObslPl are both zero or both non-zero. For
                // example, 5 and 2 passes, and 0 and 0 passes, while 5 and 0 fails.
                if ((x[3] != 0 && x[4] != 0) || (x[3] == 0 && x[4] == 0))
                {
                    bl_z = true;
                }

               
              
                // All five captions are reset to the system Control colour before re-tinting, so a
                // rule that now passes loses its pink. nNalet always stays Control.
                Color RightBackColor, NoRightBackColor;
                (this.FireEditor.RECI.MyControls["nVoda"] as RowEdit).FieldCaption.BackColor = (this.FireEditor.RECI.MyControls["nRastv"] as RowEdit).FieldCaption.BackColor =
                (this.FireEditor.RECI.MyControls["nNalet"] as RowEdit).FieldCaption.BackColor = (this.FireEditor.RECI.MyControls["nObslKol"] as RowEdit).FieldCaption.BackColor =
                (this.FireEditor.RECI.MyControls["nObslPl"] as RowEdit).FieldCaption.BackColor = Color.FromName("Control");

                // Pink marks the captions of whichever rule fails: nVoda and nRastv for rule one,
                // nObslKol and nObslPl for rule two.
                RightBackColor = (bl_y == true) ? Color.FromName("Control") : Color.LightPink;
                NoRightBackColor = (bl_z == true) ? Color.FromName("Control") : Color.LightPink;

                (this.FireEditor.RECI.MyControls["nVoda"] as RowEdit).FieldCaption.BackColor =
                (this.FireEditor.RECI.MyControls["nRastv"] as RowEdit).FieldCaption.BackColor = RightBackColor;

                (this.FireEditor.RECI.MyControls["nObslKol"] as RowEdit).FieldCaption.BackColor =
                (this.FireEditor.RECI.MyControls["nObslPl"] as RowEdit).FieldCaption.BackColor = NoRightBackColor;


                // The message text itself is the key in bw. The Contains check keeps it from being
                // added twice, and passing the rule removes it.
                string bw_q = "гр.7 >= гр.8";
                if (!bl_y)
                {
                    if (!this.bw.Contains(bw_q))
                        this.bw.Add(bw_q);
                }
                else if (bl_y)
                {
                    this.bw.Remove(bw_q);
                }
                this.Errors_Change();


                // Same add-or-remove handling for the message of rule two.
                string by_w = "если гр.4 <> 0, то гр.5 <> 0  и наоборот";
                if (!bl_z)
                {
                    if (!this.bw.Contains(by_w))
                        this.bw.Add(by_w);
                }
                else if (bl_z)
                {
                    this.bw.Remove(by_w);
                }
                this.Errors_Change();
                // Any message left in bw, from either rule, keeps Save disabled.
                this.SaveBtn.Enabled = (this.bw.Count == 0);
                this.Errors_Change();
            }
        }

        /// <summary>
        /// Disposes the container when disposing explicitly, then lets the base form release its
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
        /// Designer hook with no body: all controls come from the base editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
    }
}
