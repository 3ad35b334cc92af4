namespace ObleNix
{
    partial class Avia_1
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Avia_1));
            this.Fires_cmplx = new Common.MyDataGridComplex();
            this.Fires_cmplx.SuspendLayout();
            this.SuspendLayout();
            // 
            // filterBarComp
            // 
            this.filterBarComp.Size = new System.Drawing.Size(633, 25);
            // 
            // Fires_cmplx
            // 
            this.Fires_cmplx.AliaseName = "avia_1";
            this.Fires_cmplx.CloseOnDoubleClick = false;
            this.Fires_cmplx.CustomExecFillQury = false;
            this.Fires_cmplx.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Fires_cmplx.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.Fires_cmplx.InfoPlaceOrientation = default(Common.MyDataGridComplex.InfoPlaceOrientationEnum);
            this.Fires_cmplx.IsClosedByDoubleClick = false;
            this.Fires_cmplx.IsSplitterFixed = true;
            this.Fires_cmplx.Location = new System.Drawing.Point(0, 0);
            this.Fires_cmplx.Name = "Fires_cmplx";
            this.Fires_cmplx.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.Fires_cmplx.Panel2MinSize = 0;
            this.Fires_cmplx.ReadOnly = false;
            this.Fires_cmplx.ReqKey = null;
            this.Fires_cmplx.ReqType = default(Common.MyColumnTypes);
            this.Fires_cmplx.ShowCaption = true;
            this.Fires_cmplx.ShowColumnsSelector = true;
            this.Fires_cmplx.Size = new System.Drawing.Size(633, 430);
            this.Fires_cmplx.SplitterDistance = 426;
            this.Fires_cmplx.SplitterWidth = 1;
            this.Fires_cmplx.TabIndex = 0;
            // 
            // Avia_1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(633, 430);
            this.Controls.Add(this.Fires_cmplx);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Avia_1";
            this.TabText = "Форма 1-авиа: Общие сведения о площади лесов в субъектах РФ";
            this.Text = "Форма 1-авиа: Общие сведения о площади лесов в субъектах РФ";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Avia_1_HelpRequested);
            this.Controls.SetChildIndex(this.Fires_cmplx, 0);
            this.Controls.SetChildIndex(this.filterBarComp, 0);
            this.Fires_cmplx.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private Common.MyDataGridComplex Fires_cmplx;
    }
}
