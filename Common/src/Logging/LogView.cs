/*
 * ListView in details view that lists log rows from a MyDataTable under five headed columns. Each
 * row's idLogGroup text picks one of three small icons loaded in the constructor.
 * cLog_OnLogLineAdded keeps every table received in _Source and passes only the new rows to
 * AddLogLines, which turns each row into a list item.
 */
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Common.MediaResource;
using DataBaseSQLite;

namespace Common.Logging
{
    /// <summary>
    /// Control for viewing console output in Winforms context
    /// </summary>
    public class LogView : ListView
    {
        public LogView()
        {
            // Required for Windows Form Designer support
            InitializeComponent();
            // Keys "1" to "3" are matched against a row's idLogGroup text used as the item's image
            // key, so idLogGroup 2 shows the second icon.
            smallImages.Images.Add("1", System.Drawing.Image.FromHbitmap(MediaResource.MediaResource.__msg_info_small.GetHbitmap()));
            smallImages.Images.Add("2", System.Drawing.Image.FromHbitmap(MediaResource.MediaResource.__msg_alert_small.GetHbitmap()));
            smallImages.Images.Add("3", System.Drawing.Image.FromHbitmap(MediaResource.MediaResource.__msg_error_small.GetHbitmap()));
            if (_Source != null)
            {
                AddLogLines(_Source.Rows);
            }
        }

        /// <summary>
        /// The first call adopts param as _Source itself; later calls merge into it. Only param's
        /// rows are displayed, so earlier items are not added twice.
        /// </summary>
        private void cLog_OnLogLineAdded(MyDataTable param)
        {
            if (_Source != null)
                _Source.Merge(param);
            else
                _Source = param;         

            AddLogLines(param.Rows);
        }

        private void AddLogLines(DataRowCollection Rows)
        {
            foreach (DataRow row in Rows)
            {
                // Cell order follows the header order: date, group, text, login, source. A table
                // lacking any of these six columns makes the DataRow indexer throw.
                ListViewItem LI = new ListViewItem(new string[] {
                        row["dDate"].ToString(),
                        row["cLogGroup"].ToString(),
                        row["cText"].ToString(),
                        row["login"].ToString(),
                        row["cSource"].ToString()
                    }, row["idLogGroup"].ToString());
                     
                // A one-row batch goes to index 0, so single new lines appear on top; a batch of
                // three is appended after existing items in table order.
                if (Rows.Count == 1)
                {
                    this.Items.Insert(0, LI);
                }
                else
                {
                    this.Items.Add(LI);
                }
            }
        }
        /// <summary>
        /// Disposing the container also releases the image list created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.dDate = new System.Windows.Forms.ColumnHeader();
            this.cType = new System.Windows.Forms.ColumnHeader();
            this.cMsg = new System.Windows.Forms.ColumnHeader();
            this.cLogin = new System.Windows.Forms.ColumnHeader();
            this.cSource = new System.Windows.Forms.ColumnHeader();
            this.smallImages = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // dDate
            // 
            this.dDate.Text = "Дата";
            // 
            // cType
            // 
            this.cType.Text = "Тип сообщения";
            // 
            // cMsg
            // 
            this.cMsg.Text = "Сообщение";
            // 
            // cLogin
            // 
            this.cLogin.Text = "Пользователь";
            // 
            // cSource
            // 
            this.cSource.Text = "Источник";
            // 
            // imageList
            // 
            this.smallImages.ColorDepth = ColorDepth.Depth8Bit;
            this.smallImages.ImageSize = new System.Drawing.Size(16, 16);
            this.smallImages.TransparentColor = System.Drawing.Color.Transparent;

            this.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
								this.dDate,
								this.cType,
								this.cMsg,
								this.cLogin,
				this.cSource
						});
            this.SmallImageList = this.smallImages;
            this.View = System.Windows.Forms.View.Details;
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Accumulates every table passed to cLog_OnLogLineAdded.
        /// </summary>
        MyDataTable _Source;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ColumnHeader dDate;
        private System.Windows.Forms.ColumnHeader cType;
        private System.Windows.Forms.ColumnHeader cMsg;
        private System.Windows.Forms.ColumnHeader cLogin;
        private System.Windows.Forms.ColumnHeader cSource;
        private ImageList smallImages;
    }

}
