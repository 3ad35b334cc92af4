/*
 * Shows one field as a checkbox: SetValue loads record values, GetValue returns 0 or 1, and user
 * toggles set HasChanged. In edit state, a value matched by a listed case stays yellow until the
 * user toggles it. The box and the narrow panel to its left each draw part of one focus rectangle.
 */
using System;
using System.Windows.Forms;
using static Interfaces.CommonEnums;

namespace Common
{
	/// <summary>
	/// Summary description for RowEditCheckBox.
	/// </summary>
	public class RowEditCheckBox : RowEdit
	{
		private RowEditor MainEditor;
		private System.ComponentModel.IContainer components;
		private CheckBox MyCheckBox;
		private Panel panel1;

		public override bool ReadOnly
		{
			get
			{
				// Read-only is kept only as the checkbox's Enabled flag, so activation calls
				// change it too.
				return !MyCheckBox.Enabled;
			}
			set
			{
				MyCheckBox.Enabled = !value;
			}
		}

		public RowEditCheckBox(RowEditorCommonInfo RECIe) : base(RECIe)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#region overrides

		public override void ClearRecord()
		{
			base.ClearRecord ();
			MyCheckBox.Checked = false;
		}

		public override void ActivateIt()
		{
			base.ActivateIt ();
			MyCheckBox.Enabled = true;
		}

		public virtual void DeactivateIt()
		{
			base.DeactivateIt ();
			MyCheckBox.Enabled = false;
		}

		public override void SetTabIndex(int NewTabIndex)
		{
			base.SetTabIndex(NewTabIndex);
			MyCheckBox.TabIndex = NewTabIndex;
		}

		public override void SetValue(object[] vVal)
		{
		    // Null and DBNull leave the box as it was, but HasChanged is still cleared below.
		    if (vVal[0] != null && vVal[0].GetType() != typeof(DBNull))
			{
			    switch (vVal[0].ToString())
			    {
			        case "Да":
			        case "1":
			            MyCheckBox.Checked = true;
			            // Assigning Checked fires CheckedChanged first, which resets the
			            // background, so this yellow remains.
			            if (RECIe.EditState == RowEditorState.Edit) { MyCheckBox.BackColor = System.Drawing.Color.Yellow; }
			            break;

                    case "Нет":
			        case "0":
			            MyCheckBox.Checked = false;
                        if (RECIe.EditState == RowEditorState.Edit) { MyCheckBox.BackColor = System.Drawing.Color.Yellow; }
                        break;

			        default:
			            // Other values go through Convert.ToBoolean; a string it cannot parse
			            // throws FormatException.
			            MyCheckBox.Checked = Convert.ToBoolean(vVal[0]);
			            break;
			    }
			}
		    // Cleared last because assigning Checked above may have fired CheckedChanged and set
		    // it.
		    HasChanged = false;
		}

		public override bool SetValue(object obj)
		{
			bool vRes = false;
			// Only text TryParse accepts counts, e.g. "true"; "1" returns false and leaves the box
			// unchanged.
			if (Boolean.TryParse(Convert.ToString(obj), out vRes))
			{
				MyCheckBox.Checked = vRes;
				return true;
			}
			return false;
		}

		public override object GetValue()
		{
            // Returns a boxed short, 1 or 0, rather than a bool.
            return Convert.ToInt16(MyCheckBox.Checked);
		}
		#endregion

		#region event handlers
		private void MyCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			HasChanged = true;
		    MyCheckBox.BackColor = System.Drawing.Color.FromName("Control");
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.MyCheckBox = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.MainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
            this.MainPanel.Controls.Add(this.MyCheckBox);
            this.MainPanel.Controls.Add(this.panel1);
            this.MainPanel.Size = new System.Drawing.Size(362, 24);
            this.MainPanel.Controls.SetChildIndex(this.bBottomBorder, 0);
            this.MainPanel.Controls.SetChildIndex(this.FieldCaption, 0);
            this.MainPanel.Controls.SetChildIndex(this.panel1, 0);
            this.MainPanel.Controls.SetChildIndex(this.MyCheckBox, 0);
            // 
            // FieldCaption
            // 
            this.FieldCaption.Location = new System.Drawing.Point(0, 0);
            this.FieldCaption.Size = new System.Drawing.Size(200, 22);
            // 
            // bBottomBorder
            // 
            this.bBottomBorder.Location = new System.Drawing.Point(0, 22);
            this.bBottomBorder.Size = new System.Drawing.Size(362, 2);
            // 
            // MyCheckBox
            // 
            this.MyCheckBox.AutoSize = true;
            this.MyCheckBox.BackColor = System.Drawing.SystemColors.Control;
            this.MyCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MyCheckBox.Location = new System.Drawing.Point(205, 0);
            this.MyCheckBox.Name = "MyCheckBox";
            this.MyCheckBox.Size = new System.Drawing.Size(157, 22);
            this.MyCheckBox.TabIndex = 5;
            this.MyCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.MyCheckBox.UseVisualStyleBackColor = false;
            this.MyCheckBox.Paint += new System.Windows.Forms.PaintEventHandler(this.MyCheckBox_Paint);
            this.MyCheckBox.CheckedChanged += new System.EventHandler(this.MyCheckBox_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(200, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(5, 22);
            this.panel1.TabIndex = 6;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // RowEditCheckBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.Name = "RowEditCheckBox";
            this.Size = new System.Drawing.Size(362, 24);
            this.MainPanel.ResumeLayout(false);
            this.MainPanel.PerformLayout();
            this.ResumeLayout(false);

		}

        private void MyCheckBox_Paint(object sender, PaintEventArgs e)
        {
            if (MyCheckBox.Focused)
            {
                // Starting 10 pixels left of the box hides the left edge, so this joins the part
                // drawn on panel1.
                ControlPaint.DrawFocusRectangle(e.Graphics, new System.Drawing.Rectangle(-10, 0, MyCheckBox.Width+10, MyCheckBox.Height),
                System.Drawing.Color.Blue, MyCheckBox.BackColor);
            }
            // Repaints panel1 so its part of the outline follows the box's focus.
            panel1.Refresh();
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {
            if (MyCheckBox.Focused)
            {
                // Extending 10 pixels past the panel hides the right edge, so the outline
                // continues into the box.
                ControlPaint.DrawFocusRectangle(e.Graphics, new System.Drawing.Rectangle(1, 0, panel1.Width+10, panel1.Height),
                    System.Drawing.Color.Blue, panel1.BackColor);
            }
        }

        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
	}
}
