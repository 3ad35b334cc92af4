using System;



using System.Windows.Forms;
using System.Drawing;

namespace Common.Forms
{
  public partial class DoubleGridForm : SimpleForm
  {
    private System.ComponentModel.IContainer components = null;

    

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Common.Forms.DoubleGridForm));
      this.Splitter = new System.Windows.Forms.SplitContainer();
      this.TopGridCmplx = new Common.MyDataGridComplex();
      this.MainGridCmplx = new Common.MyDataGridComplex();
      this.panel1 = new System.Windows.Forms.Panel();
      this.pictureBox3 = new System.Windows.Forms.PictureBox();
      this.Splitter.Panel1.SuspendLayout();
      this.Splitter.Panel2.SuspendLayout();
      this.Splitter.SuspendLayout();
      this.TopGridCmplx.SuspendLayout();
      this.MainGridCmplx.SuspendLayout();
      this.panel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
      this.SuspendLayout();
      // 
      // Splitter
      // 
      this.Splitter.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Splitter.Location = new System.Drawing.Point(0, 0);
      this.Splitter.Name = "Splitter";
      this.Splitter.Orientation = System.Windows.Forms.Orientation.Horizontal;
      // 
      // Splitter.Panel1
      // 
      this.Splitter.Panel1.Controls.Add(this.TopGridCmplx);
      // 
      // Splitter.Panel2
      // 
      this.Splitter.Panel2.Controls.Add(this.MainGridCmplx);
      this.Splitter.Panel2.Controls.Add(this.panel1);
      this.Splitter.Size = new System.Drawing.Size(572, 573);
      this.Splitter.SplitterDistance = 272;
      this.Splitter.TabIndex = 0;
      // 
      // TopGridCmplx
      // 
      this.TopGridCmplx.AliaseName = null;
      this.TopGridCmplx.CloseOnDoubleClick = false;
      this.TopGridCmplx.Dock = System.Windows.Forms.DockStyle.Fill;
      this.TopGridCmplx.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
      this.TopGridCmplx.InfoPlaceOrientation = Common.MyDataGridComplex.InfoPlaceOrientationEnum.NoneInfo;
      this.TopGridCmplx.IsClosedByDoubleClick = false;
      this.TopGridCmplx.IsSplitterFixed = true;
      this.TopGridCmplx.Location = new System.Drawing.Point(0, 0);
      this.TopGridCmplx.Name = "TopGridCmplx";
      this.TopGridCmplx.Orientation = System.Windows.Forms.Orientation.Horizontal;
      this.TopGridCmplx.Panel2MinSize = 0;
      this.TopGridCmplx.ReadOnly = false;
      this.TopGridCmplx.ReqKey = null;
      this.TopGridCmplx.ReqType = Common.MyColumnTypes.ctCheckBox;
      this.TopGridCmplx.ShowCaption = true;
      this.TopGridCmplx.Size = new System.Drawing.Size(572, 272);
      this.TopGridCmplx.SplitterDistance = 271;
      this.TopGridCmplx.SplitterWidth = 1;
      this.TopGridCmplx.TabIndex = 0;
      this.TopGridCmplx.ActRowIndexChanged += new Common.DeligateRowIndexChange(this.TopGridCmplx_ActRowIndexChanged);
      // 
      // MainGridCmplx
      // 
      this.MainGridCmplx.AliaseName = null;
      this.MainGridCmplx.CloseOnDoubleClick = false;
      this.MainGridCmplx.Dock = System.Windows.Forms.DockStyle.Fill;
      this.MainGridCmplx.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
      this.MainGridCmplx.InfoPlaceOrientation = Common.MyDataGridComplex.InfoPlaceOrientationEnum.NoneInfo;
      this.MainGridCmplx.IsClosedByDoubleClick = false;
      this.MainGridCmplx.IsSplitterFixed = true;
      this.MainGridCmplx.Location = new System.Drawing.Point(30, 0);
      this.MainGridCmplx.Name = "MainGridCmplx";
      this.MainGridCmplx.Orientation = System.Windows.Forms.Orientation.Horizontal;
      this.MainGridCmplx.Panel2MinSize = 0;
      this.MainGridCmplx.ReadOnly = false;
      this.MainGridCmplx.ReqKey = null;
      this.MainGridCmplx.ReqType = Common.MyColumnTypes.ctCheckBox;
      this.MainGridCmplx.ShowCaption = true;
      this.MainGridCmplx.Size = new System.Drawing.Size(542, 297);
      this.MainGridCmplx.SplitterDistance = 296;
      this.MainGridCmplx.SplitterWidth = 1;
      this.MainGridCmplx.TabIndex = 0;
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.pictureBox3);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
      this.panel1.Location = new System.Drawing.Point(0, 0);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(30, 297);
      this.panel1.TabIndex = 2;
      // 
      // pictureBox3
      // 
      this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
      this.pictureBox3.Location = new System.Drawing.Point(6, 2);
      this.pictureBox3.Name = "pictureBox3";
      this.pictureBox3.Size = new System.Drawing.Size(18, 20);
      this.pictureBox3.TabIndex = 2;
      this.pictureBox3.TabStop = false;
      // 
      // DoubleGridForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.ClientSize = new System.Drawing.Size(572, 573);
      this.Controls.Add(this.Splitter);
      this.MaximizeBox = false;
      this.Name = "DoubleGridForm";
      this.ShowIcon = false;
      this.Load += new System.EventHandler(this.DoubleGridForm_Load);
      this.Controls.SetChildIndex(this.Splitter, 0);
      this.Splitter.Panel1.ResumeLayout(false);
      this.Splitter.Panel2.ResumeLayout(false);
      this.Splitter.ResumeLayout(false);
      this.TopGridCmplx.ResumeLayout(false);
      this.MainGridCmplx.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion
    public System.Windows.Forms.SplitContainer Splitter;
    public MyDataGridComplex MainGridCmplx;
    public MyDataGridComplex TopGridCmplx;
    public Panel panel1;
    private PictureBox pictureBox3;
  }
}
