/*
 * Shows the avia_4 table in a grid, edits rows through modal Avia_4_Add dialogs and handles
 * deletion itself. For each selected row it counts rows with the same pri_kpri, ter, alo and nYear
 * in avia_5, avia_7 and avia_8. If any are found, it asks before deleting. It then journals the
 * row and deletes it. The grid is refilled once, after every selected row has been handled.
 */
using Common;
using Common.Filter;
using DataBaseSQLite;
using Interfaces;
using ObleNix.Forms.User;
using Sets;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using IMsgBox = Interfaces.IMsgBox;
using MsgBox = Common.MsgBox;

namespace ObleNix
{
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public partial class Avia_4 : Common.Forms.SimpleForm
    {
        public Avia_4()
        {
            InitializeComponent();

            Fires_cmplx.MainDataGrid.UpdateMechanism = MyDataGridRefreshMechanism.ExecFireEvent;

            Fires_cmplx.MainDataGrid.OnCustomAdd += MainDataGrid_OnCustomAdd;
            Fires_cmplx.MainDataGrid.OnCustomEdit += this.MainDataGrid_OnCustomEdit;
            // Deletion goes to MainDataGrid_OnCustomDelete, which queries the linked tables before
            // removing anything.
            Fires_cmplx.MainDataGrid.OnCustomDelete += MainDataGrid_OnCustomDelete;

            Fires_cmplx.MainDataGrid.contextMenugrid.Items["Copy"].Visible = false;
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["Paste"].Visible = false;
            Fires_cmplx.MainDataGrid.contextMenugrid.Items["toolStripSeparator4"].Visible = false;
        }


		private void MainDataGrid_OnCustomDelete(object sender, MyValCollection e)
        {
            // The index is passed on so CheckOtherFormsData can read the display cells and the id
            // of the same selected row. No refill happens inside the loop, so SelectedRows does
            // not change while the loop walks it.
            for (int i = 0; i < Fires_cmplx.MainDataGrid.SelectedRows.Count; i++)
            {
                CheckOtherFormsData(Fires_cmplx.MainDataGrid.SelectedRows[i].Cells["pri_kpri"].Value.ToString(),
                    Fires_cmplx.MainDataGrid.SelectedRows[i].Cells["ter"].Value.ToString(),
                    Fires_cmplx.MainDataGrid.SelectedRows[i].Cells["alo"].Value.ToString(),
                    Fires_cmplx.MainDataGrid.SelectedRows[i].Cells["nYear"].Value.ToString(), i);
            }

            // A single refill, on the complex control, covers every row deleted in the loop.
            Fires_cmplx.ExecFillQuery();

            Fires_cmplx.MainDataGrid.Focus();
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private DialogResult MainDataGrid_OnCustomAdd(object sender, MyValCollection e)
        {
            // Modal: the refill runs after the dialog closes, after a save or a cancel.
            new Avia_4_Add(this, CommonEnums.RowEditorState.Insert).ShowDialog(GlobSet.CMFC.TheForm);

            Fires_cmplx.MainDataGrid.ExecFillQuery();

            return DialogResult.OK;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void MainDataGrid_OnCustomEdit(object sender, MyValCollection e)
        {
            // The current row's id cell picks the record, so a current row must exist.
            Avia_4_Add editor = new Avia_4_Add(this, CommonEnums.RowEditorState.Edit)
            {
                Icon = Icon.FromHandle(Common.MediaResource.MediaResource.edit.GetHicon())
            };
            editor.FireEditor.RECI.EditAliase = "avia_4";
            editor.FireEditor.LoadValsByID(Fires_cmplx.MainDataGrid.CurrentRow.Cells["id"].Value.ToString());

            editor.FireEditor.RECI.EditState = CommonEnums.RowEditorState.Edit;

            editor.Text = Text;

            editor.ShowDialog(GlobSet.CMFC.TheForm);
            Fires_cmplx.MainDataGrid.ExecFillQuery();
        }

        private void Avia_4_Load(object sender, EventArgs e)
        {
            // A new filter storer is set before the first fill, which then runs with it.
            FilterParametersStorer = new FilterParameterStorer();
            Fires_cmplx.ExecFillQuery();

            Fires_cmplx.MainDataGrid.Focus();
        }

        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value fits inside the quoted literals built below,
            // e.g. a'b becomes a''b. Null passes through as null.
            return value == null ? null : value.Replace("'", "''");
        }

        private void CheckOtherFormsData(string Prinad, string Ter, string Alo, string Year, int SelectedRow)
        {
            // All four key values are escaped once and then used both in the count queries and in
            // the delete filter.
            Prinad = EscapeSql(Prinad);
            Ter = EscapeSql(Ter);
            Alo = EscapeSql(Alo);
            Year = EscapeSql(Year);

            string str;
            // Tables are checked in the order avia_5, avia_7, avia_8: the first pass adds 2 (5 to
            // 7), and the later passes add 1 (7 to 8).
            int AliaseNumber = 5;
            string OutPut = "";
            for(int i=0;i<3;i++)
            {
                // Counts rows in the linked table that share all four key values with the selected
                // avia_4 row.
                MyDataTable table = VDB.SQLExec( string.Format("select count(id)  from avia_{0} where pri_kpri = '{1}' and ter = '{2}' and alo='{3}' and nYear = '{4}'", AliaseNumber, Prinad, Ter, Alo, Year));

                // A form counts as linked only if the query returns rows and the converted value
                // is not zero.
                if (table.Count() != 0 && Convert.ToInt32(table.GC(0, 0)) != 0)
                {
                    // Names are joined with ", ", e.g. matches in avia_5 and avia_8 give "5-авиа,
                    // 8-авиа".
                    if (!string.IsNullOrEmpty(OutPut))
                    {
                        OutPut = OutPut + ", " + AliaseNumber.ToString() + "-авиа";
                    }
                    else
                    {
                        OutPut = OutPut + AliaseNumber.ToString() + "-авиа";
                    }
                    
                }

                if (i == 0)
                {
                    AliaseNumber = AliaseNumber + 2;
                }
                else
                {
                    ++AliaseNumber;
                }
            }

            
            if (OutPut.Length > 0)
            {
                string OutPutEnd;
                // A comma means more than one linked form, so the plural ending is chosen.
                // "7-авиа" alone gives "формой", and "5-авиа, 8-авиа" gives "формами".
                if (OutPut.IndexOf(',') < 0)
                {
                    OutPutEnd = "ой";
                }
                else 
                {
                    OutPutEnd = "ами";
                }

                // The prompt uses the _display cells of the same selected row, so it shows
                // readable values rather than raw keys.
                str = "Следующая запись формы 4-авиа связана с форм" + OutPutEnd + " " + OutPut + ": \n\n- субъект РФ: " + Fires_cmplx.MainDataGrid.SelectedRows[SelectedRow].Cells["ter_display"].Value.ToString() + ";\n- код лесофондодержателя: " + Fires_cmplx.MainDataGrid.SelectedRows[SelectedRow].Cells["pri_kpri_display"].Value.ToString() + ";\n- авиаотделение: " + Fires_cmplx.MainDataGrid.SelectedRows[SelectedRow].Cells["alo_display"].Value.ToString() + ".\n\nУдаление приведёт в некорректной работе и расчетам. Произвести удаление?";
                // Only Yes deletes. No leaves the row in place, and the loop moves on to the next
                // selected row.
                if (MsgBox.MsgBox.Show(this, str, IMsgBox.MsgBoxType.Question, IMsgBox.MsgBoxBtns.YesNo) == IMsgBox.MsgBoxResult.Yes)
                {
                    // The delete filter matches the four key values, not id, so every avia_4 row
                    // sharing them is removed, but only the selected row's id is journalled.
                    JournalRemoved(SelectedRow);
                    VDB.deleteWhere("avia_4", "pri_kpri = '" + Prinad + "' and ter = '" + Ter + "' and alo='" + Alo + "' and nYear = '" + Year + "'");
                }
            }
            else
            {
                // No linked rows were found, so the row is journalled and deleted without asking.
                JournalRemoved(SelectedRow);
                VDB.deleteWhere("avia_4", "pri_kpri = '" + Prinad + "' and ter = '" + Ter + "' and alo='" + Alo + "' and nYear = '" + Year + "'");
            }
        }

        /// <summary>
        /// Запись об удалении выделенной строки в журнал (до удаления: ключевые поля читаются из
        /// записи), в сессии работы с данными формы, как удаление в гриде.
        /// </summary>
        private void JournalRemoved(int SelectedRow)
        {
            string id = Fires_cmplx.MainDataGrid.SelectedRows[SelectedRow].Cells["id"].Value.ToString();
            // The record is logged as removed under the current log session, with its key values
            // encoded by LogSystem for avia_4.
            LogSystem.AddRec(LogAboutEditing.RemovedRecord, "avia_4", id, CurrentLogSession.SessionID, LogSystem.EncodeKeyValuesForLogStore("avia_4", id));
        }

        private void Avia_4_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // F1 opens the avia_4.htm topic of Help.chm.
            Help.ShowHelp(this, "Help.chm", "avia_4.htm");
        }
    }
}
