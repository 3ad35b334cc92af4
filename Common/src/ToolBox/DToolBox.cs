/*
 * Provides a record toolbar in a ToolStripPanel: navigation buttons, add, edit, delete, view,
 * refresh, filter and Excel export. Most buttons forward their click to the active MDI child, if
 * it is a SimpleForm; the filter button instead raises FilterButtonClicked. Two flag enums drive
 * the buttons: the indexers read one button's Enabled state or set several at once, and
 * ToolBoxStates and ToolNavigateStates combine the enabled buttons into a single value. Every
 * ToolStrip placed in the panel is held to the height given by StripsHeight.
 */
using System;
using System.Windows.Forms;
using Common.Forms;
using Interfaces;

namespace Common.ToolBox
{
   
    public partial class DToolBox : ToolStripPanel, IDToolBoxInterface
    {

        /// <summary>
        /// Raised in place of calling the active form, so the filter handling lives with whoever
        /// subscribes. FilterBtn starts hidden and disabled.
        /// </summary>
        public event EventHandler FilterButtonClicked;


        #region CType Declares
        /// <summary>
        /// Set again on each click from the current active MDI child, so it only records the form
        /// that received the last command.
        /// </summary>
        private SimpleForm ActForm;
        /// <summary>
        /// This default of 31 matches the height of MainTools in the designer code.
        /// </summary>
        private int _StripsHeight=31;
        private bool[] states;
        private bool isDisabled;
        #endregion
        public DToolBox()
        {
            InitializeComponent();
            // The array is sized from the items created in InitializeComponent, so it has to come
            // after that call.
            states= new bool[this.MainTools.Items.Count];
         
        }

        [System.ComponentModel.Category("MY")]
        [System.ComponentModel.Description("Высота ToolStrip'ов")]
        [System.ComponentModel.Browsable(true)]
        public int StripsHeight
        {
            get { return _StripsHeight; }
            set
            {
                _StripsHeight = value;
                foreach (Control cont in this.Controls)
                {
                    if (cont is ToolStrip)
                    {
                        // Strips already fixed at this height are skipped, which avoids needless
                        // size changes and relayouts.
                        if (cont.MinimumSize.Height == _StripsHeight && cont.MaximumSize.Height == _StripsHeight)
                            continue;

                        // Setting minimum and maximum height to the same value pins the height. A
                        // width of 0 in MaximumSize means the width is not limited.
                        cont.MinimumSize = new System.Drawing.Size(0, _StripsHeight);
                        cont.MaximumSize = cont.MinimumSize;
                    }
                  
                }
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);

            // Each newly added ToolStrip gets the same fixed height as the strips set through
            // StripsHeight.
            if (e.Control is ToolStrip)
            {
                (e.Control as ToolStrip).MinimumSize = new System.Drawing.Size(0, _StripsHeight);
                (e.Control as ToolStrip).MaximumSize = (e.Control as ToolStrip).MinimumSize;
            }

            SuspendLayout();
            // Working from the last control down to the second, each control is moved to the left
            // edge at the Top of the control before it and then brought to the front. Layout stays
            // suspended until the loop finishes.
            for (int i = this.Controls.Count - 1; i > 0; i--)
            {
                this.Controls[i].Location = new System.Drawing.Point(0, this.Controls[i - 1].Top);
                this.Controls[i].BringToFront();
            }
            ResumeLayout();
        }

        #region Cproperty
        /// <summary>
        /// Builds the flags from each button's Enabled state. For example, if only Add and Delete
        /// are enabled, the result is xAdd | xDel; if none are, it is xNone.
        /// </summary>
        public DToolBoxButton ToolBoxStates
        {
            get
            {
                DToolBoxButton functstate = DToolBoxButton.xNone;
                if (AddRecBtn.Enabled)
                    functstate = functstate | DToolBoxButton.xAdd;
                if (DelRecBtn.Enabled)
                    functstate = functstate | DToolBoxButton.xDel;
                if (EditRecBtn.Enabled)
                    functstate = functstate | DToolBoxButton.xEdit;
                if (ReadOnlyBtn.Enabled)
                    functstate = functstate | DToolBoxButton.xView;
                if (PrintBtn.Enabled)
                    functstate = functstate | DToolBoxButton.xPrint;
                if (RefreshRecBtn.Enabled)
                    functstate = functstate | DToolBoxButton.xRefresh;
                if (FilterBtn.Enabled)
                    functstate = functstate | DToolBoxButton.xFilter;
                return functstate;
            }

        }
        /// <summary>
        /// This works like ToolBoxStates, but for the four navigation buttons.
        /// </summary>
        public DToolNavigateBoxButton ToolNavigateStates
        {
            get
            {
                DToolNavigateBoxButton NavigateState = DToolNavigateBoxButton.xNone;
                if (FirstRecBtn.Enabled)
                    NavigateState = NavigateState | DToolNavigateBoxButton.xFirstRec;
                if (PrevRecBtn.Enabled)
                    NavigateState = NavigateState | DToolNavigateBoxButton.xPrevRec;
                if (NextRecBtn.Enabled)
                    NavigateState = NavigateState | DToolNavigateBoxButton.xNextRec;
                if (LastRectBtn.Enabled)
                    NavigateState = NavigateState | DToolNavigateBoxButton.xLastRec;
                return NavigateState;
            }
        }
        #endregion

        #region Cindexers
        public bool this[DToolBoxButton button]
        {
            get
            {
                // The getter matches exact values only. A combined value such as xAdd | xDel, or
                // xAll, falls to the default branch and returns false.
                switch (button)
                {
                    case DToolBoxButton.xAdd:
                        {
                            return AddRecBtn.Enabled;
                        }
                    case DToolBoxButton.xDel:
                        {
                            return DelRecBtn.Enabled;
                        }
                    case DToolBoxButton.xEdit:
                        {
                            return EditRecBtn.Enabled;
                        }
                    case DToolBoxButton.xView:
                        {
                            return ReadOnlyBtn.Enabled;
                        }
                    case DToolBoxButton.xPrint:
                        {
                            return PrintBtn.Enabled;
                        }
                    case DToolBoxButton.xRefresh:
                        {
                            return RefreshRecBtn.Enabled;
                        }
                    case DToolBoxButton.xFilter:
                        {
                            return FilterBtn.Enabled;
                        }
                    default:
                        {
                            return false;
                        }
                }
            }
            // The setter tests each flag separately, so a combined value enables or disables every
            // button it includes. For example, xAdd | xEdit changes two buttons.
            set
            {
                if ((button & DToolBoxButton.xAdd) == DToolBoxButton.xAdd)
                    AddRecBtn.Enabled = value;
                if ((button & DToolBoxButton.xDel) == DToolBoxButton.xDel)
                    DelRecBtn.Enabled = value;
                if ((button & DToolBoxButton.xEdit) == DToolBoxButton.xEdit)
                    EditRecBtn.Enabled = value;
                if ((button & DToolBoxButton.xView) == DToolBoxButton.xView)
                    ReadOnlyBtn.Enabled = value;
                if ((button & DToolBoxButton.xPrint) == DToolBoxButton.xPrint)
                    PrintBtn.Enabled = value;
                if ((button & DToolBoxButton.xRefresh) == DToolBoxButton.xRefresh)
                    RefreshRecBtn.Enabled = value;
                if ((button & DToolBoxButton.xFilter) == DToolBoxButton.xFilter)
                    FilterBtn.Enabled = value;
            }
        }
        /// <summary>
        /// This follows the same rules as the other indexer: the getter answers for a single flag
        /// only, and the setter applies every flag contained in the value.
        /// </summary>
        public bool this[DToolNavigateBoxButton button]
        {
            get
            {
                switch (button)
                {
                    case DToolNavigateBoxButton.xFirstRec:
                        {
                            return FirstRecBtn.Enabled;
                        }
                    case DToolNavigateBoxButton.xPrevRec:
                        {
                            return PrevRecBtn.Enabled;
                        }
                    case DToolNavigateBoxButton.xNextRec:
                        {
                            return NextRecBtn.Enabled;
                        }
                    case DToolNavigateBoxButton.xLastRec:
                        {
                            return LastRectBtn.Enabled;
                        }
                    default:
                        {
                            return false;
                        }

                }
            }
            set
            {
                if ((button & DToolNavigateBoxButton.xFirstRec) == DToolNavigateBoxButton.xFirstRec)
                    FirstRecBtn.Enabled = value;
                if ((button & DToolNavigateBoxButton.xPrevRec) == DToolNavigateBoxButton.xPrevRec)
                    PrevRecBtn.Enabled = value;
                if ((button & DToolNavigateBoxButton.xNextRec) == DToolNavigateBoxButton.xNextRec)
                    NextRecBtn.Enabled = value;
                if ((button & DToolNavigateBoxButton.xLastRec) == DToolNavigateBoxButton.xLastRec)
                    LastRectBtn.Enabled = value;

            }
        }
        #endregion

        #region CMethods
        public void SetAllNavigate(bool bState)
        {
            // This changes every navigation button whose flag is part of xAll.
            this[DToolNavigateBoxButton.xAll] = bState;
        }
        public void SetAllToolBtns(bool bState)
        {
            // This changes every action button whose flag is part of xAll.
            this[DToolBoxButton.xAll] = bState;
        }
     
        private delegate void SetTextCallback(bool state);
        /// <summary>
        /// The call can come from any thread. Off the UI thread it is sent back through Invoke,
        /// which waits for it to finish, and then enables or disables the whole MainTools strip at
        /// once.
        /// </summary>
        public void SwitchState(bool state)
        {
            if (this.MainTools.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(SwitchState);
                this.Invoke(d, new object[] { state });
            }
            else
            {

                this.MainTools.Enabled = state;
            }
        }
        /// <summary>
        /// Looks up an item by its Name, as assigned in the designer, for example "PrintBtn". A
        /// name that matches no item is ignored.
        /// </summary>
        public void setVisibleSate(string name, bool state)
        {
            if (this.MainTools.Items[name] != null)
                this.MainTools.Items[name].Visible = state;
        }

        #endregion

        #region ToolBar Events


        /// <summary>
        /// Exposes the panel itself as a ToolStripPanel, so callers can host it without knowing the
        /// DToolBox type.
        /// </summary>
        public ToolStripPanel PanelControl
        {
            get { return this; }
        }

        /// <summary>
        /// Brings the active MDI child to the front before returning it. The result is null when
        /// there is no active child, or when the active child is not a SimpleForm, because of the
        /// "as" cast.
        /// </summary>
        private SimpleForm GetActiveChild()
        {
            Form fc = null;
            fc = Sets.GlobSet.CMFC.MActiveMdiChild;
            if (fc is SimpleForm || fc != null)
            {
                fc.BringToFront();
                return fc as SimpleForm;
            }
            return null;
        }
        /// <summary>
        /// Each button handler gets the active form and forwards the command to it; with no
        /// suitable form, the click does nothing.
        /// </summary>
        private void FirstRecBtn_Click(object sender, System.EventArgs e)
        {
            ActForm = GetActiveChild();
            if (ActForm != null)
                ActForm.GFirstRec();
        }

        private void PrevRecBtn_Click(object sender, System.EventArgs e)
        {
            ActForm = GetActiveChild();
            if (ActForm != null)
                ActForm.GPrevRec();

        }

        private void NextRecBtn_Click(object sender, System.EventArgs e)
        {
            ActForm = GetActiveChild();
            if (ActForm != null)
                ActForm.GNexRec();
        }

        private void LastRecBtn_Click(object sender, System.EventArgs e)
        {
            ActForm = GetActiveChild();
            if (ActForm != null)
                ActForm.GLastRec();
        }

        private void AddRecBtn_Click(object sender, System.EventArgs e)
        {
            ActForm = GetActiveChild();
            if (ActForm != null)
                ActForm.GAddRec();

        }

        private void DelRectBtn_Click(object sender, System.EventArgs e)
        {
            ActForm = GetActiveChild();
            if (ActForm != null)
                ActForm.GDelRec();
        }

        private void EditRecBtn_Click(object sender, System.EventArgs e)
        {
            ActForm = GetActiveChild();
            if (ActForm != null)
                ActForm.GEditRec();
        }

        private void RefreshRecBtn_Click(object sender, System.EventArgs e)
        {
            // Goes through the public RefreshActiveGrid so that code outside the toolbar can
            // trigger the same refresh.
            RefreshActiveGrid();
        }
        private void ReadOnlyBtn_Click(object sender, System.EventArgs e)
        {
            ActForm = GetActiveChild();
            if (ActForm != null)
                ActForm.GViewRec();
        }

        private void PrintBtn_Click(object sender, System.EventArgs e)
        {
            ActForm = GetActiveChild();
            if (ActForm != null)
                ActForm.PrintForm();
        }
        public void RefreshActiveGrid()
        {
            ActForm = GetActiveChild();
            if(ActForm!=null)
                ActForm.GRefreshRec();
        }
        #endregion

        /// <summary>
        /// Passes on the original sender and arguments, so subscribers see the FilterBtn button as
        /// the sender.
        /// </summary>
        private void FilterBtn_Click(object sender, EventArgs e)
        {
            if (FilterButtonClicked != null)
                FilterButtonClicked(sender, e);
        }
    }


}
