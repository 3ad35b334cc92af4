/*
 * Shows a tree of reports read from a reporting XML document, builds a filter panel for the
 * selected report, and runs the report's method through reflection on a BackgroundWorker.
 * DoConstract loads the XML, fills the tree and wires the worker, so it has to run before a report
 * can be started. Selecting a node walks the tree path down the XML to find the matching element,
 * then creates or reuses a FilterControl cached by the node's full path. That control's
 * FilterChanged either gathers argument values from the filter elements and invokes the configured
 * method, or hands a report set to a fixed handler. Progress for items of a report set comes in
 * through the static DoUpdateReportFilterElement, which is marshalled to the UI thread; updates
 * that match no shown element are queued until the next selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Common.Filter;
using Common.Filter.FilterElements;
using Common.Forms;
using DataBaseSQLite;
using Interfaces;
using IMsgBox = Interfaces.IMsgBox;
using Sets;
using System.Xml;

namespace Common.Reporting
{
    using MsgBox = Common.MsgBox.MsgBox;

    /// <summary>
    /// Report browser form. The tree on the left mirrors the XML, and the panel on the right holds
    /// at most one FilterControl at a time, the one for the selected node.
    /// </summary>
    public class ReportsFrm : SimpleForm
    {
        /// <summary>
        /// Document the tree was built from. TreeReps_AfterSelect and GetReportNode start from
        /// ChildNodes[1], so the Reporting element must be the second child, after the XML
        /// declaration.
        /// </summary>
        private XmlDocument MainReportingXml;

        /// <summary>
        /// Filter now shown in pnlFilter. It is null after a top-level node is selected or when no
        /// control could be built.
        /// </summary>
        private FilterControl CurrentFilter;
        /// <summary>
        /// Maps TreeNode.FullPath to its FilterControl, so selecting a node again reuses the same
        /// control and keeps the values typed into it.
        /// </summary>
        Hashtable FiltersHashTable = new Hashtable();
        /// <summary>
        /// Entry point through which other code pushes report progress. The constructor points it
        /// at the newest instance, and FormClosing replaces it with a no-op.
        /// </summary>
        public static Action<ReportInformation> DoUpdateReportFilterElement;
        /// <summary>
        /// Runs one report at a time. Its handlers are attached in DoConstract.
        /// </summary>
        private BackgroundWorker bgWorker = new BackgroundWorker();
        /// <summary>
        /// Thread running bgWorker_DoWork, recorded so that a second button press or closing the
        /// form can abort it. It is null when no report is running.
        /// </summary>
        private Thread ThreadMakingReport;
        /// <summary>
        /// Filter whose button started the running report. Its button shows Cancel until
        /// RunWorkerCompleted restores FilterCreatingButtonType.
        /// </summary>
        private FilterControl FilterCreatingReport;
        /// <summary>
        /// Set true when a report job is handed to the worker, and false when validation stops it
        /// first.
        /// </summary>
        public bool LastReportCreated;
        private readonly object _lockObject = new object();
        private List<ReportInformation> waitingReportInfos = new List<ReportInformation>();
        /// <summary>
        /// When true, users who are not administrators get the system report list even if they have
        /// their own stored row.
        /// </summary>
        public static bool UseOnlySystemReportsList = false;
        private Font NormalFont;
        private Font SelectedFont;
        /// <summary>
        /// Result of the system-row query, refreshed by BuildReportSet.
        /// </summary>
        private MyDataTable _systemReportsXml;
        /// <summary>
        /// Reloaded by BuildReportSet on every run. It is kept apart from MainReportingXml, which
        /// the tree depends on.
        /// </summary>
        private readonly XmlDocument _mainReportingXml = new XmlDocument();

        private IContainer components;
        private TreeView TreeReps;
        private Panel pnlFilter;
        private SplitContainer splitContainer1;
        public ImageList ImgList;
        private ToolStripMenuItem экспортСпискаОтчетовИОтветсвенныхToolStripMenuItem;
        private ContextMenuStrip contextMenuStrip1;

        /// <summary>
        /// Decides whether a ReportNode with a LoadWhen attribute is shown. With no subscriber,
        /// every such node is loaded.
        /// </summary>
        public event OnGetLoadWhenParamDelegate OnGetLoadWhenParam;
        /// <summary>
        /// Raised after a new filter control is set up for a selection. The control argument can be
        /// null.
        /// </summary>
        public event SimpleTemplateDouble<FilterControl, XmlNode> FilterControlLoaded;
        public event SimpleTemplateDouble<FilterControl, XmlNode> LoadingFilterControl;
        /// <summary>
        /// Supplies the control for a Template value starting with "BuiltIn". It receives the
        /// template name after the first 8 characters, plus the Parameters node.
        /// </summary>
        public event LoadingBuiltInFilterDelegate LoadingBuiltInFilter;

        public delegate FilterControl LoadingBuiltInFilterDelegate(string Name, System.Xml.XmlNode NodeSource);
        public delegate bool OnGetLoadWhenParamDelegate(string LoadWhenParameter);

        /// <summary>
        /// Registers this instance as the target of the static progress delegate.
        /// </summary>
        public ReportsFrm()
        {
            this.InitializeComponent();
            this.Text = "Отчеты";
            DoUpdateReportFilterElement = this.UpdateReportFilterElement;

        }

        /// <summary>
        /// Makes a value usable inside a quoted SQL literal by doubling single quotes; null becomes
        /// an empty string. Example: O'Hara becomes O''Hara.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Overload that forwards to DoConstract(true).
        /// </summary>
        public void DoConstract()
        {
            DoConstract(true);
        }

        /// <summary>
        /// Captures fonts, loads the report XML by user role, builds the tree and attaches the
        /// worker handlers. Calling it again would attach the handlers again.
        /// </summary>
        public void DoConstract(bool arg)
        {
            this.NormalFont = this.TreeReps.Font;
            this.SelectedFont = new Font(NormalFont, FontStyle.Underline);
            this.TreeReps.ImageList = this.ImgList;
            MainReportingXml = new XmlDocument();

            // Per-user stored report XML, matched on the current user's GUID.
            MyDataTable MDT =
                VDB.SQLExec(
                    "SELECT _XML_Reports.xml, _XML_Reports.id_user FROM _XML_Reports INNER JOIN _Users ON _XML_Reports.id_user = _Users.id WHERE (_Users.id = '" +
                    SqlText(GlobSet._CMFC.CurrentUser.GUID) + "') limit 1");

            // Shared report XML stored under the user id 'system'.
            MyDataTable systemMdt =
                VDB.SQLExec(
                    "SELECT _XML_Reports.xml FROM _XML_Reports WHERE (_XML_Reports.id_user = 'system') limit 1");

            // Users who are not administrators get a list from the database. Administrators read
            // the local file below.
            if (GlobSet.CMFC.CurrentUser.UserState != ObleNixUserType.Administrator)
            {
                // The user's own row wins unless UseOnlySystemReportsList is set; otherwise the
                // system row is used. If neither exists, the tree stays empty.
                if (MDT != null && MDT.Rows != null && MDT.Rows.Count != 0 && !UseOnlySystemReportsList)
                {
                    //Такая запись существует
                    MainReportingXml.LoadXml(MDT.Rows[0]["xml"].ToString());
                    // Report sets are merged into the document before LoadXmlNodes, so they appear
                    // in the tree along with reports.
                    Helpers.Xml.AddReportSetToReportXml(MainReportingXml, 1);
                    LoadXmlNodes(MainReportingXml.SelectSingleNode("Reporting"), TreeReps.Nodes);
                }
                else
                    //Запись отсутствует, выбрать системную
                    if (systemMdt.Rows.Count != 0)
                    {
                        // Same steps as above, applied to the system row's XML.
                        MainReportingXml.LoadXml(systemMdt.Rows[0]["xml"].ToString());
                        Helpers.Xml.AddReportSetToReportXml(MainReportingXml, 1);
                        LoadXmlNodes(MainReportingXml.SelectSingleNode("Reporting"), TreeReps.Nodes);
                    }
            }
            else
            {
                // Relative path, so it resolves against the process working directory. It is read
                // with the system default encoding.
                string xmlContent = File.ReadAllText("XMLS/reporting.xml", System.Text.Encoding.Default);
                MainReportingXml.LoadXml(xmlContent);
                // Наборы отчетов - под элементом Reporting (ChildNodes[1], после объявления xml)
                Helpers.Xml.AddReportSetToReportXml(MainReportingXml, 1);
                LoadXmlNodes(MainReportingXml.SelectSingleNode("Reporting"), TreeReps.Nodes);
            }

            // CancelAsync, called from fctrl_FilterChanged and FormClosing, needs
            // WorkerSupportsCancellation to be true.
            bgWorker.WorkerSupportsCancellation = true;
            bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Runs on the UI thread after DoWork. It hides the progress bar, re-enables the current
        /// filter button and puts back the button type that was swapped to Cancel. e.Cancelled is
        /// true only when DoWork caught a report failure, not after a user cancel.
        /// </summary>
        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobSet.CMFC.setProgressBar(false, "Создание отчета", ProgressBarStyle.Marquee);
            if (CurrentFilter != null)
            {
                CurrentFilter.FilterButtonEnabled = true;
            }
            FilterCreatingReport.ButtonType = FilterCreatingButtonType;
            if (e.Cancelled)
            {
                var ex = RepException;
                // MethodInfo.Invoke wraps exceptions thrown by the report in
                // TargetInvocationException, so the loop descends to the innermost exception to
                // show the report's own message.
                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }
                MsgBox.Show(this, "Не удалось создать отчет\n" + ex.Message + (ex.InnerException != null ? ("\n\nInnerException:\n\n" + ex.InnerException.Message) : ""), IMsgBox.MsgBoxType.ERROR);
            }
            FilterCreatingReport = null;
        }

        /// <summary>
        /// Runs on the worker thread. The last element of Params is always the ReportLog; it is
        /// left out of the invoked arguments and closed with End after the method returns. Example:
        /// Params [a, b, RL] invokes Method(a, b).
        /// </summary>
        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            AsyncInvokingParams p = e.Argument as AsyncInvokingParams;
            try
            {
                // Recorded before any work is done so that fctrl_FilterChanged or closing the form
                // can Abort this thread.
                ThreadMakingReport = Thread.CurrentThread;
                if (bgWorker.CancellationPending) return;
                object[] lessp = new object[p.Params.Length - 1];
                for (int i = 0; i < lessp.Length; i++)
                    lessp[i] = p.Params[i];
                p.Method.Invoke(p.InvokingObject, lessp);
                ((ReportLog)p.Params[p.Params.Length - 1]).End(null, null);
                e.Result = null;
                e.Cancel = false;
            }
            catch (Exception err)
            {
                // An abort comes from a cancel request. ResetAbort lets the worker thread carry on
                // when cancellation is pending, and e.Cancel stays false so no error box is shown.
                if (err is ThreadAbortException)
                {
                    GlobSet.CMFC.setProgressBar(false, string.Empty, ProgressBarStyle.Continuous);
                    e.Cancel = false;
                    if (bgWorker.CancellationPending) Thread.ResetAbort();
                }
                else
                {
                    // Any other failure is stored for RunWorkerCompleted, and e.Cancel = true is
                    // used as the failure flag.
                    RepException = err;
                    e.Cancel = true;
                }
            }
            finally
            {
                ThreadMakingReport = null;
            }
        }

        private Exception RepException;

        /// <summary>
        /// Recursively adds XML children to the tree: first every ReportNode, then every
        /// ReportSetNode, so at each level sets follow reports. Container elements recurse. Leaves
        /// get an "N. " prefix from their position among the tree siblings, containers included;
        /// for example, the third child becomes "3. Name". TreeReps_AfterSelect relies on that
        /// prefix to match nodes.
        /// </summary>
        private void LoadXmlNodes(XmlNode mainnode, TreeNodeCollection treenode)
        {
            foreach (XmlNode n in mainnode.SelectNodes("ReportNode"))
            {
                if (n.Attributes["LoadWhen"] != null)
                {
                    var lw = n.Attributes["LoadWhen"].Value;
                    // An empty LoadWhen means the node is always shown. Any other value is asked
                    // of OnGetLoadWhenParam.
                    if (lw != string.Empty && !GetLoadWhenParam(lw)) continue;
                }
                // Name and Type attributes are required on every element handled here.
                TreeNode node = treenode.Add(n.Attributes["Name"].Value);
                if (n.Attributes["Type"].Value == "Container")
                {
                    LoadXmlNodes(n, node.Nodes);
                    node.ImageKey = "TreeNode.ico";
                    node.SelectedImageKey = "TreeNode.ico";
                }
                else
                {
                    node.ImageKey = "TreeReport.ico";
                    node.SelectedImageKey = "TreeReport.ico";
                    node.Text = (node.Index + 1).ToString() + ". " + node.Text;
                }

            }
            // Report sets are added without a LoadWhen check.
            foreach (XmlNode n in mainnode.SelectNodes("ReportSetNode"))
            {
                TreeNode node = treenode.Add(n.Attributes["Name"].Value);
                if (n.Attributes["Type"].Value == "Container")
                {
                    LoadXmlNodes(n, node.Nodes);
                    node.ImageKey = "TreeNode.ico";
                    node.SelectedImageKey = "TreeNode.ico";
                }
                else
                {
                    node.ImageKey = "reportSet.png";
                    node.SelectedImageKey = "reportSet.png";
                    node.Text = (node.Index + 1).ToString() + ". " + node.Text;
                }

            }
        }

        /// <summary>
        /// True when there is no handler, otherwise whatever the handler returns.
        /// </summary>
        private bool GetLoadWhenParam(string Parameter)
        {
            return OnGetLoadWhenParam == null || OnGetLoadWhenParam(Parameter);
        }

        /// <summary>
        /// Maps the selected tree node back to its XML element, then shows a filter for it.
        /// Top-level nodes, whose path length is 1, clear the panel instead. Pending progress
        /// updates are replayed at the end.
        /// </summary>
        private void TreeReps_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Path from the root down to the selected node, indexed by tree level.
            TreeNode[] nodes = new TreeNode[e.Node.Level + 1];
            TreeNode nd = e.Node;
            for (int i = e.Node.Level; i >= 0; i--)
            {
                nodes[i] = nd;
                nd = nd.Parent;
            }
            // Walks down the XML one level per path entry. At each level an element matches when
            // its Name, with or without the "N. " prefix, equals the node text; for example, a
            // node "2. Sales" at index 1 matches Name="Sales". If nothing matches, n stays at the
            // previous level.
            XmlNode n = MainReportingXml.ChildNodes[1];
            for (int i = 0; i < nodes.Length; i++)
            {
                foreach (XmlNode xn in n.ChildNodes)
                {
                    if (((nodes[i].Index + 1).ToString() + ". " + (xn.Attributes != null ? xn.Attributes["Name"].Value : null) == nodes[i].Text || (xn.Attributes != null && xn.Attributes["Name"].Value == nodes[i].Text)))
                    {
                        n = xn;
                        break;
                    }

                }
            }
            // Reports keep their filter definition in a Parameters child. Elements without one,
            // such as report sets, are used as they are.
            n = n.SelectSingleNode("Parameters") ?? n;
            if (n != null && nodes.Length > 1)
            {
                object fctrl = FiltersHashTable[e.Node.FullPath];
                if (fctrl != null)
                {
                    // Values in the outgoing filter are saved before it is removed from the panel.
                    if (pnlFilter.Controls.Count > 0 && pnlFilter.Controls[0] is FilterControl)
                    {
                        ((FilterControl)pnlFilter.Controls[0]).BFC.SaveFilterValuesToXML();
                    }
                    pnlFilter.Controls.Clear();

                    pnlFilter.Controls.Add((FilterControl)fctrl);
                    CurrentFilter = (FilterControl)fctrl;
                }
                else
                {
                    FilterControl Control = null;
                    if (pnlFilter.Controls.Count > 0)
                    {
                        FilterControl fc = pnlFilter.Controls[0] as FilterControl;
                        if (fc != null && fc.BFC != null)
                        {
                            fc.BFC.SaveFilterValuesToXML();
                        }
                    }
                    pnlFilter.Controls.Clear();
                    // With no Template attribute, a generic filter is built from the node's
                    // definition.
                    if (n.Attributes["Template"] == null)
                    {
                        Control = new FilterControl();
                        Control.BFC.AutoSaveValues = true;
                        Control.BFC.UseFilterColoring = false;
                        allCreatedControls.Add(Control);
                        Control.Dock = DockStyle.Fill;
                        pnlFilter.Controls.Add(Control);
                        // The panel stays hidden while elements are loaded and resized, and is
                        // shown again further down.
                        pnlFilter.Visible = false;

                        Control.BFC.LoadFromNode(n, FilterTypes.ReportFilter);

                        #region Big Hack 

                        // Hook for derived forms to adjust the freshly loaded filter.
                        FilterLoaded(Control.BFC);

                        foreach (FilterElementBase FEB in Control.BFC.FilterElementCollection)
                        {
                            FEB.MinimumSize = new System.Drawing.Size(0, 0);
                        }

                        Control.MinimumSize = new System.Drawing.Size(0, 0);
                        pnlFilter.MinimumSize = new System.Drawing.Size(0, 0);
                        Control.FilterFaceStyle = ShowFilterStyle.ButtonIsUnder;
                        Control.BorderStyle = BorderStyle.FixedSingle;
                        Control.ButtonType = FilterButtonType.Preview;
                        // ReportType sits on the report element, the parent of Parameters. An
                        // unrecognised value leaves the button on Preview.
                        if (n.ParentNode.Attributes["ReportType"] != null)
                        {
                            switch (n.ParentNode.Attributes["ReportType"].Value)
                            {
                                case "Save":
                                    Control.ButtonType = FilterButtonType.Save;
                                    break;
                                case "Preview":
                                    Control.ButtonType = FilterButtonType.Preview;
                                    break;
                                case "Print":
                                    Control.ButtonType = FilterButtonType.Print;
                                    break;
                                case "Refresh":
                                    Control.ButtonType = FilterButtonType.Refresh;
                                    break;
                            }
                        }

                        Control.BorderStyle = BorderStyle.None;
                        pnlFilter.Visible = true;

                        foreach (FilterElementBase FEB in Control.BFC.FilterElementCollection)
                        {
                            FEB.Refresh();
                        }
                        #endregion
                    }
                    else
                    {
                        // Substring(8) drops "BuiltIn" and the character after it, so
                        // "BuiltIn:Orders" passes "Orders".
                        string Template = n.Attributes["Template"].Value;
                        if (Template.StartsWith("BuiltIn") && LoadingBuiltInFilter != null)
                        {
                            Control = this.LoadingBuiltInFilter(Template.Substring(8), n);
                            if (Control != null)
                            {
                                Control.Dock = DockStyle.Fill;
                                pnlFilter.Controls.Add(Control);
                                allCreatedControls.Add(Control);
                            }
                        }
                    }
                    // Control can be null here when no built-in handler produced one. It is then
                    // not cached, so the next selection tries again.
                    CurrentFilter = Control;
                    if (Control != null)
                    {
                        // For a report set, the Tag is the set element itself. For a report, it is
                        // the report element above Parameters. fctrl_FilterChanged looks for
                        // Execution or ReportInReportSet under that Tag.
                        if (n.Attributes != null && n.Attributes["Type"] != null && n.Attributes["Type"].Value == "ReportSet")//Если набор отчетов
                        {
                            Control.Tag = n;
                            FiltersHashTable.Add(e.Node.FullPath, Control);
                            Control.BFC.FilterChanged += new FilterChangedDelegate(fctrl_FilterChanged);
                            Control.BFC.FilterName = n.Attributes["Name"].Value;
                        }
                        else
                        {
                            Control.Tag = n.ParentNode;
                            FiltersHashTable.Add(e.Node.FullPath, Control);
                            Control.BFC.FilterChanged += new FilterChangedDelegate(fctrl_FilterChanged);                            
                            Control.BFC.FilterName = n.ParentNode.Attributes["Name"].Value;                            
                        }
                    }
                    // Raised even when Control is null.
                    if (FilterControlLoaded != null)
                        FilterControlLoaded(Control, n);
                }
                // While a report runs, only the filter that started it keeps an enabled button,
                // which acts as Cancel.
                if (CurrentFilter != null)
                {
                    if (bgWorker.IsBusy && CurrentFilter != FilterCreatingReport)
                        CurrentFilter.FilterButtonEnabled = false;
                    else
                        CurrentFilter.FilterButtonEnabled = true;
                }
            }
            else
            {
                pnlFilter.Controls.Clear();
                CurrentFilter = null;
            }
            // The queue is copied and swapped before the replay because UpdateReportFilterElement
            // adds unmatched updates back to waitingReportInfos.
            if (waitingReportInfos.Any())
            {
                var infos = new List<ReportInformation>();
                foreach (var info in waitingReportInfos) infos.Add(info);
                waitingReportInfos = new List<ReportInformation>();
                foreach (var info in infos)
                {
                    UpdateReportFilterElement(info);
                }
            }
        }

        /// <summary>
        /// Builds a path to a report source file from the tree text: the part after ". " is taken,
        /// ':', ''' and '*' are removed, and ".cs" is appended under a Reports folder two levels
        /// above the startup folder. Example: "12. Sales" becomes ...\Reports\Sales.cs. If the file
        /// exists, it returns "third line -- second line"; otherwise it returns the fixed fallback
        /// text.
        /// </summary>
        private string getWorkerForReport(string reportFullName)
        {
            const string unknown = "Отчеты";
            var path = reportFullName.Substring(reportFullName.IndexOf('.') + 2);
            path = Path.GetDirectoryName(Path.GetDirectoryName(Application.StartupPath)) + "\\Reports\\" + path.Replace(":", "").Replace("'", "").Replace("*", "") + ".cs";
            if (File.Exists(path))
            {
                FileStream fmhandle = File.OpenRead(path);
                StreamReader fmStreamReader = new StreamReader(fmhandle, Encoding.Default);
                fmStreamReader.ReadLine();
                string Comment = fmStreamReader.ReadLine();
                string Worker = fmStreamReader.ReadLine();
                fmhandle.Close();
                return string.Format("{0} -- {1}", Worker, Comment);

            }
            else return unknown;
        }

        /// <summary>
        /// Empty hook that TreeReps_AfterSelect calls after a generic filter is loaded.
        /// </summary>
        protected virtual void FilterLoaded(BaseFilterComponent BFC)
        {
        }

        /// <summary>
        /// base.OnFormClosing raises FormClosing, so ReportsFrm_FormClosing runs first. The current
        /// filter's values are then saved, and every filter control created by this form is
        /// disposed.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (CurrentFilter != null)
            {
                CurrentFilter.BFC.SaveFilterValuesToXML();
            }
            allCreatedControls.ForEach(x => x.Dispose());
        }

        private List<FilterControl> allCreatedControls = new List<FilterControl>();

        #region Формирование отчета

        /// <summary>
        /// Button type of the filter that started the running report, held while that filter shows
        /// Cancel.
        /// </summary>
        private FilterButtonType FilterCreatingButtonType = FilterButtonType.Custom;

        /// <summary>
        /// Filter button handler. When a report is already running, the press cancels it: it
        /// requests cancellation and aborts the report thread. Otherwise it either runs a report
        /// set or collects arguments and starts the report named in the Execution element.
        /// </summary>
        private void fctrl_FilterChanged(object sender, FilterChangeSourceEnum Source, string WhereClause)
        {
            if (this.bgWorker.IsBusy)
            {
                bgWorker.CancelAsync();
                var reportThread = ThreadMakingReport;
                if (reportThread != null) reportThread.Abort();
                return;
            }
            // Log record for this run. It is passed to the worker as the last argument.
            ReportLog RL = new ReportLog(CurrentFilter.BFC.FilterName, GlobSet.CMFC.CurrentUser.GUID.ToString());
            ArrayList Parameters = new ArrayList();
            XmlNode ReportingNode = (XmlNode)CurrentFilter.Tag;
            XmlNode Execution = ReportingNode.SelectSingleNode("Execution");
            // With no Execution element the Tag is a report set. Each element's link is reset to
            // its plain caption before the set is built. The method returns here whether or not
            // the set has items.
            if (Execution == null)
            {
                XmlNodeList reportInReportSetsList = ReportingNode.SelectNodes(("ReportInReportSet"));
                if (reportInReportSetsList != null && reportInReportSetsList.Count != 0)//если в наборе есть отчеты
                {
                    foreach (FilterControl elCollection in pnlFilter.Controls)
                    {
                        foreach (FilterElementBase el in elCollection.BFC.m_elementcollection)
                        {
                            el.ResetBackColor();
                            el.linkLabel.LinkVisited = false;
                            el.lblCaption.Visible = true;
                            el.linkLabel.Visible = false;
                        }
                    }
                    this.BuildReportSet(reportInReportSetsList, RL);                    
                }
                return;
            }

            // Each Parameter names a filter element. Its values are appended to the arguments in
            // order, and its InputTypes are appended to the signature used to find the method.
            // Example: a date range giving two values with types [DateTime, DateTime], followed by
            // a combo giving one, produces three arguments and three types.
            var Parameter_Collection = Execution.SelectNodes("Parameters/Parameter");
            ArrayList MES = new ArrayList();
            ArrayList Assembly_Types = new ArrayList();
            foreach (XmlNode aParameter_Collection in Parameter_Collection)
            {
                if (aParameter_Collection.Attributes["Name"] == null)
                {
                    MessageBox.Show(this, "Ошибка Xml?!");
                    LastReportCreated = false;
                    return;
                }
                FilterElementBase filterElement = CurrentFilter.BFC.FilterElementCollection[aParameter_Collection.Attributes["Name"].Value];
                if (filterElement == null)
                {
                    MessageBox.Show(this, "Ошибка Xml?!");
                    LastReportCreated = false;
                    return;
                }
                object[] Obj;
                string[] ErrorControllArray;
                string ErrorControll;
                if (filterElement.TryGetObjects(false, out Obj, out ErrorControllArray, out ErrorControll))
                {
                    // A combo with ShowAllOption and no selection passes null, meaning "all". Any
                    // other element left empty is listed as missing.
                    if (Obj != null || (filterElement is FilterElementCombo && (filterElement as FilterElementCombo).ShowAllOption))
                    {
                        if (Obj != null)
                        {
                            foreach (object anObj in Obj)
                            {
                                Parameters.Add(anObj);
                            }
                        }
                        else
                        {
                            Parameters.Add(null);
                        }
                        Assembly_Types.AddRange(filterElement.InputTypes);
                    }
                    else
                    {
                        MES.Add(" -" + filterElement.Caption);
                    }
                }
                else
                {
                    MessageBox.Show(this, "Введенные данные не верны!");
                    LastReportCreated = false;
                    return;
                }
            }
            // Records what the user sees for every element in the log. Hidden elements are
            // skipped, and the type name comes from the first InputTypes entry.
            foreach (FilterElementBase t in CurrentFilter.BFC.FilterElementCollection)
            {
                object[] o;
                string[] a;
                string s;
                if (t.TryGetObjects(false, out o, out a, out s))
                {
                    string ParameterText = "";
                    bool Hide = false;
                    if (t is FilterElementCombo)
                    {
                        ParameterText = ((FilterElementCombo)t).ComboElement.Text;
                    }
                    else if (t is FilterElementHidden)
                    {
                        Hide = true;
                    }
                    else if (o != null)
                    {
                        ParameterText = o[0].ToString();
                    }
                    string id = null;
                    if (o != null && o.Length > 0)
                        id = o[0].ToString();
                    if (!Hide)
                        RL.AddParameter(t.Caption, id, ParameterText.Trim(), t.InputTypes[0].FullName);
                }
            }
            // Missing conditions are reported together in one message, and no report is started.
            if (MES.Count > 0)
            {
                string mess = "Укажите следующие условия для формирования отчета:";
                for (int i = 0; i < MES.Count; i++)
                {
                    mess += "\n" + MES[i];
                }
                MessageBox.Show(
                    this,
                    mess,
                    "Информация!",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                LastReportCreated = false;
                return;
            }
            Type[] ParamTypes = new Type[Assembly_Types.Count];
            Assembly_Types.CopyTo(ParamTypes);
            try
            {
                // Only Type="Assembly" is executed; any other type does nothing.
                if (Execution.Attributes["Type"].Value == "Assembly")
                {
                    // AssemblyPath is parsed and compiled through the current filter into a file
                    // path. Assembly.LoadFile needs it to be absolute.
                    ParsedRelationString pat = FilterElementBase.ParseString(Execution.Attributes["AssemblyPath"].Value);
                    Assembly Ass = Assembly.LoadFile(CurrentFilter.BFC.CompileString(pat));
                    if (Ass != null)
                    {
                        Type rType = Ass.GetType(Execution.Attributes["ReportingClass"].Value);
                        // The reporting class must have a public parameterless constructor.
                        ConstructorInfo cInfo = rType.GetConstructor(new Type[0] { });
                        if (cInfo != null)
                        {
                            object contructedObject = cInfo.Invoke(new object[0] { });
                            // Overload lookup uses exactly the collected parameter types, so the
                            // XML parameter order must match the method signature.
                            MethodInfo mInfo = rType.GetMethod(Execution.Attributes["ReportingMethod"].Value, ParamTypes);
                            if (mInfo != null)
                            {
                                // The filter's button turns into Cancel until RunWorkerCompleted
                                // restores it.
                                FilterCreatingButtonType = CurrentFilter.ButtonType;
                                CurrentFilter.ButtonType = FilterButtonType.Cancel;
                                FilterCreatingReport = CurrentFilter;

                                AsyncInvokingParams Params = new AsyncInvokingParams();
                                Params.InvokingObject = contructedObject;
                                Params.Method = mInfo;
                                Params.Params = Parameters.ToArray();

                                if (!bgWorker.IsBusy)
                                {
                                    LastReportCreated = true;

                                    // If the reporting class exposes OnReportError, its errors are
                                    // recorded in the log.
                                    if (rType.GetEvent("OnReportError") != null)
                                    {
                                        rType.GetEvent("OnReportError").AddEventHandler(contructedObject,
                                                                                        new
                                                                                            EventHandler(
                                                                                            RL.InvokeReportError));
                                    }
                                    // The log is appended after GetMethod, so it is not part of
                                    // the signature. DoWork strips it back off.
                                    Parameters.Add(RL);
                                    Params.Params = Parameters.ToArray();
                                    RL.BeginReport();
                                    bgWorker.RunWorkerAsync(Params);
                                    GlobSet.CMFC.setProgressBar(true, "Создание отчета", ProgressBarStyle.Marquee);
                                }
                                else
                                {
                                    MsgBox.Show(this, "Идет формирование отчета!", IMsgBox.MsgBoxType.INFORMATION);
                                }
                            }
                            else
                            {
                                MsgBox.Show(this, "Указанная в xml процедура обработки не найдена!", IMsgBox.MsgBoxType.ERROR);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                MsgBox.Show(this, "Не удалось создать отчет\n" + exc.Message, IMsgBox.MsgBoxType.ERROR);
            }
        }

        /// <summary>
        /// Worker argument: target object, method, and arguments with the ReportLog as the last
        /// element.
        /// </summary>
        private class AsyncInvokingParams
        {
            public MethodInfo Method;
            public object InvokingObject;
            public object[] Params;
        }

        #endregion

        private void ReportsFrm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Help.ShowHelp(this, "Help.chm", "Reports.htm");
        }

        private void TreeReps_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
        }

        /// <summary>
        /// Can be called from any thread. The update is posted to pnlFilter's UI thread with
        /// BeginInvoke, so the lock only serialises the posting and does not cover the UI work. An
        /// element matches when the ID attribute of its BaseNode equals rInfo.Id. Every control in
        /// pnlFilter is cast to FilterControl. Updates that match nothing are queued for the next
        /// tree selection.
        /// </summary>
        private void UpdateReportFilterElement(ReportInformation rInfo)
        {
            lock (_lockObject)
            {
                bool rInfoRecorded = false;
                pnlFilter.BeginInvoke((Action)delegate()
                {
                    foreach (object filterElementsCollection in pnlFilter.Controls)
                    {
                        foreach (FilterElementBase control in ((FilterControl)filterElementsCollection).BFC.m_elementcollection)
                        {
                            XmlElement tag = (XmlElement)control.BaseNode;
                            if (tag.HasAttributes && tag.Attributes["ID"] != null)
                            {
                                if (tag.Attributes["ID"].Value == rInfo.Id)
                                {
                                    rInfoRecorded = true;
                                    control.linkLabel.LinkVisited = false;
                                    control.linkLabel.Text = rInfo.Name;

                                    // Work shows the caption. Done shows the link only when a file
                                    // path exists. Error shows a red link carrying the message
                                    // when there is one. Wait and unknown states reset colours and
                                    // show the caption.
                                    switch (rInfo.State)
                                    {
                                        case ReportState.Work:
                                            control.lblCaption.Visible = true;
                                            control.linkLabel.Visible = false;
                                            break;
                                        case ReportState.Done:
                                            if (!String.IsNullOrWhiteSpace(rInfo.FilePath))
                                            {
                                                control.lblCaption.Visible = false;
                                                control.linkLabel.Visible = true;
                                            }
                                            control.LinkLabelString = rInfo.FilePath;
                                            break;
                                        case ReportState.Error:
                                            control.linkLabel.LinkColor = Color.Red;
                                            bool errorMessageEmpty =
                                                string.IsNullOrWhiteSpace(rInfo.ErrorMessage);
                                            control.lblCaption.Visible = errorMessageEmpty;
                                            control.linkLabel.Visible = !errorMessageEmpty;
                                            control.LinkLabelString = rInfo.ErrorMessage;
                                            break;
                                        case ReportState.Wait:
                                        default:
                                            control.ResetBackColor();
                                            control.ResetForeColor();
                                            control.linkLabel.LinkColor = default(Color);
                                            control.lblCaption.Visible = true;
                                            control.linkLabel.Visible = false;
                                            break;
                                    }

                                }
                            }
                        }
                    }

                    if (!rInfoRecorded)
                        waitingReportInfos.Add(rInfo);
                });
            }
        }

        /// <summary>
        /// The current user's stored XML if a row exists. With no row or no current user, it falls
        /// back to ReportingXMLSystem.
        /// </summary>
        public static XmlDocument ReportingXML
        {
            get
            {
                if (GlobSet._CMFC != null && GlobSet._CMFC.CurrentUser != null && GlobSet._CMFC.CurrentUser.GUID != null)
                {
                    XmlDocument ServXML = new XmlDocument();

                    MyDataTable MDT =
                        VDB.SQLExec(
                            "SELECT _XML_Reports.xml, _XML_Reports.id_user FROM _XML_Reports INNER JOIN _Users ON _XML_Reports.id_user = _Users.id WHERE (_Users.id = '" +
                            SqlText(GlobSet._CMFC.CurrentUser.GUID) + "') limit 1");

                    if (MDT != null && MDT.Rows.Count != 0)
                    {
                        //Если такая запись существует
                        ServXML.LoadXml(MDT.Rows[0]["xml"].ToString());

                        return ServXML;
                    }
                    else
                        //Иначе, выбираем системную
                        return ReportingXMLSystem;
                }
                else return ReportingXMLSystem;
            }
        }



        /// <summary>
        /// Loads the system row's XML on every access. It returns null when the query returns null
        /// or no row.
        /// </summary>
        public static XmlDocument ReportingXMLSystem
        {
            get
            {
                MyDataTable MDT =
                    VDB.SQLExec("SELECT _XML_Reports.xml FROM _XML_Reports WHERE (_XML_Reports.id_user = 'system') limit 1");

                if (MDT != null)
                {
                    XmlDocument ServXML = new XmlDocument();

                    if (MDT.Rows.Count != 0)
                    {
                        ServXML.LoadXml(MDT.Rows[0]["xml"].ToString());
                        return ServXML;
                    }
                    else
                        return null;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Writes the tree to a spreadsheet. Each top-level node is a bold heading in column A,
        /// followed by one row per child: number, name, and the two parts of the worker text in
        /// columns C and D. The worker text is cached in the child's Tag so the source file is read
        /// only once.
        /// </summary>
        private void экспортСпискаОтчетовИОтветсвенныхToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using(var excel = new EXL())
            {
                int count = 0;
                foreach (TreeNode nds in TreeReps.Nodes)
                {
                    excel.Ins( String.Format("A{0}", 1+ count), nds.Text);
                    excel.FontBold(String.Format("A{0}", 1 + count), true);
                    count++;
                    nds.Nodes.Cast<TreeNode>().ToList().ForEach(x =>
                    {
                        string text = x.Text;
                        object data = x.Tag;
                        if (data == null) x.Tag = data = getWorkerForReport(x.Text);
                        var path = Convert.ToString(data);
                        // The number comes from the "N. " prefix that LoadXmlNodes gives leaves.
                        var number = int.Parse(text.Substring(0, text.IndexOf(". ")));                        
                        text = text.Substring(text.IndexOf(". ") + 2);
                        string organization, worker;                        
                        // Splits "A -- B" at the first '-': organization is the text up to the
                        // space before it ("A"), and worker is the rest with spaces, dashes and
                        // "Шаблон" removed ("B"). The fallback text contains no '-', so it fills
                        // both columns.
                        if (path.Contains('-')){
                            path = path.Replace("//", "").Replace("\\", "");
                            var sepIndex = path.IndexOf('-');
                            organization = path.Substring(0, sepIndex - 1);                            
                            worker = path.Substring(sepIndex + 1).Trim(new[] { ' ', '-' }).Replace("Шаблон", "");
                        }
                        else
                        {
                          organization = "Отчеты";
                          worker = "Отчеты";
                        }
                        excel.Ins(String.Format("A{0}", 1 + count), number);
                        excel.Ins(String.Format("B{0}", 1 + count), text);
                        excel.Ins(String.Format("C{0}", 1 + count), organization);
                        excel.Ins(String.Format("D{0}", 1 + count), worker);
                        count++;
                    });
                }
                // Done is called after all rows are written.
                excel.Done();
            }
        }

        /// <summary>
        /// Создание набора отчетов.
        /// </summary>        
        /// <param name="reportsNodeList">Список отчетов.</param>
        private void BuildReportSet(XmlNodeList reportsNodeList, ReportLog RL)
        {
            // Reloads report XML into _mainReportingXml using the same role rules as DoConstract,
            // but without UseOnlySystemReportsList and without merging report sets. It then starts
            // Reporting.ReportHandlers.ReportSetExecuter(XmlNodeList, bool) on the worker. The
            // ReportLog passed in is replaced by a new one.
            MyDataTable MDT =
                VDB.SQLExec(
                    "SELECT _XML_Reports.xml, _XML_Reports.id_user FROM _XML_Reports INNER JOIN _Users ON _XML_Reports.id_user = _Users.id WHERE (_Users.id = '" +
                    SqlText(GlobSet._CMFC.CurrentUser.GUID) + "') limit 1");

            _systemReportsXml =
                VDB.SQLExec(
                    "SELECT _XML_Reports.xml FROM _XML_Reports WHERE (_XML_Reports.id_user = 'system') limit 1");

            if (GlobSet.CMFC.CurrentUser.UserState != ObleNixUserType.Administrator)
            {
                if (MDT != null && MDT.Rows != null && MDT.Rows.Count != 0)
                    //Такая запись существует
                    _mainReportingXml.LoadXml(MDT.Rows[0]["xml"].ToString());
                else
                    //Запись отсутствует, выбрать системную
                    if (_systemReportsXml.Rows.Count != 0)
                        _mainReportingXml.LoadXml(_systemReportsXml.Rows[0]["xml"].ToString());
            }
            else
            {
                string xmlContent = File.ReadAllText("XMLS/reporting.xml", System.Text.Encoding.Default);
                _mainReportingXml.LoadXml(xmlContent);
            }

            try
            {
                #region MY
                
                ArrayList Parameters = new ArrayList();

                // The argument order matches the (XmlNodeList, bool) signature looked up below.
                Parameters.Add(reportsNodeList);

                Parameters.Add(ReportSetEditor.GetIsOpenReportAfterBuildingValue());               

                ParsedRelationString pat = FilterElementBase.ParseString("GetSetting[КаталогПрограммы]ObleNix.exe");
                
                // The program path is resolved through the current filter's CompileString, as
                // report assembly paths are.
                Assembly Ass = Assembly.LoadFile(CurrentFilter.BFC.CompileString(pat));
                if (Ass != null)
                {
                    Type rType = Ass.GetType("Reporting.ReportHandlers");
                    ConstructorInfo cInfo = rType.GetConstructor(new Type[0] { });
                    if (cInfo != null)
                    {
                        object contructedObject = cInfo.Invoke(new object[0] { });
                        ArrayList Assembly_Types = new ArrayList();
                        Assembly_Types.AddRange(new[] { typeof(XmlNodeList), typeof(bool) });
                        Type[] ParamTypes = new Type[Assembly_Types.Count];
                        Assembly_Types.CopyTo(ParamTypes);
                        MethodInfo mInfo = rType.GetMethod("ReportSetExecuter", ParamTypes);
                        if (mInfo != null)
                        {
                            FilterCreatingButtonType = CurrentFilter.ButtonType;
                            CurrentFilter.ButtonType = FilterButtonType.Cancel;
                            FilterCreatingReport = CurrentFilter;

                            AsyncInvokingParams Params = new AsyncInvokingParams();
                            Params.InvokingObject = contructedObject;
                            Params.Method = mInfo;
                            Params.Params = Parameters.ToArray();

                            if (!bgWorker.IsBusy)
                            {
                                LastReportCreated = true;

                                // The fresh log records a single entry marking the run as a report
                                // set.
                                RL = new ReportLog(CurrentFilter.BFC.FilterName, GlobSet.CMFC.CurrentUser.GUID.ToString());
                                RL.AddParameter("Набор отчётов", "", "", "");

                                if (rType.GetEvent("OnReportError") != null)
                                {
                                    rType.GetEvent("OnReportError").AddEventHandler(contructedObject,
                                                                                    new
                                                                                        EventHandler(
                                                                                        RL.InvokeReportError));
                                }
                                // Appended last, as bgWorker_DoWork expects.
                                Parameters.Add(RL);

                                Params.Params = Parameters.ToArray();

                                RL.BeginReport();

                                bgWorker.RunWorkerAsync(Params);
                                GlobSet.CMFC.setProgressBar(true, "Формирование набора отчётов", ProgressBarStyle.Marquee);
                            }
                            else
                            {
                                MsgBox.Show(this, "Идет формирование отчета!", IMsgBox.MsgBoxType.INFORMATION);
                            }
                        }
                        else
                        {
                            MsgBox.Show(this, "Указанная в xml процедура обработки не найдена!", IMsgBox.MsgBoxType.ERROR);
                        }
                    }
                }
                #endregion
            }
            catch (Exception exc)
            {
                MsgBox.Show(this, "Не удалось создать отчет\n" + exc.Message, IMsgBox.MsgBoxType.ERROR);
            }
        }

        /// <summary>
        /// Поиск отчета.
        /// </summary>
        /// <param name="containerName">Контейнер, содержащий отчет, который мы ищем.</param>
        /// <param name="reportName">Отчет, который мы ищем.</param>
        private XmlElement GetReportNode(string containerName, string reportName)
        {
            if (MainReportingXml != null)
            {
                foreach (XmlElement xmlNode in MainReportingXml.ChildNodes[1].SelectNodes("ReportNode"))
                {
                    //1
                    if (xmlNode.HasAttributes && xmlNode.HasAttribute("Type") && xmlNode.Attributes["Type"].Value == "Container" && xmlNode.HasAttribute("Name") && xmlNode.Attributes["Name"].Value == containerName)
                    {
                        //2
                        foreach (XmlElement rNode in xmlNode)
                        {
                            //3
                            if (rNode.HasAttributes && rNode.HasAttribute("Type") && rNode.Attributes["Type"].Value == "Report" && rNode.HasAttribute("Name") && rNode.Attributes["Name"].Value == reportName)
                            {
                                return rNode;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Future progress updates are routed to a no-op so they no longer touch this form's
        /// controls. A running report is cancelled and its thread aborted.
        /// </summary>
        private void ReportsFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            ReportsFrm.DoUpdateReportFilterElement = information =>
            {

            };
            if (bgWorker.IsBusy)
            {
                bgWorker.CancelAsync();
                var reportThread = ThreadMakingReport;
                if (reportThread != null) reportThread.Abort();
            }
        }

        /// <summary>
        /// Disposes designer components. The filter controls are disposed in OnFormClosing.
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
        /// Designer layout. The ImageList keys are the ones LoadXmlNodes assigns; ImageList key
        /// lookup ignores case, so "reportSet.png" finds "ReportSet.png".
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportsFrm));
            this.ImgList = new System.Windows.Forms.ImageList(this.components);
            this.TreeReps = new System.Windows.Forms.TreeView();
            this.pnlFilter = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.экспортСпискаОтчетовИОтветсвенныхToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // filterBarComp
            // 
            this.filterBarComp.Size = new System.Drawing.Size(801, 24);
            this.filterBarComp.Visible = false;
            // 
            // ImgList
            // 
            this.ImgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImgList.ImageStream")));
            this.ImgList.TransparentColor = System.Drawing.Color.Transparent;
            this.ImgList.Images.SetKeyName(0, "printer_view.png");
            this.ImgList.Images.SetKeyName(1, "TreeNode.ico");
            this.ImgList.Images.SetKeyName(2, "TreeReport.ico");
            this.ImgList.Images.SetKeyName(3, "ReportSet.png");
            // 
            // TreeReps
            // 
            this.TreeReps.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TreeReps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TreeReps.FullRowSelect = true;
            this.TreeReps.HideSelection = false;
            this.TreeReps.HotTracking = true;
            this.TreeReps.ImeMode = System.Windows.Forms.ImeMode.On;
            this.TreeReps.ItemHeight = 23;
            this.TreeReps.Location = new System.Drawing.Point(0, 0);
            this.TreeReps.Name = "TreeReps";
            this.TreeReps.ShowNodeToolTips = true;
            this.TreeReps.Size = new System.Drawing.Size(454, 405);
            this.TreeReps.TabIndex = 0;
            this.TreeReps.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeReps_AfterSelect);
            // 
            // pnlFilter
            // 
            this.pnlFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlFilter.Location = new System.Drawing.Point(3, 30);
            this.pnlFilter.Name = "pnlFilter";
            this.pnlFilter.Size = new System.Drawing.Size(330, 370);
            this.pnlFilter.TabIndex = 2;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.TreeReps);
            this.splitContainer1.Panel2.Controls.Add(this.pnlFilter);
            this.splitContainer1.Size = new System.Drawing.Size(801, 405);
            this.splitContainer1.SplitterDistance = 454;
            this.splitContainer1.TabIndex = 3;
            // 
            // экспортСпискаОтчетовИОтветсвенныхToolStripMenuItem
            // 
            this.экспортСпискаОтчетовИОтветсвенныхToolStripMenuItem.Name = "экспортСпискаОтчетовИОтветсвенныхToolStripMenuItem";
            this.экспортСпискаОтчетовИОтветсвенныхToolStripMenuItem.Size = new System.Drawing.Size(299, 22);
            this.экспортСпискаОтчетовИОтветсвенныхToolStripMenuItem.Text = "Экспорт списка отчетов и ответственных";
            this.экспортСпискаОтчетовИОтветсвенныхToolStripMenuItem.Click += new System.EventHandler(this.экспортСпискаОтчетовИОтветсвенныхToolStripMenuItem_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.экспортСпискаОтчетовИОтветсвенныхToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(300, 26);
            // 
            // ReportsFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(801, 405);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(700, 200);
            this.Name = "ReportsFrm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TabText = "Отчеты";
            this.Text = "Отчеты";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ReportsFrm_FormClosing);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ReportsFrm_HelpRequested);
            this.Controls.SetChildIndex(this.splitContainer1, 0);
            this.Controls.SetChildIndex(this.filterBarComp, 0);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
