/*
 * Shows running sums and averages of chosen grid columns in the header text of the
 * MyDataGridComplex that contains the grid. Operations are kept per grid alias in static tables,
 * loaded once from the "ini" XML document on the first AttachToGrid and rebuilt in that document
 * after each edit through the context-menu item that AttachToGrid adds. For each grid it caches
 * the enclosing complex and an array of totals parallel to the alias's operation list. A binding
 * Reset recomputes the totals from all rows, added rows are added on top, and disposing the grid
 * drops both caches. GridCalcOperation pairs a column name with its operation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Interfaces;
using System.Windows.Forms;
using System.Xml;

namespace Common.DataGrid
{
    public class MyDataGridColumnCalculator
    {
        public MyDataGridColumnCalculator()
        {
        }

        //структура насчёта для гридов
        private static HashTableTypedDouble<string, GridCalcOperationCollection> GridOperations = new HashTableTypedDouble<string, GridCalcOperationCollection>();
        //кэш не обязан знать о своих ошатках
        private static HashTableTypedDouble<MyDataGrid, MyDataGridComplex> GridToComplex = new HashTableTypedDouble<MyDataGrid, MyDataGridComplex>();
        //тоже не обязан
        private static HashTableTypedDouble<MyDataGrid, object[]> BuffValues = new HashTableTypedDouble<MyDataGrid, object[]>();
        //настройки загружены
        private static bool Loaded = false;

        /// <summary>
        /// прикрепления филдов по обсчету гридов
        /// </summary>
        public static void AttachToGrid(MyDataGrid grid)
        {
            // Loading happens once for the whole process; later grids reuse GridOperations.
            if (!Loaded)//если нет загрузки, то загрузим
                LoadFromXML();

            // The menu item is added only once per context menu; its Tag carries the grid so the
            // shared click handler knows which grid to edit.
            if (!grid.contextMenugrid.Items.ContainsKey("mnuCalcs"))
            {
                ToolStripMenuItem addBack = new ToolStripMenuItem("Вычисления сумм по столбцам...");
                addBack.Name = "mnuCalcs";
                addBack.Click += new EventHandler(menuItem_Click);
                grid.contextMenugrid.Items.Add(addBack);
                addBack.Tag = grid;
            }

            // A Reset binding triggers a full recount and added rows trigger an incremental one.
            grid.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(grid_DataBindingComplete);
            grid.RowsAdded += new DataGridViewRowsAddedEventHandler(grid_RowsAdded);
            grid.RowsRemoved += new DataGridViewRowsRemovedEventHandler(grid_RowsRemoved);
            grid.Disposed += new EventHandler(grid_Disposed);
        }


        /// <summary>
        /// Disposed grids are removed from both per-grid caches so the static tables stop holding
        /// them.
        /// </summary>
        private static void grid_Disposed(object sender, EventArgs e)
        {
            BuffValues.Remove(sender);
            GridToComplex.Remove(sender as MyDataGrid);
        }

        /// <summary>
        /// Opens the editor seeded with the alias's stored operations, stores the returned
        /// collection under the alias, saves all settings and recounts the affected grids.
        /// </summary>
        static void menuItem_Click(object sender, EventArgs e)
        {
            GridCalcEditorForm editor = new GridCalcEditorForm();
            editor.Values = GridOperations[ ((sender as ToolStripMenuItem).Tag as MyDataGrid).AliaseName ];
            editor.SetVals(((sender as ToolStripMenuItem).Tag as MyDataGrid).ValCollect);
            editor.ShowDialog();

            // The editor hands back a non-null Values even when the alias had none, so the alias
            // gets an entry after its first edit.
            GridOperations[ ((sender as ToolStripMenuItem).Tag as MyDataGrid).AliaseName ] = editor.Values;
            // Dropping the cached totals of every grid with this alias forces a fresh array,
            // because the operation list may now have a different length.
            string alias = ((sender as ToolStripMenuItem).Tag as MyDataGrid).AliaseName;
            List<MyDataGrid> sameAlias = new List<MyDataGrid>();
            // Matching grids are gathered into a list first so BuffValues is not changed while it
            // is being enumerated.
            foreach (System.Collections.DictionaryEntry ent in BuffValues)
                if (((MyDataGrid)ent.Key).AliaseName == alias)
                    sameAlias.Add((MyDataGrid)ent.Key);
            foreach (MyDataGrid g in sameAlias)
                BuffValues.Remove(g);
            BuffValues.Remove( (sender as ToolStripMenuItem).Tag as MyDataGrid);
            SaveToXML();
            // Other open grids with the same alias are recounted with a synthetic Reset so their
            // headers show the new operations too.
            foreach (MyDataGrid g in sameAlias)
                if (g != (sender as ToolStripMenuItem).Tag as MyDataGrid)
                    grid_DataBindingComplete(g, new DataGridViewBindingCompleteEventArgs(ListChangedType.Reset));
            //после изменений сразу будет вызван Paint
            grid_DataBindingComplete((sender as ToolStripMenuItem).Tag as MyDataGrid, new DataGridViewBindingCompleteEventArgs(ListChangedType.Reset));
        }

        private static void grid_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
        }

        private static void grid_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            Count(sender as MyDataGrid, e.RowIndex, e.RowCount);
        }

        private static void grid_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            if(e.ListChangedType == ListChangedType.Reset)
                Count(sender as MyDataGrid, -1, -1);
        }
        
        /// <summary>
        /// iRowCount of -1 means recount every row; otherwise rows iRowIndex through iRowIndex +
        /// iRowCount - 1 are added to the cached totals.
        /// </summary>
        private static void Count(MyDataGrid grid, int iRowIndex, int iRowCount)
        {
            // A null lookup means the grid has not been seen yet; the parent chain is then walked
            // up to the first MyDataGridComplex and the result remembered. A grid that is not
            // inside one gets no totals and no header text.
            MyDataGridComplex mcgComplex = GridToComplex[grid];

            if (mcgComplex == null)
            {
                Control ctrl = grid;
                while (!(ctrl is MyDataGridComplex) && ctrl != null)
                {
                    ctrl = ctrl.Parent;
                }
                if (ctrl != null)
                {
                    GridToComplex[grid] = ctrl as MyDataGridComplex;
                    mcgComplex = ctrl as MyDataGridComplex;
                }
                else return;
            }

            StringBuilder result = new StringBuilder();
            GridCalcOperationCollection opers = GridOperations[grid.AliaseName];
            
            // With no operations stored for the alias nothing is computed and the header text is
            // left as it was.
            if (opers != null)
            {
                int i = 0;
                object[] arr = null;
                //проверим, что же считать -> если нужно добавить новое или пересчитать полностью
                if (BuffValues[grid] != null)
                    arr = BuffValues[grid];
                else
                {
                    // A new array has one slot per operation, in collection order; sum and average
                    // slots start at decimal 0, and other slots stay null, which only the sum and
                    // average cases would ever read.
                    arr = new object[opers.Count];
                    foreach (GridCalcOperation o in opers)
                    {
                        switch (o.Operation)
                        {
                            case GridCalcOperationEnum.Summarize:
                            case GridCalcOperationEnum.Average:
                                arr[i] = (decimal)0;
                                break;
                            default:
                                break;
                        }
                        i++;
                    }
                    BuffValues[grid] = arr;
                }

                // A full recount zeroes the slots first, so repeated Reset events do not add onto
                // old totals.
                if (iRowCount == -1)
                {
                    //перенастроим контекст
                    i = 0;
                    foreach (GridCalcOperation o in opers)
                    {
                        switch (o.Operation)
                        {
                            case GridCalcOperationEnum.Summarize:
                            case GridCalcOperationEnum.Average:
                                arr[i] = (decimal)0;
                                break;
                            default:
                                break;
                        }
                        i++;
                    }
                    foreach (DataGridViewRow row in grid.Rows)
                    {
                        i = 0;
                        foreach (GridCalcOperation o in opers)
                        {
                            switch (o.Operation)
                            {
                                case GridCalcOperationEnum.Summarize:
                                case GridCalcOperationEnum.Average:
                                    decimal val = 0;
                                    // Convert.ToString turns null and DBNull into an empty string,
                                    // which TryParse rejects, so empty cells are skipped; parsing
                                    // follows the current culture.
                                    if (decimal.TryParse(Convert.ToString(row.Cells[o.ColumnName].Value), out val))
                                        arr[i] = (decimal)arr[i] + (decimal)val;
                                    break;
                                default:
                                    break;
                            }
                            i++;
                        }
                    }
                }
                else
                {
                    //прибавим значения
                    for (int j = iRowIndex; j < iRowIndex + iRowCount; j++ )
                    {
                        // Rows are read by index, so the range reported by RowsAdded must refer to
                        // rows present in the grid now.
                        DataGridViewRow row = grid.Rows[j];
                        i = 0;
                        foreach (GridCalcOperation o in opers)
                        {
                            switch (o.Operation)
                            {
                                case GridCalcOperationEnum.Summarize:
                                case GridCalcOperationEnum.Average:
                                    decimal val = 0;
                                    if (decimal.TryParse(Convert.ToString(row.Cells[o.ColumnName].Value), out val))
                                        arr[i] = (decimal)arr[i] + (decimal)val;
                                    break;
                                default:
                                    break;
                            }
                            i++;
                        }
                    }
                }

                //для каждого столбца составим дополнительный хидер
                result.Append("  ");
                i = 0;
                foreach (GridCalcOperation o in opers)
                {
                    switch (o.Operation)
                    {
                        case GridCalcOperationEnum.Summarize:
                            // Summarize shows the raw running total: values 10, 20 and 30 show 60.
                            result.Append("Сумма '" + grid.Columns[o.ColumnName].HeaderText + "' - " + ((decimal)arr[i]).ToString("N") + ", ");
                            break;
                        case GridCalcOperationEnum.Average:
                            // Average divides the same running total by the grid's current row
                            // count, so 60 over 3 rows shows 20; with no rows a fixed text is
                            // shown instead of dividing by zero.
                            result.Append((grid.Rows.Count > 0) ? "Среднее '" + grid.Columns[o.ColumnName].HeaderText + "' - " + ((decimal)arr[i] / (decimal)grid.Rows.Count).ToString("N") + ", " : "Среднее '" + grid.Columns[o.ColumnName].HeaderText + "' - неизвестно, ");
                            break;
                        default:
                            break;
                    }
                    i++;
                }
                // Each entry ends with ", " after a leading two spaces; cutting two characters
                // drops the last separator, and when no operation adds text the two leading spaces
                // are cut, leaving an empty header addition.
                result.Length -= 2;
                // The text goes into the complex's header and RefreshMainPanel redraws it.
                mcgComplex.AdditionalMainHeaderText = result.ToString();
                mcgComplex.RefreshMainPanel();
            }
        }

        /// <summary>
        /// Сохранения в XML
        /// </summary>
        private static void SaveToXML()
        {
            /*
         * <all>
         *   <ColumnCalc>
         *      <Aliase Name="">
         *          <Operation ColumnName="ID" OperationName="Summarize" />
         *      </Aliase>
         *   </ColumnCalc>
         * </all>
         */

            XmlDocument doc = XMLService.GetXML("ini");

            XmlNode gnColCalc = doc.SelectSingleNode("all/ColumnCalc");
            if (gnColCalc == null)
            {
                gnColCalc = doc.CreateNode(XmlNodeType.Element, "ColumnCalc", null);
                doc.SelectSingleNode("all").AppendChild(gnColCalc);
            }

            // Existing children are cleared and the node is rebuilt from the whole of
            // GridOperations, so the document mirrors the in-memory table.
            gnColCalc.RemoveAll();

            foreach (System.Collections.DictionaryEntry ent in GridOperations)
            {
                XmlNode gnAliase = doc.CreateNode(XmlNodeType.Element, "Aliase", null);
                XmlAttribute xaName = doc.CreateAttribute("Name");
                xaName.Value = ent.Key.ToString();
                gnAliase.Attributes.Append(xaName);
                gnColCalc.AppendChild(gnAliase);

                foreach (GridCalcOperation gco in (GridCalcOperationCollection)ent.Value)
                {
                    XmlNode gnOperation = doc.CreateNode(XmlNodeType.Element, "Operation", null);
                    xaName = doc.CreateAttribute("ColumnName");
                    xaName.Value = gco.ColumnName;
                    gnOperation.Attributes.Append(xaName);
                    xaName = doc.CreateAttribute("OperationName");
                    // The operation is stored by its enum name, which LoadFromXML parses back with
                    // Enum.Parse.
                    xaName.Value = gco.Operation.ToString();
                    gnOperation.Attributes.Append(xaName);
                    gnAliase.AppendChild(gnOperation);

                }
            }
        }

        /// <summary>
        /// Загрузка параметров из XMl
        /// </summary>
        private static void LoadFromXML()
        {
            // Loaded is set before reading, so a load that fails is not retried on the next
            // AttachToGrid.
            Loaded = true;
            XmlDocument doc = XMLService.GetXML("ini");

            XmlNode gnColCalc = doc.SelectSingleNode("all/ColumnCalc");
            // A missing ColumnCalc node is created empty under the all element, so a first run
            // loads no operations.
            if (gnColCalc == null)
            {
                gnColCalc = doc.CreateNode(XmlNodeType.Element, "ColumnCalc", null);
                doc.SelectSingleNode("all").AppendChild(gnColCalc);
            }

            foreach (XmlNode gnAliase in gnColCalc.ChildNodes)
            {
                GridCalcOperationCollection courColCol = new GridCalcOperationCollection();
                // Each Aliase element replaces any collection already stored under its Name; its
                // Operation children keep document order, which becomes the slot order of the
                // totals array.
                GridOperations[ gnAliase.Attributes["Name"].Value ] = courColCol;

                foreach (XmlNode gnOperation in gnAliase.ChildNodes)
                {
                    GridCalcOperation cco = new GridCalcOperation();
                    cco.ColumnName = gnOperation.Attributes["ColumnName"].Value;
                    cco.Operation = (GridCalcOperationEnum)Enum.Parse(typeof(GridCalcOperationEnum), gnOperation.Attributes["OperationName"].Value);

                    courColCol.Add(cco);
                }
            }
        }


    }

    /// <summary>
    /// Pairs a grid column name with the operation applied to it; instances are held per alias in a
    /// GridCalcOperationCollection.
    /// </summary>
    public class GridCalcOperation
    {
        public string ColumnName;
        public GridCalcOperationEnum Operation;
        public GridCalcOperation()
        {
        }
    }
}
