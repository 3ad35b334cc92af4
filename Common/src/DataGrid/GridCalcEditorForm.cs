/*
 * Lets the user pick, for each visible numeric column of a grid, whether its values are summed,
 * averaged or left alone, and turns the choices into a GridCalcOperationCollection. The caller
 * sets Values to the stored operations first, then calls SetVals with the grid's column
 * descriptions to build one combo row per eligible column, shows the dialog and reads Values
 * afterwards. On OK, OnFormClosing walks the editor's controls and adds, updates or removes
 * entries in Values by column name.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using Interfaces;

namespace Common.DataGrid
{
    /// <summary>
    /// Addition on column action
    /// </summary>
    public class GridCalcEditorForm : RowEditForm
    {
        /// <summary>
        /// Operations going into and out of the dialog, looked up by column name; null on entry
        /// means nothing was stored.
        /// </summary>
        public GridCalcOperationCollection Values;

            public GridCalcEditorForm()
                : base()
            {
                this.Size = new Size(331, 263);
                InitializeComponent();
                this.UseStandartSave = false;
                this.Text = "Настройка суммирования значений столбцов";
            }

            public void SetVals(MyValCollection Vals)
            {
                // Choice list shared by every combo row. OnFormClosing turns the chosen Mean back
                // into GridCalcOperationEnum with Enum.Parse, and SetVals reads a stored operation
                // with Convert.ToInt32, so these integers must equal the enum's numeric values.
                DataTable table = new DataTable();
                table.Columns.Add("Mean", typeof(int));
                table.Columns.Add("Display", typeof(string));

                table.Rows.Add(new object[] { 0, "(Нет операции)" });
                table.Rows.Add(new object[] { 1, "Суммирование" });
                table.Rows.Add(new object[] { 2, "Среднее значение" });

                MyValCollection TargetVal = new MyValCollection();
                for(int i = 0; i < Vals.Count; i++)
                {
                    MyVal val1 = Vals.ByIndex(i);
                    // Only columns whose Show is set and true and whose type is ctNumBox get a
                    // row, so other columns can never be given an operation here.
                    if (val1.Show != null && Convert.ToBoolean(val1.Show) && val1.ColumnType == MyColumnTypes.ctNumBox)
                    {
                        // The combo row reuses the column's Name, which OnFormClosing later uses
                        // as the key into Values.
                        MyVal val = new MyVal(MyColumnTypes.ctComboBox, val1.Name, val1.Caption, null);
                        // A column with a stored operation starts on that operation, otherwise on
                        // 0 (no operation). The editor is in the Update state, which starts a list on defVal.
                        if(Values != null && Values[val1.Name] != null)
                            val.defVal = Convert.ToInt32(Values[val1.Name].Operation);
                        else val.defVal = 0;
            		    val.ComboType = RowEditComboBoxType.ComboItems;
                        val.ItemsTable = table;
                        val.DisplayColumn = "Display";
                        val.MeanColumn = "Mean";
                        
                        TargetVal.AddMyVal(val);
                    }
                }

                MainEditor.Associate(TargetVal);

                this.SizeToEditor();
            }
            
            protected override void OnFormClosing(FormClosingEventArgs e)
            {
                base.OnFormClosing(e);

                // After the dialog closes, Values is never null, even when it came in empty.
                if (Values == null)
                    this.Values = new GridCalcOperationCollection();

                // Any other result, such as Cancel, leaves the entries in Values as they were.
                if (DialogResult == DialogResult.OK)
                {
                    foreach (RowEdit c in MainEditor.RECI.ControlCollect)
                    {
                        // An empty value or "0" counts as no operation; anything else, such as
                        // "2", is parsed into the enum.
                        string strOp = Convert.ToString(c.GetValue());
                        //если такое значение присутствует - то ищем его в списке
                        if (!string.IsNullOrEmpty(strOp) && strOp != "0")
                        {
                            // An existing entry is changed in place so it keeps its position;
                            // MyDataGridColumnCalculator keeps its totals in an array parallel to
                            // this collection.
                            if (Values[c.Name] != null)
                            {
                                Values[c.Name].Operation = (GridCalcOperationEnum)Enum.Parse(typeof(GridCalcOperationEnum), strOp);
                            }
                            else
                            {
                                GridCalcOperation oper = new GridCalcOperation();
                                oper.Operation = (GridCalcOperationEnum)Enum.Parse(typeof(GridCalcOperationEnum), strOp);
                                oper.ColumnName = c.Name;
                                Values.Add(oper);
                            }
                        }
                        else
                        {
                            //удалим элемент с данным значением
                            if (Values[c.Name] != null && Values[c.Name].Operation != GridCalcOperationEnum.NoAction)
                                Values.Remove(c.Name);
                        }
                    }
                }
            }

        private IContainer components;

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
            this.SuspendLayout();
            // 
            // GridCalcEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(316, 232);
            this.Name = "GridCalcEditorForm";
            this.Text = "GridCalcEditorForm";
            this.ResumeLayout(false);
        }
    }
}
