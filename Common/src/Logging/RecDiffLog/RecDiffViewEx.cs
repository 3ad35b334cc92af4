/*
 * Shows _Journal changes session by session in a scrolling list that reuses a fixed pool of
 * RecItemDisplayer lines rather than a control per entry. A filter change runs LoadData, which
 * clears the list and starts workerLoad. On that worker, LoadDataAsync queries sessions and their
 * rows, LoadCustom turns the rows into RecItemData entries in DataItems, and UI work goes back
 * through Invoke. MakeSizes sums entry heights into ItemsHeight, and OnSizeChanged turns that into
 * the scroll bar's range. scrollBar_Scroll maps a bar offset to the first visible entry and
 * rebinds the lines from it. A history request saves the current controls as the "BASE" page, and
 * unticking chkCurrentOnly restores it.
 */
using Interfaces;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Common.Dumper;
using DataBaseSQLite;
using Common.Filter;
using System.ComponentModel;
using Sets;
using Common.Logging.RecDiffLog;

namespace Common.Logging.RecDiffLog
{
    public class RecDiffViewEx : UserControl
    {
        private RecItemData _CurrentItem;

        private Size PreviousSize;

        public event SimpleRetTemplate2<string, string, Hashtable> OnFormatDescription;

        public event SimpleTemplateDouble<string, string> OnPreviewItem;

        public event SimpleTemplateDouble<string, Hashtable> OnPreviewItemKeys;

        /// <summary>
        /// The pool of lines that show entries. There is one line per InitSize height of the
        /// primary screen's working area, plus one, so the pool covers a full-height view whatever
        /// the number of entries.
        /// </summary>
        private RecItemDisplayer[] Displayers;

        private IContainer components;

        private MyTablePanel tblFlow;

        private Common.Filter.filterBarComp.filterBarComponent filterBarComponent1;

        private Panel panel1;

        private Panel pnlLoad;

        private Label label1;

        private PictureBox imgLoading;

        private VScrollBar scrollBar;

        /// <summary>
        /// Runs LoadDataAsync off the UI thread. LoadData cancels a running load before it starts
        /// another, so at most one load runs at a time.
        /// </summary>
        private BackgroundWorker workerLoad = new BackgroundWorker();

        public RecItemData CurrentItem
        {
            get => _CurrentItem;
            // The "current record only" box can be ticked only while an entry is current. Setting
            // null, as a filter change does, greys it out.
            set
            {
                _CurrentItem = value;
                chkCurrentOnly.Enabled = value != null;
            }
        }

        /// <summary>
        /// Counts only RecItem children of tblFlow whose IsDisplayed flag is set. Headers and
        /// displayer lines are not counted.
        /// </summary>
        public int CountDisplayed
        {
            get
            {
                int num = 0;
                foreach (Control control in tblFlow.Controls)
                {
                    if (control is RecItem && ((RecItem)control).IsDisplayed)
                    {
                        num++;
                    }
                }
                return num;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Hides the base property, so callers using this type always get true whatever the
        /// control's state.
        /// </summary>
        public new bool CanFocus => true;

        private CheckBox chkCurrentOnly = new CheckBox();

        /// <summary>
        /// Maps a page name to a snapshot array of tblFlow's controls. SaveCurrentPage writes it
        /// and LoadPage reads it; a filter change drops the "BASE" entry.
        /// </summary>
        private Hashtable HistoryPages = new Hashtable();

        /// <summary>
        /// panel1.AutoScroll is turned off here, so the panel never scrolls itself. The separate
        /// scrollBar and tblFlow.Top do the scrolling, and CheckDisplayedItems reads tblFlow.Top
        /// for that reason.
        /// </summary>
        public RecDiffViewEx()
        {
            InitializeComponent();
            DoubleBuffered = true;
            pnlLoad.Parent = this;
            panel1.Scroll += panel1_Scroll;
            panel1.MouseWheel += panel1_MouseWheel;
            panel1.AutoScroll = false;
            // Filter wiring, the checkbox, worker handlers and the displayer pool are set up only
            // when GlobSet.ISRUNTIME is true. Without it Displayers stays null.
            if (GlobSet.ISRUNTIME)
            {
                filterBarComponent1.FilterName = "CommonFilters\\RecordDifference";
                filterBarComponent1.BFC.FilterChanged += BFC_FilterChanged;
                workerLoad.DoWork            += new DoWorkEventHandler(workerLoad_DoWork);
                workerLoad.RunWorkerCompleted += workerLoad_RunWorkerCompleted;
                chkCurrentOnly.AutoSize      =  true;
                chkCurrentOnly.Text          =  "Только текущая запись";
                chkCurrentOnly.CheckedChanged += chkCurrentOnly_CheckedChanged;
                filterBarComponent1.AddFilterElement(new Common.Filter.FilterElements.FilterElementContainer(chkCurrentOnly));
                chkCurrentOnly.Enabled = false;
                ((Common.Filter.FilterElements.FilterElementCombo)filterBarComponent1.BFC.FilterElementCollection["Тип данных"]).DataSourceChanged += new System.Action<Common.Filter.FilterElements.FilterElementCombo>(RecDiffView_DataSourceChanged);
                
                // The "Тип данных" combo is refreshed through ParentChanged while BFC.IsReady is
                // false, then the earlier IsReady value is put back.
                bool v = filterBarComponent1.BFC.IsReady;
                filterBarComponent1.BFC.IsReady = false;
                ((Common.Filter.FilterElements.FilterElementCombo)filterBarComponent1.BFC.FilterElementCollection["Тип данных"]).ParentChanged(null,null);
                filterBarComponent1.BFC.IsReady = v;
                
                // Example: a 1040-pixel working area with a 20-pixel InitSize height gives 1040 /
                // 20 + 1 = 53 lines.
                int i = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / RecItemDisplayer.InitSize.Height + 1;
                Displayers = new RecItemDisplayer[i];
                for (int j = 0; j < i; j++)
                {
                    Displayers[j] = new RecItemDisplayer();
                    tblFlow.Controls.Add(Displayers[j]);
                    Displayers[j].SizeChanged += new System.EventHandler(this.RecDiffViewEx_SizeChanged);
                    Displayers[j].OnCollapsedChange += item_Resize;
                }

            }
            // Needed for the CancelAsync calls in LoadData; CancellationPending is then polled in
            // LoadDataAsync and LoadCustom.
            workerLoad.WorkerSupportsCancellation =  true;
        }

        /// <summary>
        /// Replaces each row's cName with the caption of the table found for that row's id in
        /// _MessageType. Quotes in the id are doubled for the SQL literal.
        /// </summary>
        private void RecDiffView_DataSourceChanged(Common.Filter.FilterElements.FilterElementCombo obj)
        {
            MyDataTable table = obj.ComboDataSource;
            if (table!=null)
            {
                var dd = Common.MyXML.XMLTableParser.GetInstance();
                foreach (DataRow row in table.Rows)
                {
                    row["cName"] = dd.GetTableCaption(VDB.getValueByWhere("cTable", "id='"+row["id"].ToString().Replace("'", "''")+"'", "_MessageType"));
                }
            }
        }

        private void panel1_MouseWheel(object sender, MouseEventArgs e)
        {
            if (scrollBar.Visible)
            {
                // Wheel up gives a positive Delta and lowers the value. Example: value 50 with
                // Delta 120 gives -70, which is clamped to Minimum 0.
                int num = scrollBar.Value - e.Delta;
                if (num < scrollBar.Minimum)
                {
                    num = scrollBar.Minimum;
                }
                else if (num > scrollBar.Maximum)
                {
                    num = scrollBar.Maximum;
                }
                // The lines are bound from the entry at the new offset, as when the bar is moved.
                scrollBar_Scroll(scrollBar, new ScrollEventArgs(ScrollEventType.ThumbPosition, scrollBar.Value, num));
                scrollBar.Value = num;
                CheckDisplayedItems();
                // A line bound again lets go of the fields of its last entry; the focus held there
                // comes back to the list, which the next turn of the wheel goes to.
                if (!panel1.ContainsFocus)
                {
                    panel1.Focus();
                }
            }
        }
        private void panel1_Scroll(object sender, ScrollEventArgs e)
        {
            Console.WriteLine(e.Type);
            // Visibility is rechecked on every scroll event except thumb dragging, and so once
            // when the drag ends.
            if (e.Type != ScrollEventType.ThumbTrack)
            {
                CheckDisplayedItems();
            }
        }
        
        /// <summary>
        /// Sets IsDisplayed on each RecItem in tblFlow by whether it overlaps the visible band.
        /// Example: tblFlow.Top -100 and panel height 581 give the band 100..681, so a control
        /// spanning 650..700 is displayed and one ending at 100 is not.
        /// </summary>
        private void CheckDisplayedItems()
        {
            int num = -panel1.AutoScrollPosition.Y;
            int num2 = num + panel1.Height;
            // With AutoScroll off, AutoScrollPosition does not move, so the band's top comes from
            // how far tblFlow has been shifted up instead.
            if (!panel1.AutoScroll)
            {
                num = -tblFlow.Top;
                num2 = num + panel1.Height;
            }
            foreach (Control control in tblFlow.Controls)
            {
                if (control is RecItem)
                {
                    if (control.Bottom > num && control.Top < num2)
                    {
                        ((RecItem)control).IsDisplayed = true;
                    }
                    else
                    {
                        ((RecItem)control).IsDisplayed = false;
                    }
                }
            }
        }

        /// <summary>
        /// Only unticking acts here: the saved "BASE" page, if any, is put back. Ticking is handled
        /// in item_OnItemHistoryRequested.
        /// </summary>
        private void chkCurrentOnly_CheckedChanged(object sender, EventArgs e)
        {
            if (!chkCurrentOnly.Checked)
            {
                LoadPage("BASE");
            }
        }

        /// <summary>
        /// The loading panel is hidden even on cancel. The other steps run only for a load that
        /// finished.
        /// </summary>
        private void workerLoad_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            pnlLoad.Visible = false;
            if (!e.Cancelled)
            {
                // Ends the SuspendLayout that LoadData began before starting the worker.
                tblFlow.ResumeLayout(true);
                foreach (Control control in tblFlow.Controls)
                {
                    if (control is RecItem)
                    {
                        ((RecItem)control).EndLoad();
                        ((RecItem)control).Resize += new System.EventHandler(item_Resize);
                    }
                }
                // A null argument makes OnSizeChanged skip the base call and recompute the scroll
                // range from the new ItemsHeight.
                OnSizeChanged(null);
                tblFlow.Refresh();
            }
        }

        /// <summary>
        /// Every loaded entry in display order. It is filled on the worker thread, and
        /// scrollBar_Scroll and MakeSizes walk it on the UI thread.
        /// </summary>
        System.Collections.ObjectModel.Collection<RecItemData> DataItems = new System.Collections.ObjectModel.Collection<RecItemData>();

        private void workerLoad_DoWork(object sender, DoWorkEventArgs e)
        {
            LoadDataAsync();
        }

        /// <summary>
        /// Must be called on the UI thread. It resets the scroll position and the lines, then
        /// starts workerLoad, and shows the loading panel centred until the worker completes.
        /// </summary>
        public void LoadData()
        {
            // IsBusy stays true until the worker's completion is handled on the UI thread, so
            // DoEvents pumps messages to let a cancelled load finish.
            while (workerLoad.IsBusy)
            {
                workerLoad.CancelAsync();
                Application.DoEvents();
            }
            if (!workerLoad.IsBusy)
            {
                scrollBar.Value = 0;
                tblFlow.Top = 0;
                tblFlow.Height = 0;
                DataItems.Clear();
                // The last load's header goes too: each load adds its own (SetHeaders).
                foreach (Control control in new ArrayList(tblFlow.Controls))
                {
                    if (control is RecHeader)
                    {
                        // Disposing a control removes it from tblFlow.Controls, so the loop walks
                        // a copied list.
                        control.Dispose();
                    }
                }
                foreach (RecItemDisplayer recItemDisplayer in Displayers)
                {
                    recItemDisplayer.Clear();
                }
                tblFlow.SuspendLayout();
                workerLoad.RunWorkerAsync();
                pnlLoad.Location = new Point((Width - pnlLoad.Width) / 2,(Height - pnlLoad.Height) / 2);
                pnlLoad.Visible = true;
                pnlLoad.BringToFront();
            }
        }

    /// <summary>
    /// Runs on workerLoad's thread. Reading the filter, adding the header, sizing and binding lines
    /// are all done through Invoke on the UI thread.
    /// </summary>
    public void LoadDataAsync()
    {
        string filter = Convert.ToString(Invoke(new SimpleRetTemplate0<string>(filterBarComponent1.BFC.GetFilter)));

        //Work around
        string flt = filter;
        if (flt.Contains("nMessageType"))
        {
            var index = filter.IndexOf("nMessageType");//nMessageType is from _Journal but not from data select;
            var aindex = filter.IndexOf("and", index);
            if (aindex >= 0)
            {
                // Removes the condition through the following "and" (3 characters). If none
                // follows, the text is cut from index - 4 to drop the preceding " and": "a=1 and
                // nMessageType=5" becomes "a=1 ". A condition that is the whole filter leaves
                // "1 = 1", as an empty filter gives.
                flt = flt.Remove(index, aindex - index + 3);
            }
            else
            {
                flt = index >= 4 ? flt.Remove(index - 4) : "1 = 1";
            }
        }
        // The same cut as for nMessageType, applied to nOperationType in the already shortened
        // text.
        if (flt.Contains("nOperationType"))
        {
            var index = flt.IndexOf("nOperationType");
            var aindex = flt.IndexOf("and", index);
            if (aindex >= 0)
            {
                flt = flt.Remove(index, aindex - index + 3);
            }
            else
            {
                flt = index >= 4 ? flt.Remove(index - 4) : "1 = 1";
            }
        }
        // Sessions are chosen with the shortened filter and only if some _Journal row points to
        // them. Their changes are read next with the full filter, newest first.
        MyDataTable sessionTable = VDB.SQLExec("select MJ.* from _Journal MJ where cJournalTemplate='Data.Session.Start' and " + flt + " and (select count(*) from _Journal J where J.cSessionID = MJ.id ) > 0 order by dDate desc");
        Invoke(new SimpleDelegate(this.SetHeaders));

        if (sessionTable != null && sessionTable.Rows.Count>0)
        {
            // Counts the entries loaded, starting from 1 for the header row. LoadCustom raises it
            // once per entry added.
            int   sessionRow                = 1;
            
            MyDataTable dataChanges         = VDB.SQLExec("select * from _Journal where " + filter + " and cSessionID in ("+DataBaseSQLite.VDB.GetCommaSeparated(sessionTable.GetColumnStringValues("id"))+") order by dDate desc");
            
            for (int nSessionRow = 0; nSessionRow < sessionTable.Rows.Count; nSessionRow++)
            {
                // Picks this session's changes out of the rows already read, so there is one query
                // for all sessions. A session with none passes the filter is skipped.
                DataRow[] dataRows = dataChanges.Select("cSessionID = '" + sessionTable.GC( nSessionRow,"id").ToString().Replace("'", "''") + "'");
                if (dataRows.Length == 0)
                {
                    continue;

                }
                   string[] strs = new string[dataRows.Length];
                    for (int i = 0; i < dataRows.Length; i++)
                        strs[i] = dataRows[i]["id"].ToString();
                    StringCollection aCollection = new StringCollection();
                    aCollection.AddRange(strs);

                    if (dataRows != null && dataRows.Length > 0)
                    {
                        LoadCustom(aCollection, dataRows, ref sessionRow);
                    }
                    // Cancellation is checked after each session, so a cancelled load still sizes
                    // and binds what was loaded so far.
                    if (workerLoad.CancellationPending)
                    {
                        break;
                    }
                
            }
        }
        // ItemsHeight must be known before the lines are bound and before RunWorkerCompleted sets
        // the scroll range.
        Invoke(new SimpleDelegate(this.MakeSizes));
        
        // Binds the first lines to the first entries. With fewer entries than lines, the rest stay
        // cleared from LoadData.
        for (int i = 0; i < DataItems.Count && i < Displayers.Length; i++)
        {
            Invoke(new SimpleTemplateDouble<RecItemData, RecItemDisplayStatus>(this.Displayers[i].SetInfo), new object[]
            {
                this.DataItems[i],
                this.DataItems[i].DisplayStatus
            });
        }
    }

        /// <summary>
        /// Builds RecItemData entries from ActionCollection until it is empty or the load is
        /// cancelled. Entries whose cID stays null after LoadByID are dropped.
        /// </summary>
        private void LoadCustom(StringCollection ActionCollection, DataRow[] ActionRows, ref int iCurrentRow)
        {
            int num = 0;
            // Waits, pumping messages, until Dumper2 reports ready before any entry is built.
            while (!Dumper2.IsReady)
            {
                Application.DoEvents();
            }
            while (ActionCollection.Count > 0 && !workerLoad.CancellationPending)
            {
                RecItemData recItemData = new RecItemData();
                recItemData.OnFormatDescription += this.OnFormatDescription;
                recItemData.OnFindItemRequested += item_OnFindItemRequested;
                // LoadByID takes the item's id, and the ids it covers, out of ActionCollection.
                recItemData.LoadByID(ActionCollection[0], ActionCollection, null, ActionRows);
                if (recItemData.cID != null)
                {
                    DataItems.Add(recItemData);
                    // num stays 0, so a refresh of tblFlow is posted to the UI thread for each
                    // entry added while panel1 has any height.
                    if (panel1.Height > num)
                    {
                            BeginInvoke(new SimpleDelegate(tblFlow.Refresh));
                    }
                    iCurrentRow++;
                }
            }
        }

        /// <summary>
        /// Only a change to displayed acts. A call from another thread is re-posted to the UI
        /// thread, where the item is widened to tblFlow's width.
        /// </summary>
        private void item_OnIsDisplayedChanged(RecItem obj)
        {
            if (obj.IsDisplayed)
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new SimpleTemplateDelegate<RecItem>(item_OnIsDisplayedChanged), new object[]{obj});
                }
                else
                {
                    obj.Width = tblFlow.Width;
                }
            }
        }

        private void item_OnItemSelectedChanged(RecItem obj)
        {
            bool selected = obj.Selected;
        }

        /// <summary>
        /// Loads an entry for the deleted record's id alone, then recomputes ItemsHeight and the
        /// scroll range.
        /// </summary>
        private void item_OnRealRecordDeleted(string param)
        {
            RecItemData recItemData = new RecItemData();
            StringCollection stringCollection = new StringCollection();
            stringCollection.Add(param);
            recItemData.OnFormatDescription += OnFormatDescription;
            recItemData.OnFindItemRequested += item_OnFindItemRequested;
            recItemData.LoadByID(param, stringCollection, null, null);
            MakeSizes();
            OnSizeChanged(null);
        }

        /// <summary>
        /// The control is appended to the end of tblFlow.Controls; iRow does not change its place.
        /// </summary>
        public void InsertControlInFlow(Control ctrl, int iRow)
        {
            tblFlow.Controls.Add(ctrl);
        }

        /// <summary>
        /// Raises OnPreviewItem with the item's table name, and does nothing when no handler is
        /// attached.
        /// </summary>
        private void item_OnItemPreview(RecItem p1, string p2)
        {
            if (OnPreviewItem != null)
            {
                OnPreviewItem(p1.TableName, p2);
            }
        }

        private void item_OnItemKeysPreview(RecItem p1, Hashtable p2)
        {
            if (OnPreviewItemKeys != null)
            {
                OnPreviewItemKeys(p1.TableName, p2);
            }
        }

        /// <summary>
        /// Answers every find request from an entry with null.
        /// </summary>
        private RecItemData item_OnFindItemRequested(string parameter, string parameter2, CommonEnums.RowEditorState State)
        {
            return null;
        }

        /// <summary>
        /// Loads every _Journal row sharing the cID of row p2, newest first.
        /// </summary>
        private void item_OnItemHistoryRequested(RecItem p1, string p2)
        {
            MyDataTable translogTransInfo = VDB.SQLExec("select * from _Journal where cId = (select cID from _Journal where id = '" + (p2 ?? string.Empty).Replace("'", "''") + "') order by dDate desc");
            if (translogTransInfo != null)
            {
                int iCurrentRow = 0;
                // The first request only ticks the box and returns without loading. A request made
                // while it is already ticked does the load.
                if (!chkCurrentOnly.Checked)
                {
                    chkCurrentOnly.Checked = true;
                    return;
                }
                // The present controls are kept as "BASE" so that unticking the box can bring them
                // back.
                SaveCurrentPage("BASE");
                tblFlow.Height = 0;

                String[] strs = translogTransInfo.GetColumnStringValues("id");
                StringCollection aCollection = new StringCollection();
                aCollection.AddRange(strs);

                SetHeaders();
              
                iCurrentRow = 1;
                // The record's rows are appended to DataItems after a new header, and sizes and
                // scroll range are then recomputed.
                LoadCustom(aCollection, translogTransInfo.Select(), ref  iCurrentRow);
                MakeSizes();
                OnSizeChanged(null);
            }
        }
        /// <summary>
        /// Adds a 20-pixel header row as wide as tblFlow. LoadData disposes any header left from an
        /// earlier load.
        /// </summary>
        public void SetHeaders()
        {
            RecHeader recItem = new RecHeader();
            recItem.Height = 20;
            recItem.Width    = tblFlow.Width;
            tblFlow.AddControl(recItem);
        }

        /// <summary>
        /// Re-adds a saved control snapshot to tblFlow and resizes. An unknown name does nothing,
        /// which is the case right after a filter change removes "BASE".
        /// </summary>
        public void LoadPage(string PageName)
        {
            if (HistoryPages[PageName] != null)
            {
                Control[] array = HistoryPages[PageName] as Control[];
                int num = 0;
                foreach (Control control in array)
                {
                    tblFlow.Controls.Add(control);
                    num++;
                }
                MakeSizes();
                OnSizeChanged(null);
            }
        }

        /// <summary>
        /// Stores the array of tblFlow's present controls under PageName, replacing any earlier
        /// snapshot.
        /// </summary>
        public void SaveCurrentPage(string PageName)
        {
            Control[] array = new Control[tblFlow.Controls.Count];
            tblFlow.Controls.CopyTo(array, 0);
            HistoryPages[PageName] = array;
        }

        private void SyncOper(int Oper)
        {
        }

        /// <summary>
        /// Raised when an entry folds, unfolds or resizes. Its new height changes ItemsHeight and
        /// so the scroll range.
        /// </summary>
        private void item_Resize(object sender, EventArgs e)
        {
            MakeSizes();
            OnSizeChanged(null);
        }

        /// <summary>
        /// Shifts every later line by the gap between this line's height and its entry's
        /// CurrentHeight. Example: a line now 60 high whose entry records 20 moves the lines below
        /// it down 40 pixels.
        /// </summary>
        private void RecDiffViewEx_SizeChanged(object sender, EventArgs e)
        {
            RecItemDisplayer obj = sender as RecItemDisplayer;
            if (obj.CurrentData != null)
            {
                int num = Array.IndexOf(Displayers, obj);
                int num2 = obj.Height - obj.CurrentData.DisplayStatus.CurrentHeight;
                for (int i = num + 1; i < Displayers.Length; i++)
                {
                    Displayers[i].Top += num2;
                }
            }
        }

        /// <summary>
        /// The height of the header row and every loaded entry at its current height, which the
        /// scroll range covers: 40 folded entries give 820. tblFlow keeps the height of the lines
        /// that show them, since a control taller than 32767 pixels cannot be painted under Mono.
        /// </summary>
        private int ItemsHeight;

        /// <summary>
        /// Starts from InitSize.Height for the header row, then adds each entry's CurrentHeight.
        /// </summary>
        public void MakeSizes()
        {
            ItemsHeight = RecItemDisplayer.InitSize.Height;
            foreach (RecItemData recItemData in DataItems)
            {
                ItemsHeight += recItemData.DisplayStatus.CurrentHeight;
            }
        }

        /// <summary>
        /// A null argument marks an internal call, after loading or resizing an entry. It skips the
        /// base handler and always recomputes the scroll range, which otherwise happens only when
        /// the height changed.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (e != null)
            {
                base.OnSizeChanged(e);
            }
            if (PreviousSize.Height != Size.Height)
            {
                if (panel1.Height < ItemsHeight)
                {
                    scrollBar.Visible = true;
                    scrollBar.Minimum = 0;
                    // The range is content minus viewport: entries 2000 and panel1 581 give 1419.
                    scrollBar.Maximum = ItemsHeight - panel1.Height;
                }
                else
                {
                    scrollBar.Visible = false;
                    ShowFromTop();
                }
            }
            // Needed after an internal call because ItemsHeight may change while the control's
            // height stays the same.
            if (e == null)
            {
                if (panel1.Height < ItemsHeight)
                {
                    scrollBar.Visible = true;
                    scrollBar.Minimum = 0;
                    scrollBar.Maximum = ItemsHeight - panel1.Height;
                }
                else
                {
                    scrollBar.Visible = false;
                    ShowFromTop();
                }
            }
            PreviousSize = Size;
        }

        /// <summary>
        /// A list that fits its panel has no scroll bar, so it is shown from its first entry: the
        /// lines are bound from it again if they start at a later one or lower.
        /// </summary>
        private void ShowFromTop()
        {
            if (iStartingDataItem > 0 || tblFlow.Top != 0)
            {
                scrollBar.Value = 0;
                scrollBar_Scroll(scrollBar, new ScrollEventArgs(ScrollEventType.First, 0));
            }
        }

        /// <summary>
        /// "BASE" is removed before unticking the box, so the unticking handler's LoadPage finds
        /// nothing to restore. Then the list is reloaded with the new filter.
        /// </summary>
        private void BFC_FilterChanged(object sender, FilterChangeSourceEnum FilterChangeSource, string WhereClause)
        {
            HistoryPages.Remove("BASE");
            CurrentItem = null;
            if (chkCurrentOnly.Checked)
            {
                chkCurrentOnly.Checked = false;
            }
            LoadData();
        }

        /// <summary>
        /// Every tblFlow child, whether a line or not, is set to tblFlow's width, and the loading
        /// panel is centred again.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            foreach (Control control in tblFlow.Controls)
            {
                if (control is RecItemDisplayer)
                {
                    control.Width = tblFlow.Width;
                }
                else
                {
                    control.Width = tblFlow.Width;
                }
            }
            filterBarComponent1.MakeSize();
            pnlLoad.Location = new Point((Width - pnlLoad.Width) / 2, (Height - pnlLoad.Height) / 2);
        }

        /// <summary>
        /// Index of the entry the first line is bound to; -1 until the first scroll. ShowFromTop
        /// reads it.
        /// </summary>
        private int iStartingDataItem = -1;

        /// <summary>
        /// Maps the new bar offset to the entry it falls in and the pixels into that entry, then
        /// shifts tblFlow up by that amount.
        /// </summary>
        private void scrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            int num = e.NewValue;
            int num2 = 0;
            int num3 = 0;
            int num4 = 0;
            // Example: heights 20, 60, 20 and offset 50: the first entry covers 0..20, the second
            // 20..80, so num3 = 1 and num4 = 30, and tblFlow.Top becomes -30. An offset past every
            // entry leaves both at 0.
            foreach (var recItemData in DataItems)
            {
                if (num2 <= num && num2 + recItemData.DisplayStatus.CurrentHeight > num)
                {
                    num3 = DataItems.IndexOf(recItemData);
                    num4 = num - num2;
                    break;
                }
                num2 += recItemData.DisplayStatus.CurrentHeight;
            }
            tblFlow.SuspendLayout();
            // Scrolling up moves tblFlow before the lines are rebound; scrolling down moves it
            // after.
            if (e.NewValue < e.OldValue)
            {
                tblFlow.Top = -num4;
            }
            // Displayers are rebound only when the first visible item changes, and each is stacked
            // at the previous one's Bottom; those past the last item show none. Otherwise only
            // tblFlow.Top moves.
            if (num3 != iStartingDataItem)
            {
                for (int i = num3; i < num3 + Displayers.Length; i++)
                {
                    if (i < DataItems.Count)
                        Displayers[i - num3].SetInfo(DataItems[i], DataItems[i].DisplayStatus);
                    else
                        Displayers[i - num3].Clear();
                    if (i > num3)
                    {
                        Displayers[i - num3].Top = Displayers[i - num3 - 1].Bottom;
                    }
                }
            }
            if (e.NewValue > e.OldValue)
            {
                tblFlow.Top = -num4;
            }
            tblFlow.ResumeLayout();
            // Recorded so the next event with the same first entry only moves tblFlow.
            iStartingDataItem = num3;
            if (e.OldValue != e.NewValue)
            {
                tblFlow.Refresh();
            }
        }

        /// <summary>
        /// Only the designer container is disposed here; workerLoad and the controls are not part
        /// of it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds panel1 with tblFlow and the hidden loading panel inside it, a hidden right-hand
        /// scrollBar wired to scrollBar_Scroll, and the filter bar on top.
        /// </summary>
        private void InitializeComponent()
        {
            panel1 = new Panel();
            pnlLoad = new Panel();
            label1 = new Label();
            imgLoading = new PictureBox();
            scrollBar = new VScrollBar();
            tblFlow = new MyTablePanel();
            filterBarComponent1 = new Common.Filter.filterBarComp.filterBarComponent();
            panel1.SuspendLayout();
            pnlLoad.SuspendLayout();
            ((ISupportInitialize)imgLoading).BeginInit();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.AutoScroll = true;
            panel1.Controls.Add(pnlLoad);
            panel1.Controls.Add(tblFlow);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 25);
            panel1.Name = "panel1";
            panel1.Size = new Size(632, 581);
            panel1.TabIndex = 2;
            // 
            // pnlLoad
            // 
            pnlLoad.BackColor = SystemColors.ActiveCaption;
            pnlLoad.BorderStyle = BorderStyle.FixedSingle;
            pnlLoad.Controls.Add(label1);
            pnlLoad.Controls.Add(imgLoading);
            pnlLoad.Location = new Point(287, 455);
            pnlLoad.Name = "pnlLoad";
            pnlLoad.Size = new Size(83, 78);
            pnlLoad.TabIndex = 2;
            pnlLoad.Visible = false;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(3, 58);
            label1.Name = "label1";
            label1.Size = new Size(63, 13);
            label1.TabIndex = 2;
            label1.Text = "Загрузка...";
            // 
            // imgLoading
            // 
            imgLoading.BackgroundImageLayout = ImageLayout.Zoom;
            imgLoading.Image = Common.Properties.Resources.table_refresh;
            imgLoading.Location = new Point(16, 3);
            imgLoading.Name = "imgLoading";
            imgLoading.Size = new Size(50, 52);
            imgLoading.TabIndex = 1;
            imgLoading.TabStop = false;
            // 
            // scrollBar
            // 
            scrollBar.Dock = DockStyle.Right;
            scrollBar.Location = new Point(632, 25);
            scrollBar.Name = "scrollBar";
            scrollBar.Size = new Size(20, 581);
            scrollBar.TabIndex = 4;
            scrollBar.Visible = false;
            scrollBar.Scroll += new ScrollEventHandler(scrollBar_Scroll);
            // 
            // tblFlow
            // 
            tblFlow.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tblFlow.Location = new Point(0, 0);
            tblFlow.Name = "tblFlow";
            tblFlow.Size = new Size(629, 439);
            tblFlow.TabIndex = 0;
            // 
            // filterBarComponent1
            // 
            filterBarComponent1.Dock = DockStyle.Top;
            filterBarComponent1.FilterName = null;
            filterBarComponent1.Location = new Point(0, 0);
            filterBarComponent1.Name = "filterBarComponent1";
            filterBarComponent1.Size = new Size(652, 25);
            filterBarComponent1.TabIndex = 1;
            // 
            // RecDiffViewEx
            // 
            AutoScroll = true;
            Controls.Add(panel1);
            Controls.Add(scrollBar);
            Controls.Add(filterBarComponent1);
            Name = "RecDiffView";
            Size = new Size(652, 606);
            panel1.ResumeLayout(false);
            pnlLoad.ResumeLayout(false);
            pnlLoad.PerformLayout();
            ((ISupportInitialize)imgLoading).EndInit();
            ResumeLayout(false);
        }
    }
}
