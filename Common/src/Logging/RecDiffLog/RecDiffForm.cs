/*
 * Shows a window with a tree on the left and a content panel on the right. Each tree node's Tag
 * holds the control that is shown in pnlMain when that node is selected. The first node holds the
 * record-difference view, which loads its data when the form loads. The second node holds a
 * journal panel: a filter bar above a log grid, and the grid is refilled on every filter change.
 * AddNodePage appends further pages, and all nodes are painted by tvMain_DrawNode.
 */
using Common.Filter;
using Common.Filter.filterBarComp;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Common.Logging.RecDiffLog
{
    public class RecDiffForm : Common.Forms.BaseForm
    {
        private filterBarComponent filterBarJournal;
        private MyDataGridComplex cmplxJournal;
        private IContainer components;


        Panel pnlMain;
        public RecDiffViewEx recDiffView1;
        private ImageList imgs;
        private TreeView tvMain;

        public RecDiffForm()
        {
            InitializeComponent();
            this.Load += RecDiffForm_Load;
            this.DoubleBuffered = true;

            tvMain.DrawMode = TreeViewDrawMode.OwnerDrawAll;
            tvMain.DrawNode += tvMain_DrawNode;
            tvMain.AfterSelect += tvMain_AfterSelect;

            // Pages are bound by node index, so this depends on InitializeComponent adding the two
            // nodes in this order; reordering them there swaps the pages.
            this.tvMain.Nodes[0].Tag = recDiffView1;



            // панелька с журналом событий
            Panel pnlJournal = new Panel();


            // грид с фильтром событий
            cmplxJournal = Common.Forms.JournalForm.GetLogGridComplex();
            filterBarJournal = new filterBarComponent();
            // The filter is loaded and attached to the grid before the first ExecFillQuery call,
            // so the initial fill already runs with it.
            filterBarJournal.BFC.LoadFilter(@"CommonFilters\RecordDifference", FilterTypes.TableFilter);
            cmplxJournal.MainDataGrid.FilterComponent = filterBarJournal.BFC;
            cmplxJournal.MainDataGrid.ExecFillQuery(true);
            pnlJournal.Controls.Add(filterBarJournal);
            filterBarJournal.Dock = DockStyle.Top;

            pnlJournal.Controls.Add(cmplxJournal);
            cmplxJournal.Dock = DockStyle.Fill;
              // Docking runs from the back of the z-order, so bringing the Fill-docked grid to the
              // front lets the Top-docked filter bar take its strip first and keeps the grid from
              // sitting under it.
              cmplxJournal.BringToFront();
             pnlJournal.Resize += pnlJournal_Resize;

             pnlJournal.Dock = DockStyle.Fill;

            // Each filter change refills the journal grid.
            this.filterBarJournal.BFC.FilterChanged += new FilterChangedDelegate(BFC_FilterChanged);

            this.tvMain.Nodes[1].Tag = pnlJournal;
        }

        private void BFC_FilterChanged(object sender, FilterChangeSourceEnum FilterChangeSource, string WhereClause)
        {
           cmplxJournal.MainDataGrid.ExecFillQuery(true);
        }

        void pnlJournal_Resize(object sender, EventArgs e)
        {
            // Keeps the filter bar's own layout in step with the panel's width.
            filterBarJournal.MakeSize();
        }

 
        /// <summary>
        /// NodeText serves as the node text, the node Name and the image key. The control is set to
        /// Dock Fill so it fills pnlMain once its node is selected.
        /// </summary>
        public void AddNodePage(string NodeText, Image img, Control Ctrl)
        {
            TreeNode tmp = new TreeNode();
            tmp.Text = NodeText;
            imgs.Images.Add(NodeText, img);
            tmp.ImageKey = NodeText;
            tmp.Name = NodeText;
            tmp.Tag = Ctrl;
            Ctrl.Dock = DockStyle.Fill;
            tvMain.Nodes.Add(tmp);
        }

        void tvMain_AfterSelect(object sender, TreeViewEventArgs e) 
        {
            // Controls.Clear only detaches the previous page without disposing it, so the page can
            // be shown again later.
            pnlMain.Controls.Clear();
            if(tvMain.SelectedNode.Tag!=null)
                pnlMain.Controls.Add(tvMain.SelectedNode.Tag as Control);
        }

        private void RecDiffForm_Load(object sender, EventArgs e)
        {
            recDiffView1.LoadData();
        }

        /// <summary>
        /// Text is centred vertically, and the integer division runs before the value becomes a
        /// float. For a 30 px row and 13 px text, ht = (30 - 13) / 2 = 8. Images sit in a 24 px
        /// box, so ht2 = 3 here, and it turns negative for rows shorter than 24 px.
        /// </summary>
        void tvMain_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            float ht = (e.Bounds.Height - (int)e.Graphics.MeasureString("A", tvMain.Font).Height) / 2;
            float ht2 = (e.Bounds.Height - 24) / 2;
            // x is the text's left offset and x3 the image's left margin. x2 is the extra indent
            // added for child nodes only.
            float x = 40f;
            float x2 = 10f;
            float x3 = 10f;

            // рисуем нужный стиль
            RectangleF r = new RectangleF(0, e.Bounds.Y, this.ClientRectangle.Width, e.Bounds.Height);

            bool bIsSub = false;

            if (e.Node.Parent != null)
            {
                bIsSub = true;
                // Child rows are filled across the whole client width, while root rows use only
                // the node bounds.
                e.Graphics.FillRectangle(Brushes.Snow, r);
            }
            else
            {
                e.Graphics.FillRectangle(new SolidBrush(tvMain.BackColor), e.Bounds);
            }

            Font fnt = tvMain.Font;
            SolidBrush brh = new SolidBrush(this.tvMain.ForeColor);

            if (e.Node == tvMain.SelectedNode)
            {
                fnt = new Font(tvMain.Font, FontStyle.Bold);
                brh = new SolidBrush(Color.DarkBlue);


                // Draws a triangle marking the selection, with its tip at the right edge of the
                // bounds. Its base lies 10 / 1.8 ≈ 5.6 px to the left and spans 10 px, centred on
                // the row.
                int iArrow = 10;
                int iStrX = e.Bounds.Height / 2;

                PointF[] pps = new PointF[] { new PointF(e.Bounds.Width, r.Y + iStrX), 
                                             new PointF(e.Bounds.Width - iArrow / 1.8f, r.Y + iStrX + iArrow / 2),
                                             new PointF(e.Bounds.Width - iArrow / 1.8f, r.Y + iStrX - iArrow / 2)};

                e.Graphics.FillPolygon(Brushes.DimGray, pps);

            }


            Image img = null;
            img = this.tvMain.ImageList.Images[e.Node.ImageKey];

            int iX = 0;
            int iY = 0;

            if (img != null)
            {
                // The longer side is scaled to 24 px and the aspect ratio is kept: 48x32 gives
                // 24x16. The image is then centred in the 24 px box by (24 - iX) / 2.
                if (img.Width > img.Height)
                {
                    iX = 24;
                    iY = Convert.ToInt32(((float)img.Height / (float)img.Width) * 24);
                }
                else
                {
                    iX = Convert.ToInt32(((float)img.Width / (float)img.Height) * 24);
                    iY = 24;
                }
                e.Graphics.DrawImage(img, (24 - iX) / 2 + ((bIsSub) ? x2 : 0) + r.X + x3, (24 - iY) / 2 + r.Y + ht2, (float)iX, (float)iY);
            }
            e.Graphics.DrawString(e.Node.Text, fnt, brh, ((bIsSub) ? x2 : 0) + r.X + x, r.Y + ht);
        }

        #region Код, автоматически созданный конструктором форм Windows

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecDiffForm));
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Изменения записей");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Журнал событий");
            this.imgs = new System.Windows.Forms.ImageList(this.components);
            this.pnlMain = new System.Windows.Forms.Panel();
            this.recDiffView1 = new Common.Logging.RecDiffLog.RecDiffViewEx();
            this.tvMain = new System.Windows.Forms.TreeView();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // imgs
            // 
            this.imgs.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgs.ImageStream")));
            this.imgs.TransparentColor = System.Drawing.Color.Transparent;
            this.imgs.Images.SetKeyName(0, "History");
            this.imgs.Images.SetKeyName(1, "Project24x24 24-bit.png");
            this.imgs.Images.SetKeyName(2, "Record");
            // 
            // pnlMain
            // 
            this.pnlMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlMain.Controls.Add(this.recDiffView1);
            this.pnlMain.Location = new System.Drawing.Point(202, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(592, 354);
            this.pnlMain.TabIndex = 3;
            // 
            // recDiffView1
            // 
            this.recDiffView1.AutoScroll = true;
            this.recDiffView1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.recDiffView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.recDiffView1.Location = new System.Drawing.Point(0, 0);
            this.recDiffView1.Name = "recDiffView1";
            this.recDiffView1.Size = new System.Drawing.Size(592, 354);
            this.recDiffView1.TabIndex = 2;
            // 
            // tvMain
            // 
            this.tvMain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.tvMain.BackColor = System.Drawing.SystemColors.Control;
            this.tvMain.ImageIndex = 0;
            this.tvMain.ImageList = this.imgs;
            this.tvMain.Location = new System.Drawing.Point(2, 29);
            this.tvMain.Name = "tvMain";
            treeNode3.ImageKey = "Record";
            treeNode3.Name = "Node0";
            treeNode3.Text = "Изменения записей";
            treeNode4.ImageKey = "History";
            treeNode4.Name = "Node0";
            treeNode4.Text = "Журнал событий";
            this.tvMain.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode3,
            treeNode4});
            this.tvMain.SelectedImageIndex = 0;
            this.tvMain.Size = new System.Drawing.Size(194, 325);
            this.tvMain.TabIndex = 4;
            // 
            // RecDiffForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(795, 356);
            this.Controls.Add(this.tvMain);
            this.Controls.Add(this.pnlMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "RecDiffForm";
            this.ShowInTaskbar = false;
            this.Text = "Мониторинг изменения записей и системных событий";
            this.pnlMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #endregion
    }
}
