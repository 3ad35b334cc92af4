/*
 * Shows journal entries of data changes, grouped by session, as a vertical list of RecItem
 * controls in tblFlow, loaded from SQLite queries built from the filter bar's where clause. A
 * filter change calls LoadData, which clears the list, shows the loading panel and starts
 * workerLoad; LoadDataAsync runs on the worker, queries sessions and their entries, and LoadCustom
 * builds items, sending UI work through Invoke and BeginInvoke. When the worker completes, the
 * loading panel is hidden, each item gets EndLoad and the scroll bar is recomputed. Scrolling
 * moves tblFlow's Top by hand, and CheckDisplayedItems flags the items inside the visible band.
 * The checkbox swaps the list for one item's history, saving the list under "BASE" in HistoryPages
 * and restoring it when unchecked.
 */
namespace Common.Logging.RecDiffLog {
    using Common.Dumper;
    using Common.Filter;
    using Common.Filter.FilterElements;
    using Common.MyXML;
    using DataBaseSQLite;
    using Interfaces;
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class RecDiffView : UserControl {

        public RecDiffView() {
            this.InitializeComponent();
            this.DoubleBuffered = true;
            // Reparenting pnlLoad from panel1 to the control itself lets it be centred over the
            // whole view rather than inside the scrolled panel.
            this.pnlLoad.Parent = this;
            this.panel1.Scroll += new ScrollEventHandler(this.panel1_Scroll);
            this.panel1.MouseWheel += new MouseEventHandler(this.panel1_MouseWheel);
            // Automatic scrolling is off: the scroll bar and the mouse wheel move tblFlow's Top
            // instead.
            this.panel1.AutoScroll = false;

            // Filter wiring and worker handlers are attached only at runtime, so the designer
            // never touches the database.
            if (Sets.GlobSet.ISRUNTIME) {
                this.filterBarComponent1.FilterName = "CommonFilters\\RecordDifference";
                this.filterBarComponent1.BFC.FilterChanged += this.BFC_FilterChanged;
                this.workerLoad.DoWork += this.workerLoad_DoWork;
                this.workerLoad.RunWorkerCompleted += this.workerLoad_RunWorkerCompleted;
                this.chkCurrentOnly.AutoSize = true;
                this.chkCurrentOnly.Text = "Только текущая запись";
                this.chkCurrentOnly.CheckedChanged += new EventHandler(this.chkCurrentOnly_CheckedChanged);
                this.filterBarComponent1.AddFilterElement(new FilterElementContainer(this.chkCurrentOnly));
                // Stays disabled until the CurrentItem setter receives a non-null item.
                this.chkCurrentOnly.Enabled = false;
                ((FilterElementCombo)this.filterBarComponent1.BFC.FilterElementCollection["Тип данных"]).DataSourceChanged
                    += this.RecDiffView_DataSourceChanged;
                // The combo's ParentChanged is called by hand while IsReady is held false;
                // afterwards IsReady gets back its earlier value rather than being forced to true.
                bool last = this.filterBarComponent1.BFC.IsReady;
                this.filterBarComponent1.BFC.IsReady = false;
                ((FilterElementCombo)this.filterBarComponent1.BFC.FilterElementCollection["Тип данных"]).ParentChanged(null, null);
                this.filterBarComponent1.BFC.IsReady = last;
            }

            // Needed for CancelAsync in LoadData; without it BackgroundWorker throws
            // InvalidOperationException.
            this.workerLoad.WorkerSupportsCancellation = true;
        }

        #region Members

        private BackgroundWorker workerLoad = new BackgroundWorker();
        /// <summary>
        /// Compared with Size in OnSizeChanged to tell whether the height really changed.
        /// </summary>
        private Size PreviousSize;
        private RecItem _CurrentItem;
        private CheckBox chkCurrentOnly = new CheckBox();
        public event Interfaces.SimpleRetTemplate2<string, string, Hashtable> OnFormatDescription;
        public event Interfaces.SimpleTemplateDouble<string, string> OnPreviewItem;
        public event Interfaces.SimpleTemplateDouble<string, Hashtable> OnPreviewItemKeys;
        /// <summary>
        /// Maps a page name to a Control[] snapshot of tblFlow's children; this class uses only the
        /// key "BASE".
        /// </summary>
        Hashtable HistoryPages = new Hashtable();

        #endregion

        #region Properties

        /// <summary>
        /// Replaces each row's cName with a table caption: the row id is matched against
        /// _MessageType to get cTable, and XMLTableParser turns that into a caption. Quotes are
        /// doubled to keep the id a valid SQL literal.
        /// </summary>
        private void RecDiffView_DataSourceChanged(FilterElementCombo obj) {
            var DS = obj.ComboDataSource;
            if (DS != null) {
                XMLTableParser XPR = XMLTableParser.GetInstance();
                foreach (DataRow dr in DS.Rows) {
                    dr["cName"] = XPR.GetTableCaption(VDB.getValueByWhere("cTable", "id='" + dr["id"].ToString().Replace("'", "''") + "'", "_MessageType"));
                }
            }
        }

        public RecItem CurrentItem {
            get {
                return this._CurrentItem;
            }
            // The checkbox can be used only while an item is current.
            set {
                this._CurrentItem = value;
                this.chkCurrentOnly.Enabled = value != null;

            }
        }

        /// <summary>
        /// Works only while the scroll bar is shown. Delta is positive when the wheel rolls away,
        /// so the view moves up: a value of 300 and a Delta of 120 give 180. The result is clamped
        /// to Minimum..Maximum, and tblFlow's Top is set to its negative.
        /// </summary>
        private void panel1_MouseWheel(object sender, MouseEventArgs e) {
            if (this.scrollBar.Visible) {
                int NewValue = this.scrollBar.Value - e.Delta;
                if (NewValue < this.scrollBar.Minimum) { NewValue = this.scrollBar.Minimum; } else if (NewValue > this.scrollBar.Maximum) { NewValue = this.scrollBar.Maximum; }
                this.tblFlow.Top = -NewValue;
                this.scrollBar.Value = NewValue;
                this.CheckDisplayedItems();
            }
        }

        private void panel1_Scroll(object sender, ScrollEventArgs e) {
            Console.WriteLine(e.Type.ToString());
            // Redrawing while the thumb is dragged is skipped; display flags are recomputed once
            // other scroll events arrive.
            if (e.Type != ScrollEventType.ThumbTrack) {
                this.CheckDisplayedItems();
            }
        }

        /// <summary>
        /// With AutoScroll off, the visible band is from -tblFlow.Top to that plus panel1.Height.
        /// An item counts as displayed if it overlaps the band: with Top -200 and height 500 the
        /// band is 200..700, so an item at 150..190 is hidden and one at 690..710 is shown.
        /// </summary>
        private void CheckDisplayedItems() {
            int TopBorder = -this.panel1.AutoScrollPosition.Y; int BottomBorder = TopBorder + this.panel1.Height;
            if (!this.panel1.AutoScroll) { TopBorder = -this.tblFlow.Top; BottomBorder = TopBorder + this.panel1.Height; }
            foreach (Control itm in this.tblFlow.Controls) {
                if (itm is RecItem) {

                    if (itm.Bottom > TopBorder && itm.Top < BottomBorder) {
                        (itm as RecItem).IsDisplayed = true;
                    } else {
                        (itm as RecItem).IsDisplayed = false;
                    }
                }
            }
        }

        public int CountDisplayed {
            get {
                int Res = 0;
                foreach (Control itm in this.tblFlow.Controls) {
                    if (itm is RecItem && (itm as RecItem).IsDisplayed) {
                        Res++;
                    }
                }
                return Res;
            }
        }
        #endregion

        protected override void OnGotFocus(EventArgs e) {
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Declares a new CanFocus that hides Control.CanFocus and returns true whatever the
        /// visible or enabled state. Only callers typed as RecDiffView see it.
        /// </summary>
        public bool CanFocus {
            get {
                return true;

            }
        }

        /// <summary>
        /// Checking saves the current list as "BASE" and loads the history of the current item;
        /// with no current item nothing happens. Unchecking restores "BASE".
        /// </summary>
        private void chkCurrentOnly_CheckedChanged(object sender, EventArgs e) {

            if (this.chkCurrentOnly.Checked) {
                if (this.CurrentItem != null) {
                    this.SaveCurrentPage("BASE");
                    this.item_OnItemHistoryRequested(this.CurrentItem, this.CurrentItem.LogID);
                }
            } else {
                this.LoadPage("BASE");
            }
        }

        #region Loading

        /// <summary>
        /// Runs on the UI thread. On a normal finish it resumes the layout suspended in LoadData,
        /// calls EndLoad on each item and hooks Resize, then calls OnSizeChanged(null) to size the
        /// scroll bar.
        /// </summary>
        private void workerLoad_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            this.pnlLoad.Visible = false;
            if (!e.Cancelled) {
                this.tblFlow.ResumeLayout(true);
                foreach (Control res in this.tblFlow.Controls) {
                    if (res is RecItem) {
                        ((RecItem)res).EndLoad();
                        ((RecItem)res).Resize += new System.EventHandler(this.item_Resize);
                    }
                }
                this.OnSizeChanged(null);
                this.tblFlow.Refresh();
            }

        }

        /// <summary>
        /// Runs on the worker thread, so LoadDataAsync must reach controls through Invoke or
        /// BeginInvoke.
        /// </summary>
        private void workerLoad_DoWork(object sender, DoWorkEventArgs e) {
            this.LoadDataAsync();
        }

        /// <summary>
        /// RunWorkerAsync throws while the worker is busy, so the loop keeps cancelling and pumping
        /// messages until the previous run has ended. The view is then reset to the top and
        /// emptied, and layout is suspended until RunWorkerCompleted.
        /// </summary>
        public void LoadData() {
            while (this.workerLoad.IsBusy) {
                this.workerLoad.CancelAsync();
                Application.DoEvents();
            }

            if (!this.workerLoad.IsBusy) {
                this.scrollBar.Value = 0;
                this.tblFlow.Top = 0;
                this.tblFlow.Height = 0;
                this.tblFlow.ClearControls();
                this.tblFlow.SuspendLayout();

                this.workerLoad.RunWorkerAsync();
                // Centres the loading panel on the control; OnResize keeps it centred later.
                this.pnlLoad.Location = new Point((this.Width - this.pnlLoad.Width) / 2, (this.Height - this.pnlLoad.Height) / 2);
                this.pnlLoad.Visible = true;
                this.pnlLoad.BringToFront();
            }
        }

        public void LoadDataAsync() {
            // The filter is read on the UI thread through Invoke, because this method runs on the
            // worker.
            string where = Convert.ToString(this.Invoke(new SimpleRetTemplate0<string>(this.filterBarComponent1.BFC.GetFilter)));

            // checkwhere drops the nMessageType condition, so the session query is not narrowed by
            // message type. For "nMessageType = 5 and cUser = 'x'", "and" is found at 17 and 20
            // characters are removed, leaving " cUser = 'x'". With no "and" after it, the text is
            // cut from four characters before the condition to its end, or becomes "1 = 1" if the
            // condition starts the string.
            string checkwhere = where;
            //пользоветель не введет такую комбинацию: 1-й раз входим, 2-й щелчок по комбо, а 3-й раза, если фильтр пустой - то чтоб вылез список всех.
            if (checkwhere.Contains("nMessageType")) {
                int indexOfParam = where.IndexOf("nMessageType");
                int IndexOfAnd = where.IndexOf("and", indexOfParam);
                if (IndexOfAnd >= 0)
                    checkwhere = checkwhere.Remove(indexOfParam, IndexOfAnd - indexOfParam + 3);
                else
                    checkwhere = indexOfParam >= 4 ? checkwhere.Remove(indexOfParam - 4) : "1 = 1";
            }
            // Session-start entries that have at least one journal entry pointing at them through
            // cSessionID, newest first.
            MyDataTable Betch = VDB.SQLExec("select MJ.* from _Journal MJ where cJournalTemplate='Data.Session.Start' and " + checkwhere + " and (select count(*) from _Journal J where J.cSessionID = MJ.id ) > 0 order by dDate desc");
            // The header is added before any item, so it stays at the top of tblFlow.
            this.Invoke(new SimpleDelegate(this.SetHeaders));
            if ((Betch != null) && (Betch.Rows.Count > 0)) {
                int iCurrentRow = 1;
                // Fetches every entry in those sessions matching the full filter, message type
                // included, so each session's entries can be picked from memory.
                MyDataTable Actions = VDB.SQLExec("select * from _Journal where " + where + " and cSessionID in (" +
                    VDB.GetCommaSeparated(Betch.GetColumnStringValues("id")) + ") order by dDate desc");
                for (int i = 0; i < Betch.Rows.Count; i++) {
                    // Keeps the order of Betch, so items appear session by session, newest session
                    // first.
                    DataRow[] drs = Actions.Select("cSessionID = '" + Betch.GC(i, "id").ToString() + "'");
                    if (drs.Length != 0) {
                        string[] sarr = new string[drs.Length];
                        for (int j = 0; j < drs.Length; j++) {
                            sarr[j] = drs[j]["id"].ToString();
                        }
                        StringCollection ActCollection = new StringCollection();
                        ActCollection.AddRange(sarr);
                        if (drs != null && drs.Length > 0) {
                            this.LoadCustom(ActCollection, ref iCurrentRow);
                        }

                        // Cancellation is checked after each session, and inside LoadCustom after
                        // each item.
                        if (this.workerLoad.CancellationPending) {
                            break;
                        }
                    } //if length
                }
            }
            this.Invoke(new SimpleDelegate(this.MakeSizes));
        }

        /// <summary>
        /// Создание дочерних элементов из полученных данных
        /// </summary>
        /// <param name="ActionCollection">Набор исходных данных</param>        
        private void LoadCustom(StringCollection ActionCollection, ref int iCurrentRow) {
            int iCurHeigth = 0;
            // Blocks until Dumper2 reports ready, pumping messages while it waits.
            while (!Dumper2.IsReady) {
                Application.DoEvents();
            }
            // The loop ends only when the collection is empty or a cancel is pending. Nothing in
            // this body removes ids, so progress depends on LoadByID taking entries out of the
            // collection it is given.
            while (ActionCollection.Count > 0 && !this.workerLoad.CancellationPending) {
                RecItem res = new RecItem();
                res.Size = new Size(this.tblFlow.Width, res.Height);
                res.OnFormatDescription += this.OnFormatDescription;
                res.OnFindItemRequested += this.item_OnFindItemRequested;
                res.OnItemPreview += this.item_OnItemPreview;
                res.OnRealRecordDeleted += this.item_OnRealRecordDeleted;
                res.OnIsDisplayedChanged += this.item_OnIsDisplayedChanged;
                res.OnItemKeysPreview += this.item_OnItemKeysPreview;
                res.OnItemSelectedChanged += this.item_OnItemSelectedChanged;
                
                // LoadByID runs on the UI thread with the first id and the whole collection. When
                // LoadCustom is itself called on the UI thread, Invoke runs it inline.
                this.Invoke(new SimpleTemplateTripple<string, StringCollection, RecItem>(res.LoadByID), ActionCollection[0], ActionCollection, null);
                // An estimate of the item's bottom: at a height of 40 and row 3 it is 120. Items
                // whose estimate is still within panel1's height start out displayed.
                iCurHeigth = res.Height * iCurrentRow;
                if (res.cID != null) {
                    // Posted rather than awaited; items whose cID is null are dropped and do not
                    // move iCurrentRow.
                    this.BeginInvoke(new SimpleTemplateDelegate<Control>(this.tblFlow.AddControl), res);
                    res.OnItemHistoryRequested += this.item_OnItemHistoryRequested;
                    res.Margin = new Padding(0);

                    if (this.panel1.Height > iCurHeigth) {

                        this.BeginInvoke(new SimpleDelegate(this.tblFlow.Refresh));
                        res.IsDisplayed = true;
                    } else {
                        res.IsDisplayed = false;
                    }
                    iCurrentRow++;
                }


            }
        }
        #endregion Loading

        /// <summary>
        /// May be raised on the worker thread, so it posts itself to the UI thread. Only items that
        /// become displayed are widened; hidden ones keep their width.
        /// </summary>
        private void item_OnIsDisplayedChanged(RecItem obj) {
            if (obj.IsDisplayed) {

                if (InvokeRequired) { BeginInvoke(new SimpleTemplateDelegate<RecItem>(this.item_OnIsDisplayedChanged), obj); return; }
                obj.Width = this.tblFlow.Width;
            }
        }

        /// <summary>
        /// Keeps a single selection: the previous item is deselected and the new one becomes
        /// CurrentItem, which also enables the checkbox, and then gets the focus.
        /// </summary>
        private void item_OnItemSelectedChanged(RecItem obj) {
            if (obj.Selected) {
                if (CurrentItem != obj) {
                    if (CurrentItem != null)
                        CurrentItem.Selected = false;
                    CurrentItem = obj;
                }
                CurrentItem.Focus();
            }
        }

        /// <summary>
        /// Builds and loads an item for the given id on the calling thread, then appends it and
        /// recomputes the scroll bar.
        /// </summary>
        private void item_OnRealRecordDeleted(string param) {
            RecItem res = new RecItem();
            StringCollection sc = new StringCollection(); sc.Add(param);
            res.OnFormatDescription += this.OnFormatDescription;
            res.OnFindItemRequested += this.item_OnFindItemRequested;
            res.OnItemPreview += this.item_OnItemPreview;
            res.OnRealRecordDeleted += this.item_OnRealRecordDeleted;
            res.OnItemKeysPreview += this.item_OnItemKeysPreview;
            res.OnItemSelectedChanged += this.item_OnItemSelectedChanged;
            res.OnIsDisplayedChanged += this.item_OnIsDisplayedChanged;
            res.LoadByID(param, sc, null);
            // An entry that failed to load, or went under an item shown already, has no cID.
            if (res.cID == null)
                return;
            this.InsertControlInFlow(res, 1);
            this.MakeSizes(); 
            this.OnSizeChanged(null);
        }

        /// <summary>
        /// Controls.Add places the control after tblFlow's existing children.
        /// </summary>
        public void InsertControlInFlow(Control ctrl, int iRow) {
            this.tblFlow.Controls.Add(ctrl);
        }

        /// <summary>
        /// Forwards the request with the item's TableName, and only when someone has subscribed.
        /// </summary>
        private void item_OnItemPreview(RecItem p1, string p2) {
            if (this.OnPreviewItem != null) {
                this.OnPreviewItem(p1.TableName, p2);
            }
        }
        private void item_OnItemKeysPreview(RecItem p1, Hashtable p2) {
            if (this.OnPreviewItemKeys != null) {
                this.OnPreviewItemKeys(p1.TableName, p2);
            }
        }
        /// <summary>
        /// Asks each RecItem in list order and returns the first match; returns null when none
        /// matches.
        /// </summary>
        private RecItem item_OnFindItemRequested(string parameter, string parameter2, CommonEnums.RowEditorState State) {
            RecItem res = null;
            foreach (Control ctrl in this.tblFlow.Controls) {
                if (ctrl is RecItem) {
                    res = ((RecItem)ctrl).FindItem(parameter, parameter2, State);
                    if (res != null) {
                        return res;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Loads every journal entry with the same cId as entry p2, newest first, and replaces the
        /// list with them.
        /// </summary>
        private void item_OnItemHistoryRequested(RecItem p1, string p2) {
            MyDataTable DT1 = VDB.SQLExec("select * from _Journal where cId = (select cID from _Journal where id = '" + (p2 ?? string.Empty).Replace("'", "''") + "') order by dDate desc");
            if (DT1 != null) {
                int iCurrentRow = 0;
                // Checking the box runs chkCurrentOnly_CheckedChanged, which saves "BASE" and
                // calls this method again with the box checked, so this outer call just returns.
                if (!this.chkCurrentOnly.Checked) { this.chkCurrentOnly.Checked = true; return; /*в методе для чекбокса рекурсия*/}
                // BASE is saved by the checkbox handler only when the box becomes checked.
                this.tblFlow.Height = 0;

                this.tblFlow.ClearControls();
                string[] sarr = DT1.GetColumnStringValues("id");
                var ActCollection = new StringCollection(); ActCollection.AddRange(sarr);
                this.SetHeaders();
                iCurrentRow = 1;

                LoadCustom(ActCollection, ref iCurrentRow);
                // Posted through BeginInvoke, so these run after the AddControl calls LoadCustom
                // queued earlier.
                this.BeginInvoke(new SimpleDelegate(this.MakeSizes));
                this.BeginInvoke(new SimpleDelegate(() => this.OnSizeChanged(null)));
            }
        }

        /// <summary>
        /// A 20-pixel header row as wide as tblFlow.
        /// </summary>
        public void SetHeaders() {
            var res = new RecHeader();
            res.Height = (20);
            res.Width = (this.tblFlow.Width);
            this.tblFlow.AddControl(res);
        }


        /// <summary>
        /// Rebuilds tblFlow from a snapshot in its saved order; an unknown name leaves the list
        /// empty.
        /// </summary>
        public void LoadPage(string PageName) {
            this.tblFlow.ClearControls();
            if (this.HistoryPages[PageName] != null) {
                Control[] ctrls = this.HistoryPages[PageName] as Control[];
                this.tblFlow.ClearControls();
                int k = 0;
                foreach (Control ctrl in ctrls) {
                    this.tblFlow.Controls.Add(ctrl);
                    k++;
                }
                this.MakeSizes();
                this.OnSizeChanged(null);
            }
        }
        /// <summary>
        /// Stores references to the current children, header included, under the given name,
        /// replacing any earlier snapshot.
        /// </summary>
        public void SaveCurrentPage(string PageName) {
            Control[] ctrls = new Control[this.tblFlow.Controls.Count];
            this.tblFlow.Controls.CopyTo(ctrls, 0);
            this.HistoryPages[PageName] = ctrls;
        }

        private void SyncOper(int Oper) {
        }

        private void item_Resize(object sender, EventArgs e) {
            this.OnSizeChanged(null);
        }

        public void MakeSizes() {
        }

        /// <summary>
        /// A null argument marks an internal recompute: the base SizeChanged is not raised, and the
        /// scroll bar is sized whether or not the height changed. For a content height of 1200 and
        /// a panel of 581, Maximum becomes 619. The Top reset happens only in the height-changed
        /// branch.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e) {
            if (e != null) base.OnSizeChanged(e);
            if (this.PreviousSize.Height != this.Size.Height) {

                this.CheckDisplayedItems();
                if (this.panel1.Height < this.tblFlow.Height) {
                    this.scrollBar.Visible = true;
                    this.scrollBar.Minimum = 0;
                    this.scrollBar.Maximum = this.tblFlow.Height - this.panel1.Height;
                } else {
                    this.scrollBar.Visible = false;
                    if (this.tblFlow.Top != 0) this.tblFlow.Top = 0;
                }
            }
            if (e == null) {
                if (this.panel1.Height < this.tblFlow.Height) {
                    this.scrollBar.Visible = true;
                    this.scrollBar.Minimum = 0;
                    this.scrollBar.Maximum = this.tblFlow.Height - this.panel1.Height;
                } else {
                    this.scrollBar.Visible = false;
                }
            }
            this.PreviousSize = this.Size;
        }
        /// <summary>
        /// A new filter discards the saved "BASE" list and the current item. Unchecking the box
        /// runs LoadPage("BASE") on the now-missing key, which empties the list, and then the data
        /// is reloaded.
        /// </summary>
        private void BFC_FilterChanged(object sender, FilterChangeSourceEnum FilterChangeSource, string WhereClause) {
            this.HistoryPages.Remove("BASE");
            this.CurrentItem = null;
            if (this.chkCurrentOnly.Checked) this.chkCurrentOnly.Checked = false;
            this.LoadData();
        }

        /// <summary>
        /// Stretches displayed items and any non-RecItem control, such as the header, to tblFlow's
        /// width; hidden items are widened when they become displayed.
        /// </summary>
        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            int k = 0;
            foreach (Control c in this.tblFlow.Controls) {
                if (c is RecItem) {
                    if ((c as RecItem).IsDisplayed) {
                        c.Width = this.tblFlow.Width;
                        k++;
                    }

                } else {
                    c.Width = this.tblFlow.Width;
                }
            }
            this.filterBarComponent1.MakeSize();
            this.pnlLoad.Location = new Point((this.Width - this.pnlLoad.Width) / 2, (this.Height - this.pnlLoad.Height) / 2);
        }

        /// <summary>
        /// The scroll value is how far tblFlow is shifted up inside panel1.
        /// </summary>
        private void scrollBar_Scroll(object sender, ScrollEventArgs e) {
            this.tblFlow.Top = -e.NewValue;
            this.CheckDisplayedItems();
        }

        private void panel1_Paint(object sender, PaintEventArgs e) {
        }
    }
}
