/*
 * Stacks child controls as full-width rows from the top down, and the panel's height follows the
 * sum of the row heights. A control added with AddControl joins Controls, and the "Parent" layout
 * event that follows puts it at LastPoint. That moves LastPoint below it and records its height in
 * RowsHash. When a row is resized later, Ctrl_Resize compares the new height with the recorded one
 * and moves every later row and the panel's bottom by the difference. LastPoint is the cursor
 * shared by these methods, and ClearControls and ResumeLayout reset it to the origin.
 */
using Interfaces;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace Common.Logging.RecDiffLog
{
    public class MyTablePanel : Panel
    {
        private IContainer components;
        /// <summary>
        /// Top-left corner for the next row; its Y is the total height of the rows placed so far.
        /// </summary>
        Point LastPoint = new Point(0, 0);
        /// <summary>
        /// Maps each row control to its height as last seen, so a resize can work out how far it
        /// changed.
        /// </summary>
        HashTableTypedDouble<Control, MyTableRow> RowsHash = new HashTableTypedDouble<Control, MyTableRow>();
        public MyTablePanel()
        {
            InitializeComponent();
        }
        protected override void OnLayout(LayoutEventArgs levent)
        {
            this.MyTablePanel_Layout(this, levent);
        }
        /// <summary>
        /// Replays the row placement for every control in collection order, starting again from the
        /// top: the panel grows again from no height to the sum of its rows.
        /// </summary>
        public void ResumeLayout(bool b)
        {
            LastPoint = new Point(0, 0);
            Height = 0;
            foreach (Control c in this.Controls)
            {
                MyTablePanel_Layout(this, new LayoutEventArgs(c, "Parent"));
            }
            base.ResumeLayout();
        }
        private void MyTablePanel_Layout(object sender, LayoutEventArgs e)
        {
            string eAffectedProperty = e.AffectedProperty;
            // A "Parent" layout event is raised when a control joins the panel; only that event
            // places a row, and all other layout events are ignored. Mono also raises it without a
            // joining control.
            if (eAffectedProperty == "Parent" && e.AffectedControl != null && e.AffectedControl.Parent == this)
            {
                // Example: rows 20 and 30 high are placed at Y 0 and Y 20, which leaves LastPoint
                // at Y 50 and the panel 50 high.
                e.AffectedControl.Location = LastPoint;
                e.AffectedControl.Width = this.Width;
                LastPoint.Offset(0, e.AffectedControl.Height);
                this.Height += e.AffectedControl.Height;
                // A height is recorded only the first time a control is seen, so a replay from
                // ResumeLayout keeps existing entries.
                if (!RowsHash.ContainsKey(e.AffectedControl))
                {
                    MyTableRow Info = new MyTableRow();
                    Info.LastHeight = e.AffectedControl.Height;
                    RowsHash[e.AffectedControl] = Info;
                }
            }
        }
        /// <summary>
        /// The rows stay as wide as the panel when it is resized, as when the scroll bar beside it
        /// is shown or hidden.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            foreach (Control c in this.Controls)
            {
                c.Width = this.Width;
            }
        }
        public void AddControl(Control Ctrl)
        {
            this.Controls.Add(Ctrl);
            Ctrl.Width = this.Width;
            // Subscribing here lets later height changes of this row shift the rows below it.
            Ctrl.Resize += Ctrl_Resize;
        }
        private void Ctrl_Resize(object sender, EventArgs e)
        {
            Control C = sender as Control;
            if (this.Controls.Contains(C))
            {
                int Index = this.Controls.IndexOf(C);
                if (Index >= 0)
                {
                    MyTableRow RowInfo = RowsHash[C];
                    if (RowInfo == null)
                    {
                        RowInfo = new MyTableRow();
                        RowInfo.LastHeight = C.Height;
                        RowsHash[C] = RowInfo;
                    }
                    // Example: the row at index 1 grows from 30 to 45, so the offset is 15, every
                    // control after index 1 moves down 15, and LastPoint and the panel height each
                    // grow by 15.
                    int offsetHeight = C.Height - RowInfo.LastHeight;
                    RowInfo.LastHeight = C.Height;
                    if (offsetHeight != 0)
                    {
                        // Assumes the order of Controls matches the top-to-bottom order of the
                        // rows.
                        for (int i = this.Controls.Count - 1; i > Index; i--)
                        {
                            this.Controls[i].Top += offsetHeight;
                        }
                        LastPoint.Offset(0, offsetHeight);
                        this.Height += offsetHeight;
                    }
                }
                else
                {
                    C.Location = LastPoint;
                    C.Width = this.Width;
                    LastPoint.Offset(0, C.Height);
                    this.Height += C.Height;
                    if (!this.RowsHash.ContainsKey(C))
                    {
                        MyTableRow Info = new MyTableRow();
                        Info.LastHeight = C.Height;
                        RowsHash[C] = Info;
                    }
                }
            }
        }
        public void ClearControls()
        {
            // Resets the cursor and height and forgets recorded heights, so the next added control
            // starts again at the top.
            this.LastPoint = new Point(0, 0);
            this.Height = 0;
            this.RowsHash.Clear();
            this.Controls.Clear();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            components = new Container();
        }
    }
    public class MyTableRow
    {
        /// <summary>
        /// Stays -1 until it is set to the control's height when the row is first recorded.
        /// </summary>
        public int LastHeight = -1;
    }
}
