/*
 * Edits named report sets and, for each report placed in a set, the parameter values it should run
 * with. The constructor loads the sets into _reportSetXmlDocument and the report catalogue into
 * _mainReportingXml. The left tree mirrors the ReportSetNode elements, and each tree node's Tag
 * holds its XML element. Selecting a set runs ReportSetTree_AfterSelect, which sets
 * _selectedReportNode and lists that set's ReportInReportSet children. Selecting one of those
 * builds filter controls from the matching catalogue report, and edits to those controls are
 * written back as ReportParameter elements. Adds, renames, removals and parameter edits all change
 * the same in-memory document, which is handed on for saving only by btnSave_Click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Common.Filter;
using Common.Filter.FilterElements;
using Common.Helpers;
using Common.Properties;
using DataBaseSQLite;
using Interfaces;
using Sets;

namespace Common.Reporting
{
    public partial class ReportSetEditor : Form
    {
        /// <summary>
        /// Editable copy of all report sets; every add, rename, remove and parameter change lands
        /// here, and btnSave_Click passes it on for saving. The code below treats its first child
        /// as the root, whose direct children are the ReportSet elements.
        /// </summary>
        private readonly XmlDocument _reportSetXmlDocument = new XmlDocument();
        /// <summary>
        /// Report catalogue read in the constructor; ReportsInReportSetTree_AfterSelect looks up a
        /// report's parameter definitions under its Reporting element. It stays an empty document
        /// when neither a user row nor a system row exists, and that lookup then finds nothing.
        /// </summary>
        private readonly XmlDocument _mainReportingXml = new XmlDocument();

        /// <summary>
        /// XML element of the set chosen in the left tree, set by ReportSetTree_AfterSelect and
        /// after a rename. Its children fill the right tree, and AddReportInReportSetBtn_Click
        /// appends new reports to the root child that has the same Name.
        /// </summary>
        private XmlNode _selectedReportNode;
        /// <summary>
        /// System row of _XML_Reports. It is queried on every construction but serves as the
        /// catalogue only when the current user has no row of their own.
        /// </summary>
        private MyDataTable _systemReportsXml;

        private FilterButtonType _filterCreatingButtonType = FilterButtonType.Custom;

        /// <summary>
        /// Identity and stored parameters of the report selected in the right tree, rebuilt on each
        /// selection and passed to BaseFilterComponent.LoadFromNode.
        /// </summary>
        private ReportStruct _rs;
        /// <summary>
        /// Text the set had when it was selected. ReportSetTree_AfterLabelEdit uses it to find the
        /// element to rename and then replaces it with the final name.
        /// </summary>
        private string _currentReportSetName;
        private string _currentReportInReportSetName;

        public string str;
        public TreeNode treenode;
        public string treeRT;
        /// <summary>
        /// State of the key chain tracked in ReportSetEditor_KeyUp; it starts at Keys.Cancel.
        /// </summary>
        private Keys _lastKey = Keys.Cancel;

        /// <summary>
        /// Tree node captured when a drag starts in the left tree, with _sourceNodeFlag marking
        /// that a drag has begun.
        /// </summary>
        private TreeNode _sourceNode;
        private bool _sourceNodeFlag;

        public ReportSetEditor()
        {
            // Any open MDI child named ReportsFrm is closed before this editor is built.
            foreach (Form form in GlobSet.CMFC.TheForm.MdiChildren)
                if (form.Name == "ReportsFrm")
                    form.Close();

            // InitializeComponent must run first because every control used below is created
            // there.
            InitializeComponent();
            // The checkbox shows the stored _Settings value, or false when no row exists.
            IsOpenReportAfterBuildingCheckBox.Checked = GetIsOpenReportAfterBuildingValue();
            // The right tree's rename handler is attached here, while the left tree's handler is
            // wired by the designer.
            reportsInReportSetTree.AfterLabelEdit += reportsInReportSetTree_AfterLabelEdit;
            reportSetTree.Nodes.Clear();
            reportsInReportSetTree.Nodes.Clear();
            reportsInReportSetLabel.Text = "Список отчетов в наборе ";

            // Сохраненные наборы (строка 'system' в _XML_ReportSet) становятся корнем документа.
            Helpers.Xml.AddReportSetToReportXml(_reportSetXmlDocument);
            // Only the document's ReportSetNode root element is passed in, so its ReportSetNode
            // children become the top-level tree nodes.
            LoadXmlReportSetNodes(_reportSetXmlDocument.SelectSingleNode("ReportSetNode"), reportSetTree.Nodes);

            // Reads the current user's own catalogue row. (GUID + "") turns a null GUID into an
            // empty string, and doubling single quotes keeps the value inside the SQL literal.
            MyDataTable result = VDB.SQLExec("SELECT _XML_Reports.xml, _XML_Reports.id_user FROM _XML_Reports INNER JOIN _Users ON _XML_Reports.id_user = _Users.id WHERE (_Users.id = '" +
                                         (GlobSet._CMFC.CurrentUser.GUID + "").Replace("'", "''") + "') limit 1");
            _systemReportsXml = VDB.SQLExec("SELECT _XML_Reports.xml FROM _XML_Reports WHERE (_XML_Reports.id_user = 'system') limit 1");
            // Users of state Константа read the catalogue from XMLS/reporting.xml in the system
            // default encoding. All other users get their own row, falling back to the system row.
            if (GlobSet.CMFC.CurrentUser.UserState != ObleNixUserType.Константа)
            {
                if ((result != null) && (result.Rows != null) && (result.Rows.Count != 0))
                {
                    _mainReportingXml.LoadXml(result.Rows[0]["xml"].ToString());
                }
                else
                {
                    // With neither a user row nor a system row, the catalogue stays empty.
                    if (_systemReportsXml.Rows.Count != 0)
                        _mainReportingXml.LoadXml(_systemReportsXml.Rows[0]["xml"].ToString());
                }
            }
            else
            {
                string strReporting = File.ReadAllText("XMLS/reporting.xml", System.Text.Encoding.Default);
                _mainReportingXml.LoadXml(strReporting);
            }
        }

        void reportsInReportSetTree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // A null or empty label, as after a cancelled edit, leaves the selected node's text
            // unchanged.
            if (!string.IsNullOrEmpty(e.Label))
            {
                e.Node.TreeView.SelectedNode.Text = e.Label;
            }
        }
        //Основной метод, рекурсивно вызывается для построения дерева
        public void LoadXmlReportNodes(XmlNode mainnode, TreeNodeCollection treenode)
        {
            // Builds one tree level per call from the ReportNode children. A node of Type
            // Container recurses into its own children and gets the folder icon, and any other
            // node gets the text icon. The tree node's Tag keeps its XML element.
            int index = 0;
            foreach (XmlNode node in mainnode.SelectNodes("ReportNode"))
            {
                // проверяем есть ли атрибуты у узла
                if (node.Attributes != null)
                {
                    // A missing Name attribute gives a tree node with null text.
                    TreeNode tn = treenode.Add(node.Attributes["Name"] != null ? node.Attributes["Name"].Value : null);
                    tn.Tag = node;
                    //если дочерний узел - контейнер, то вызываем метод для него
                    if (node.Attributes["Type"] != null && node.Attributes["Type"].Value == "Container")
                    {
                        LoadXmlReportNodes(node, tn.Nodes);
                        tn.ImageKey = "folder.ico";
                        tn.SelectedImageKey = "folder.ico";
                    }
                    else
                    {
                        tn.ImageKey = "text.ico";
                        tn.SelectedImageKey = "text.ico";
                    }
                }
                index++;
            }
        }

        public void LoadXmlReportSetNodes(XmlNode mainnode, TreeNodeCollection treenode)
        {
            int index = 0;
            if (mainnode != null)
            {
                // Mirrors the ReportSetNode hierarchy: Container elements recurse and get the
                // folder icon, and other elements get the report-set icon. A null mainnode, as
                // when the document has no root, leaves the tree empty.
                foreach (XmlNode node in mainnode.SelectNodes("ReportSetNode"))
                {
                    TreeNode tn = treenode.Add(node.Attributes["Name"] != null ? node.Attributes["Name"].Value : null);
                    tn.Tag = node;
                    //если дочерний узел - контейнер, то вызываем метод для него
                    if (node.Attributes["Type"] != null && node.Attributes["Type"].Value == "Container")
                    {
                        LoadXmlReportSetNodes(node, tn.Nodes);
                        tn.ImageKey = "folder.ico";
                        tn.SelectedImageKey = "folder.ico";
                    }
                    else
                    {
                        tn.ImageKey = "reportSet.png";
                        tn.SelectedImageKey = "reportSet.png";
                    }
                    index++;
                }
            }
        }

        public void LoadXmlReportsInReportSetNodes(XmlNode mainnode, TreeNodeCollection treenode)
        {
            int index = 0;
            if (mainnode != null)
            {
                // Lists only the ReportInReportSet children, as one flat level. Each tree node is
                // tagged with its element so later handlers can read its ID, and its text is the
                // bare ReportName with no number prefix.
                foreach (XmlNode node in mainnode.SelectNodes("ReportInReportSet"))
                {
                    if (node.Attributes != null)
                    {
                        TreeNode tn = treenode.Add(node.Attributes["ReportName"] != null ? node.Attributes["ReportName"].Value : null);
                        tn.Tag = node;
                        tn.ImageKey = "report.ico";
                        tn.SelectedImageKey = "report.ico";
                    }
                    index++;
                }
            }
        }
        
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Closing without saving drops the in-memory edits to _reportSetXmlDocument and the
            // checkbox, since only btnSave_Click writes them.
            Close();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // The checkbox setting is written first, then the whole set document, and only then is
            // the form closed.
            UpdateIsOpenReportAfterBuilding();
            Helpers.Xml.SaveReportSetInDb(_reportSetXmlDocument);
            Close();
        }

        private void UpdateIsOpenReportAfterBuilding()
        {
            MyDataTable dt;
            // Rows are counted first so that an existing setting row is updated and a missing one
            // is inserted.
            string querry = @"SELECT COUNT(*) as count
FROM _Settings 
WHERE 
	set_id = 'НаборОтч'
and cName = 'IsOpenReportAfterBuilding'";
            
            dt = VDB.SQLExec(querry);
            // The Count check keeps GCInt from reading a first row that does not exist.
            if (dt != null && dt.Count() > 0 && dt.GCInt(0, "count", 0) > 0)
            {
                // The bool is formatted into the SQL literal through its ToString, which gives
                // True or False.
                querry = string.Format(@"Update _Settings set cValue = '{0}' 
			Where 
				set_id = 'НаборОтч'
			and cName = 'IsOpenReportAfterBuilding'", IsOpenReportAfterBuildingCheckBox.Checked);
            }
            else
            {
                // cValueType System.Boolean is stored alongside the value.
                querry = string.Format(@"INSERT into _Settings (set_id, cName, cValue, cValueType)  
VALUES ('НаборОтч', 'IsOpenReportAfterBuilding', '{0}', 'System.Boolean')", IsOpenReportAfterBuildingCheckBox.Checked);
            }
            VDB.SQLExec(querry);
        }

        public static bool GetIsOpenReportAfterBuildingValue()
        {
            MyDataTable dt;
            string querry = @"SELECT cValue 
FROM _Settings 
WHERE 
	set_id = 'НаборОтч'
and cName = 'IsOpenReportAfterBuilding'";

            dt = VDB.SQLExec(querry);
            // Returns false when no table comes back or no row matches; otherwise GCBool decides,
            // with false as its fallback.
            return dt != null && dt.Count() > 0 && dt.GCBool(0, "cValue", false);
        }

        private void reportSetTree_MouseMove(object sender, MouseEventArgs e)
        {
            // Moving the pointer over the left tree with the left button held and a node selected
            // starts a copy drag that carries the whole node collection.
            if (reportSetTree.SelectedNode != null && e.Button == MouseButtons.Left)
            {
                reportSetTree.DoDragDrop(reportSetTree.Nodes, DragDropEffects.Copy);
            }
        }

        private void reportSetTree_MouseDown(object sender, MouseEventArgs e)
        {
            // A click selects the node under the pointer before any drag or context action.
            // Clicking empty space clears the selection, because GetNodeAt returns null there.
            treeRT = null;
            reportSetTree.SelectedNode = reportSetTree.GetNodeAt(e.X, e.Y);
        }

        void RemoveClick(object sender, EventArgs e)
        {
            // Shared by the context-menu Delete item and the remove-report button. It searches
            // ReportInReportSet elements in every set and requires both a ReportName equal to the
            // node text and an ID equal to the tagged element's ID, so two copies of one report
            // are told apart by ID.
            if (reportsInReportSetTree.SelectedNode != null)
            {
                foreach (XmlElement tempNode in _reportSetXmlDocument.GetElementsByTagName("ReportInReportSet"))
                {
                    XmlElement node = (XmlElement) reportsInReportSetTree.SelectedNode.Tag;
                    if (tempNode.HasAttributes &&
                        tempNode.Attributes["ReportName"] != null &&
                        tempNode.Attributes["ReportName"].Value == reportsInReportSetTree.SelectedNode.Text &&
                        node.HasAttributes &&
                        node.Attributes["ID"] != null &&
                        tempNode.Attributes["ID"] != null &&
                        tempNode.Attributes["ID"].Value == node.Attributes["ID"].Value)
                    {
                        if (MessageBox.Show("Вы действительно хотите удалить:  " + reportsInReportSetTree.SelectedNode.Text, "Удаление",
                                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning) ==
                            DialogResult.Yes)
                        {
                            // The element is detached from its set in the document, so the removal
                            // is included when the document is saved.
                            if ((tempNode.ParentNode) != null)
                                tempNode.ParentNode.RemoveChild(tempNode);
                            // The parent is read before the removal, after which Mono selects nothing.
                            TreeNode tempTN = reportsInReportSetTree.SelectedNode.Parent;
                            reportsInReportSetTree.Nodes.Remove(reportsInReportSetTree.SelectedNode);
                            // After the last node is removed there is nothing left to renumber.
                            if (reportsInReportSetTree.Nodes.Count == 0)
                                break;
                            // Only child nodes get renumbered; a top-level node has no parent, so
                            // the remaining top-level texts stay as they are.
                            if (tempTN != null)
                                TreeSortIndex(tempTN);
                        }
                        // The loop stops at the first matching element, whether or not the user
                        // confirmed.
                        break;
                    }
                }
            }
            // Highlighting is refreshed on every call, even when nothing was selected or removed.
            NotUsedReports();
        }

        private void создатьНовуюПапкуToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The folder exists only in the right tree. No XML element is created for it, so
            // btnSave_Click does not store it.
            var treenode = reportsInReportSetTree.Nodes.Add("Новая папка отчетов");
            treenode.ImageKey = "folder.ico";
            treenode.SelectedImageKey = "folder.ico";

            reportsInReportSetTree.SelectedNode = treenode;
            reportsInReportSetTree.Focus();
            reportsInReportSetTree.LabelEdit = true;

            // LabelEdit must be on before BeginEdit; reportsInReportSetTree_AfterLabelEdit applies
            // the typed text.
            reportsInReportSetTree.SelectedNode.BeginEdit();
        }

        private void reportSetTree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // DoDragDrop is called on the form itself with a Move effect, after the source node is
            // kept in _sourceNode.
            _sourceNode = (TreeNode)e.Item;
            _sourceNodeFlag = true;
            DoDragDrop(e.Item, DragDropEffects.Move);
        }

        private void NotUsedReports()
        {
            // Collects the texts of second-level nodes in the right tree without their
            // five-character number prefix. It then paints each second-level node of the left tree
            // cyan when its stripped text is missing from that list and white when present.
            // Top-level nodes in either tree are not examined.
            ArrayList names = new ArrayList();
            foreach (TreeNode tn in reportsInReportSetTree.Nodes)
                foreach (TreeNode n in tn.Nodes)
                    names.Add(n.Text.Substring(5));
            foreach (TreeNode tn in reportSetTree.Nodes)
            {
                foreach (TreeNode n in tn.Nodes)
                {
                    // Substring(5) drops the prefix that TreeSortIndex writes, so "  2. Sales" is
                    // compared as "Sales".
                    n.BackColor = names.IndexOf(n.Text.Substring(5)) == -1 ? Color.Cyan : Color.White;
                }
            }
        }

        private TreeNode TreeSortIndex(TreeNode tn)
        {
            // Renumbers children from 1 with a prefix that is always five characters wide, so
            // Substring(5) removes an old prefix of the same width. Index 0 gives "  1. ", index 9
            // gives " 10. ", and index 99 gives "100. ". Children from index 999 on keep their
            // text. The first five characters of each text are discarded, so each text must
            // already carry such a prefix.
            for (int i = 0; i < tn.Nodes.Count; i++)
            {
                if (i >= 0 && i < 9) tn.Nodes[i].Text = "  " + (i + 1).ToString() + ". " + tn.Nodes[i].Text.Substring(5);
                if (i >= 9 && i < 99) tn.Nodes[i].Text = " " + (i + 1).ToString() + ". " + tn.Nodes[i].Text.Substring(5);
                if (i >= 99 && i < 999) tn.Nodes[i].Text = (i + 1).ToString() + ". " + tn.Nodes[i].Text.Substring(5);
            }
            // The same node is returned; callers here ignore it.
            return tn;
        }

        private void ReportSetEditor_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void ReportSetEditor_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void ReportSetEditor_KeyUp(object sender, KeyEventArgs e)
        {
            // Tracks the keys J, N, X and T pressed in that order. Each step advances only if the
            // previous step was reached, and any other key resets the state to that key. N pressed
            // after T leaves the state at T.
            if (e.KeyCode == Keys.J)
            {
                _lastKey = Keys.J;
            }
            else if (e.KeyCode == Keys.N && _lastKey == Keys.J)
            {
                _lastKey = Keys.N;
            }
            else if (e.KeyCode == Keys.X && _lastKey == Keys.N)
            {
                _lastKey = Keys.X;
            }
            else if (e.KeyCode == Keys.T && _lastKey == Keys.X)
            {
                _lastKey = Keys.T;
            }
            else if (e.KeyCode != Keys.N || _lastKey != Keys.T)
            {
                _lastKey = e.KeyCode;
            }
        }
        private void ReportSetEditor_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // F1 raises HelpRequested, which opens the SettingSetReports.htm topic of Help.chm.
            Help.ShowHelp(this,"Help.chm", "SettingSetReports.htm");
        }

        private void ReportSetTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The previous set's reports are cleared before the new set's reports are listed.
            if (reportsInReportSetTree.Nodes.Count > 0)
            {
                reportsInReportSetTree.Nodes.Clear();
            }
            // массив узлов-предков
            TreeNode[] nodes = new TreeNode[e.Node.Level + 1];
            // The selected node's text is stored in _currentReportSetName before the walk, so a
            // rename that follows can find the element by its old name.
            TreeNode tempNode = e.Node;

            //меняем для хранения текущего
            _currentReportSetName = tempNode.Text;

            // Fills nodes root first, so nodes[0] is the top-level ancestor and nodes[Level] is
            // the selected node. For example, a set at level 1 under a folder gives [folder, set].
            for (int j = e.Node.Level; j >= 0; j--)
            {
                // имя узла
                nodes[j] = tempNode;
                // указатель на предка текущего узла
                tempNode = tempNode.Parent;
            }
            // На вход подается XML-документ, загруженный из памяти! 
            // Вывод дерева в TreeView
            XmlNode tempNode1 = _reportSetXmlDocument.ChildNodes[0];
            // Descends from the document's first child one level per path entry, taking the child
            // whose Name attribute equals that entry's text. If no child matches, tempNode1 stays
            // at the previous level, so the walk can end on a parent or on the root.
            for (int j = 0; j < nodes.Length; j++)
            {
                if (tempNode1 != null)
                    foreach (XmlNode y in tempNode1.ChildNodes)
                    {
                        if ((nodes[j].Index + 1) + ". " + y.Attributes["Name"]?.ToString() != null
                            && y.Attributes["Name"].Value == nodes[j].Text)
                        {
                            tempNode1 = y;
                            break;
                        }
                    }
            }
            // The element found is the set that AddReportInReportSetBtn_Click adds to, and its
            // children fill the right tree.
            _selectedReportNode = tempNode1;
            if ((_selectedReportNode != null) &&
                (nodes.Length != 0))
            {
                LoadXmlReportsInReportSetNodes(_selectedReportNode, reportsInReportSetTree.Nodes);
            }
        }

        void ReportsInReportSetTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Tag is the ReportInReportSet element set by LoadXmlReportsInReportSetNodes or
            // AddReportInReportSetBtn_Click.
            XmlElement reportInReportSetNode = (XmlElement) e.Node.Tag;
            // Controls from the previous selection are removed before new ones are built.
            if (reportParametersPanel != null && reportParametersPanel.Controls.Count > 0)
            {
                reportParametersPanel.Controls.Clear();
            }
            // _rs is replaced on every selection, so values from a previously selected report
            // never carry over.
            _rs = new ReportStruct();
            TreeNode[] nodes = new TreeNode[e.Node.Level + 1];
            TreeNode tempNode = e.Node;

            for (int j = e.Node.Level; j >= 0; j--)
            {
                // имя узла
                nodes[j] = tempNode;
                // указатель на предка текущего узла
                tempNode = tempNode.Parent;
            }

            // На вход подается XML-документ, загруженный из памяти! 
            XmlNode tempNode1 = _selectedReportNode;

            // Вывод дерева в TreeView

            for (int j = 0; j < nodes.Length; j++)
            {
                // Looks among the set's children for the element with the selected node's ID whose
                // ReportName equals the node text, with or without an "N. " prefix built from the
                // node's position. A node at index 0 reading "1. Sales" matches ReportName Sales.
                // The match fills _rs with its ID, Container and ReportName, and adds every child
                // as a stored parameter.
                foreach (XmlNode xmlNode in tempNode1.ChildNodes)
                {
                    if (xmlNode.Attributes != null)
                    {
                        if (reportInReportSetNode.HasAttributes &&
                        xmlNode.Attributes["ID"] != null &&
                        reportInReportSetNode.Attributes["ID"] != null &&
                        xmlNode.Attributes["ID"].Value == reportInReportSetNode.Attributes["ID"].Value &&
                        xmlNode.Attributes["ReportName"] != null)
                        {
                            int index = nodes[j].Index + 1;
                            if ((index) + ". " + xmlNode.Attributes["ReportName"].Value == nodes[j].Text ||
                            xmlNode.Attributes["ReportName"].Value == nodes[j].Text)
                            {
                                tempNode1 = xmlNode;
                                _rs.Id = xmlNode.Attributes["ID"] != null ? xmlNode.Attributes["ID"].Value : null;
                                _rs.Container = xmlNode.Attributes["Container"] != null ? xmlNode.Attributes["Container"].Value : null;
                                _rs.Name = xmlNode.Attributes["ReportName"] != null ? xmlNode.Attributes["ReportName"].Value : null;
                                _rs.Parameters = new List<XmlNode>();
                                foreach (XmlNode node in xmlNode.ChildNodes)
                                {
                                    _rs.Parameters.Add(node);
                                }
                                break;
                            }
                        }
                    }
                }
            }

            // поиск выбранного отчета
            XmlNode reportNode = null;
            // Searches the catalogue under its Reporting element, first for a Container whose Name
            // equals _rs.Container and then inside it for a child whose Name equals _rs.Name. The
            // outer loop does not stop at a hit, so a later container with the same name and a
            // matching report overrides an earlier one.
            XmlNodeList childNodesReporting = _mainReportingXml.SelectSingleNode("Reporting") != null ? _mainReportingXml.SelectSingleNode("Reporting").ChildNodes : null;
            if (childNodesReporting != null)
            {

                foreach (XmlNode xmlNode in childNodesReporting)
                {
                    if (xmlNode.Attributes != null &&
                        (xmlNode.Attributes["Type"] != null && xmlNode.Attributes["Type"].Value == "Container") &&
                        (xmlNode.Attributes["Name"] != null && xmlNode.Attributes["Name"].Value == _rs.Container))
                    {
                        foreach (XmlNode node in xmlNode.ChildNodes)
                        {
                            if (node.Attributes != null &&
                                (node.Attributes["Name"] != null && node.Attributes["Name"].Value == _rs.Name))
                            {
                                reportNode = node;
                                break;
                            }
                        }
                    }
                }

            }

            // The component calls BFC_OnElementAdded for each control it creates, and that handler
            // places the control on the panel.
            BaseFilterComponent bfc = new BaseFilterComponent(BFC_OnElementAdded);

            // Each element of the catalogue report is loaded as a ReportSetFilter together with
            // _rs, which carries the stored parameters. Without a catalogue match, no controls
            // appear.
            if (tempNode1 != null && nodes.Length != 0)
            {
                if (reportNode != null)
                    foreach (XmlElement node in reportNode)
                    {
                        bfc.LoadFromNode(node, FilterTypes.ReportSetFilter, _rs);
                    }
            }
            else if (reportParametersPanel != null && reportParametersPanel.Controls.Count > 0)
            {
                reportParametersPanel.Controls.Clear();
            }
        }
        
        void BFC_OnElementAdded(object sender, FilterElementBase newElement)
        {
            // Elements stack down the panel in 25-pixel steps based on the control count after
            // adding, so the first lands at y 25 and the third at y 75, each as wide as the panel.
            reportParametersPanel.Controls.Add((UserControl)newElement);
            newElement.Width = reportParametersPanel.Width;
            newElement.Location = new Point(0, reportParametersPanel.Controls.Count * 25);
            newElement.Refresh();
            newElement.DoDinamikAutosize = false;
            newElement.pnlSep.Visible = false;

            // The form's minimum width grows to fit the widest element, and the minimum height
            // becomes 0.
            if (MinimumSize.Width < newElement.MinimumSize.Width)
                MinimumSize = new Size(newElement.MinimumSize.Width, 0);
            // Subscribing here sends every later edit of the element to
            // ContainerControl_SelectedIndexChanged, which stores the new value in the document.
            newElement.ElementChanged += ContainerControl_SelectedIndexChanged;
        }

        void ContainerControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Turns an edited filter control into a Name/Value pair stored on the selected
            // report's element. Three kinds of sender are tried in order: a container whose active
            // control is a ComboBox, a FilterElementCombo with a non-null Value, and a
            // FilterElementSimple with an active control read as a MaskedTextBox. Any other sender
            // changes nothing.
            ContainerControl tempCont = sender as ContainerControl;
            if (tempCont != null && tempCont.ActiveControl is ComboBox)
            {
                // The control's Name is the parameter name under which the value is saved.
                string name = ((Control)sender).Name;
                object text = ((ComboBox)((ContainerControl)sender).ActiveControl).SelectedItem;
                string value = string.Empty;
                // When the element's definition has no child nodes, the value is the element's own
                // Value. Otherwise only the first child is examined, because both paths in the
                // loop below break on their first pass.
                if (!((FilterElementBase)sender).BaseNode.HasChildNodes)
                {
                    value = ((FilterElementBase)sender).Value.ToString();
                }
                else
                    foreach (XmlElement source in ((FilterElementBase)sender).BaseNode.ChildNodes)
                    {
                        // A first child that is a Source of Type QueryList maps the selected item
                        // to the Value attribute of a matching Item. When that Item has no Value,
                        // or no Item matches, the value stays empty.
                        if (source.HasAttributes && source.Name == "Source" &&
                            source.Attributes["Type"] != null &&
                            source.Attributes["Type"].Value == "QueryList")
                        {
                            foreach (XmlElement node in source)
                            {
                                if (node.Name == "Item" && node.HasAttributes &&
                                    node.Attributes["Name"] != null && node.Attributes["Name"].Value == text)
                                {
                                    if (node.Attributes["Value"] == null)
                                        break;
                                    value = node.Attributes["Value"].Value;
                                    break;
                                }
                            }
                            break;
                        }
                        // A first child of any other kind falls back to the element's Value, which
                        // Convert.ToString turns into an empty string when it is null.
                        value = Convert.ToString(((FilterElementBase)sender).Value);
                        break;
                    }
                #region Сохранение данных

                // The set and the report are looked up by the texts shown in both trees, so those
                // texts must equal the Name and ReportName attributes, which the rename handlers
                // keep in step.
                string reportSetName = (reportSetTree.SelectedNode != null) ? reportSetTree.SelectedNode.Text : null;
                string reportInReportSetName = (reportsInReportSetTree.SelectedNode != null) ? reportsInReportSetTree.SelectedNode.Text : null;
                XmlElement filterNode = (XmlElement)reportsInReportSetTree.SelectedNode.Tag;
                // Only direct children of the root are searched for the set, so a set inside a
                // nested container is not reached.
                XmlNode firstNode = _reportSetXmlDocument.FirstChild;
                if (firstNode != null)
                    foreach (XmlElement xmlnode in firstNode.ChildNodes)
                    {
                        if (xmlnode.HasAttributes && xmlnode.Attributes["Type"] != null &&
                            xmlnode.Attributes["Type"].Value == "ReportSet" && xmlnode.Attributes["Name"] != null &&
                            xmlnode.Attributes["Name"].Value == reportSetName)
                        {
                            foreach (XmlElement xmlnode1 in xmlnode.ChildNodes)
                            {
                                if (xmlnode1.HasAttributes && xmlnode1.Attributes["ID"] != null &&
                                    filterNode.HasAttributes && xmlnode1.Attributes["ID"].Value ==
                                        (filterNode.Attributes["ID"] != null ? filterNode.Attributes["ID"].Value : null) &&
                                    xmlnode1.Attributes["ReportName"] != null &&
                                    xmlnode1.Attributes["ReportName"].Value == reportInReportSetName)
                                {
                                    // An existing ReportParameter with this Name gets its Value
                                    // replaced or added; when none exists, a new ReportParameter
                                    // with Name and Value is appended. Either way, the handler
                                    // returns after the first matching set.
                                    bool parameterFlag = false;
                                    foreach (XmlElement xmlnode2 in xmlnode1.ChildNodes)
                                    {
                                        if (xmlnode2.HasAttributes && xmlnode2.Attributes["Name"] != null &&
                                            xmlnode2.Attributes["Name"].Value == name)
                                        {
                                            parameterFlag = true;
                                            if (xmlnode2.Attributes["Value"] != null)
                                                xmlnode2.Attributes["Value"].Value = value;
                                            else
                                            {
                                                XmlAttribute attr = _reportSetXmlDocument.CreateAttribute("Value");
                                                XmlText txt = _reportSetXmlDocument.CreateTextNode(value);
                                                attr.AppendChild(txt);
                                                xmlnode2.Attributes.Append(attr);
                                            }
                                            break;
                                        }
                                    }
                                    if (parameterFlag == false)
                                    {
                                        XmlElement node = _reportSetXmlDocument.CreateElement("ReportParameter");
                                        XmlAttribute attr1 = _reportSetXmlDocument.CreateAttribute("Name");
                                        XmlAttribute attr2 = _reportSetXmlDocument.CreateAttribute("Value");
                                        XmlText txt1 = _reportSetXmlDocument.CreateTextNode(name);
                                        XmlText txt2 = _reportSetXmlDocument.CreateTextNode(value);
                                        attr1.AppendChild(txt1);
                                        attr2.AppendChild(txt2);
                                        node.Attributes.Append(attr1);
                                        node.Attributes.Append(attr2);
                                        xmlnode1.AppendChild(node);
                                        return;
                                    }
                                    break;
                                }
                            }
                            return;
                        }
                    }
                #endregion
            }
            else if (sender is FilterElementCombo && (sender as FilterElementCombo).Value != null)
            {
                // Same steps as the branch above, except that the selected item comes from
                // ComboElement, and missing tree selections give empty strings instead of null.
                FilterElementCombo tempCont1 = sender as FilterElementCombo;
                string name = tempCont1.Name;
                object text = tempCont1.ComboElement.SelectedItem;
                string value = string.Empty;
                if (!tempCont1.BaseNode.HasChildNodes)
                {
                    value = tempCont1.Value.ToString();
                }
                else
                    foreach (XmlElement source in tempCont1.BaseNode.ChildNodes)
                    {
                        if (source.HasAttributes && source.Name == "Source" &&
                            source.Attributes["Type"] != null &&
                            source.Attributes["Type"].Value == "QueryList")
                        {
                            foreach (XmlElement node in source)
                            {
                                if (node.Name == "Item" && node.HasAttributes &&
                                    node.Attributes["Name"] != null && node.Attributes["Name"].Value == text)
                                {
                                    if (node.Attributes["Value"] == null)
                                        break;
                                    value = node.Attributes["Value"].Value;
                                    break;
                                }
                            }
                            break;
                        }
                        value = Convert.ToString(tempCont1.Value);
                        break;
                    }
                #region Сохранение данных

                string reportSetName = (reportSetTree.SelectedNode != null) ? reportSetTree.SelectedNode.Text : string.Empty;
                string reportInReportSetName = (reportsInReportSetTree.SelectedNode != null) ? reportsInReportSetTree.SelectedNode.Text : string.Empty;
                XmlElement filterNode = (XmlElement)reportsInReportSetTree.SelectedNode.Tag;
                XmlNode firstNode = _reportSetXmlDocument.FirstChild;
                if (firstNode != null)
                    foreach (XmlElement xmlnode in firstNode.ChildNodes)
                    {
                        if (xmlnode.HasAttributes && xmlnode.Attributes["Type"] != null &&
                            xmlnode.Attributes["Type"].Value == "ReportSet" && xmlnode.Attributes["Name"] != null &&
                            xmlnode.Attributes["Name"].Value == reportSetName)
                        {
                            foreach (XmlElement xmlnode1 in xmlnode.ChildNodes)
                            {
                                if (xmlnode1.HasAttributes && xmlnode1.Attributes["ID"] != null &&
                                    filterNode.HasAttributes && filterNode.Attributes["ID"] != null &&
                                    xmlnode1.Attributes["ID"].Value == filterNode.Attributes["ID"].Value &&
                                    xmlnode1.Attributes["ReportName"] != null &&
                                    xmlnode1.Attributes["ReportName"].Value == reportInReportSetName)
                                {
                                    bool parameterFlag = false;
                                    foreach (XmlElement xmlnode2 in xmlnode1.ChildNodes)
                                    {
                                        if (xmlnode2.HasAttributes && xmlnode2.Attributes["Name"] != null &&
                                            xmlnode2.Attributes["Name"].Value == name)
                                        {
                                            parameterFlag = true;
                                            if (xmlnode2.Attributes["Value"] != null)
                                                xmlnode2.Attributes["Value"].Value = value;
                                            else
                                            {
                                                XmlAttribute attr = _reportSetXmlDocument.CreateAttribute("Value");
                                                XmlText txt = _reportSetXmlDocument.CreateTextNode(value);
                                                attr.AppendChild(txt);
                                                xmlnode2.Attributes.Append(attr);
                                            }
                                            break;
                                        }
                                    }
                                    if (parameterFlag == false)
                                    {
                                        XmlElement node = _reportSetXmlDocument.CreateElement("ReportParameter");
                                        XmlAttribute attr1 = _reportSetXmlDocument.CreateAttribute("Name");
                                        XmlAttribute attr2 = _reportSetXmlDocument.CreateAttribute("Value");
                                        XmlText txt1 = _reportSetXmlDocument.CreateTextNode(name);
                                        XmlText txt2 = _reportSetXmlDocument.CreateTextNode(value);
                                        attr1.AppendChild(txt1);
                                        attr2.AppendChild(txt2);
                                        node.Attributes.Append(attr1);
                                        node.Attributes.Append(attr2);
                                        xmlnode1.AppendChild(node);
                                        return;
                                    }
                                    break;
                                }
                            }
                            return;
                        }
                    }
                #endregion
            }
            else if ((sender as ContainerControl) is FilterElementSimple &&
                     ((ContainerControl)sender).ActiveControl != null)
            {
                string name = ((Control)sender).Name;
                // The typed text is the value when the definition has no children. With a
                // QueryList source the text is matched against Item names, and any other first
                // child falls back to the element's Text.
                string text = ((MaskedTextBox)((ContainerControl)sender).ActiveControl).Text;
                string value = string.Empty;
                if (!((FilterElementBase)sender).BaseNode.HasChildNodes)
                {
                    value = ((MaskedTextBox)((ContainerControl)sender).ActiveControl).Text;
                }
                else
                    foreach (XmlElement source in ((FilterElementBase)sender).BaseNode.ChildNodes)
                    {
                        if (source.HasAttributes && source.Name == "Source" &&
                            source.Attributes["Type"] != null &&
                            source.Attributes["Type"].Value == "QueryList")
                        {
                            foreach (XmlElement node in source)
                            {
                                if (node.Name == "Item" && node.HasAttributes &&
                                    node.Attributes["Name"] != null && node.Attributes["Name"].Value == text)
                                {
                                    if (node.Attributes["Value"] == null)
                                        break;
                                    value = node.Attributes["Value"].Value;
                                    break;
                                }
                            }
                            break;
                        }
                        value = ((FilterElementBase)sender).Text;
                        break;
                    }
                #region Сохранение данных

                // Saving follows the same set, report and parameter lookup as in the ComboBox
                // branch.
                string reportSetName = (reportSetTree.SelectedNode != null) ? reportSetTree.SelectedNode.Text : null;
                string reportInReportSetName = (reportsInReportSetTree.SelectedNode != null) ? reportsInReportSetTree.SelectedNode.Text : null;
                XmlElement filterNode = (XmlElement)reportsInReportSetTree.SelectedNode.Tag;
                XmlNode firstNode = _reportSetXmlDocument.FirstChild;
                if (firstNode != null)
                    foreach (XmlElement xmlnode in firstNode.ChildNodes)
                    {
                        if (xmlnode.HasAttributes && xmlnode.Attributes["Type"] != null &&
                            xmlnode.Attributes["Type"].Value == "ReportSet" && xmlnode.Attributes["Name"] != null &&
                            xmlnode.Attributes["Name"].Value == reportSetName)
                        {
                            foreach (XmlElement xmlnode1 in xmlnode.ChildNodes)
                            {
                                if (xmlnode1.HasAttributes && xmlnode1.Attributes["ID"] != null &&
                                    filterNode.HasAttributes && xmlnode1.Attributes["ID"].Value ==
                                        (filterNode.Attributes["ID"] != null ? filterNode.Attributes["ID"].Value : null) &&
                                    xmlnode1.Attributes["ReportName"] != null &&
                                    xmlnode1.Attributes["ReportName"].Value == reportInReportSetName)
                                {
                                    bool parameterFlag = false;
                                    foreach (XmlElement xmlnode2 in xmlnode1.ChildNodes)
                                    {
                                        if (xmlnode2.HasAttributes && xmlnode2.Attributes["Name"] != null &&
                                            xmlnode2.Attributes["Name"].Value == name)
                                        {
                                            parameterFlag = true;
                                            if (xmlnode2.Attributes["Value"] != null)
                                                xmlnode2.Attributes["Value"].Value = value;
                                            else
                                            {
                                                XmlAttribute attr = _reportSetXmlDocument.CreateAttribute("Value");
                                                XmlText txt = _reportSetXmlDocument.CreateTextNode(value);
                                                attr.AppendChild(txt);
                                                xmlnode2.Attributes.Append(attr);
                                            }
                                            break;
                                        }
                                    }
                                    if (parameterFlag == false)
                                    {
                                        XmlElement node = _reportSetXmlDocument.CreateElement("ReportParameter");
                                        XmlAttribute attr1 = _reportSetXmlDocument.CreateAttribute("Name");
                                        XmlAttribute attr2 = _reportSetXmlDocument.CreateAttribute("Value");
                                        XmlText txt1 = _reportSetXmlDocument.CreateTextNode(name);
                                        XmlText txt2 = _reportSetXmlDocument.CreateTextNode(value);
                                        attr1.AppendChild(txt1);
                                        attr2.AppendChild(txt2);
                                        node.Attributes.Append(attr1);
                                        node.Attributes.Append(attr2);
                                        xmlnode1.AppendChild(node);
                                        return;
                                    }
                                    break;
                                }
                            }
                            return;
                        }
                    }
                #endregion
            }
        }

        private void AddReportInReportSetBtn_Click(object sender, EventArgs e)
        {
            // The selection form runs modally, and its Result is the chosen catalogue node. Only a
            // node with a parent is accepted, because the parent's text becomes the Container
            // attribute.
            ReportSelectFrm reportSelectFrm = new ReportSelectFrm();
            reportSelectFrm.ShowDialog();
            TreeNode tempNode = reportSelectFrm.Result;
            if (tempNode != null && tempNode.Parent != null)
            {
                // The number prefix is removed so that ReportName holds the bare name, which
                // ReportsInReportSetTree_AfterSelect compares with catalogue Name attributes.
                string name = GetReportNameWithoutNumber(tempNode.Text);
                
                XmlElement xmlNode = _reportSetXmlDocument.CreateElement("ReportInReportSet");
                XmlAttribute xmlId = _reportSetXmlDocument.CreateAttribute("ID");
                XmlAttribute xmlContainer = _reportSetXmlDocument.CreateAttribute("Container");
                XmlAttribute xmlReportName = _reportSetXmlDocument.CreateAttribute("ReportName");
                // A fresh GUID gives each entry its own ID, so the same report can sit in a set
                // more than once and still be told apart by RemoveClick and by the parameter save.
                XmlText xmlIdText = _reportSetXmlDocument.CreateTextNode(Guid.NewGuid().ToString());
                XmlText xmlContainerText = _reportSetXmlDocument.CreateTextNode(tempNode.Parent.Text);
                XmlText xmlReportNameText = _reportSetXmlDocument.CreateTextNode(name);
                xmlId.AppendChild(xmlIdText);
                xmlContainer.AppendChild(xmlContainerText);
                xmlReportName.AppendChild(xmlReportNameText);
                xmlNode.Attributes.Append(xmlId);
                xmlNode.Attributes.Append(xmlContainer);
                xmlNode.Attributes.Append(xmlReportName);
                // The entry goes under the first direct child of the root whose Name equals the
                // selected set's Name. Without such a child, neither the element nor a tree node
                // is added.
                foreach (XmlElement xmlEl in _reportSetXmlDocument.FirstChild.ChildNodes)
                {
                    if (_selectedReportNode.Attributes != null && xmlEl.HasAttributes && xmlEl.Attributes["Name"] != null &&
                        xmlEl.Attributes["Name"].Value == _selectedReportNode.Attributes["Name"].Value)
                    {
                        xmlEl.AppendChild(xmlNode);
                        TreeNode newtreenode = reportsInReportSetTree.Nodes.Add(name);
                        newtreenode.Tag = xmlNode;
                        newtreenode.ImageKey = "report.ico";
                        newtreenode.SelectedImageKey = "report.ico";
                        break;
                    }
                }
            }
        }

        string GetReportNameWithoutNumber(string text)
        {
            // Counts leading digits, dots and spaces and cuts them off, so "  3. Sales" gives
            // "Sales". Leading digits that are part of the name itself are cut too, and a text
            // made only of such characters gives an empty string.
            int i = 0;
            foreach (char item in text)
            {
                if (!char.IsDigit(item)
                    && item != '.' && item != ' ')
                    break;
                i++;
            }
            return text.Substring(i);
        }

        private void AddReportSetBtn_Click(object sender, EventArgs e)
        {
            // The new set starts with an empty name. Selecting the node runs
            // ReportSetTree_AfterSelect, which records that empty text in _currentReportSetName.
            // ReportSetTree_AfterLabelEdit later finds the new element by that empty name and
            // applies the typed one.
            string name = "";

            TreeNode treenode = reportSetTree.Nodes.Add(name);
            treenode.ImageKey = "reportSet.png";
            treenode.SelectedImageKey = "reportSet.png";

            reportSetTree.SelectedNode = treenode;
            reportSetTree.Focus();
            reportSetTree.LabelEdit = true;

            reportSetTree.SelectedNode.BeginEdit();

            // The matching element is created after the tree node, with Type ReportSet and the
            // same empty Name.
            XmlElement node = _reportSetXmlDocument.CreateElement("ReportSetNode");
            XmlAttribute xmlType = _reportSetXmlDocument.CreateAttribute("Type");
            XmlAttribute xmlName = _reportSetXmlDocument.CreateAttribute("Name");
            XmlText typeValue = _reportSetXmlDocument.CreateTextNode("ReportSet");

            XmlText nameValue = _reportSetXmlDocument.CreateTextNode(name);
            xmlType.AppendChild(typeValue);
            xmlName.AppendChild(nameValue);
            node.Attributes.Append(xmlType);
            node.Attributes.Append(xmlName);

            // An empty document first gets a root container named Наборы отчётов, so in both cases
            // the new set is appended under the document's first child.
            if (!_reportSetXmlDocument.HasChildNodes)
            {
                XmlElement containerNode = _reportSetXmlDocument.CreateElement("ReportSetNode");
                XmlAttribute xmlContainerType = _reportSetXmlDocument.CreateAttribute("Type");
                XmlAttribute xmlContainerName = _reportSetXmlDocument.CreateAttribute("Name");
                XmlText containerTypeValue = _reportSetXmlDocument.CreateTextNode("Container");

                XmlText containerNameValue = _reportSetXmlDocument.CreateTextNode("Наборы отчётов");
                xmlContainerType.AppendChild(containerTypeValue);
                xmlContainerName.AppendChild(containerNameValue);
                containerNode.Attributes.Append(xmlContainerType);
                containerNode.Attributes.Append(xmlContainerName);
                _reportSetXmlDocument.AppendChild(containerNode);
                _reportSetXmlDocument.FirstChild.AppendChild(node);
            }
            else
                _reportSetXmlDocument.FirstChild.AppendChild(node);

        }

        private void ReportSetTree_KeyUp(object sender, KeyEventArgs e)
        {
            // F2 starts renaming the selected node, and Delete runs the same removal as the remove
            // button.
            if (e.KeyCode == Keys.F2)
            {
                reportSetTree.LabelEdit = true;
                reportSetTree.SelectedNode.BeginEdit();
            }
            if (e.KeyCode == Keys.Delete)
            {
                RemoveReportSet();
            }
        }

        private void ReportSetTree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Label editing is switched off again, so only F2 or adding a new set can start it.
            reportSetTree.LabelEdit = false;
            reportSetTree.SelectedNode.EndEdit(true);
            // Finds the root's direct child of Type ReportSet that carries the name recorded at
            // selection time. An edit that ends with no label keeps the node's current text as the
            // new name.
            XmlNode firstNode = _reportSetXmlDocument.FirstChild;
            if (firstNode != null)
                foreach (XmlElement xmlnode in firstNode.ChildNodes)
                {
                    if (xmlnode.HasAttributes && xmlnode.Attributes["Type"] != null &&
                        xmlnode.Attributes["Type"].Value == "ReportSet" && xmlnode.Attributes["Name"] != null &&
                        xmlnode.Attributes["Name"].Value == _currentReportSetName)
                    {
                        _currentReportSetName = e.Label ?? e.Node.Text;
                        if (_currentReportSetName == null)
                            break;
                        // Until the name is unique among all other ReportSet elements in the
                        // document, GenerateNextName is applied and the tree node is updated. For
                        // example, typing Sales when Sales and Sales(1) already exist gives
                        // Sales(1) and then Sales(2).
                        bool flag;
                        do
                        {
                            flag = false;
                            foreach (XmlElement xmlnode1 in _reportSetXmlDocument.GetElementsByTagName("ReportSetNode"))
                            {
                                if (xmlnode1 != xmlnode && xmlnode1.HasAttributes && xmlnode1.HasAttribute("Type")
                                    && xmlnode1.Attributes["Type"].Value == "ReportSet" &&
                                    xmlnode1.HasAttribute("Name") &&
                                    xmlnode1.Attributes["Name"].Value == _currentReportSetName)
                                {
                                    flag = true;
                                    _currentReportSetName = GenerateNextName(_currentReportSetName);
                                    e.Node.Text = _currentReportSetName;
                                    break;
                                }
                            }
                        }
                        while (flag);

                        // The element takes the final name and becomes the selected set, so new
                        // reports are added to it.
                        xmlnode.Attributes["Name"].Value = _currentReportSetName;
                        _selectedReportNode = xmlnode;
                        break;
                    }
                }
            
        }

        private string GenerateNextName(string name)
        {
            // Appends or increments a counter in parentheses at the end of the name. "Sales" has
            // no closing parenthesis and becomes "Sales(1)". For "Sales(1)" the loop skips the
            // ')', collects the digit 1, stops at '(' and builds "Sales(2)", and "Sales(9)" gives
            // "Sales(10)". An empty name gives "(1)", and a non-digit before the ')' just appends
            // "(1)".
            int i = name.Length;
            string num = string.Empty;
            bool hasNoNums = false;
            for (int j = 0; j < i; j++)
            {
                if (j == 0)
                {
                    if (name[i - 1] == ')')
                        continue;
                    hasNoNums = true;
                    break;
                }
                if (!char.IsDigit(name[i - 1 - j]))
                {
                    if (name[i - 1 - j] == '(')
                        break;
                    hasNoNums = true;
                    break;
                }
                num = name[i - 1 - j] + num;
            }
            if (hasNoNums || i == 0)
                name = name + "(1)";
            else
                name = name.Substring(0, i - 1 - num.Length) + (Convert.ToInt32(num) + 1) + ")";
            return name;
        }

        private void RemoveReportSetBtn_Click(object sender, EventArgs e)
        {
            RemoveReportSet();
        }

        private void RemoveReportSet()
        {
            // Nothing happens without a selection or when the user answers No.
            if (reportSetTree.SelectedNode != null &&
                MessageBox.Show(
                    "Вы действительно хотите удалить:  " + reportSetTree.SelectedNode.Text,
                    "Удаление", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) ==
                DialogResult.Yes)
            {
                // Removes the first ReportSet element anywhere in the document whose Name equals
                // the selected node's text. Elements of Type Container never match here, but the
                // tree node is removed either way.
                foreach (XmlElement xmlnode in _reportSetXmlDocument.GetElementsByTagName("ReportSetNode"))
                {
                    if (xmlnode.HasAttributes && xmlnode.Attributes["Type"] != null &&
                        xmlnode.Attributes["Type"].Value == "ReportSet" && xmlnode.Attributes["Name"] != null &&
                        xmlnode.Attributes["Name"].Value == reportSetTree.SelectedNode.Text)
                    {
                        if (xmlnode.ParentNode == null)
                            break;
                        xmlnode.ParentNode.RemoveChild(xmlnode);
                        break;
                    }
                }
                // Read before the removal, after which Mono selects nothing.
                TreeNode tempTn = reportSetTree.SelectedNode.Parent;
                reportSetTree.Nodes.Remove(reportSetTree.SelectedNode);
                // Once the tree is empty, nothing is left to renumber.
                if (reportSetTree.Nodes.Count == 0) 
                    return;
                // Renumbering applies only when the removed node had a parent; removing a
                // top-level set leaves the other sets' texts unchanged.
                if (tempTn != null)
                    TreeSortIndex(tempTn);
            }
        }
    }
}
