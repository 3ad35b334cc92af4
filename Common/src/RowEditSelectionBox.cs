/*
 * A row-editor field that shows a display text while holding a separate key value picked from a
 * grid in a modal SimpleGridForm. SetValue(object[]) supplies the grid alias, key and display
 * columns, the initial key, an optional follow-up function and a filter name, then preselects the
 * matching row. The Insert key, the button, a double-click or a click on an empty field runs
 * MakeSelection, which builds a fresh selection form, shows it, copies the chosen row into text
 * and key, and may fill another field through a SQL call. GetValue returns the key, and Dispose
 * drops the form's stored filter state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Interfaces;

namespace Common
{
    public class RowEditSelectionBox : RowEdit
    {
        #region Свойства

        public override bool ReadOnly
        {
            // The getter reads the inverse of MyTextBox.Enabled, so a value of true means the
            // field is read-only.
            get => !MyTextBox.Enabled;
            // Disabling the text box also disables the select button, so a read-only field cannot
            // open the selection form by button, key or mouse.
            set => SelectBtn.Enabled = MyTextBox.Enabled = !value;
        }

        /// <summary>
        /// Created by SetValue(object[]) and again by each MakeSelection; GetValue and
        /// SetValue(object) read rows through it.
        /// </summary>
        private Common.Forms.SimpleGridForm SelectionForm;
        private string SelectionAliase;
        /// <summary>
        /// MeanColumn names the grid column holding the stored key, DisplayColumn the column whose
        /// text is shown.
        /// </summary>
        private string DisplayColumn, MeanColumn;
        /// <summary>
        /// Text of the form "&lt;name&gt;GetId[&lt;caption&gt;]&lt;rest&gt;" taken from vVal[4], or
        /// null when there is none.
        /// </summary>
        string function;
        /// <summary>
        /// The selected key; null or a value whose string form is empty means no value.
        /// </summary>
        private object MeanColumnValue;
        private MyValCollection MV;
        private string SelectionFilter;

        #endregion

        #region Events
        /// <summary>
        /// Raised just before the built-in selection form is shown, so a handler can adjust the
        /// form.
        /// </summary>
        public event SimpleTemplateDouble<RowEditSelectionBox, Common.Forms.SimpleGridForm> BeforeSelectionFormShowed;

        public event SimpleRetTemplate<string, RowEditSelectionBox> OnCustomValueFormat;

        /// <summary>
        /// When a handler is attached it replaces the built-in selection dialog entirely.
        /// </summary>
        public event Action<RowEditSelectionBox> OnCustomSelection;

        #endregion

        #region Constructors

        public RowEditSelectionBox(RowEditorCommonInfo RECIe)
            : base(RECIe)
        {
            InitializeComponent();

            ShowLeftBorder = ShowRightBorder = false;
            MeanColumnValue = null;
            MyTextBox.Text = "";
            this.SelectBtn.Image = global::Common.MediaResource.MediaResource.IncImg;
            isClearedField = true;
            MyTextBox.ContextMenu = getPoupUp();
            this.FieldCaption.ContextMenu = getPoupUp();
            MyTextBox.KeyDown += new KeyEventHandler(MyTextBox_KeyDown);

            MyTextBox.MouseDoubleClick += new MouseEventHandler(MyTextBox_MouseDoubleClick);
        }

        private void MyTextBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            MakeSelection();
        }
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            MyTextBox.Text = MyTextBox.Text.Trim();
        }
        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
        }

        /// <summary>
        /// Insert opens the selection; Delete clears through ClearWithDialog, but only when a key
        /// is set.
        /// </summary>
        private void MyTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Insert:
                    MakeSelection();
                    break;

                case Keys.Delete:
                    if (MeanColumnValue != null)
                    {
                        isClearedField = true;
                        ClearWithDialog();
                    }
                    break;
            }
        }

        #endregion

        #region Методы_ввода

        public override void ClearRecord()
        {
            base.ClearRecord();
            MeanColumnValue = null;
            MyTextBox.Text = "";
        }
        /// <summary>
        /// vVal needs at least six entries: [0] grid alias, [1] key column, [2] display column, [3]
        /// initial key, [4] optional function, [5] filter name. With a non-null key the grid is
        /// filled and the matching row selected. HasChanged is reset last so this preset does not
        /// count as an edit.
        /// </summary>
        public override void SetValue(object[] vVal)
        {
            SelectionAliase = Convert.ToString(vVal[0]);
            MeanColumn = Convert.ToString(vVal[1]);
            DisplayColumn = Convert.ToString(vVal[2]);
            MeanColumnValue = vVal[3];
            SelectionFilter = Convert.ToString(vVal[5]);
            try
            {
                // A non-string value throws InvalidCastException here and is treated as no
                // function.
                function = (string)vVal[4];
            }
            catch (Exception)
            {
                function = null;
            }

            SelectionForm = new Forms.SimpleGridForm(SelectionAliase);
            SelectionForm.Icon = Icon.FromHandle(global::Common.MediaResource.MediaResource.right.GetHicon());
            SelectionForm.ShowIcon = true;
            SelectionForm.myDataGridComplex1.CloseOnDoubleClick = true;
            SelectionForm.myDataGridComplex1.MainDataGrid.IsAsync = false;
            if (MeanColumnValue != null)
            {
                SelectionForm.myDataGridComplex1.ExecFillQuery(true);
                SelectCurrentRow();
                SelectionForm.myDataGridComplex1.MainDataGrid.LastKeyVal = Convert.ToString(vVal[3]);
                SelectionForm.myDataGridComplex1.MainDataGrid.SelectLastID();
                // A key preset on a new record is highlighted in yellow.
                if (RECIe.EditState == Interfaces.CommonEnums.RowEditorState.New)
                    MarkAutoSet();
            }

            HasChanged = false;
        }
        /// <summary>
        /// Strings are looked up as keys in the selection grid, filling it first if it has no data
        /// source, and the found row's display cell becomes the text; any exception returns false.
        /// Other values, null included, are shown directly as text, which is empty for null.
        /// MeanColumnValue is replaced in every case.
        /// </summary>
        public override bool SetValue(object obj)
        {
            MeanColumnValue = obj;
            if (obj is string)
            {
                try
                {

                    if (SelectionForm != null)
                        if (SelectionForm.myDataGridComplex1 != null)
                        {
                            if (SelectionForm.myDataGridComplex1.MainDataGrid.DataSource == null)
                                SelectionForm.myDataGridComplex1.MainDataGrid.ExecFillQuery(true);
                            SelectionForm.myDataGridComplex1.MainDataGrid.LastKeyVal = Convert.ToString(obj);
                            SelectionForm.myDataGridComplex1.MainDataGrid.SelectLastID();
                            if (SelectionForm.myDataGridComplex1.MainDataGrid.CurrentRow != null)
                                MyTextBox.Text = SelectionForm.myDataGridComplex1.MainDataGrid.CurrentRow.Cells[DisplayColumn].Value.ToString();
                        }
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                MyTextBox.Text = Convert.ToString(obj);
            }
            return true;
        }

        public override void SetTabIndex(int NewTabIndex)
        {
            base.SetTabIndex(NewTabIndex);
            MyTextBox.TabIndex = NewTabIndex;
        }
        /// <summary>
        /// Also refreshes MV from the current selection form. Returns null both for no key and for
        /// a key whose string form is empty, such as "" or DBNull.Value.
        /// </summary>
        public override object GetValue()
        {
            MV = SelectionForm.GetValCollection();
            if (MeanColumnValue == null) return null;
            else if (string.IsNullOrEmpty(MeanColumnValue.ToString())) return null;
            else return MeanColumnValue;
        }

        /// <summary>
        /// Shows text without touching the key and repeats it in a tooltip, so text wider than the
        /// box can still be read.
        /// </summary>
        public void SetNonValuedText(string Text)
        {
            MyTextBox.Text = Text;
            ToolTip ToolTipControl = new ToolTip();
            ToolTipControl.SetToolTip(MyTextBox, Text);
        }

        #endregion

        #region Tools

        /// <summary>
        /// Looks for the row whose key cell, as a string, equals MeanColumnValue; object.Equals
        /// matches only when MeanColumnValue is itself a string, e.g. "15" matches a cell holding
        /// 15. On a match the text is set, the key takes the cell's own typed value, and the first
        /// visible cell becomes current; the scan stops at the first match that has a visible cell.
        /// </summary>
        private void SelectCurrentRow()
        {
            DataGridViewRowCollection DRC = SelectionForm.myDataGridComplex1.MainDataGrid.Rows;
            for (int i = 0; i < DRC.Count; i++)
            {
                if (Equals(Convert.ToString(DRC[i].Cells[MeanColumn].Value), MeanColumnValue))
                {
                    MyTextBox.Text = Convert.ToString(DRC[i].Cells[DisplayColumn].Value);
                    MeanColumnValue = DRC[i].Cells[MeanColumn].Value;
                    SelectionForm.myDataGridComplex1.MainDataGrid.IsActive = true;
                    foreach (DataGridViewCell Cell in SelectionForm.myDataGridComplex1.MainDataGrid.Rows[i].Cells)
                    {
                        if (Cell.Visible)
                        {
                            SelectionForm.myDataGridComplex1.MainDataGrid.CurrentCell = Cell;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new selection form on each call, fills it, and shows it modally near the parent
        /// form. After a double-click close it copies the chosen row's display and key columns. If
        /// a function was configured, its GetId[...] part names the field to fill from a SQL call
        /// made with the chosen row's id.
        /// </summary>
        private void MakeSelection()
        {
            if (OnCustomSelection != null) OnCustomSelection.Invoke(this);
            else
            {
                SelectionForm = new Common.Forms.SimpleGridForm(SelectionAliase, true);
                SelectionForm.myDataGridComplex1.MainDataGrid.IsAsync = false;
                SelectionForm.DoLoadSL = true;
                SelectionForm.ModalMode = true;
                SelectionForm.myDataGridComplex1.MainDataGrid.UpdateMechanism = MyDataGridRefreshMechanism.AutoRefresh;

                if (!string.IsNullOrEmpty(SelectionFilter))
                {
                    SelectionForm.myDataGridComplex1.MainDataGrid.FilterFormName = SelectionFilter;
                }
                SelectionForm.myDataGridComplex1.MainDataGrid.ForbidContextMenu = true;
                SelectionForm.IsClosedByDoubleClick = true;
                SelectionForm.DoLoad(false);
                // The parent grid's stored filter state is restored into the form only when a
                // filter form name is set and the storer exists.
                if (!string.IsNullOrEmpty(SelectionForm.myDataGridComplex1.MainDataGrid.FilterFormName) && RECIe.ParentGrid != null && RECIe.ParentGrid.SimpleParent.FilterParametersStorer != null)
                {
                    RECIe.ParentGrid.SimpleParent.FilterParametersStorer.RestoreFilterState(SelectionForm.FilterControl.BFC, true);
                }

                SelectionForm.Icon = Icon.FromHandle(global::Common.MediaResource.MediaResource.right.GetHicon());
                SelectionForm.ShowIcon = true;
                SelectionForm.myDataGridComplex1.CloseOnDoubleClick = true;

                SelectionForm.myDataGridComplex1.ExecFillQuery(true);
                SelectionForm.myDataGridComplex1.MainDataGrid.UnselectWhenUnfocused = false;
                SelectionForm.myDataGridComplex1.MainDataGrid.SelectionChanged += new EventHandler(MainDataGrid_SelectionChanged);
                // BeginInvoke queues SelectCurrentRow on the message loop, so it runs once
                // ShowDialog below has started and the grid is displayed, not now.
                this.BeginInvoke(new SimpleDelegate(SelectCurrentRow));
                SelectionForm.IsSelection = true;
                SelectionForm.StartPosition = FormStartPosition.Manual;
                // Placed 50 pixels right of and below the parent form's top-left corner.
                SelectionForm.Location = new Point(RECIe.ParentForm.Location.X + 50, RECIe.ParentForm.Location.Y + 50);

                if (BeforeSelectionFormShowed != null)
                    BeforeSelectionFormShowed.Invoke(this, SelectionForm);

                SelectionForm.ShowDialog();


                // The filter controls are cleared after the dialog closes, whatever the outcome.
                SelectionForm.FilterControl.BFC.Clear();
                if (SelectionForm.IsClosedByDoubleClick)
                {
                    MyTextBox.BackColor = WhitePnl.BackColor = Color.White;
                    MV = SelectionForm.GetValCollection();
                    MyTextBox.Text = Convert.ToString(MV.ByName(DisplayColumn).Value);
                    MeanColumnValue = MV.ByName(MeanColumn).Value;
                    if (function != null)
                    {
                        // GetSetting[...] parts are resolved first, which can change the text the
                        // GetId parsing below reads.
                        if (function.IndexOf("GetSetting[") != -1)
                            function = (string)Sets.GlobSet.ParseGetSetting(function, RECIe.EditState);
                        // The text must contain "GetId[" followed by "]". Example: "calc
                        // GetId[Price] 2" gives functionName "calc ", columnName "Price" and dop "
                        // 2", and with id 7 runs "calc  '7'  2".
                        int start = function.IndexOf("GetId[");
                        int end = function.IndexOf("]");
                        string functionName = function.Substring(0, start);
                        string columnName = function.Substring(start + 6, end - start - 6);
                        string dop = function.Substring(end + 1);
                        // Single quotes in the id are doubled so it stays one SQL string literal.
                        string id_1 = MV.ByName("id").Value.ToString();
                        DataBaseSQLite.MyDataTable dt = DataBaseSQLite.VDB.SQLExec(functionName + " '" + id_1.Replace("'", "''") + "' " + dop);
                        if (dt != null && dt.Count() > 0)
                        {
                            // Every field whose Caption equals columnName gets the first cell of
                            // the first result row.
                            foreach (RowEdit R in RECIe.ControlCollect)
                            {
                                if (R.Caption == columnName)
                                    R.SetValue(new object[] { dt.Rows[0][0].ToString() });
                            }
                        }
                    }
                }
                SelectionForm.Dispose();
            }


        }
        #endregion

        #region EventHandling

        private void MainDataGrid_SelectionChanged(object sender, EventArgs e)
        {
        }

        private void SelectBtn_Click(object sender, EventArgs e)
        {
            MakeSelection();
            // HasChanged is set after the dialog whatever its outcome.
            HasChanged = true;
        }

        private void MyTextBox_MouseDown(object sender, MouseEventArgs e)
        {
            // Clicking an empty field opens the selection at once; once text is present, a
            // double-click, Insert or the button does it.
            if (string.IsNullOrEmpty(MyTextBox.Text))
            {
                MakeSelection();
            }
        }

        #endregion

        #region Decorations

        public override void MarkAutoSet()
        {
            // Yellow marks a value filled automatically; UnMarkAutoSet and a completed selection
            // set white again.
            MyTextBox.BackColor = WhitePnl.BackColor = Color.Yellow;
        }

        public override void UnMarkAutoSet()
        {
            WhitePnl.BackColor = MyTextBox.BackColor = Color.White;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Before the selection form is disposed, its filter record is removed from the parent
        /// grid's storer, which needs each link of that chain to be non-null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (SelectionForm != null)
            {
                if (SelectionForm.myDataGridComplex1 != null)
                    if (SelectionForm.myDataGridComplex1.MainDataGrid != null)
                        if (RECIe != null)
                            if (!string.IsNullOrEmpty(SelectionForm.myDataGridComplex1.MainDataGrid.FilterFormName) && RECIe.ParentGrid != null && RECIe.ParentGrid.SimpleParent != null && RECIe.ParentGrid.SimpleParent.FilterParametersStorer != null)
                            {
                                RECIe.ParentGrid.SimpleParent.FilterParametersStorer.RemoveRecord(SelectionForm.FilterControl.BFC);
                            }
                SelectionForm.Dispose();
                SelectionForm = null;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #endregion


        #region Component Designer generated code

        private IContainer components;
        private System.Windows.Forms.Panel WhitePnl;
        private System.Windows.Forms.TextBox MyTextBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button SelectBtn;

        /// <summary>
        /// WhitePnl fills the space after the caption and holds the borderless read-only text box;
        /// panel1, docked right and 18 pixels wide, holds the select button.
        /// </summary>
        private void InitializeComponent()
        {
            this.WhitePnl = new System.Windows.Forms.Panel();
            this.MyTextBox = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SelectBtn = new System.Windows.Forms.Button();
            this.MainPanel.SuspendLayout();
            this.WhitePnl.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
            this.MainPanel.Controls.Add(this.WhitePnl);
            this.MainPanel.Controls.Add(this.panel1);
            this.MainPanel.Size = new System.Drawing.Size(362, 24);
            this.MainPanel.Controls.SetChildIndex(this.bBottomBorder, 0);
            this.MainPanel.Controls.SetChildIndex(this.FieldCaption, 0);
            this.MainPanel.Controls.SetChildIndex(this.panel1, 0);
            this.MainPanel.Controls.SetChildIndex(this.WhitePnl, 0);
            // 
            // FieldCaption
            // 
            this.FieldCaption.Size = new System.Drawing.Size(148, 22);
            // 
            // bBottomBorder
            // 
            this.bBottomBorder.Location = new System.Drawing.Point(3, 22);
            this.bBottomBorder.Size = new System.Drawing.Size(357, 2);
            // 
            // WhitePnl
            // 
            this.WhitePnl.BackColor = System.Drawing.Color.White;
            this.WhitePnl.Controls.Add(this.MyTextBox);
            this.WhitePnl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WhitePnl.Location = new System.Drawing.Point(151, 0);
            this.WhitePnl.Name = "WhitePnl";
            this.WhitePnl.Padding = new System.Windows.Forms.Padding(5);
            this.WhitePnl.Size = new System.Drawing.Size(191, 22);
            this.WhitePnl.TabIndex = 7;
            // 
            // MyTextBox
            // 
            this.MyTextBox.BackColor = System.Drawing.Color.White;
            this.MyTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.MyTextBox.Cursor = System.Windows.Forms.Cursors.Default;
            this.MyTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MyTextBox.Location = new System.Drawing.Point(5, 5);
            this.MyTextBox.Name = "MyTextBox";
            this.MyTextBox.ReadOnly = true;
            this.MyTextBox.Size = new System.Drawing.Size(181, 13);
            this.MyTextBox.TabIndex = 0;
            this.MyTextBox.WordWrap = false;
            this.MyTextBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MyTextBox_MouseDown);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.SelectBtn);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(342, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(1);
            this.panel1.Size = new System.Drawing.Size(18, 22);
            this.panel1.TabIndex = 9;
            // 
            // SelectBtn
            // 
            this.SelectBtn.BackColor = System.Drawing.SystemColors.Control;
            this.SelectBtn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SelectBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.SelectBtn.FlatAppearance.BorderSize = 0;
            this.SelectBtn.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
            this.SelectBtn.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.SelectBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SelectBtn.Font = new System.Drawing.Font("Arial", 9F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.SelectBtn.Location = new System.Drawing.Point(1, 1);
            this.SelectBtn.Name = "SelectBtn";
            this.SelectBtn.Padding = new System.Windows.Forms.Padding(1);
            this.SelectBtn.Size = new System.Drawing.Size(16, 20);
            this.SelectBtn.TabIndex = 7;
            this.SelectBtn.TabStop = false;
            this.SelectBtn.UseVisualStyleBackColor = false;
            this.SelectBtn.Click += new System.EventHandler(this.SelectBtn_Click);
            // 
            // RowEditSelectionBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.Name = "RowEditSelectionBox";
            this.ShowLeftBorder = true;
            this.ShowRightBorder = true;
            this.Size = new System.Drawing.Size(362, 24);
            this.MainPanel.ResumeLayout(false);
            this.WhitePnl.ResumeLayout(false);
            this.WhitePnl.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
