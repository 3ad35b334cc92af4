/*
 * Edits, in a two-pane dialog, which reports a user sees and in which folders. The left tree shows
 * the system catalogue and the right tree shows the current user's list, and both are loaded from
 * XML stored in the _XML_Reports table. Report entries are shown with a five-character number
 * prefix: handlers strip it with Substring(5) to compare names, and TreeSortIndex renumbers a
 * folder after it changes. Drag-and-drop and the arrow buttons funnel into CopySystemReport, which
 * builds new nodes and removes the original when it came from the user tree. Saving rebuilds the
 * user XML by taking each report's element from the catalogue by name, and an administrator can
 * import a catalogue file that rewrites every user's stored list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DataBaseSQLite;
using Common.MsgBox;
using Interfaces;
using IMsgBox = Interfaces.IMsgBox;
using Sets;



namespace Common.Reporting
{
    /// <summary>
    /// The form keeps no separate model besides the two TreeViews: node text, node depth (0 for
    /// folders, 1 for reports) and the Tag of top-level nodes are the state that saving reads back.
    /// </summary>
    public class ReportEditor : Form
    {
        /// <summary>
        /// Список отчетов текущего пользователя
        /// </summary>
        private MyDataTable CurrentUserReportsXML;
        /// <summary>
        /// Parsed from the single row in CurrentUserReportsXML by BuildForm; only loading uses it,
        /// because btnSave_Click builds a fresh document.
        /// </summary>
        private XmlDocument UserXmlDocument = new XmlDocument();
        private XmlDocument xdoc = new XmlDocument();

        /// <summary>
        /// Список системных отчетов
        /// </summary>
        private MyDataTable SystemReportsXML;
        /// <summary>
        /// Parsed catalogue; btnSave_Click searches all its ReportNode elements by Name to produce
        /// the report elements it writes, so with no system row it stays empty and a save writes
        /// folders without reports.
        /// </summary>
        private XmlDocument SystemXmlDocument = new XmlDocument();

        private TreeNode LeftTreeNodes;
        /// <summary>
        /// Set by treeUser_MouseDown on right-click: treeRT gets the clicked node's text, treenode
        /// the node, and str a leaf's text after its number prefix; treeSystem_MouseDown resets
        /// treeRT to null.
        /// </summary>
        public string str;
        public TreeNode treenode;
        public string treeRT;

        /// <summary>
        /// Node picked up by ItemDrag or by the copy button; treeUser_DragDrop and
        /// btnCopySystemReport_Click reset it to null after use.
        /// </summary>
        private TreeNode sourceNode;
        /// <summary>
        /// Set by both ItemDrag handlers and by the copy button, and cleared at the end of
        /// CopySystemReport; while it is true, CopySystemReport announces a report that already
        /// exists in the target folder.
        /// </summary>
        private bool SourceNodeFlag;

        #region | Designer |

        private IContainer components;
        private TreeView treeSystem;
        private TreeView treeUser;
        private Button btnSave;
        private Button btnCancel;
        private CheckBox checkBoxSaveToAll;
        private ImageList imageList1;

        /// <summary>
        /// Last key seen by ReportEditor_KeyUp in the key sequence; it starts as Cancel, which is
        /// outside the sequence.
        /// </summary>
        private Keys lastKEY = Keys.Cancel;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem удалитьToolStripMenuItem;
        private ContextMenuStrip contextMenuStrip2;
        private ToolStripMenuItem создатьНовуюПапкуToolStripMenuItem;
        private Label labelCurrentUser;
        private Label labelSystem;
        private ToolStripMenuItem переименоватьToolStripMenuItem;
        private Button btnImportXml;
        private OpenFileDialog openFileDialogImport;
        private Button btnCopySystemReports;
        private Button btnClearUserReports;
        private ImageList imageList2;
        private Button btnCopySystemReport;
        private Button btnUpUserReport;
        private Button btnDownUserReport;
        private Button btnDelUserReport;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. imageList1 puts text.ico at index 0 and folder.ico at index 1, and the
        /// code that clones folders sets ImageIndex 1 by number, so reordering these images would
        /// change the folder icons.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReportEditor));
            this.treeSystem = new TreeView();
            this.imageList1 = new ImageList(this.components);
            this.treeUser = new TreeView();
            this.btnSave = new Button();
            this.btnCancel = new Button();
            this.checkBoxSaveToAll = new CheckBox();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.удалитьToolStripMenuItem = new ToolStripMenuItem();
            this.переименоватьToolStripMenuItem = new ToolStripMenuItem();
            this.contextMenuStrip2 = new ContextMenuStrip(this.components);
            this.создатьНовуюПапкуToolStripMenuItem = new ToolStripMenuItem();
            this.labelCurrentUser = new Label();
            this.labelSystem = new Label();
            this.btnImportXml = new Button();
            this.openFileDialogImport = new OpenFileDialog();
            this.btnCopySystemReports = new Button();
            this.btnClearUserReports = new Button();
            this.imageList2 = new ImageList(this.components);
            this.btnCopySystemReport = new Button();
            this.btnUpUserReport = new Button();
            this.btnDownUserReport = new Button();
            this.btnDelUserReport = new Button();
            this.contextMenuStrip1.SuspendLayout();
            this.contextMenuStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeSystem
            // 
            this.treeSystem.AllowDrop = true;
            this.treeSystem.Anchor = AnchorStyles.Bottom;
            this.treeSystem.ImageIndex = 0;
            this.treeSystem.ImageList = this.imageList1;
            this.treeSystem.Location = new Point(12, 21);
            this.treeSystem.Name = "treeSystem";
            this.treeSystem.SelectedImageIndex = 0;
            this.treeSystem.Size = new Size(357, 506);
            this.treeSystem.TabIndex = 0;
            this.treeSystem.ItemDrag += new ItemDragEventHandler(this.treeSystem_ItemDrag);
            this.treeSystem.MouseDown += new MouseEventHandler(this.treeSystem_MouseDown);
            this.treeSystem.MouseMove += new MouseEventHandler(this.treeSystem_MouseMove);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            this.imageList1.TransparentColor = Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "text.ico");
            this.imageList1.Images.SetKeyName(1, "folder.ico");
            // 
            // treeUser
            // 
            this.treeUser.AllowDrop = true;
            this.treeUser.Anchor = AnchorStyles.Bottom;
            this.treeUser.ImageIndex = 0;
            this.treeUser.ImageList = this.imageList1;
            this.treeUser.Location = new Point(415, 21);
            this.treeUser.Name = "treeUser";
            this.treeUser.SelectedImageIndex = 0;
            this.treeUser.Size = new Size(357, 506);
            this.treeUser.TabIndex = 1;
            this.treeUser.AfterLabelEdit += new NodeLabelEditEventHandler(this.treeUser_AfterLabelEdit_1);
            this.treeUser.ItemDrag += new ItemDragEventHandler(this.treeUser_ItemDrag_1);
            this.treeUser.DragDrop += new DragEventHandler(this.treeUser_DragDrop);
            this.treeUser.DragEnter += new DragEventHandler(this.treeUser_DragEnter);
            this.treeUser.KeyUp += new KeyEventHandler(this.treeUser_KeyUp);
            this.treeUser.MouseClick += new MouseEventHandler(this.treeUser_MouseClick);
            this.treeUser.MouseDown += new MouseEventHandler(this.treeUser_MouseDown);
            this.treeUser.MouseMove += new MouseEventHandler(this.treeUser_MouseMove);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = AnchorStyles.Bottom;
            this.btnSave.FlatStyle = FlatStyle.Flat;
            this.btnSave.Image = (Image)resources.GetObject("btnSave.Image");
            this.btnSave.Location = new Point(566, 533);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(100, 28);
            this.btnSave.TabIndex = 3;
            this.btnSave.Text = "Сохранить";
            this.btnSave.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom;
            this.btnCancel.FlatStyle = FlatStyle.Flat;
            this.btnCancel.Image = (Image)resources.GetObject("btnCancel.Image");
            this.btnCancel.Location = new Point(672, 533);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(100, 28);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Закрыть";
            this.btnCancel.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // checkBoxSaveToAll
            // 
            this.checkBoxSaveToAll.Anchor = AnchorStyles.Bottom;
            this.checkBoxSaveToAll.AutoSize = true;
            this.checkBoxSaveToAll.Location = new Point(354, 540);
            this.checkBoxSaveToAll.Name = "checkBoxSaveToAll";
            this.checkBoxSaveToAll.Size = new Size(206, 17);
            this.checkBoxSaveToAll.TabIndex = 2;
            this.checkBoxSaveToAll.Text = "Сохранить для всех пользователей";
            this.checkBoxSaveToAll.UseVisualStyleBackColor = true;
            this.checkBoxSaveToAll.Visible = false;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                this.удалитьToolStripMenuItem,
                this.переименоватьToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new Size(181, 48);
            // 
            // удалитьToolStripMenuItem
            // 
            this.удалитьToolStripMenuItem.Name = "удалитьToolStripMenuItem";
            this.удалитьToolStripMenuItem.ShortcutKeys = Keys.Delete;
            this.удалитьToolStripMenuItem.Size = new Size(180, 22);
            this.удалитьToolStripMenuItem.Text = "Удалить";
            this.удалитьToolStripMenuItem.Click += new EventHandler(this.удалитьToolStripMenuItem_Click);
            // 
            // переименоватьToolStripMenuItem
            // 
            this.переименоватьToolStripMenuItem.Name = "переименоватьToolStripMenuItem";
            this.переименоватьToolStripMenuItem.ShortcutKeys = Keys.F2;
            this.переименоватьToolStripMenuItem.Size = new Size(180, 22);
            this.переименоватьToolStripMenuItem.Text = "Переименовать";
            this.переименоватьToolStripMenuItem.Click += new EventHandler(this.переименоватьToolStripMenuItem_Click);
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.Items.AddRange(new ToolStripItem[] {
                this.создатьНовуюПапкуToolStripMenuItem});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            this.contextMenuStrip2.Size = new Size(214, 26);
            // 
            // создатьНовуюПапкуToolStripMenuItem
            // 
            this.создатьНовуюПапкуToolStripMenuItem.Name = "создатьНовуюПапкуToolStripMenuItem";
            this.создатьНовуюПапкуToolStripMenuItem.ShortcutKeys = Keys.Insert;
            this.создатьНовуюПапкуToolStripMenuItem.Size = new Size(213, 22);
            this.создатьНовуюПапкуToolStripMenuItem.Text = "Создать новую папку";
            this.создатьНовуюПапкуToolStripMenuItem.Click += new EventHandler(this.создатьНовуюПапкуToolStripMenuItem_Click);
            // 
            // labelCurrentUser
            // 
            this.labelCurrentUser.Anchor = AnchorStyles.Bottom;
            this.labelCurrentUser.AutoSize = true;
            this.labelCurrentUser.Location = new Point(412, 5);
            this.labelCurrentUser.Name = "labelCurrentUser";
            this.labelCurrentUser.Size = new Size(163, 13);
            this.labelCurrentUser.TabIndex = 5;
            this.labelCurrentUser.Text = "Список отчетов пользователя ";
            // 
            // labelSystem
            // 
            this.labelSystem.Anchor = AnchorStyles.Bottom;
            this.labelSystem.AutoSize = true;
            this.labelSystem.Location = new Point(12, 5);
            this.labelSystem.Name = "labelSystem";
            this.labelSystem.Size = new Size(128, 13);
            this.labelSystem.TabIndex = 6;
            this.labelSystem.Text = "Полный список отчетов";
            // 
            // btnImportXml
            // 
            this.btnImportXml.FlatStyle = FlatStyle.Flat;
            this.btnImportXml.Location = new Point(12, 533);
            this.btnImportXml.Name = "btnImportXml";
            this.btnImportXml.Size = new Size(111, 28);
            this.btnImportXml.TabIndex = 7;
            this.btnImportXml.Text = "Загрузить из *.xml";
            this.btnImportXml.UseVisualStyleBackColor = true;
            this.btnImportXml.Visible = false;
            this.btnImportXml.Click += new EventHandler(this.btnImportXml_Click);
            // 
            // openFileDialogImport
            // 
            this.openFileDialogImport.AddExtension = false;
            this.openFileDialogImport.DefaultExt = "*.xml";
            this.openFileDialogImport.FileName = "Reports.xml";
            this.openFileDialogImport.Filter = "Reports.xml|*.xml";
            // 
            // btnCopySystemReports
            // 
            this.btnCopySystemReports.FlatStyle = FlatStyle.Popup;
            this.btnCopySystemReports.Location = new Point(375, 165);
            this.btnCopySystemReports.Name = "btnCopySystemReports";
            this.btnCopySystemReports.Size = new Size(34, 28);
            this.btnCopySystemReports.TabIndex = 8;
            this.btnCopySystemReports.UseVisualStyleBackColor = true;
            this.btnCopySystemReports.Click += new EventHandler(this.btnCopySystemReports_Click);
            // 
            // btnClearUserReports
            // 
            this.btnClearUserReports.FlatStyle = FlatStyle.Popup;
            this.btnClearUserReports.Location = new Point(375, 199);
            this.btnClearUserReports.Name = "btnClearUserReports";
            this.btnClearUserReports.Size = new Size(34, 28);
            this.btnClearUserReports.TabIndex = 9;
            this.btnClearUserReports.UseVisualStyleBackColor = true;
            this.btnClearUserReports.Click += new EventHandler(this.btnClearUserReports_Click);
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = (ImageListStreamer)resources.GetObject("imageList2.ImageStream");
            this.imageList2.TransparentColor = Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "navigate_left2.png");
            this.imageList2.Images.SetKeyName(1, "navigate_right2.png");
            this.imageList2.Images.SetKeyName(2, "navigate_right.png");
            this.imageList2.Images.SetKeyName(3, "navigate_up.png");
            this.imageList2.Images.SetKeyName(4, "navigate_down.png");
            this.imageList2.Images.SetKeyName(5, "delete2.png");
            // 
            // btnCopySystemReport
            // 
            this.btnCopySystemReport.FlatStyle = FlatStyle.Popup;
            this.btnCopySystemReport.Location = new Point(375, 233);
            this.btnCopySystemReport.Name = "btnCopySystemReport";
            this.btnCopySystemReport.Size = new Size(34, 28);
            this.btnCopySystemReport.TabIndex = 9;
            this.btnCopySystemReport.UseVisualStyleBackColor = true;
            this.btnCopySystemReport.Click += new EventHandler(this.btnCopySystemReport_Click);
            // 
            // btnUpUserReport
            // 
            this.btnUpUserReport.FlatStyle = FlatStyle.Popup;
            this.btnUpUserReport.Location = new Point(375, 301);
            this.btnUpUserReport.Name = "btnUpUserReport";
            this.btnUpUserReport.Size = new Size(34, 28);
            this.btnUpUserReport.TabIndex = 9;
            this.btnUpUserReport.UseVisualStyleBackColor = true;
            this.btnUpUserReport.Click += new EventHandler(this.btnUpUserReport_Click);
            // 
            // btnDownUserReport
            // 
            this.btnDownUserReport.FlatStyle = FlatStyle.Popup;
            this.btnDownUserReport.Location = new Point(375, 335);
            this.btnDownUserReport.Name = "btnDownUserReport";
            this.btnDownUserReport.Size = new Size(34, 28);
            this.btnDownUserReport.TabIndex = 9;
            this.btnDownUserReport.UseVisualStyleBackColor = true;
            this.btnDownUserReport.Click += new EventHandler(this.btnDownUserReport_Click);
            // 
            // btnDelUserReport
            // 
            this.btnDelUserReport.FlatStyle = FlatStyle.Popup;
            this.btnDelUserReport.Location = new Point(375, 267);
            this.btnDelUserReport.Name = "btnDelUserReport";
            this.btnDelUserReport.Size = new Size(34, 28);
            this.btnDelUserReport.TabIndex = 9;
            this.btnDelUserReport.UseVisualStyleBackColor = true;
            this.btnDelUserReport.Click += new EventHandler(this.btnDelUserReport_Click);
            // 
            // ReportEditor
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(784, 573);
            this.Controls.Add(this.btnImportXml);
            this.Controls.Add(this.checkBoxSaveToAll);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnCopySystemReports);
            this.Controls.Add(this.btnClearUserReports);
            this.Controls.Add(this.labelSystem);
            this.Controls.Add(this.btnCopySystemReport);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnDelUserReport);
            this.Controls.Add(this.treeSystem);
            this.Controls.Add(this.treeUser);
            this.Controls.Add(this.labelCurrentUser);
            this.Controls.Add(this.btnUpUserReport);
            this.Controls.Add(this.btnDownUserReport);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReportEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Настройка списка отчетов";
            this.Load += new EventHandler(this.ReportEditor_Load);
            this.HelpRequested += new HelpEventHandler(this.ReportEditor_HelpRequested);
            this.KeyDown += new KeyEventHandler(this.ReportEditor_KeyDown);
            this.KeyPress += new KeyPressEventHandler(this.ReportEditor_KeyPress);
            this.KeyUp += new KeyEventHandler(this.ReportEditor_KeyUp);
            this.contextMenuStrip1.ResumeLayout(false);
            this.contextMenuStrip2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Конструктор формы

        /// <summary>
        /// Конструктор
        /// </summary>
        public ReportEditor()
        {
            // Any open MDI child of the main form named ReportsFrm is closed before this dialog
            // builds its trees.
            foreach (Form item in GlobSet.CMFC.TheForm.MdiChildren)
            {
                if (item.Name == "ReportsFrm")
                {
                    item.Close();
                }
            }

            // The controls must exist before BuildForm fills treeSystem and treeUser and sets the
            // labels.
            InitializeComponent();
            BuildForm();
        }

        /// <summary>
        /// Построение формы
        /// </summary>
        public void BuildForm()
        {
            // Adds a second AfterLabelEdit handler next to the designer's
            // treeUser_AfterLabelEdit_1, so both run for each label edit.
            treeUser.AfterLabelEdit += treeUser_AfterLabelEdit;

            // Clearing both trees lets BuildForm run again after an import and reload everything
            // from the database, which drops unsaved edits.
            treeSystem.Nodes.Clear();
            treeUser.Nodes.Clear();

            // At most one row: the current user's stored XML, found by joining on the user id. The
            // GUID text has its quotes doubled before it is placed in the SQL literal.
            CurrentUserReportsXML =
                VDB.SQLExec("SELECT _XML_Reports.xml, _XML_Reports.id_user FROM _XML_Reports INNER JOIN _Users " +
                            "ON _XML_Reports.id_user = _Users.id WHERE (_Users.id = '" +
                            GlobSet._CMFC.CurrentUser.GUID.ToString().Replace("'", "''") + "') limit 1");

            // The catalogue is the row whose id_user is the literal 'system'; user rows hold the
            // user GUID in the same column.
            SystemReportsXML = VDB.SQLExec("SELECT _XML_Reports.xml FROM _XML_Reports WHERE (_XML_Reports.id_user = 'system') limit 1");

            labelCurrentUser.Text = "Список отчетов пользователя " +
                                    GlobSet._CMFC.CurrentUser.Login;

            //Загрузка полного списка отчетов
            if (SystemReportsXML.Rows.Count != 0)
            {
                // Rows[0] is used because the query limits the result to one row. LoadXml throws
                // on malformed stored XML, and if the root is not named Reporting,
                // SelectSingleNode returns null and LoadXmlNodes fails.
                SystemXmlDocument.LoadXml(SystemReportsXML.Rows[0]["xml"].ToString());
                LoadXmlNodes(SystemXmlDocument.SelectSingleNode("Reporting"), treeSystem.Nodes);
            }

            //Загрузка списка отчетов пользователя
            if (CurrentUserReportsXML != null && CurrentUserReportsXML.Rows.Count != 0)
            {
                // The user tree is filled only when a row exists. A user without a row starts with
                // an empty list, and the system tree keeps its default colours because
                // NotUsedReports runs only in this branch.
                UserXmlDocument.LoadXml(CurrentUserReportsXML.Rows[0]["xml"].ToString());
                LoadXmlNodes(UserXmlDocument.SelectSingleNode("Reporting"), treeUser.Nodes);

                // подкрашиваем cyan отчеты которые есть только в списке всех отчетов, но их нет в списке отчетов пользователя
                NotUsedReports();
            }

            // Only administrators see the save-for-everyone box. It is unchecked in both branches,
            // so btnSave_Click takes the per-user path unless the box is ticked.
            if (GlobSet.CMFC.CurrentUser.UserState == ObleNixUserType.Administrator) //если это админ
            {
                checkBoxSaveToAll.Visible = true;
                checkBoxSaveToAll.Checked = false;
            }
            else
            {
                checkBoxSaveToAll.Visible = false;
                checkBoxSaveToAll.Checked = false;
            }
        }

        /// <summary>
        /// Copies the edited label onto the selected node; a null or empty label, as on a cancelled
        /// edit, leaves the text unchanged.
        /// </summary>
        void treeUser_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Label))
            {
                e.Node.TreeView.SelectedNode.Text = e.Label;
            }
        }

        /// <summary>
        /// Читает TreeNode из XmlNode
        /// </summary>
        /// <param name="mainnode">XmlNode с которого будет загружен список отчетов</param>
        /// <param name="treenode">TreeNode(ы) в которые будет добавлен список отчетов</param>
        public void LoadXmlNodes(XmlNode mainnode, TreeNodeCollection treenode)
        {
            int j = 0;
            foreach (XmlNode node in mainnode.SelectNodes("ReportNode"))
            {
                // Name and Type are required on every ReportNode: a missing attribute makes
                // Attributes[...] return null, and reading .Value throws.
                TreeNode i = treenode.Add(node.Attributes["Name"].Value);
                // Tag keeps the source XmlNode, and btnSave_Click copies a top-level node's
                // attributes from it.
                i.Tag = node;
                // Only Type "Container" recurses and gets the folder icon; any other type becomes
                // a leaf, so a container's ReportNode children are the reports shown under it.
                if (node.Attributes["Type"].Value == "Container")
                {
                    LoadXmlNodes(node, i.Nodes);
                    i.ImageKey = "folder.ico";
                    i.SelectedImageKey = "folder.ico";
                }
                else
                {
                    i.ImageKey = "text.ico";
                    i.SelectedImageKey = "text.ico";

                    // The prefix comes from the 1-based position in the parent collection and is
                    // padded to five characters so that Substring(5) strips it everywhere: index 0
                    // gives "  1. ", index 11 gives " 12. ", and index 149 gives "150. ". From
                    // position 1000 on, no prefix is added.
                    if (i.Index + 1 >= 0 && i.Index + 1 < 10)
                    {
                        i.Text = "  " + (i.Index + 1) + ". " + i.Text;
                    }

                    if (i.Index + 1 >= 10 && i.Index + 1 < 100)
                    {
                        i.Text = " " + (i.Index + 1) + ". " + i.Text;
                    }

                    if (i.Index + 1 >= 100 && i.Index + 1 < 1000)
                    {
                        i.Text = (i.Index + 1) + ". " + i.Text;
                    }
                }
                j++;
            }
        }

        #endregion

        #region Сохранить
        /// <summary>
        /// Закрыть
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Сохранить
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            #region создаю XML документ для записи в БД

            // The new document is built only from the tree, not from UserXmlDocument, so the
            // stored list becomes exactly the tree's folders and their reports, under a
            // windows-1251 declaration.
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(@"<?xml version=""1.0"" encoding=""windows-1251""?><Reporting></Reporting>");

            // Only top-level nodes become folders and their children become reports; deeper levels
            // are not written.
            foreach (TreeNode node in treeUser.Nodes)
            {
                XmlNode nodegood = xdoc.CreateNode(XmlNodeType.Element, "ReportNode", null);

                // A node with a Tag keeps all attributes of the XmlNode it came from, and a folder
                // takes its Name from the displayed text. A folder without a Tag is written as a
                // new container named by its displayed text.
                if (node.Tag != null)
                {
                    foreach (XmlAttribute attribute in (node.Tag as XmlNode).Attributes)
                    {
                        XmlAttribute att = xdoc.CreateAttribute(attribute.Name);
                        att.Value = attribute.Value;
                        nodegood.Attributes.Append(att);
                    }
                    if (nodegood.Attributes["Type"] != null && nodegood.Attributes["Type"].Value == "Container" && nodegood.Attributes["Name"] != null)
                    {
                        nodegood.Attributes["Name"].Value = node.Text;
                    }
                }
                //Для папки требуется создать атрибуты
                else
                {
                    nodegood.Attributes.Append(xdoc.CreateAttribute("Name"));
                    nodegood.Attributes.Append(xdoc.CreateAttribute("Type"));
                    nodegood.Attributes["Name"].Value = node.Text;
                    nodegood.Attributes["Type"].Value = "Container";
                }

                xdoc.DocumentElement.AppendChild(nodegood);

                // Names of the folder's reports without the five-character prefix, in display
                // order; a child text shorter than five characters makes Substring throw here.
                ArrayList rr = new ArrayList();
                int j = 1;
                foreach (TreeNode node1 in node.Nodes)
                {
                    rr.Add(node1.Text.Substring(5));
                    j++;
                }

                // GetElementsByTagName searches the whole catalogue, containers included, so a
                // report is found whichever catalogue folder holds it. The outer loop over rr
                // keeps the user's order. Every catalogue element with a matching Name is
                // imported, so a name present twice in the catalogue is written twice, and a name
                // absent from the catalogue is not written.
                XmlNodeList xnl = SystemXmlDocument.GetElementsByTagName("ReportNode");
                {
                    int j1 = xnl.Count;
                    int cn = rr.Count;

                    for (int i = 0; i < cn; i++)
                    {
                        for (int j2 = 0; j2 < j1; j2++)
                        {
                            if (rr[i].ToString() == xnl[j2].Attributes["Name"].Value)
                            {
                                // ImportNode with deep = true copies the catalogue element into
                                // xdoc, so the saved report carries the catalogue's current
                                // attributes and children.
                                XmlNode newNode = xdoc.ImportNode(xnl[j2], true);
                                nodegood.AppendChild(newNode);
                            }
                        }
                    }
                }
            }
            #endregion

            #region сохраняю построенный XML в БД

            // The table passed to UpdateItemWhere holds only the xml column, so only that column
            // is changed.
            Hashtable HT = new Hashtable();
            HT.Add("xml", xdoc.OuterXml);
            // All id_user values, checked in memory below to decide whether rows must be inserted
            // before the update.
            MyDataTable D = VDB.SQLExec("SELECT id_user FROM _XML_Reports");

            bool flag = true;

            if (checkBoxSaveToAll.Checked)
            {
                if (MessageBox.Show("Вы действительно хотите сохранить для всех пользователей? ", "Сохранение", MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // Rows for all users are inserted only when the table holds no user row at
                    // all; otherwise the update below changes only the rows already present.
                    if (D.Select("id_user <> 'system'").Length == 0)
                    {
                        // Inserts one row per _Users id with only id_user set; the update that
                        // follows fills in xml.
                        if (VDB.SQLDMLExec("INSERT INTO _XML_Reports (id_user) SELECT id FROM _Users"))
                        { flag = true; }
                        else
                        { flag = false; }
                    }

                    if (flag)
                    {
                        // Every non-system row receives the same XML, replacing each user's own
                        // list.
                        if (VDB.UpdateItemWhere("_XML_Reports", ref HT, " id_user <> 'system'"))
                        {
                            MsgBox.MsgBox.Show(this, "Отчеты успешно сохранены", Interfaces.IMsgBox.MsgBoxType.Info, Interfaces.IMsgBox.MsgBoxBtns.OK);
                            Close();
                        }
                        else
                            MsgBox.MsgBox.Show(this, "Ошибка при сохранении отчетов!", Interfaces.IMsgBox.MsgBoxType.Error, Interfaces.IMsgBox.MsgBoxBtns.OK);
                    }
                    else
                        MsgBox.MsgBox.Show(this, "Ошибка при сохранении отчетов! Не удалось скопировать всех пользователей", Interfaces.IMsgBox.MsgBoxType.Error, Interfaces.IMsgBox.MsgBoxBtns.OK);
               
                }
            }
            else
            {
                // When the current user has no row yet, one is inserted with only id_user, so the
                // update that follows has a row to change.
                if (D.Select("id_user='" + GlobSet._CMFC.CurrentUser.GUID.ToString() + "'").Length == 0)
                {
                    if (VDB.SQLDMLExec("INSERT INTO _XML_Reports (id_user) values ('" +
                                  GlobSet._CMFC.CurrentUser.GUID.ToString().Replace("'", "''") + "')"))
                    { flag = true; }
                    else
                    { flag = false; }
                }

                if (flag)
                {
                    // Success shows a message and closes the dialog; on failure the dialog stays
                    // open with the edited tree.
                    if (VDB.UpdateItemWhere("_XML_Reports", ref HT, " id_user='" + GlobSet._CMFC.CurrentUser.GUID.ToString().Replace("'", "''") + "'"))
                    {
                        MsgBox.MsgBox.Show(this, "Отчеты успешно сохранены", Interfaces.IMsgBox.MsgBoxType.Info, Interfaces.IMsgBox.MsgBoxBtns.OK);
                        Close();
                    }
                    else MsgBox.MsgBox.Show(this, "Ошибка при сохранении отчетов!", Interfaces.IMsgBox.MsgBoxType.Error, Interfaces.IMsgBox.MsgBoxBtns.OK);

                }
            }
            #endregion
        }

        #endregion

        #region обработчики drag и drop

        /// <summary>
        /// Перетаскивание элемента отчета из системного списка отчетов
        /// </summary>
        private void treeSystem_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag needs a selected node and the left button. The drag data is the whole Nodes
            // collection; the drop handler reads the dragged node from sourceNode instead.
            if (treeSystem.SelectedNode != null && e.Button == MouseButtons.Left)
            {
                treeSystem.DoDragDrop(treeSystem.Nodes, DragDropEffects.Copy);
            }
        }

        private void treeSystem_MouseDown(object sender, MouseEventArgs e)
        {
            treeRT = null;
            // Selecting on mouse down makes the node under the pointer the one the copy button
            // uses; a click on empty space sets the selection to null.
            treeSystem.SelectedNode = treeSystem.GetNodeAt(e.X, e.Y);
        }

        #endregion

        #region обработчики ContextMenu(ов)

        private void удалитьToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The folder the entry is removed from is renumbered after the removal. The node
            // removes itself: under Mono the tree's top-level collection removes only its own
            // nodes, not a report inside a folder.
            if (treeUser.SelectedNode != null && MessageBox.Show("Вы действительно хотите удалить:  " + treeUser.SelectedNode.Text, "Удаление", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                TreeNode i = treeUser.SelectedNode.Parent;
                treeUser.SelectedNode.Remove();

                if (treeUser.Nodes.Count != 0)
                {
                    // Only a report removed from a folder leads to renumbering; removing a
                    // top-level folder leaves the others as they are, since folders carry no
                    // number.
                    if (i != null)
                    {
                        TreeSortIndex(i);
                    }
                }
            }

            // Runs even when the user answers No, so the cyan marking is refreshed either way.
            NotUsedReports();
        }

        private void treeUser_MouseDown(object sender, MouseEventArgs e)
        {
            // Every button selects the node under the pointer, so a right-click acts on the
            // clicked node rather than on the previous selection.
            treeUser.SelectedNode = treeUser.GetNodeAt(e.X, e.Y);

            if (e.Button == MouseButtons.Right)
            {
                if (treeUser.SelectedNode != null)
                {
                    treeRT = treeUser.SelectedNode.Text;

                    // Rename is shown only for folders; a renamed report would no longer match a
                    // catalogue Name when btnSave_Click looks it up.
                    if (treeUser.SelectedNode.Level == 0)
                        contextMenuStrip1.Items["переименоватьToolStripMenuItem"].Visible = true;
                    else
                        contextMenuStrip1.Items["переименоватьToolStripMenuItem"].Visible = false;

                    contextMenuStrip1.Enabled = true;
                    contextMenuStrip2.Enabled = false;
                    contextMenuStrip1.Show(treeUser, e.Location);

                    // For a node without children, str is its text after the first ". ", so "  3.
                    // Sales" gives "Sales"; a node with children sets str to null.
                    if (treeUser.SelectedNode.Nodes.Count == 0)
                    {
                        str = treeUser.SelectedNode.Text;
                        if (treeUser.SelectedNode.Text != "")
                        {
                            str = str.Substring(str.IndexOf(". ") + 2);
                        }
                    }
                    else str = null;

                    treenode = treeUser.SelectedNode;
                }
                else
                {
                    // A right-click on empty space offers only the new-folder menu.
                    contextMenuStrip1.Enabled = false;
                    contextMenuStrip2.Enabled = true;
                    contextMenuStrip2.Show(treeUser, e.Location);
                }
            }
        }

        #endregion

        #region обработчики drag и drop

        /// <summary>
        /// Перетаскивание элемена отчета с родной формы
        /// </summary>
        private void treeUser_MouseMove(object sender, MouseEventArgs e)
        {
            // The drag is started with the Move effect; treeUser_DragDrop ignores nodes that come
            // from this tree, so within-tree reordering is done by the arrow buttons.
            if (treeUser.SelectedNode != null && e.Button == MouseButtons.Left)
            {
                //Копирование выделенного элемента в объект
                treeUser.DoDragDrop(treeUser.Nodes, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Отключение режима редактирования имени папки / отчета
        /// </summary>
        private void treeUser_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicking a node without children turns label editing off; F2, Insert and the menus
            // turn it back on before they call BeginEdit.
            if (treeUser.SelectedNode != null && treeUser.SelectedNode.Nodes.Count == 0)
            {
                treeUser.LabelEdit = false;
            }
        }

        private void добавитьToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Добавление новой папки для отчетов
        /// </summary>
        private void создатьНовуюПапкуToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Added at the end of the top level with no children and no Tag. LabelEdit is set
            // first so that BeginEdit can start the in-place rename at once.
            TreeNode i = treeUser.Nodes.Add("Новая папка отчетов");
            i.ImageKey = "folder.ico";
            i.SelectedImageKey = "folder.ico";
            treeUser.SelectedNode = i;
            treeUser.Focus();
            treeUser.LabelEdit = true;
            treeUser.SelectedNode.BeginEdit();
        }

        /// <summary>
        /// Копирование выбранного узла из списка отчетов
        /// </summary>
        private void treeUser_ItemDrag_1(object sender, ItemDragEventArgs e)
        {
            // Records the node for the drop and turns on duplicate messages; treeSystem_ItemDrag
            // below does the same for the catalogue tree.
            sourceNode = (TreeNode)e.Item;
            SourceNodeFlag = true;
            DoDragDrop(e.Item, DragDropEffects.Move);
        }

        private void treeSystem_ItemDrag(object sender, ItemDragEventArgs e)
        {
            sourceNode = (TreeNode)e.Item;
            SourceNodeFlag = true;
            DoDragDrop(e.Item, DragDropEffects.Move);
        }

        /// <summary>
        /// Перетаскивание отчетов в список отчетов
        /// </summary>
        private void treeUser_DragEnter(object sender, DragEventArgs e)
        {
            // Every drag over the user tree is accepted as Move, whatever data it carries.
            e.Effect = DragDropEffects.Move;
        }

        private void treeUser_DragDrop(object sender, DragEventArgs e)
        {
            //Получение координаты, где был отпущен элемент
            if (sourceNode != null && sourceNode.TreeView != null && sourceNode.TreeView != treeUser)
            {
                // e.X and e.Y are screen coordinates, while GetNodeAt needs client coordinates. A
                // drop on empty space gives null, which CopySystemReport treats as adding a folder
                // at the end.
                Point p = treeUser.PointToClient(new Point(e.X, e.Y));
                TreeNode destinationNode = treeUser.GetNodeAt(p);

                // Only nodes from another tree reach this point; a node dragged within treeUser is
                // ignored on drop.
                CopySystemReport(sourceNode, destinationNode);

                // Reset so that a later drop without a new ItemDrag does nothing.
                sourceNode = null;
            }
        }

        #endregion

        #region Обработка KeyUp - удаление по Delete, новая папка по Insert, переименование по F2

        /// <summary>
        /// Удаление по Delete, новая папка по Insert, переименование по F2
        /// </summary>
        private void treeUser_KeyUp(object sender, KeyEventArgs e)
        {
            // Calls the same handlers as the menu items, which also carry these keys as shortcuts.
            if (e.KeyCode == Keys.Delete)
                удалитьToolStripMenuItem_Click(sender, e);
            if (e.KeyCode == Keys.Insert)
                создатьНовуюПапкуToolStripMenuItem_Click(sender, e);
            if (e.KeyCode == Keys.F2)
                переименоватьToolStripMenuItem_Click(sender, e);
        }

        #endregion

        #region | Копирование, перемещение, удаление родных отчетов |

        /// <summary>
        /// подкрашивает отчеты которые есть только в системном списке отчетов, но нет в списке отчетов пользователя
        /// </summary>
        private void NotUsedReports()
        {
            // Collects the stripped names of the reports in the user tree's folders; only the
            // first two levels of either tree are examined.
            ArrayList ar = new ArrayList();

            foreach (TreeNode item in treeUser.Nodes)
            {
                foreach (TreeNode childNode in item.Nodes)
                {
                    ar.Add(childNode.Text.Substring(5));
                }
            }

            foreach (TreeNode node in treeSystem.Nodes)
            {
                foreach (TreeNode childNode in node.Nodes)
                {
                    // Names are compared without the number prefix, so a report counts as used
                    // whatever folder or position it has in the user tree. Used reports are set
                    // back to white, so a report removed from the user list turns cyan again on
                    // the next call.
                    if (ar.IndexOf(childNode.Text.Substring(5)) == -1) { childNode.BackColor = Color.Cyan; }
                    else { childNode.BackColor = Color.White; }
                }
            }
        }

        /// <summary>
        /// Пересчитывание нумерации у отчетов после каких-либо действий
        /// </summary>
        private TreeNode TreeSortIndex(TreeNode TN)
        {
            // Rewrites each child's prefix from its current position and keeps the text after the
            // old five-character prefix: a child at index 9 becomes " 10. Name". Children from
            // index 999 on keep their old text. The same node is returned.
            for (int i = 0; i < TN.Nodes.Count; i++)
            {
                if (i >= 0 && i < 9)
                {
                    TN.Nodes[i].Text = "  " + (i + 1) + ". " + TN.Nodes[i].Text.Substring(5);
                }
                if (i >= 9 && i < 99)
                {
                    TN.Nodes[i].Text = " " + (i + 1) + ". " + TN.Nodes[i].Text.Substring(5);
                }
                if (i >= 99 && i < 999)
                {
                    TN.Nodes[i].Text = (i + 1) + ". " + TN.Nodes[i].Text.Substring(5);
                }
            }
            return TN;
        }

        #region переименование отчета

        private void переименоватьToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Called from the menu and from F2 in treeUser_KeyUp; the F2 path does not check the
            // node's level.
            if (treeUser.SelectedNode == null)
                return;
            treeUser.LabelEdit = true;
            treeUser.SelectedNode.BeginEdit();
        }

        #endregion

        #region импорт отчетов из xml

        private void btnImportXml_Click(object sender, EventArgs e)
        {
            // GlobSet.XMLSPath is the starting folder. After the import, BuildForm reloads both
            // trees from the database and replaces any unsaved edits.
            openFileDialogImport.InitialDirectory = GlobSet.XMLSPath;
            if (openFileDialogImport.ShowDialog() == DialogResult.OK)
            {
                LoadXMLToBD(openFileDialogImport.FileName);
                BuildForm();
            }
        }

        #endregion импорт отчетов из xml

        #region Обработчик KeyPress, KeyDown, KeyUp

        private void ReportEditor_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void ReportEditor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Scroll)
            {
                if (btnImportXml.Visible)
                    btnImportXml.Visible = false;
            }
        }

        private void ReportEditor_KeyUp(object sender, KeyEventArgs e)
        {
            // Typing J, N, X, T, N in a row shows the import button to an administrator (the
            // import rewrites the catalogue and every user's list), and any other key restarts
            // the sequence. Scroll Lock in KeyDown hides the button again.
            if (e.KeyCode == Keys.J)
            {
                lastKEY = Keys.J;
                return;
            }
            else if (e.KeyCode == Keys.N && lastKEY == Keys.J)
            {
                lastKEY = Keys.N;
                return;
            }
            else if (e.KeyCode == Keys.X && lastKEY == Keys.N)
            {
                lastKEY = Keys.X;
                return;
            }
            else if (e.KeyCode == Keys.T && lastKEY == Keys.X)
            {
                lastKEY = Keys.T;
                return;
            }
            else if (e.KeyCode == Keys.N && lastKEY == Keys.T)
            {
                // The final N shows the button only to administrators and sets Visible to false
                // for everyone else; lastKEY stays T.
                btnImportXml.Visible = GlobSet.CMFC.CurrentUser.UserState == ObleNixUserType.Administrator;
                return;
            }
            // A key outside the sequence is stored here, so the next key continues the chain only
            // if its branch expects the stored key: J, Q, N stores Q, and the N is then stored as
            // well, without advancing.
            lastKEY = e.KeyCode;
        }

        #endregion

        private void btnClearUserReports_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Вы действительно хотите очистить список отчетов?", "Удаление", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                // Removing from the end keeps the remaining indexes valid while the loop runs.
                for (int i = treeUser.Nodes.Count - 1; i >= 0; i--)
                {
                    treeUser.Nodes.Remove(treeUser.Nodes[i]);
                }
            }
            // Runs whether or not the list was cleared, so the marking always matches the user
            // tree.
            NotUsedReports();
        }

        /// <summary>
        /// Копирование всех системных отчетов в список отчетов пользователя
        /// </summary>
        private void btnCopySystemReports_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Вы действительно хотите переместить все отчеты?", "Предупреждение", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                // -99 marks that no user folder with the same text has been found.
                int root = -99;
                bool flag;
                for (int i = 0; i < treeSystem.Nodes.Count; i++)
                {
                    root = -99;
                    flag = false;
                    for (int j = 0; j < treeUser.Nodes.Count; j++)
                    {
                        // Folders carry no number prefix, so whole texts are compared; setting j
                        // past Count ends the search at the first match.
                        if (treeSystem.Nodes[i].Text == treeUser.Nodes[j].Text)
                        {
                            root = j;
                            j = treeUser.Nodes.Count + 1;
                        }
                    }

                    // A folder missing from the user tree is added whole at the end, with its
                    // children's texts and numbers as shown in the system tree.
                    if (root == -99)
                    {
                        //клонирование элемента(ов) отчетов TreeView с сохранением всех свойств
                        TreeNode[] ChildNodeArray = new TreeNode[treeSystem.Nodes[i].Nodes.Count];
                        for (int j = 0; j < treeSystem.Nodes[i].Nodes.Count; j++)
                        {
                            TreeNode BaseChildNode = treeSystem.Nodes[i].Nodes[j];
                            ChildNodeArray[j] = new TreeNode(BaseChildNode.Text, BaseChildNode.ImageIndex, BaseChildNode.SelectedImageIndex);
                        }

                        // The system node's own image index is set to 1 (folder.ico) before the
                        // clone copies it.
                        treeSystem.Nodes[i].ImageIndex = 1;
                        treeSystem.Nodes[i].SelectedImageIndex = 1;
                        TreeNode n = new TreeNode(treeSystem.Nodes[i].Text, treeSystem.Nodes[i].ImageIndex, treeSystem.Nodes[i].SelectedImageIndex, ChildNodeArray);
                        // The Tag carries the catalogue folder's XmlNode, from which btnSave_Click
                        // copies the attributes.
                        n.Tag = treeSystem.Nodes[i].Tag;
                        treeUser.Nodes.Insert(treeUser.Nodes.Count, n);
                    }
                    else
                    {
                        // For a folder present in both trees, each catalogue report missing from
                        // the user folder is appended; stripped names decide whether a report is
                        // present.
                        for (int j = 0; j < treeSystem.Nodes[i].Nodes.Count; j++)
                        {
                            flag = false;
                            for (int k = 0; k < treeUser.Nodes[root].Nodes.Count; k++)
                            {
                                if (treeSystem.Nodes[i].Nodes[j].Text.Substring(5) == treeUser.Nodes[root].Nodes[k].Text.Substring(5))
                                {
                                    flag = true;
                                    k = treeUser.Nodes[root].Nodes.Count + 1;
                                }
                            }

                            if (!flag)
                            {
                                //клонирование элемента TreeView с сохранением всех свойств
                                TreeNode n = new TreeNode(treeSystem.Nodes[i].Nodes[j].Text, treeSystem.Nodes[i].Nodes[j].ImageIndex, treeSystem.Nodes[i].Nodes[j].SelectedImageIndex);
                                // Reports get the folder's Tag; btnSave_Click reads Tags only from
                                // top-level nodes.
                                n.Tag = treeSystem.Nodes[i].Tag;
                                treeUser.Nodes[root].Nodes.Insert(treeUser.Nodes[root].Nodes.Count, n);
                            }
                        }

                        // Appended reports carry their catalogue numbers, so the folder is
                        // renumbered to match their new positions.
                        TreeSortIndex(treeUser.Nodes[root]);

                        treeUser.Invalidate();
                    }

                }
            }

            NotUsedReports();
        }

        /// <summary>
        /// Imports a full catalogue as the system row and then rebuilds every user's stored list
        /// against it. The first step writes the system row in its own transaction. Only if that
        /// commits does the second step run, rewriting all user rows in one transaction that is
        /// rolled back as a whole if any update fails. Malformed XML throws from LoadXml before the
        /// database is touched. Throughout, flag set to true means failure.
        /// </summary>
        public static void LoadXMLToBDFromText(string STRtoIMPORT)
        {
            bool flag = false;

            Hashtable HT = new Hashtable();
            XmlDocument xdocs = new XmlDocument();

            xdocs.LoadXml(STRtoIMPORT);

            HT.Add("id_user", "system");
            // InnerXml of an XmlDocument includes the declaration, so the stored text is the
            // re-serialised document with the input's declaration if it had one.
            HT.Add("xml", xdocs.InnerXml);

            MyDataTable DT = VDB.SQLExec("SELECT id_user FROM _XML_Reports where id_user='system'");

            VDB.begin();
            // With no system row, InsertInto writes both id_user and xml; otherwise the existing
            // row is updated, with id_user rewritten to the same value.
            if (DT.Rows.Count == 0) //если нет  то добавляем
            {
                if (VDB.InsertInto("_XML_Reports", ref HT)) { VDB.commit(); flag = false; }
                else { VDB.rollback(); flag = true; }
            }
            else
            {
                if (VDB.UpdateItemWhere("_XML_Reports", ref HT, " id_user = 'system'")) { VDB.commit(); flag = false; }
                else { VDB.rollback(); flag = true; }
            }

            #region Обновление отчетов в БД

            if (!flag)
            {
                XmlDocument xdoc = new XmlDocument(); //новый список отчетов пользователя
                XmlDocument xdocTemp = new XmlDocument(); //список отчетов из БД
                XmlDocument xdocSystem = new XmlDocument(); //системный список отчетов из БД

                flag = false;
            
                //цикл по всем списком отчетов пользователей
                XmlNode RNode; //нода в которую мы будем писать		

                // Every user row is rewritten, each from its own stored XML.
                MyDataTable xmlReports = VDB.SQLExec("SELECT xml, id_user FROM _XML_Reports where id_user <> 'system'");
                int q = xmlReports.Rows.Count;

                MyDataTable xmlReportSystem;
                xmlReportSystem = VDB.SQLExec("SELECT xml FROM _XML_Reports where id_user = 'system'");
                // The catalogue just written is read back. ChildNodes[1] below is the Reporting
                // root only when the stored text starts with an XML declaration, as the documents
                // built by btnSave_Click do.
                xdocSystem.InnerXml = xmlReportSystem.Rows[0]["xml"].ToString();
                
                VDB.begin();
                for (int j = 0; j < q; j++)
                {
                    // xdoc is reused for each user; LoadXml replaces its content, so every user
                    // starts from an empty Reporting root.
                    xdoc.LoadXml(@"<?xml version=""1.0"" encoding=""windows-1251""?><Reporting></Reporting>");

                    xdocTemp.InnerXml = xmlReports.Rows[j]["xml"].ToString();
                    int k = 0;
                    // Counts the top-level children of the user's root: its folders and any
                    // comments among them.
                    k = xdocTemp.ChildNodes[1].ChildNodes.Count;
                    //цикл по всем узлам в списке отчетов пользователя
                    for (int indUserChNode = 0; indUserChNode < k; indUserChNode++)
                    {
                        // A ReportNode is created for every top-level child, comments included;
                        // attributes are copied only from non-comment nodes.
                        RNode = xdoc.CreateNode(XmlNodeType.Element, "ReportNode", null);
                       
                        //перенос атрибутов
                        if (xdocTemp.ChildNodes[1].ChildNodes[indUserChNode].NodeType != XmlNodeType.Comment)
                        {
                            XmlAttributeCollection tempXAreportUser = xdocTemp.ChildNodes[1].ChildNodes[indUserChNode].Attributes;
                            foreach (XmlAttribute xaReport in tempXAreportUser)
                            {
                                RNode.Attributes.Append(xdoc.CreateAttribute(xaReport.Name)).Value = xaReport.Value;
                            }
                            //обновление изменившихся значений
                            XmlNode newAtts = xdocs.SelectSingleNode(string.Format("Reporting/ReportNode[@Name=\"{0}\"]", tempXAreportUser["Name"].Value));
                            // The imported catalogue's top-level folder with the same Name
                            // supplies attributes: missing ones are added, and differing ones
                            // overwrite the user's, except Name and Type.
                            if (newAtts != null)
                            {
                                foreach (XmlAttribute nextAtr in newAtts.Attributes)
                                {
                                    if (RNode.Attributes[nextAtr.Name] == null)
                                    {
                                        RNode.Attributes.Append(xdoc.CreateAttribute(nextAtr.Name)).Value = nextAtr.Value;
                                    }
                                    else
                                    {
                                        if (nextAtr.Name != "Name" && nextAtr.Name != "Type" && nextAtr.Value != RNode.Attributes[nextAtr.Name].Value)
                                        {
                                            RNode.Attributes[nextAtr.Name].Value = nextAtr.Value;
                                        }
                                    }
                                }
                            }
                        }

                        int t = 0;
                        // A user folder's reports are rebuilt only from the catalogue: each
                        // non-comment child is looked up by Name in every catalogue folder, and a
                        // name found nowhere is left out of the user's new list.
                        t = xdocTemp.ChildNodes[1].ChildNodes[indUserChNode].ChildNodes.Count; 

                        //цикл по всем отчетам в контейнерах пользователя
                        for (int uRep = 0; uRep < t; uRep++)
                        {
                            int l = 0;
                            l = xdocSystem.ChildNodes[1].ChildNodes.Count;

                            XmlNode newNode = xdocTemp.ChildNodes[1].ChildNodes[indUserChNode].ChildNodes[uRep];
                            if (newNode.NodeType != XmlNodeType.Comment)
                            {
                                //цикл по всем узлам в списке системных отчетов
                                for (int indSysChNode = 0; indSysChNode < l; indSysChNode++)
                                {
                                    int m = 0;
                                    m = xdocSystem.ChildNodes[1].ChildNodes[indSysChNode].ChildNodes.Count; 

                                    //цикл по всем отчетам в контейнерах админа
                                    for (int sRep = 0; sRep < m; sRep++)
                                    {
                                        XmlNode oldNode = (xdocSystem.ChildNodes[1].ChildNodes[indSysChNode].ChildNodes[sRep]);
                                        if (oldNode.NodeType != XmlNodeType.Comment && newNode.Attributes["Name"].Value == oldNode.Attributes["Name"].Value)
                                        {
                                            XmlNode UseReport = xdoc.ImportNode(oldNode, true);
                                            RNode.AppendChild(UseReport);
                                            // Setting sRep past m stops the search at the first
                                            // match in this catalogue folder, but the other
                                            // folders are still searched, so a name present in two
                                            // catalogue folders is imported twice.
                                            sRep = m + 1;
                                        }
                                    }
                                }
                            }
                        }
                        // The folder is appended even when none of its reports were found, keeping
                        // the user's folder layout.
                        xdoc.DocumentElement.AppendChild(RNode);
                    }

                    // Запись в БД
                    Hashtable HT1 = new Hashtable();
                    HT1.Add("xml", xdoc.OuterXml);
                    // Each user row is updated by its own id_user. A failure only sets flag, so
                    // the loop finishes and the rollback below discards every user update.
                    if (!VDB.UpdateItemWhere("_XML_Reports", ref HT1, " id_user = '" + xmlReports.Rows[j]["id_user"].ToString().Replace("'", "''") + "'"))
                    {
                        flag = true;
                    }
                }

                if (flag) { VDB.rollback(); return; }
                else
                {
                    VDB.commit();
                    return;
                }
            }
            #endregion
        }

        public static void LoadXMLToBD(string path)
        {
            // Only rooted paths are accepted; a relative path throws ArgumentException before the
            // file is read.
            if (!System.IO.Path.IsPathRooted(path))
            {
                throw new ArgumentException("Необходимо передавать полный путь к файлу!");
            }
            // The file is read as text with Encoding.Default and handed to the text import.
            LoadXMLToBDFromText(System.IO.File.ReadAllText(path, System.Text.Encoding.Default));
        }
        private void ReportEditor_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Opens the SettingListCatalogs.htm topic of Help.chm for this dialog.
            Help.ShowHelp(this, "Help.chm", "SettingListCatalogs.htm");
        }

        #region Отмена редактирования, если имя элемента отчетов оставить пустым

        /// <summary>
        /// Отмена редактирования, если имя элемента отчетов пустое
        /// 09.02.16
        /// </summary>
        private void treeUser_AfterLabelEdit_1(object sender, NodeLabelEditEventArgs e)
        {
            // e.Node.Text still holds the text from before the edit at this point; setting
            // CancelEdit keeps that text.
            if (e.Node.Text == "")
            {
                e.CancelEdit = true;
            } 
        }

        #endregion 
        #endregion

        #region | Фичи с картинками |

        /// <summary>
        /// Подключение картинок к кнопкам
        /// </summary>
        private void ReportEditor_Load(object sender, EventArgs e)
        {
            // Images are looked up by the keys set in InitializeComponent; a key that is not found
            // yields null and the button shows no image.
            btnCopySystemReports.Image = imageList2.Images["navigate_right2.png"];
            btnClearUserReports.Image = imageList2.Images["navigate_left2.png"];
            btnCopySystemReport.Image = imageList2.Images["navigate_right.png"];
            btnUpUserReport.Image = imageList2.Images["navigate_up.png"];
            btnDownUserReport.Image = imageList2.Images["navigate_down.png"];
            btnDelUserReport.Image = imageList2.Images["delete2.png"];

            ToolTip infoCopySystemReports = new ToolTip();
            infoCopySystemReports.SetToolTip(this.btnCopySystemReports, "Копировать все системные отчеты");

            ToolTip infoClearUserReports = new ToolTip();
            infoClearUserReports.SetToolTip(this.btnClearUserReports, "Очистить список отчетов");

            ToolTip infoCopySystemReport = new ToolTip();
            infoCopySystemReport.SetToolTip(this.btnCopySystemReport, "Копировать выделенный отчет");

            ToolTip infoUpUserReport = new ToolTip();
            infoUpUserReport.SetToolTip(this.btnUpUserReport, "Переместить отчет на одну позицию вверх");

            ToolTip infoDownUserReport = new ToolTip();
            infoDownUserReport.SetToolTip(this.btnDownUserReport, "Переместить отчет на одну позицию вниз");

            ToolTip infoDelUserReport = new ToolTip();
            infoDelUserReport.SetToolTip(this.btnDelUserReport, "Удалить выделенный отчет");
        }

        /// <summary>
        /// 09.02.16 Создание кнопки копирования выбранного отчета в список отчетов пользователя
        /// </summary>
        private void btnCopySystemReport_Click(object sender, EventArgs e)
        {
            // Set so that CopySystemReport shows the already-exists message for this explicit
            // copy.
            SourceNodeFlag = true;
            // The target is the user tree's selection: a folder receives the report at its end, a
            // report receives it at its own position, and no selection accepts only folders.
            TreeNode destinationNode = treeUser.SelectedNode; // сохраняем узел назначения

            sourceNode = treeSystem.SelectedNode;
            if (sourceNode != null)
            {
                CopySystemReport(sourceNode, destinationNode);
            }
            
            sourceNode = null;
        }

        /// <summary>
        /// 09.02.16 09.07.21
        /// Копирование, перемещение информации между самим списком отчетов и из системного списка отчетов в список отчетов
        /// SourceNodeFlag разрешает вывод сообщения о существующем отчете
        /// </summary>
        /// <param name="SourceTNode">узел источника</param>
        /// <param name="UserTNode">узел назначения</param>
        private void CopySystemReport(TreeNode SourceTNode, TreeNode UserTNode)
        {
            // Dispatches on the depth of both nodes: report onto folder, folder onto folder,
            // report onto report, or anything onto empty space. Other pairs, such as a folder
            // dropped on a report, change nothing. Each copy is a new TreeNode built from text and
            // image indexes, and when the source lives in treeUser the original is then removed,
            // which turns the copy into a move.
            if (UserTNode != null)
            {     
                if (SourceTNode.Level != 0 && UserTNode.Level == 0)
                {
                    bool flag = false;
                    for (int i = 0; i < UserTNode.Nodes.Count; i++)
                    {
                        // Duplicates are found by the name after the number prefix, so " 3. Name"
                        // and "12. Name" match.
                        if (UserTNode.Nodes[i].Text.Substring(5) == SourceTNode.Text.Substring(5))
                        {
                            i = UserTNode.Nodes.Count + 1;
                            flag = true;
                        }
                    }

                    //сравнение имен PA308 и PA308 не даст перемещать в других папках, только в родителя
                    // для перемещения только на 1 вверх или на 1 вниз
                    if (SourceTNode.TreeView.Name == "treeUser" && SourceTNode.Parent == UserTNode)
                    {
                        flag = false;
                    }


                    if (!flag)
                    {
                        //клонирование элемента TreeView с сохранением всех свойств
                        TreeNode n = new TreeNode(SourceTNode.Text, SourceTNode.ImageIndex, SourceTNode.SelectedImageIndex);
                        // Appended at the end of the folder; TreeSortIndex below replaces the
                        // number copied from the source.
                        UserTNode.Nodes.Insert(UserTNode.Nodes.Count, n);

                        if (SourceTNode.TreeView.Name == "treeUser")
                        {
                            SourceTNode.Remove();
                        }
                    }
                    else
                    {
                        if (SourceNodeFlag)
                        {
                            MsgBox.MsgBox.Show(this, "Отчет " + SourceTNode.Text.Substring(5) + " уже существует", IMsgBox.MsgBoxType.Info, IMsgBox.MsgBoxBtns.OK);
                        }
                    }
                    TreeSortIndex(UserTNode);
                    treeUser.Invalidate();
                }

                if (SourceTNode.Level == 0 && UserTNode.Level == 0)
                {
                    bool flag = false;
                    for (int i = 0; i < treeUser.Nodes.Count; i++)
                    {
                        // Folder duplicates are checked by comparing whole texts, since folders
                        // have no prefix.
                        if (treeUser.Nodes[i].Text == SourceTNode.Text)
                        {
                            flag = true;
                        }
                    }

                    // Reordering folders inside treeUser skips the duplicate check, since the
                    // folder always matches itself.
                    if (SourceTNode.TreeView == null || SourceTNode.TreeView.Name == "treeUser")
                    {
                        flag = false;
                    }

                    if (!flag)
                    {
                        //клонирование элемента(ов) отчетов TreeView с сохранением всех свойств
                        TreeNode[] ChildNodeArray = new TreeNode[SourceTNode.Nodes.Count];
                        for (int j = 0; j < SourceTNode.Nodes.Count; j++)
                        {
                            TreeNode BaseChildNode = SourceTNode.Nodes[j];
                            ChildNodeArray[j] = new TreeNode(BaseChildNode.Text, BaseChildNode.ImageIndex, BaseChildNode.SelectedImageIndex);
                        }

                        // The source's own image index is set to 1 (folder.ico) before the clone
                        // copies it.
                        SourceTNode.ImageIndex = 1;
                        SourceTNode.SelectedImageIndex = 1;
                        TreeNode n = new TreeNode(SourceTNode.Text, SourceTNode.ImageIndex, SourceTNode.SelectedImageIndex, ChildNodeArray);
                        // The Tag carries over, so saving still copies the catalogue folder's
                        // attributes.
                        n.Tag = SourceTNode.Tag;

                        if (SourceTNode.TreeView == null || SourceTNode.TreeView.Name == "treeUser")
                        {
                            // The clone goes before the target when moving up and after it when
                            // moving down, then the source is removed. With the source at 3 and
                            // the target at 1, the copy goes to 1 and the source, now at 4, is
                            // removed. With the source at 1 and the target at 2, the copy goes to
                            // 3 and ends at 2 after the removal.
                            if (SourceTNode.Index > UserTNode.Index)
                            {
                                treeUser.Nodes.Insert(UserTNode.Index, n);
                            }
                            else
                            {
                                treeUser.Nodes.Insert(UserTNode.Index + 1, n);
                            }
                            SourceTNode.Remove();
                        }
                        else
                        {
                            // A catalogue folder dropped on a user folder is appended at the end,
                            // not at the drop position.
                            treeUser.Nodes.Insert(treeUser.Nodes.Count, n);
                        }
                    }
                    else
                    {
                        MsgBox.MsgBox.Show(this, "Папка отчетов " + SourceTNode.Text + " уже существует", IMsgBox.MsgBoxType.Info, IMsgBox.MsgBoxBtns.OK);
                    }
                    treeUser.Invalidate();
                }

                if (SourceTNode.Level != 0 && UserTNode.Level == 1)
                {
                    bool flag = false;
                    for (int i = 0; i < UserTNode.Parent.Nodes.Count; i++)
                    {
                        // Duplicates are checked among the target report's siblings, by stripped
                        // name.
                        if (UserTNode.Parent.Nodes[i].Text.Substring(5) == SourceTNode.Text.Substring(5))
                        {
                            i = UserTNode.Parent.Nodes.Count + 1;
                            flag = true;
                        }
                    }

                    //сравнение имен отчетов и их родителей (PA308 и PA308 не даст перемещать в других папках, только в родителя)
                    if (SourceTNode.TreeView.Name == "treeUser" && SourceTNode.Parent == UserTNode.Parent)
                    {
                        flag = false;
                    }

                    if (!flag)
                    {
                        //клонирование элемента(ов) отчетов TreeView с сохранением всех свойств
                        TreeNode n = new TreeNode(SourceTNode.Text, SourceTNode.ImageIndex, SourceTNode.SelectedImageIndex);
                        if (SourceTNode.TreeView.Name == "treeUser")
                        {
                            if (SourceTNode.Index > UserTNode.Index)
                            {
                                UserTNode.Parent.Nodes.Insert(UserTNode.Index, n);
                            }
                            else
                            {
                                UserTNode.Parent.Nodes.Insert(UserTNode.Index + 1, n);
                            }
                            SourceTNode.Remove();
                        }
                        else
                        {
                            // A catalogue report dropped on a user report is inserted before it.
                            UserTNode.Parent.Nodes.Insert(UserTNode.Index, n);
                        }
                    }
                    else
                    {
                        if (SourceNodeFlag)
                        {
                            Common.MsgBox.MsgBox.Show(this, "Отчет " + SourceTNode.Text.Substring(5) + " уже существует", IMsgBox.MsgBoxType.Info, IMsgBox.MsgBoxBtns.OK);
                        }
                    }
                    // The target's folder is renumbered, which also covers a source removed from
                    // that same folder.
                    TreeSortIndex(UserTNode.Parent);
                    treeUser.Invalidate();
                }
            }
            else 
            {
                // No target node means a drop on empty space, or no selection in the user tree
                // when the copy button is pressed.
                if (SourceTNode.Level == 0)
                {
                    //добавление контейнеров
                    bool flag = false;
                    for (int i = 0; i < treeUser.Nodes.Count; i++)
                    {
                        if (treeUser.Nodes[i].Text == SourceTNode.Text)
                        {
                            flag = true;
                        }
                    }

                    if (!flag)
                    {
                        //клонирование элемента(ов) отчетов TreeView с сохранением всех свойств
                        TreeNode[] ChildNodeArray = new TreeNode[SourceTNode.Nodes.Count];
                        for (int j = 0; j < SourceTNode.Nodes.Count; j++)
                        {
                            TreeNode BaseChildNode = SourceTNode.Nodes[j];
                            ChildNodeArray[j] = new TreeNode(BaseChildNode.Text, BaseChildNode.ImageIndex, BaseChildNode.SelectedImageIndex);
                        }

                        SourceTNode.ImageIndex = 1;
                        SourceTNode.SelectedImageIndex = 1;
                        TreeNode n = new TreeNode(SourceTNode.Text, SourceTNode.ImageIndex, SourceTNode.SelectedImageIndex,
                            ChildNodeArray);
                        n.Tag = SourceTNode.Tag;

                        treeUser.Nodes.Insert(treeUser.Nodes.Count, n);

                        if (SourceTNode.TreeView.Name == "treeUser")
                        {
                            SourceTNode.Remove();
                        }
                    }
                    else
                    {
                        MsgBox.MsgBox.Show(this, "Папка отчетов " + SourceTNode.Text + " уже существует", IMsgBox.MsgBoxType.Info, IMsgBox.MsgBoxBtns.OK);
                    }
                    treeUser.Invalidate();
                }
                else
                {
                    // A report needs a folder or a report as its target; on empty space only this
                    // message appears.
                    MsgBox.MsgBox.Show(this, "Отчеты необходимо добавлять только в папки отчетов", IMsgBox.MsgBoxType.Info, IMsgBox.MsgBoxBtns.OK);
                }
            }

            // The marking is refreshed after every call. The flag is cleared, so later calls from
            // the up and down buttons, which do not set it, show no duplicate message.
            NotUsedReports();
            SourceNodeFlag = false;
        }

        /// <summary>
        /// 09.02.16 Создание кнопки удаления выбранного отчета из списока отчетов пользователя
        /// </summary>
        private void btnDelUserReport_Click(object sender, EventArgs e)
        {
            // Uses the same confirmation, removal and renumbering as the context-menu delete.
            удалитьToolStripMenuItem_Click(sender, e); 
        }

        /// <summary>
        /// Создание кнопки перемещения выбранного отчета из списока отчетов пользователя на 1 выше
        /// 09.02.16
        /// </summary>
        private void btnUpUserReport_Click(object sender, EventArgs e)
        {
            // The selected node is the one moved; childNode becomes its neighbour above and serves
            // as the target.
            TreeNode destinationNode = treeUser.SelectedNode;
            TreeNode childNode = new TreeNode();
                 
            if (treeUser.SelectedNode != null)
            {
                //получаем индекс выбранного узла
                int indNode = treeUser.SelectedNode.Index;
                
                // перемещение отчетов без фокусировки на папке назначения
                if ((destinationNode.Level == 0) && (indNode - 1 >= 0))
                {
                    // For a folder, the previous top-level node is the target. CopySystemReport
                    // inserts the clone at that index and removes the original, so the clone sits
                    // at indNode - 1 and is selected there.
                    childNode = treeUser.Nodes[indNode - 1];
                    CopySystemReport(destinationNode, childNode);

                    treeUser.SelectedNode = treeUser.Nodes[indNode - 1];
                }
                else if ((destinationNode.Level == 1) && (indNode - 1 >= 0))
                {
                    // For a report, the previous sibling in the same folder is the target; because
                    // both share a parent, the duplicate check is skipped.
                    childNode = destinationNode.Parent.Nodes[indNode - 1];
                    CopySystemReport(destinationNode, childNode);

                    // childNode stays in the folder after the move, so its Parent reaches the
                    // moved clone at indNode - 1.
                    treeUser.SelectedNode = childNode.Parent.Nodes[indNode - 1];
                }

                // Keeps the moved node highlighted after focus passes to the button; the first
                // node of a level, and nodes below level 1, do not move.
                treeUser.HideSelection = false;
            }
        }

        /// <summary>
        /// Создание кнопки перемещения выбранного отчета из списока отчетов пользователя на 1 ниже
        /// 09.02.16
        /// </summary>
        private void btnDownUserReport_Click(object sender, EventArgs e)
        {
            TreeNode destinationNode = treeUser.SelectedNode;
            TreeNode childNode = new TreeNode();
            
            if (treeUser.SelectedNode != null)
            {
                //получаем индекс выбранного узла
                int indNode = treeUser.SelectedNode.Index;
                
                // At the last position nothing moves. With the source at 2 and the next node at 3,
                // CopySystemReport inserts the clone at 4 and removes the original, leaving the
                // clone at 3, which is then selected.
                if ((destinationNode.Level == 0) && (indNode + 1 < treeUser.Nodes.Count))
                {
                    childNode = treeUser.Nodes[indNode + 1];
                    CopySystemReport(destinationNode, childNode);

                    treeUser.SelectedNode = treeUser.Nodes[indNode + 1];
                }
                else if ((destinationNode.Level == 1) && (indNode + 1 < destinationNode.Parent.Nodes.Count))
                {
                    // For a report, the next sibling in the same folder is the target; the same
                    // insert-after-then-remove step moves it down by one.
                    childNode = destinationNode.Parent.Nodes[indNode + 1];
                    CopySystemReport(destinationNode, childNode);

                    treeUser.SelectedNode = childNode.Parent.Nodes[indNode + 1];
                }

                treeUser.HideSelection = false;
            }
        }
        #endregion
    }
}
