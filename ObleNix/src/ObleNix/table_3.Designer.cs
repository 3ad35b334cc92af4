namespace ObleNix
{
    partial class table_3
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( table_3 ) );
            this.Fires_cmplx = new Common.MyDataGridComplex();
            this.Fires_cmplx.SuspendLayout();
            this.SuspendLayout();
            // 
            // filterBarComp
            // 
            this.filterBarComp.Size = new System.Drawing.Size( 633, 25 );
            // 
            // Fires_cmplx
            // 
            this.Fires_cmplx.AliaseName = "table_3";
            this.Fires_cmplx.CloseOnDoubleClick = false;
            this.Fires_cmplx.CustomExecFillQury = false;
            this.Fires_cmplx.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Fires_cmplx.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.Fires_cmplx.InfoPlaceOrientation = Common.MyDataGridComplex.InfoPlaceOrientationEnum.Horizontal;
            this.Fires_cmplx.IsClosedByDoubleClick = false;
            this.Fires_cmplx.IsSplitterFixed = true;
            this.Fires_cmplx.Location = new System.Drawing.Point( 0, 0 );
            this.Fires_cmplx.Name = "Fires_cmplx";
            this.Fires_cmplx.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.Fires_cmplx.Panel2MinSize = 0;
            this.Fires_cmplx.ReadOnly = false;
            this.Fires_cmplx.ReqKey = null;
            this.Fires_cmplx.ReqType = Common.MyColumnTypes.Text;
            this.Fires_cmplx.ShowCaption = true;
            this.Fires_cmplx.ShowColumnsSelector = true;
            this.Fires_cmplx.Size = new System.Drawing.Size( 633, 430 );
            this.Fires_cmplx.SplitterDistance = 426;
            this.Fires_cmplx.SplitterWidth = 1;
            this.Fires_cmplx.TabIndex = 0;
            // 
            // table_3
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size( 633, 430 );
            this.Controls.Add( this.Fires_cmplx );
            this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
            this.Name = "table_3";
            this.TabText = "Таблица 2: Подготовка и повышение квалификации кадров";
            this.Text = "Таблица 2: Подготовка и повышение квалификации кадров";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler( this.table_3_HelpRequested );
            this.Controls.SetChildIndex( this.Fires_cmplx, 0 );
            this.Controls.SetChildIndex( this.filterBarComp, 0 );
            this.Fires_cmplx.ResumeLayout( false );
            this.ResumeLayout( false );
        }

        #endregion

        private Common.MyDataGridComplex Fires_cmplx;
    }
}
