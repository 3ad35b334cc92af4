/*
 * Builds a tree of reports from XML and lets the user pick one, and also holds the
 * background-worker code that runs a report method through reflection. The menu XML is read per
 * user from the database, from a shared "system" row, or from a local file for administrators, and
 * LoadXmlNodes turns it into tree nodes recursively. A node is accepted only if it has a parent,
 * which then closes the form with Result set. The worker, its completion handler and the fields
 * CurrentFilter, FilterCreatingReport, RepException and RepLog share state, so the filter fields
 * must be set before the worker runs because the completion handler uses them without checking.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using DataBaseSQLite;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using Common.Filter;
using System.Threading;
using Interfaces;
using Common.Reporting;
using Sets;
using System.Reflection;
using System.Reflection.Emit;

namespace Common.Reporting
{
    public class ReportSelectFrm : Form
    {
        public delegate bool OnGetLoadWhenParamDelegate(string LoadWhenParameter);
        public event OnGetLoadWhenParamDelegate OnGetLoadWhenParam;

        public delegate FilterControl LoadingBuiltInFilterDelegate(string Name, XmlNode NodeSource);
        public event LoadingBuiltInFilterDelegate LoadingBuiltInFilter;

        public event Interfaces.SimpleTemplateDouble<FilterControl, XmlNode> LoadingFilterControl;
        public event Interfaces.SimpleTemplateDouble<FilterControl, XmlNode> FilterControlLoaded;
        /// <summary>
        /// Returns true when nothing subscribes to OnGetLoadWhenParam, so every LoadWhen node is
        /// shown.
        /// </summary>
        private bool GetLoadWhenParam(string Parameter)
        {
            if (OnGetLoadWhenParam == null)
                return true;

            return OnGetLoadWhenParam(Parameter);
        }

        XmlDocument _mainReportingXml = null;
        public TreeNode Result;

        FilterControl CurrentFilter = null;
        List<FilterControl> _allCreatedControls = new List<FilterControl>();
        FilterControl FilterCreatingReport = null;
        /// <summary>
        /// Static, so it applies to every instance of this form; it only matters for users who are
        /// not administrators.
        /// </summary>
        public static bool UseOnlySystemReportsList = false;

        BackgroundWorker bgWorker = new BackgroundWorker();

        Font NormalFont, SelectedFont;

        /// <summary>
        /// Restored onto FilterCreatingReport when the worker completes.
        /// </summary>
        FilterButtonType FilterCreatingButtonType = FilterButtonType.Custom;

        /// <summary>
        /// Carry a failure from the worker thread to the completion handler, which reports it on
        /// the UI thread.
        /// </summary>
        Exception RepException;
        ReportLog RepLog;


        /// <summary>
        /// InitializeComponent has to run first, because DoConstract uses ReportChoiserTree and
        /// ImgList.
        /// </summary>
        public ReportSelectFrm()
        {
            InitializeComponent();
            DoConstract(true);
            this.Text = "Выберите отчёт";
        }

        public void DoConstract()
        {
            DoConstract(true);
        }


        /// <summary>
        /// Загрузка меню с отчетами
        /// </summary>
        public void DoConstract(bool arg)
        {
            NormalFont = ReportChoiserTree.Font;
            SelectedFont = new Font(NormalFont, FontStyle.Underline);

            ReportChoiserTree.ImageList = ImgList;

            string query;

            _mainReportingXml = new XmlDocument();

            ////Пытаемся загрузить индивидуальное меню  
            query = "SELECT _XML_Reports.xml, _XML_Reports.id_user FROM _XML_Reports INNER JOIN _Users ON _XML_Reports.id_user = _Users.id WHERE (_Users.id = '"
+ Convert.ToString((object)Sets.GlobSet._CMFC.CurrentUser.GUID).Replace("'", "''") + "') limit 1";
            var PersonalXMLTable = VDB.SQLExec(query);
            ////Пытаемся загрузить общее меню

            var CommonXMLTable = VDB.SQLExec("SELECT _XML_Reports.xml FROM _XML_Reports WHERE (_XML_Reports.id_user = 'system') limit 1");

            // Users who are not administrators get their personal menu if a row exists and
            // UseOnlySystemReportsList is false; otherwise they get the 'system' row.
            // Administrators always read XMLS/reporting.xml instead.
            if (GlobSet.CMFC.CurrentUser.UserState != Interfaces.ObleNixUserType.Administrator)
            {
                if (PersonalXMLTable != null && PersonalXMLTable.Rows != null && PersonalXMLTable.Rows.Count != 0 && !UseOnlySystemReportsList)
                {
                    _mainReportingXml.LoadXml(PersonalXMLTable.Rows[0]["xml"].ToString());
                    LoadXmlNodes(_mainReportingXml.SelectSingleNode("Reporting"), ReportChoiserTree.Nodes);
                }
                else
                {
                    if (CommonXMLTable.Rows.Count != 0)
                    {
                        _mainReportingXml.LoadXml(CommonXMLTable.Rows[0]["xml"].ToString());
                        LoadXmlNodes(_mainReportingXml.SelectSingleNode("Reporting"), ReportChoiserTree.Nodes);
                    }
                }
            }
            else
            {
                //Взять базовый файл с меню
                string ReportingXmlContent = File.ReadAllText("XMLS/reporting.xml", System.Text.Encoding.Default);
                _mainReportingXml.LoadXml(ReportingXmlContent); //<Reporting>
                LoadXmlNodes(_mainReportingXml.SelectSingleNode("Reporting"), ReportChoiserTree.Nodes);
            }

            bgWorker.WorkerSupportsCancellation = true;
            bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);



        }

        /// <summary>
        /// Runs on the UI thread. It hides the progress bar, re-enables the filter button and
        /// restores the saved button type.
        /// </summary>
        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GlobSet.CMFC.setProgressBar(false, "Создание отчета", ProgressBarStyle.Marquee);

            CurrentFilter.FilterButtonEnabled = true;
            FilterCreatingReport.ButtonType = FilterCreatingButtonType;

            // Cancelled here means DoWork caught an ordinary exception. The chain is walked to the
            // innermost exception, because MethodInfo.Invoke wraps the real error in a
            // TargetInvocationException.
            if (e.Cancelled)
            {
                Exception x = RepException;

                while (x.InnerException != null)
                {
                    x = x.InnerException;
                }

                RepLog.InvokeReportError(x, null);
            }
            FilterCreatingReport = null;
        }

        /// <summary>
        /// The argument must be an AsyncInvokingParams whose last element is a ReportLog. For
        /// example, Params {a, b, log} calls Method(a, b) and then log.End.
        /// </summary>
        void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var AsyncParams = e.Argument as AsyncInvokingParams;

            ReportLog log = (ReportLog)AsyncParams.Params[AsyncParams.Params.Length - 1];
            try
            {
                object[] NewParams = new object[AsyncParams.Params.Length - 1];
                for (int i = 0; i < NewParams.Length; i++) NewParams[i] = AsyncParams.Params[i];

                AsyncParams.Method.Invoke(AsyncParams.InvokingObject, NewParams);
                log.End(null, null);

                e.Result = null;
                e.Cancel = false;
            }
            catch (Exception x)
            {

            // An abort is reported through Invoke so the error display runs on the UI thread. The
            // abort is reset only when cancellation was requested.
            if (x is System.Threading.ThreadAbortException){      

                    e.Cancel = false;
                    this.Invoke(new EventHandler(log.InvokeReportError), new Exception("Создание отчета прервано пользователем"), null);
                    if (bgWorker.CancellationPending)
                    {
                        Thread.ResetAbort();
                    }

                }
                else
                {
                    // Other failures are stored in fields rather than in e.Result, and are
                    // signalled through e.Cancel.
                    RepException = x;
                    RepLog = log;
                    e.Cancel = true;
                }


            }

        }

        /// <summary>
        /// At each level, ReportNode elements are added before ReportSetNode elements. Every
        /// element must have Name and Type attributes.
        /// </summary>
        void LoadXmlNodes(XmlNode mainnode, TreeNodeCollection treenode)
        {
            TreeNode temp;

            foreach (XmlNode node in mainnode.SelectNodes("ReportNode"))
            {
                if (node.Attributes["LoadWhen"] != null)
                {
                    string LoadWhenParam = node.Attributes["LoadWhen"].Value;

                    // An empty LoadWhen counts as having no condition.
                    if (LoadWhenParam != string.Empty)
                        if (!GetLoadWhenParam(LoadWhenParam))
                            continue;
                }

                temp = treenode.Add(node.Attributes["Name"].Value);
                // проверяем , узел или лист
                if (node.Attributes["Type"].Value == "Container")
                {
                    LoadXmlNodes(node, temp.Nodes);

                    temp.ImageKey = "TreeNode.ico";
                    temp.SelectedImageKey = "TreeNode.ico";
                    continue;
                }
                temp.ImageKey = "TreeReport.ico";
                temp.SelectedImageKey = "TreeReport.ico";
                // The number is the node's index plus one. For example, the third child becomes
                // "3. Name".
                temp.Text = (temp.Index + 1).ToString() + ". " + temp.Text;
            }

            // Report sets are not filtered by LoadWhen.
            foreach (XmlNode node in mainnode.SelectNodes("ReportSetNode"))
            {
                temp = treenode.Add(node.Attributes["Name"].Value);
                // проверяем , узел или лист
                if (node.Attributes["Type"].Value == "Container")
                {
                    LoadXmlNodes(node, temp.Nodes);
                    temp.ImageKey = "TreeNode.ico";
                    temp.SelectedImageKey = "TreeNode.ico";
                    continue;
                }
                temp.ImageKey = "reportSet.png";
                temp.SelectedImageKey = "reportSet.png";
                temp.Text = (temp.Index + 1).ToString() + ". " + temp.Text;
            }
        }


        #region основное меню выбора отчетов
        /// <summary>
        /// Saves the values of the shown filter before disposing every created filter control.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            if (CurrentFilter != null)
                CurrentFilter.BFC.SaveFilterValuesToXML();

            _allCreatedControls.ForEach(x =>
            {
                x.Dispose();
            });
        }

        /// <summary>
        /// Нажатие на кнопку "Помощь"
        /// </summary>
        private void ReportsFrm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {

        }
        /// <summary>
        /// Выбор отчета двойным кликом
        /// </summary>
        private void TreeReps_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // A top-level node stays in Result but does not close the form, so only nodes that
            // have a parent count as a choice.
            Result = e.Node;
            if (Result != null)
                if (Result.Parent != null)
                    Close();
        }
        private void CancelBtn_Click(object sender, EventArgs e)
        {
            Close();
        }
        private void ChoiceBtn_Click(object sender, EventArgs e)
        {
            // Same rule as the double click: a selected root node does not close the form.
            Result = ReportChoiserTree.SelectedNode;
            if (Result != null)
                if (Result.Parent != null)
                    Close();
        }
        #endregion

        #region Designer
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.ImageList ImgList;
        private System.Windows.Forms.TreeView ReportChoiserTree;
        private System.Windows.Forms.Button cancelBtn;
        private System.Windows.Forms.Button choiceBtn;

        /// <summary>
        /// Dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Инициализация компонентов
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportSelectFrm));
            this.ImgList = new System.Windows.Forms.ImageList(this.components);
            this.ReportChoiserTree = new System.Windows.Forms.TreeView();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.choiceBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.ImgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImgList.ImageStream")));
            this.ImgList.TransparentColor = System.Drawing.Color.Transparent;
            this.ImgList.Images.SetKeyName(0, "printer_view.png");
            this.ImgList.Images.SetKeyName(1, "TreeNode.ico");
            this.ImgList.Images.SetKeyName(2, "TreeReport.ico");
            this.ImgList.Images.SetKeyName(3, "reportSet.png");

            // Формирование дерева отчетов            
            this.ReportChoiserTree.Location = new System.Drawing.Point(5, 5);
            this.ReportChoiserTree.MaximumSize = new System.Drawing.Size(0, 338);
            this.ReportChoiserTree.MinimumSize = new System.Drawing.Size(384, 338);
            this.ReportChoiserTree.Name = "ReportChoiserTree";
            this.ReportChoiserTree.Size = new System.Drawing.Size(395, 338);
            this.ReportChoiserTree.TabIndex = 0;
            this.ReportChoiserTree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeReps_NodeMouseDoubleClick);
            
            // Кнопка закрытия
            this.cancelBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.cancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cancelBtn.Image = ((System.Drawing.Image)(resources.GetObject("cancelBtn.Image")));
            this.cancelBtn.Location = new System.Drawing.Point(275, 350);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(100, 28);
            this.cancelBtn.TabIndex = 6;
            this.cancelBtn.Text = "Закрыть";
            this.cancelBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            
            // Кнопка выбора
            this.choiceBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.choiceBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.choiceBtn.Image = ((System.Drawing.Image)(resources.GetObject("choiceBtn.Image")));
            this.choiceBtn.Location = new System.Drawing.Point(170, 350);
            this.choiceBtn.Name = "choiceBtn";
            this.choiceBtn.Size = new System.Drawing.Size(100, 28);
            this.choiceBtn.TabIndex = 5;
            this.choiceBtn.Text = "Выбрать";
            this.choiceBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.choiceBtn.UseVisualStyleBackColor = true;
            this.choiceBtn.Click += new System.EventHandler(this.ChoiceBtn_Click);
           
            // Параметры формы
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 386);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.choiceBtn);
            this.Controls.Add(this.ReportChoiserTree);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(400, 420);
            this.MinimumSize = new System.Drawing.Size(400, 420);
            this.Name = "ReportSelectFrm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Выберите отчёт";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ReportsFrm_HelpRequested);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The last element of Params must be the ReportLog that DoWork removes before the call.
        /// </summary>
        private class AsyncInvokingParams
        {
            public MethodInfo Method;
            public object InvokingObject;
            public object[] Params;
        }

        #endregion
    }

    /// <summary>
    /// Carries a report's id, name, container and its parameter XML nodes.
    /// </summary>
    public struct ReportStruct
    {
        public String Id { get; set; }
        public String Name { get; set; }
        public String Container { get; set; }
        public System.Collections.Generic.List<System.Xml.XmlNode> Parameters { get; set; }
    }
}
