/*
 * A filter element that shows a caption and a link label that starts out hidden. Clicking the link
 * opens the path held in LinkLabelString when that file exists; otherwise it posts an error
 * message box to the main form. The box is queued with BeginInvoke on GlobSet.CMFC.TheForm, so the
 * click handler returns before the box appears.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Common.MsgBox;
using Interfaces;
using IMsgBox = Interfaces.IMsgBox;
using Sets;

namespace Common.Filter.FilterElements
{
    public class FilterElementText : FilterElementBase
    {
        public FilterElementText()
        {
            InitializeComponent();
            SysMenu = new PoupUpMn();
            _IsReady = true;            
            lblCaption.Text = this.Caption;
            linkLabel.Visible = false;
            linkLabel.LinkColor = Color.Black;
            linkLabel.ActiveLinkColor = Color.DarkOrange;
            linkLabel.VisitedLinkColor = Color.Gray;
            linkLabel.LinkBehavior = LinkBehavior.HoverUnderline;
            linkLabel.LinkClicked += LinkLableClicked;
            LinkLabelString = string.Empty;
        }

        private void LinkLableClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The link is marked visited before the path is checked, so it turns gray even when
            // opening fails.
            linkLabel.LinkVisited = true;

            // Only an existing file is started; a blank path or a missing file falls through to
            // the error branches.
            if (!string.IsNullOrWhiteSpace(LinkLabelString) && File.Exists(LinkLabelString))
                Process.Start(LinkLabelString);

            else if (linkLabel.ForeColor != Color.Red)
            {
                // A label that is not red gets the open-file error, which is shown even when
                // LinkLabelString is empty.
                GlobSet.CMFC.TheForm.BeginInvoke(new MsgBox.MsgBox.MessageBoxShow(MsgBox.MsgBox.Show),
                                               GlobSet.CMFC.TheForm,
                                               "Ошибка при открытии файла..." + "\n" + LinkLabelString,
                                               IMsgBox.MsgBoxType.OK);
            }
            else
            {
                // A red label gets the execution error instead, and only when there is a path to
                // show.
                if (! string.IsNullOrWhiteSpace(LinkLabelString))
                    GlobSet.CMFC.TheForm.BeginInvoke(new MsgBox.MsgBox.MessageBoxShow(MsgBox.MsgBox.Show),
                                                   GlobSet.CMFC.TheForm,
                                                   "Ошибка при выполнении..." + "\n" + LinkLabelString,
                                                   IMsgBox.MsgBoxType.OK);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        #region Код, автоматически созданный конструктором компонентов

        /// <summary>
        /// Collapses the controls and separator panels to zero width at x 342 and places the
        /// caption at x 18.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.pnlCtrls.Location = new System.Drawing.Point(342, 0);
            this.pnlCtrls.Size = new System.Drawing.Size(0, 21);
            this.pnlSep.Location = new System.Drawing.Point(342, 0);
            this.pnlSep.Size = new System.Drawing.Size(0, 21);
            this.lblCaption.Location = new System.Drawing.Point(18, 3);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "FilterElementText";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
