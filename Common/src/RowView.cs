/*
 * A read-only row that shows one value as text, with no way to edit it. The text sits in a
 * borderless read-only text box on a white panel that fills the base row's MainPanel next to the
 * caption. Values come in through either SetValue overload, and GetValue hands back the displayed
 * string.
 */
namespace Common {
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Security;
	using DataBaseSQLite;
	using Common;
	using Common.MyXML;
	using Common.CustomControls;
	using Common.MsgBox;
	using Sets;
	using Interfaces;

	public class RowView : RowEdit {
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel WhitePnl;
		private System.Windows.Forms.TextBox l_value;

		/// <summary>
		/// -1 means no fixed number of decimals; the setter ignores negatives, so it cannot be
		/// reset to -1.
		/// </summary>
		private int _afterPoint = -1;
		public int AfterPoint {
			get {
				return _afterPoint;
			}

			set {
				if (value >= 0) {
					_afterPoint = value;
				}
			}
		}

		public RowView(RowEditorCommonInfo RECIe) : base(RECIe) {
			InitializeComponent();
			// InitializeComponent sets both borders to true, so these lines must run after it to
			// leave the row without side borders.
			this.ShowRightBorder = false;
			this.ShowLeftBorder = false;
		}
 
		public override void SetTabIndex(int NewTabIndex) {
			base.SetTabIndex(NewTabIndex);
			// The inner text box gets the same index so that tabbing lands on the visible text.
			l_value.TabIndex = NewTabIndex;
		}

		/// <summary>
		/// Only the first element is shown; null clears the text.
		/// </summary>
		public override void SetValue(object[] vVal) {
			if (vVal != null) {
				// An empty array throws here, and a null first element shows as empty text.
				l_value.Text = Convert.ToString(vVal[0]).Trim();
			} else {
				l_value.Text = string.Empty;
			}
		}

		public override object GetValue() {
			// Returns the formatted text, not the object that was passed in.
			return l_value.Text;
		}

		public override bool SetValue(object obj) {
			// With AfterPoint 2, input "3.14159" shows as "3.14"; text that does not parse as a
			// number is shown unchanged.
			if (_afterPoint >= 0) {
				double dVal;

				if (Double.TryParse(Convert.ToString(obj), out dVal)) {
					l_value.Text = dVal.ToString("F" + _afterPoint.ToString());
				} else {
					l_value.Text = Convert.ToString(obj);
				}
			} else {
				l_value.Text = Convert.ToString(obj);
			}

			return true;
		}

		private void RowEditTextBox_Load(object sender, EventArgs e) {
			// Keeps the panel cursor the same as the read-only text box it frames.
			WhitePnl.Cursor = l_value.Cursor;
		}

		private void WhitePnl_Click(object sender, EventArgs e) {
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.WhitePnl = new System.Windows.Forms.Panel();
			this.l_value = new System.Windows.Forms.TextBox();
			this.MainPanel.SuspendLayout();
			this.WhitePnl.SuspendLayout();
			this.SuspendLayout();
			// 
			// MainPanel
			// 
			this.MainPanel.BackColor = System.Drawing.Color.Silver;
			this.MainPanel.Controls.Add(this.WhitePnl);
			this.MainPanel.Size = new System.Drawing.Size(434, 24);
			this.MainPanel.Controls.SetChildIndex(this.bBottomBorder, 0);
			this.MainPanel.Controls.SetChildIndex(this.FieldCaption, 0);
			this.MainPanel.Controls.SetChildIndex(this.WhitePnl, 0);
			// 
			// FieldCaption
			// 
			this.FieldCaption.Size = new System.Drawing.Size(200, 22);
			// 
			// bBottomBorder
			// 
			this.bBottomBorder.Location = new System.Drawing.Point(3, 22);
			this.bBottomBorder.Size = new System.Drawing.Size(429, 2);
			// 
			// WhitePnl
			// 
			this.WhitePnl.BackColor = System.Drawing.Color.White;
			this.WhitePnl.Controls.Add(this.l_value);
			this.WhitePnl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.WhitePnl.Location = new System.Drawing.Point(203, 0);
			this.WhitePnl.Margin = new System.Windows.Forms.Padding(10, 11, 10, 11);
			this.WhitePnl.Name = "WhitePnl";
			this.WhitePnl.Padding = new System.Windows.Forms.Padding(5);
			this.WhitePnl.Size = new System.Drawing.Size(229, 22);
			this.WhitePnl.TabIndex = 5;
			this.WhitePnl.Click += new System.EventHandler(this.WhitePnl_Click);
			// 
			// l_value
			// 
			this.l_value.BackColor = System.Drawing.Color.White;
			this.l_value.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.l_value.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.150944F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.l_value.Location = new System.Drawing.Point(3, 3);
			this.l_value.Name = "l_value";
			this.l_value.ReadOnly = true;
			this.l_value.Size = new System.Drawing.Size(209, 13);
			this.l_value.TabIndex = 1;
			// 
			// RowView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
			this.Name = "RowView";
			this.ShowLeftBorder = true;
			this.ShowRightBorder = true;
			this.Size = new System.Drawing.Size(434, 24);
			this.Load += new System.EventHandler(this.RowEditTextBox_Load);
			this.MainPanel.ResumeLayout(false);
			this.WhitePnl.ResumeLayout(false);
			this.WhitePnl.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
