/*
 * User control showing an audit report journal: a filter bar docked above a data grid that refills
 * whenever the filter changes. The constructor loads the grid's table alias and saved filter,
 * links the filter to the grid and runs the first fill. A custom cell-formatting handler rewrites
 * several columns for display. It turns the XML parameter column into a short name=value list,
 * adds a status icon column and shows durations as minutes and seconds.
 */
using System;
using System.Windows.Forms;
using System.Xml;

using Common.Filter;
using Common.Filter.filterBarComp;

namespace Common.Reporting
{
    public partial class AuditReportLog : UserControl
    {
        private filterBarComponent filterBarJournal;
        private MyDataGridComplex cmplxJournal;

        public AuditReportLog()
        {
            cmplxJournal = new MyDataGridComplex();
            cmplxJournal.AliaseName = @"CommonTables\AuditReportTables";
            cmplxJournal.MainDataGrid.OnCustomCellFormatting += new OnCellFormattingC(MainDataGrid_OnCustomCellFormatting);

            filterBarJournal = new filterBarComponent();
            filterBarJournal.BFC.LoadFilter(@"CommonFilters\AuditReportFilter", FilterTypes.TableFilter);
            cmplxJournal.MainDataGrid.FilterComponent = filterBarJournal.BFC;
            cmplxJournal.MainDataGrid.ExecFillQuery(true);

            this.Controls.Add(filterBarJournal);
            filterBarJournal.Dock = DockStyle.Top;
            filterBarJournal.Height = 54;

            this.Controls.Add(cmplxJournal);
            // WinForms docks controls from the back of the z-order forward, so bringing the grid
            // to the front lets its Fill dock take the space left below the Top-docked filter bar.
            cmplxJournal.BringToFront();
            cmplxJournal.Dock = DockStyle.Fill;
            cmplxJournal.Resize += new EventHandler(pnlJournal_Resize);

            filterBarJournal.BFC.FilterChanged += new FilterChangedDelegate(BFC_FilterChanged);
        }

        private void BFC_FilterChanged(object sender, FilterChangeSourceEnum FilterChangeSource, string WhereClause)
        {
            cmplxJournal.MainDataGrid.ExecFillQuery(true);
        }

        private void pnlJournal_Resize(object sender, EventArgs e)
        {
            filterBarJournal.MakeSize();
        }

        private void MainDataGrid_OnCustomCellFormatting(object sender, DataGridViewCellFormattingEventArgs e,
            DataGridViewCellCollection row, string ColumnName)
        {
            // Expected shape: root ReportNode whose first child is Parameters, each child of which
            // carries Name, DisplayedAs and DataType attributes. Only parameters with both a name
            // and a displayed value are listed, so two such parameters give "From=a, To=b"; any
            // other shape yields an empty cell.
            if (ColumnName == "xmlparameters" && e.Value != null)
            {
                string xmlText = e.Value.ToString();
                XmlDocument xmlDoc = new XmlDocument();
                string result = "";
                if (!string.IsNullOrEmpty(xmlText))
                {
                    xmlDoc.LoadXml(xmlText);
                    // ChildNodes[0] is the document's first node, so an XML declaration or comment
                    // before the root makes this test fail and leaves the cell empty.
                    if (xmlDoc.ChildNodes.Count > 0
                        && xmlDoc.ChildNodes[0].ChildNodes.Count > 0
                        && xmlDoc.ChildNodes[0].ChildNodes[0].Name == "Parameters"
                        && xmlDoc.ChildNodes[0].Name == "ReportNode")
                    {
                        foreach (XmlNode paramNode in xmlDoc.ChildNodes[0].ChildNodes[0].ChildNodes)
                        {
                            string paramName = "";
                            string displayedValue = "";
                            string dataType = "";
                            foreach (XmlAttribute attribute in paramNode.Attributes)
                            {
                                if (attribute.Name == "DisplayedAs")
                                    displayedValue = attribute.Value.ToString();
                                if (attribute.Name == "Name")
                                    paramName = attribute.Value.ToString();
                                if (attribute.Name == "DataType")
                                    dataType = attribute.Value.ToString();
                            }
                            // DateTime values longer than 8 characters lose their last 8, so a
                            // 19-character value keeps its first 11.
                            if (dataType == "System.DateTime" && displayedValue.Length > 8)
                                displayedValue = displayedValue.Substring(0, displayedValue.Length - 8);
                            if (!string.IsNullOrEmpty(paramName) && !string.IsNullOrEmpty(displayedValue))
                                result = result + paramName + "=" + displayedValue + ", ";
                        }
                    }
                }
                // Removes the trailing ", " left after the last pair.
                if (!string.IsNullOrEmpty(result))
                    result = result.Substring(0, result.Length - 2);
                e.Value = result;
                e.FormattingApplied = true;
            }

            // The status icon is set while the dDate cell is formatted. On first use an image
            // column named picture is added at display position 0. Each row then gets the success
            // icon only when lsuccess reads "True" and cerrorlog is empty, and the error icon
            // otherwise.
            if (ColumnName == "dDate")
            {
                if (!cmplxJournal.MainDataGrid.Columns.Contains("picture"))
                {
                    DataGridViewImageColumn pictureColumn = new DataGridViewImageColumn();
                    pictureColumn.Name = "picture";
                    pictureColumn.HeaderText = "";
                    pictureColumn.Width = 25;
                    pictureColumn.Visible = true;
                    pictureColumn.DisplayIndex = 0;
                    cmplxJournal.MainDataGrid.Columns.Add(pictureColumn);
                }
                if (row["lsuccess"].Value.ToString() == "True" && string.IsNullOrEmpty(row["cerrorlog"].Value.ToString()))
                    row["picture"].Value = Common.Properties.Resources.log_success_16;
                else
                    row["picture"].Value = Common.Properties.Resources.log_error_16;
            }

            if (ColumnName == "picture")
                e.FormattingApplied = true;

            // ntime is treated as whole seconds and turned into ticks by multiplying by
            // 10,000,000. Minutes are not wrapped into hours, so 125 shows "02:05" and 3725 shows
            // "62:05".
            if (ColumnName == "ntime" && e.Value != null && !string.IsNullOrEmpty(e.Value.ToString()))
            {
                TimeSpan duration = new TimeSpan(long.Parse(e.Value.ToString()) * 10000000L);
                e.Value = Math.Floor(duration.TotalMinutes).ToString("00") + ":" + duration.Seconds.ToString("00");
                e.FormattingApplied = true;
            }
        }
    }
}
