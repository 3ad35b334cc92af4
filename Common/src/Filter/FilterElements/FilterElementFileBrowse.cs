/*
 * Lets a filter take a file path, either typed into a text box or picked in an open or save
 * dialog. LoadFromXml must run first: it creates the dialog named by "DialogType", applies the
 * title and filter, and stores the parsed "Value" template. ParentChanged compiles that template
 * through the filter component and passes the result to DialogFileName. DialogFileName splits it
 * into the dialog's folder and file name, fills the text box and raises ElementChanged. The text
 * box is the only store of the value: TryGetObjects and ToString read it, and TrySetObjects and
 * the browse button write it.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms;
using Common.Reporting;
using System.IO;
using System.Drawing;

namespace Common.Filter.FilterElements
{
    /// <summary>
    /// Filter element for choosing a file path by typing or through an open or save dialog.
    /// </summary>
    public class FilterElementFileBrowse : FilterElementBase
    {
        /// <summary>
        /// Read only by the switch in LoadFromXml; changing it later does not replace a dialog that
        /// already exists.
        /// </summary>
        public string BrowserType = "OpenDialog";
        /// <summary>
        /// Stays null until LoadFromXml runs, and until then the property getters below return null
        /// instead of throwing.
        /// </summary>
        protected FileDialog Dialog;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox txtPath;
        private System.Windows.Forms.Button btnBrowse;
        
        public override event EventHandler ElementChanged;
        public override event EventHandler ElementGotFocus;

        public string DialogTitle
        {
            get
            {
                if(Dialog != null)
                    return Dialog.Title;
                return null;
            }
            set
            {
                // Dialog is created in LoadFromXml; setting this before then throws.
                Dialog.Title = value;
            }
        }
        public string DialogFilter
        {
            get
            {
                if(Dialog != null)
                    return Dialog.Filter;
                return null;
            }
            set
            {
                Dialog.Filter = value;
            }
        }
        public string DialogFileName
        {
            get
            {
                if(Dialog != null)
                    return Dialog.FileName;
                return null;
            }
            set
            {
                // The initial directory is the folder that contains the value's file.
                Dialog.InitialDirectory = string.IsNullOrEmpty(value) ? "" : Path.GetDirectoryName(Path.GetFullPath(value));
                // Only the file-name part goes to the dialog while the text box keeps the full
                // value, e.g. "D:\Data\out.csv" gives folder "D:\Data" and name "out.csv".
                Dialog.FileName = Path.GetFileName(value);
                this.txtPath.Text = value;
                // Raises ElementChanged with null event arguments.
                if (this.ElementChanged != null) this.ElementChanged(this, null);
            }
        }
        /// <summary>
        /// Passes null event arguments, as the DialogFileName setter does for ElementChanged.
        /// </summary>
        private void txtPath_GotFocus(object sender, EventArgs e)
        {
            if (this.ElementGotFocus != null)
                this.ElementGotFocus(this, null);
        }
        public FilterElementFileBrowse()
        {
            InitializeComponent();
            // Wired here rather than in the designer code, so that focus on the text box counts as
            // focus on the whole element.
            this.txtPath.GotFocus += new EventHandler(txtPath_GotFocus);
        }

        public override void LoadFromXml(XmlNode node, FilterTypes fType, ReportStruct rs)
        {
            base.LoadFromXml(node, fType, rs);
            if (node.Attributes["DialogType"] != null) BrowserType = node.Attributes["DialogType"].Value;
            switch (BrowserType)
            {
                case "SaveDialog":
                    Dialog = new SaveFileDialog();
                    break;
                case "OpenDialog":
                    Dialog = new OpenFileDialog();
                    break;
                default:
                    // Only "SaveDialog" and "OpenDialog" are accepted; the default is
                    // "OpenDialog".
                    throw new Exception("Неизестный тип диалога для FileBrowse");
            }

            // These run only after the switch has created the dialog, because both setters write
            // to it directly.
            if (node.Attributes["DialogTitle"] != null) this.DialogTitle = node.Attributes["DialogTitle"].Value;
            if (node.Attributes["DialogFilter"] != null) this.DialogFilter = node.Attributes["DialogFilter"].Value;
            // With no "Value" attribute the path compiles from an empty string.
            if (node.Attributes["Value"] != null) ParsedRelObj = ParseString(node.Attributes["Value"].Value);
            else ParsedRelObj = ParseString("");
        }
        public override bool TryGetObjects(bool bForStore, out object[] objects, out string[] paramnames, out string cmdstring)
        {
            // The text is returned even when empty, so this element always adds a condition, e.g.
            // ReturnColumn "Path" gives "Path= @Path" with the parameter "@Path".
            objects = new object[] { this.txtPath.Text };
            paramnames = new string[] { "@" + ReturnColumn };
            cmdstring = ReturnColumn + "= @" + ReturnColumn;
            return true;
        }

        public override bool TrySetObjects(object[] objects)
        {
            // Only the first element is used. Null leaves the path unchanged, and ElementChanged
            // is not raised either way.
            if (objects != null)
            {
                txtPath.Text = objects[0].ToString();
            }
            return true;
        }

        /// <summary>
        /// For example, the text "O'Brien.txt" with ReturnColumn "Path" gives "Path =
        /// 'O''Brien.txt'".
        /// </summary>
        public override string ToString(FilterToStringOptions opts, string SubParameters)
        {
            if (opts == FilterToStringOptions.WhatUserSee)
                return this.txtPath.Text;
            // Every option except WhatUserSee gives a quoted condition with quotes doubled.
            return this.ReturnColumn + " = '" + this.txtPath.Text.Replace("'", "''") + "'";
        }

        public override void ParentChanged(object sender, EventArgs e)
        {
            // Needs both FilterComponent and the dialog, so LoadFromXml must come before the first
            // reload. The compiled string is used whole as the path.
            var T = FilterComponent.CompileString(ParsedRelObj);

            // A reload overwrites whatever path the user typed.
            DialogFileName = T;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // A chosen file updates the text without raising ElementChanged.
            if (Dialog.ShowDialog() == DialogResult.OK)
                txtPath.Text = Dialog.FileName;
        }

        private void txtPath_TextChanged(object sender, EventArgs e)
        {

        }

        private void pnlCtrls_Resize(object sender, EventArgs e)
        {
            // Leaves 3 pixels between the text box and the browse button.
            txtPath.Width = pnlCtrls.Width - btnBrowse.Width - 3;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #region Code generated by the Windows Form Designer
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtPath = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.pnlCtrls.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlCtrls
            // 
            this.pnlCtrls.BackColor = System.Drawing.Color.White;
            this.pnlCtrls.Controls.Add(this.btnBrowse);
            this.pnlCtrls.Controls.Add(this.txtPath);
            this.pnlCtrls.Resize += new System.EventHandler(this.pnlCtrls_Resize);
            // 
            // txtPath
            // 
            this.txtPath.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtPath.Location = new System.Drawing.Point(3, 4);
            this.txtPath.Name = "txtPath";
            this.txtPath.Size = new System.Drawing.Size(146, 13);
            this.txtPath.TabIndex = 0;
            this.txtPath.TextChanged += new System.EventHandler(this.txtPath_TextChanged);
            // 
            // btnBrowse
            // 
            this.btnBrowse.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnBrowse.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnBrowse.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnBrowse.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnBrowse.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnBrowse.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBrowse.Location = new System.Drawing.Point(168, 0);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(27, 21);
            this.btnBrowse.TabIndex = 1;
            this.btnBrowse.Text = "...";
            this.btnBrowse.UseVisualStyleBackColor = false;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // FilterElementFileBrowse
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "FilterElementFileBrowse";
            this.pnlCtrls.ResumeLayout(false);
            this.pnlCtrls.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
