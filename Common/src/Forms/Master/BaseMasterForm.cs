/*
 * Runs a step-by-step wizard: a page controller supplies BaseFrame pages, one of which at a time
 * fills the main panel while the bottom ButtonController moves between them. The constructor wires
 * the controller to the form and shows its current frame; with the PageSelector fill type it also
 * puts a FrameSelector in the title panel for jumping to a page by a string identifier. Each
 * navigation handler removes the frame on display, gets the next, previous or chosen frame, sets
 * Next/Prev availability from its page number, then replaces the custom buttons with that frame's
 * own. Data grids on shown pages are found recursively so HeadGrid follows the grid that has
 * focus.
 */
using Common.CustomControls.Master;
using Interfaces.Master;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Common.Forms.Master
{
    public partial class BaseMasterForm : SimpleForm
    {
        private FillLeftType _fillType;
        /// <summary>
        /// Source of every page shown here; it also receives this form and its button bar in the
        /// constructor.
        /// </summary>
        private IPageController PageColl;

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Assigns the class style outright instead of combining it with the style the base
                // class returned.
                cp.ClassStyle = 0x208;
                return cp;
            }
        }

        /// <summary>
        /// These four properties read and write btnController directly, so they share state with
        /// the direct writes in PageColl_OnFrameChanged.
        /// </summary>
        public bool btnNextEnabled
        {
            get
            {
                return this.btnController.btnNextEnabled;
            }
            set
            {
                this.btnController.btnNextEnabled = value;
            }
        }

        public bool btnPrevEnabled
        {
            get
            {
                return this.btnController.btnPrevEnabled;
            }
            set
            {
                this.btnController.btnPrevEnabled = value;
            }
        }

        public bool btnFinishEnabled
        {
            get
            {
                return this.btnController.btnFinishEnabled;
            }
            set
            {
                this.btnController.btnFinishEnabled = value;
            }
        }

        public bool btnCancelEnabled
        {
            get
            {
                return this.btnController.btnCancelEnabled;
            }
            set
            {
                this.btnController.btnCancelEnabled = value;
            }
        }

        /// <summary>
        /// The getter returns the full decorated Text, not the value set: setting "X" makes it read
        /// back "Мастер проектов. [Текущий проект: X]".
        /// </summary>
        public string FormTitle
        {
            get
            {
                return this.Text;
            }

            set
            {
                this.Text = "Мастер проектов. [Текущий проект: " + value+"]";
            }
        }

        /// <summary>
        /// Updated to the Title of whichever frame was placed last.
        /// </summary>
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Keyed by the page control itself; filled by PageColl_OnFrameChanged after that page's
        /// grids are hooked.
        /// </summary>
        private System.Collections.Hashtable ScannedPages = new System.Collections.Hashtable();

        public BaseMasterForm(IPageController _PageColl, FillLeftType FillType)
        {
            this.InitializeComponent();
            this._fillType = FillType;
            this.Load += new System.EventHandler(this.BaseMasterForm_Load);
            this.FormClosed += new FormClosedEventHandler(BaseMasterForm_FormClosed);
            BaseFrame pnlTitleTmp;

            // Only this fill type gets a selector, and it becomes the first control in pnlTitle,
            // which is where BaseMasterForm_FormClosed looks for it.
            if (FillType == FillLeftType.PageSelector)
            {
                FrameSelector pageSelec = new FrameSelector(_PageColl);
                pageSelec.OnSetActiveFrame += PageSelec_OnSetActiveFrame;
                pageSelec.Dock = DockStyle.Fill;
                pageSelec.Location = new Point(0, 0);
                this.pnlTitle.Controls.Add(pageSelec);
            }

            this.btnController.NextPrev_click += new System.EventHandler(this.btnController_NextPrev_click);
            this.btnController.Cancel_click += new System.EventHandler(this.btnController_Cancel_click);
            this.btnController.Finish_click += new System.EventHandler(this.btnController_Finish_click);

            this.AllMyDataGrids = new Interfaces.DataGridHashTable();

            PageColl = _PageColl;
            PageColl.SimpleParent = this;
            PageColl.OnFormTitleChanged += new System.EventHandler(PageColl_OnFormTitleChanged);
            this.FormTitle = PageColl.FormTitle;

            /*** Заполянем PageColl ***/
            PageColl.OnFrameChanged += new Action<UserControl>(PageColl_OnFrameChanged);
            PageColl.BtnController = this.btnController;

            // The first frame is fetched and placed by hand, because GetCurrFrame does not raise
            // OnFrameChanged.
            pnlTitleTmp = PageColl.GetCurrFrame() as BaseFrame;
            pnlTitleTmp.Dock = DockStyle.Fill;
            pnlTitleTmp.Location = new Point(0, 0);
            this.pnlMainBox.Controls.Add(pnlTitleTmp);

            this.Title = pnlTitleTmp.Title;

            // Из за того, что при PageColl.GetCurrFrame() получаем первый кадр,
            // и он не попадает в PageColl.OnFrameChanged
            this.btnPrevEnabled = false;
            UpdateCustomButton(pnlTitleTmp);
        }

        /// <summary>
        /// Only with a FrameSelector in the title panel is PrepareToDispose called on it; the panel
        /// is emptied either way.
        /// </summary>
        void BaseMasterForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            FrameSelector selector = pnlTitle.Controls.Count > 0 ? pnlTitle.Controls[0] as FrameSelector : null;
            if (selector != null)
                selector.PrepareToDispose();
            this.pnlTitle.Controls.Clear();
        }

        void BaseMasterForm_Load(object sender, EventArgs e)
        {
            // Guards against an empty page collection before scanning the current frame's grids.
            if (PageColl.CountItems > 0)
            {
                ScanGrids(PageColl.GetCurrFrame());
            }

            splitContainer1.SplitterDistance = 240;
        }

        void PageColl_OnFormTitleChanged(object sender, EventArgs e)
        {
            this.FormTitle = PageColl.FormTitle;
        }

        /// <summary>
        /// Copies the new frame's four button flags onto the bar, then hooks its grids.
        /// </summary>
        private void PageColl_OnFrameChanged(UserControl obj)
        {
            this.btnController.btnFinishEnabled = (obj as BaseFrame).btnFinishEnabled;
            this.btnController.btnCancelEnabled = (obj as BaseFrame).btnCancelEnabled;
            this.btnController.btnNextEnabled = (obj as BaseFrame).btnNextEnabled;
            this.btnController.btnPrevEnabled = (obj as BaseFrame).btnPrevEnabled;

            if (!ScannedPages.ContainsValue(obj))
            {
                ScanGrids(obj);
                ScannedPages[obj] = ";) yes";
            }
        }

        /// <summary>
        /// Depth-first walk; it stops at a MyDataGrid and does not look inside it, so grids nested
        /// in grids are not hooked.
        /// </summary>
        private void ScanGrids(Control MasterCtrl)
        {
            if (MasterCtrl is MyDataGrid)
            {
                (MasterCtrl as MyDataGrid).Enter += new System.EventHandler(this.BaseMasterForm_Enter);
                (MasterCtrl as MyDataGrid).Leave += new System.EventHandler(this.BaseMasterForm_Leave);
            }
            else
            {
                foreach (Control ctrl in MasterCtrl.Controls)
                    ScanGrids(ctrl);
            }
        }

        /// <summary>
        /// Enter and Leave together keep HeadGrid pointing at the focused grid or null.
        /// </summary>
        private void BaseMasterForm_Leave(object sender, System.EventArgs e)
        {
            this.HeadGrid = null;
        }

        private void BaseMasterForm_Enter(object sender, System.EventArgs e)
        {
            this.HeadGrid = sender as MyDataGrid;
        }

        private void PageSelec_OnSetActiveFrame(string obj)
        {
            // Runs before GetFreeFrame so GetCurrFrame still returns the frame on display.
            if (pnlMainBox.Controls.Count > 0)
                pnlMainBox.Controls.Remove(PageColl.GetCurrFrame());

            BaseFrame pnlTitleTmp = null;
            // Both buttons start enabled; the checks below turn off only what the new page rules
            // out.
            this.btnNextEnabled = this.btnPrevEnabled = true;

            pnlTitleTmp = PageColl.GetFreeFrame(obj) as BaseFrame;

            // With CountItems 5, page 5 (or any page flagged NowLast) disables Next; page 1
            // disables Prev, so a one-page collection ends with both off.
            if ((pnlTitleTmp.PageNumber == PageColl.CountItems) ||
                (pnlTitleTmp.NowLast == true))
            {
                this.btnNextEnabled = false;
            }

            if (pnlTitleTmp.PageNumber == 1)
                this.btnPrevEnabled = false;

            pnlTitleTmp.Dock = DockStyle.Fill;
            pnlTitleTmp.Location = new Point(0, 0);
            // Old page buttons are removed before UpdateCustomButton adds the new frame's, so they
            // never pile up.
            this.btnController.RemoveCustomButton();
            this.pnlMainBox.Controls.Add(pnlTitleTmp);

            this.Title = pnlTitleTmp.Title;

            UpdateCustomButton(pnlTitleTmp);
        }

        private void btnController_Finish_click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Cancel simply closes the form, which triggers BaseMasterForm_FormClosed.
        /// </summary>
        private void btnController_Cancel_click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The clicked button's Tag tells Next from Prev; the rest mirrors
        /// PageSelec_OnSetActiveFrame.
        /// </summary>
        private void btnController_NextPrev_click(object sender, EventArgs e)
        {
            if (pnlMainBox.Controls.Count > 0)
                pnlMainBox.Controls.Remove(PageColl.GetCurrFrame());

            BaseFrame pnlTitleTmp = null;
            this.btnNextEnabled = this.btnPrevEnabled = true;

            // Обрабатываем случай, когда кадр вперед
            if ((ButtonController.ButtonsType)(sender as Button).Tag == ButtonController.ButtonsType.NextButton)
            {
                // Removal above happened first, so GetCurrFrame there still returned the old frame
                // before this moves on.
                pnlTitleTmp = PageColl.GetNextFrame() as BaseFrame;

                if ((pnlTitleTmp.PageNumber == PageColl.CountItems) ||
                    (pnlTitleTmp.NowLast == true))
                {
                    this.btnNextEnabled = false;
                }

                // Обрабатываем случай, когда кадр назад
            }
            else if ((ButtonController.ButtonsType)(sender as Button).Tag == ButtonController.ButtonsType.PrevButton)
            {
                pnlTitleTmp = PageColl.GetPrevFrame() as BaseFrame;
                // Only the Prev branch checks for page 1, and only the Next branch checks for the
                // last page.
                if (pnlTitleTmp.PageNumber == 1)
                    this.btnPrevEnabled = false;
            }

            pnlTitleTmp.Dock = DockStyle.Fill;
            pnlTitleTmp.Location = new Point(0, 0);
            this.btnController.RemoveCustomButton();
            this.pnlMainBox.Controls.Add(pnlTitleTmp);

            this.Title = pnlTitleTmp.Title;

            UpdateCustomButton(pnlTitleTmp);
        }

        /// <summary>
        /// Adds each of the page's buttons to the bar in the order of CustomButtons; it does not
        /// remove existing ones.
        /// </summary>
        private void UpdateCustomButton(BaseFrame Page)
        {
            foreach (Button item in Page.CustomButtons)
            {
                this.btnController.AddCustomButton(item);
            }
        }
    }
}
