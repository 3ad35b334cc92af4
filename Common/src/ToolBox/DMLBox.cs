/*
 * A toolbar panel with add, edit and delete buttons that drive a MyDataGrid assigned to
 * ControlledDataGrid. InitializeComponent builds the ToolStrip and tags each button with an action
 * string. MainTool_ItemClicked maps the tag to AddRec, EditRec or DelRec. Clicks do nothing while
 * no grid is assigned.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Common.ToolBox
{
    class DMLBox : ToolStripPanel
    {
        


        private ToolStripButton btnAdd;
        private ToolStripButton btnEdit;
        private ToolStripButton btnDelete;

        private ToolStrip MainTool;

        MyDataGrid _ControlledDataGrid;

        public MyDataGrid ControlledDataGrid
        {
            get
            {
                return _ControlledDataGrid;
            }

            set
            {
                _ControlledDataGrid = value;
            }
        }

        

        public DMLBox()
        {
            this.InitializeComponent();
           
            // Attaches the ToolStrip to this panel so it is hosted and laid out inside it.
            this.MainTool.Parent = this;
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DMLBox));
            this.MainTool = new System.Windows.Forms.ToolStrip();
            this.btnAdd = new System.Windows.Forms.ToolStripButton();
            this.btnEdit = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.MainTool.SuspendLayout();
            this.SuspendLayout();




            // 
            // MainTool
            // 
            this.MainTool.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.MainTool.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAdd,
            this.btnEdit,
            this.btnDelete});
            this.MainTool.Location = new System.Drawing.Point(0, 0);
            this.MainTool.Name = "MainTool";
            this.MainTool.Padding = new System.Windows.Forms.Padding(0);
            this.MainTool.Size = new System.Drawing.Size(100, 25);
            this.MainTool.TabIndex = 0;
            this.MainTool.Text = "toolStrip1";
            this.MainTool.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.MainTool_ItemClicked);
            // 
            // btnAdd
            // 
            this.btnAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnAdd.Image")));
            this.btnAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(28, 22);
            this.btnAdd.Tag = "add";
            this.btnAdd.Text = "toolStripButton1";
            this.btnAdd.ToolTipText = "Добавить";
            // 
            // btnEdit
            // 
            this.btnEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnEdit.Image = ((System.Drawing.Image)(resources.GetObject("btnEdit.Image")));
            this.btnEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(28, 22);
            this.btnEdit.Tag = "edit";
            this.btnEdit.Text = "toolStripButton2";
            this.btnEdit.ToolTipText = "Редактировать";
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(28, 22);
            this.btnDelete.Tag = "delete";
            this.btnDelete.Text = "toolStripButton3";
            this.btnDelete.ToolTipText = "Удалить";

            this.Dock = DockStyle.Fill;
            this.RowMargin = new Padding(0);




            this.MainTool.ResumeLayout(false);
            this.MainTool.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Dispatch goes by each button's Tag string, not its Name or Text. A button without a Tag,
        /// or an unknown tag, is ignored.
        /// </summary>
        private void MainTool_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (_ControlledDataGrid != null && e.ClickedItem is ToolStripButton
                && (e.ClickedItem as ToolStripButton).Tag != null)
            {
                string act = (e.ClickedItem as ToolStripButton).Tag.ToString();

                switch (act)
                {
                    case "add":
                        {
                            this._ControlledDataGrid.AddRec();
                            break;
                        }
                    case "edit":
                        {
                            this._ControlledDataGrid.EditRec();
                            break;
                        }
                    case "delete":
                        {
                            _ControlledDataGrid.DelRec();
                            break;
                        }
                }
            }
        }


    }
}
