/*
 * Builds an editable grid form for the stored history of one setting. The constructor adds a
 * ToolBox.DMLBox that controls the grid, and gives the grid the setting's key, type and alias. It
 * then rewrites the grid's fill query, wires the edit and delete handlers, and loads the data. New
 * rows get their CNAME preset to the key. A delete runs a direct SQL delete against _Settings,
 * unless only one row would be left.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Common
{
    public class TypeSetHistoryEditForm : Common.Forms.SimpleGridForm
    {
        private System.ComponentModel.IContainer components;


        public TypeSetHistoryEditForm(string AliaseName, string ReqKey,MyColumnTypes ReqType, string PropName)
        {
            InitializeComponent();
            ToolBox.DMLBox dl = new ToolBox.DMLBox();
            dl.Parent = this;
            // SendToBack puts the box first in the docking order, so it takes the top edge before
            // the other docked controls.
            dl.SendToBack();
            dl.Dock = DockStyle.Top;
            dl.Visible = true;
            dl.ControlledDataGrid = this.myDataGridComplex1.MainDataGrid;
            dl.ControlledDataGrid.ReadOnlyGrid = false;

            this.DoLoadSL = true;
            this.myDataGridComplex1.MainDataGrid.ReqKey = ReqKey;
            this.myDataGridComplex1.MainDataGrid.ReqType = ReqType;

            this.myDataGridComplex1.MainDataGrid.AliaseName = AliaseName;
            this.myDataGridComplex1.MainDataGrid.TheEditNature = EditNature.TypeSetNature;

            string qr = this.myDataGridComplex1.MainDataGrid.MyFillQurey;
            // The query is rewritten only when the grid already has one. Each * is replaced by the
            // four columns the form uses.
            if (!string.IsNullOrEmpty(qr))
            {
                qr = qr.Replace("*", "set_id, cName, cValue, cValueType");
                if (ReqType == MyColumnTypes.ctDateBox)
                {
                    // The word-boundary match casts cValue but leaves cValueType alone. Each
                    // lowercase "where " also gains a filter that keeps only rows whose value
                    // parses as a date.
                    qr = Regex.Replace(qr, @"\bcValue\b", "cast( cValue as datetime) as cValue");
                    qr = qr.Replace("where ", "where IsDate(cValue) = 1 and ");
                }

                // Lowercasing the query lets the getsetting[reqkey] placeholder match in any case.
                // It becomes the key as a quoted literal with quotes doubled, so a'b gives 'a''b',
                // and a null key gives ''.
                qr = qr.ToLower().Replace("getsetting[reqkey]", "'" + (ReqKey ?? string.Empty).Replace("'", "''") + "'");
                this.myDataGridComplex1.MainDataGrid.MyFillQurey = qr;
            }

            this.myDataGridComplex1.MainDataGrid.OnBeforeEditFormShowed += MainDataGrid_OnBeforeEditFormShowed;
            this.myDataGridComplex1.MainDataGrid.OnCustomDelete += MainDataGrid_OnCustomDelete;
            this.Icon = System.Drawing.Icon.FromHandle(MediaResource.MediaResource.ball_green.GetHicon());
            this.ShowIcon = true;
            // Loading comes last so it uses the rewritten query and the attached handlers.
            this.DoLoad(false);
            this.myDataGridComplex1.MainDataGrid.Caption = PropName;
            this.Text = "Динамика (" + PropName + ")";
            this.StartPosition = FormStartPosition.CenterParent;
        }
        void MainDataGrid_OnCustomDelete(object sender, MyValCollection e)
        {
            // A delete needs at least two rows, so the setting keeps one history entry. The row is
            // matched by set_id and cName, and the grid is then refilled to show the result.
            if(this.myDataGridComplex1.MainDataGrid.Rows.Count > 1)
            {
                DataBaseSQLite.VDB
                    .SQLExec("delete from _Settings where set_id='" + e.ByName("set_id").Value.ToString().Replace("'", "''") + "' and cName='" + e.ByName("cName").Value.ToString().Replace("'", "''") + "'");
                this.myDataGridComplex1.MainDataGrid.ExecFillQuery(true);
            }
            else
                Common.MsgBox.MsgBox.Show(Sets.GlobSet._CMFC.TheForm, 
                    "Удаление последней записи не возможно! \n\n В динамике параметра \n\"" + this.myDataGridComplex1.MainDataGrid.Caption +
                    "\"\n должна присутствовать как минимум одна запись!");
        }

        void MainDataGrid_OnBeforeEditFormShowed(RowEditForm editForm)
        {
            // Before the edit form opens, its CNAME value is tied to this setting's key, with
            // systemValue cleared first.
            MyVal mv = editForm.MainEditor.RECI.MyVals.ByName("CNAME");
            mv.systemValue = string.Empty;
            mv.Value = this.myDataGridComplex1.MainDataGrid.ReqKey;
        }

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "TypeSetHistoryEditForm";
        }

        #endregion

    }
}
