/*
 * Shows a folder tree that exists only inside a temporary directory, as a WinForms ListView in
 * virtual mode. Virtual folders are real subdirectories of that root, and each virtual file is a
 * small file whose text is the real path it stands for. The current virtual path is joined to the
 * root for every listing, and VirtualListSize is kept equal to the number of entries shown. Items
 * are built lazily into _tempItems when the list asks for one, and _selItems follows the selection
 * events so that Delete knows what to remove. Setting CurrentDirectory resets the cache and the
 * count, so every move between folders goes through it.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using Debuger;
using System.Text;

namespace Common.CustomControls.VirtualFolder
{
    public class VirtualFolder : ListView
    {
        private String _TempPath;
        private String _CurrentVirtualPath = "\\";
        /// <summary>
        /// Names only, without the root prefix, for the folder now shown; it is read from disk on
        /// each access.
        /// </summary>
        public String[] CurrentDirectories
        {
            get
            {
                String[] Res = Directory.GetDirectories(_TempPath + _CurrentVirtualPath);
                for (int i = 0; i < Res.Length; i++)
                    Res[i] = Path.GetFileName(Res[i]);
                return Res;
            }
        }
        public String[] CurrentFiles
        {
            get
            {
                String[] Res = Directory.GetFiles(_TempPath + _CurrentVirtualPath);
                for (int i = 0; i < Res.Length; i++)
                    Res[i] = Path.GetFileName(Res[i]);
                return Res;
            }
        }
        public String CurrentDirectory
        {
            get
            {
                return _CurrentVirtualPath;
            }
            set
            {
                _CurrentVirtualPath = value;
                if (_CurrentVirtualPath == null)
                    _CurrentVirtualPath = "";
                if (!_CurrentVirtualPath.EndsWith("\\"))
                    _CurrentVirtualPath += "\\";
                // The cache and the selected items belong to one folder, so they are emptied
                // before the new folder is counted.
                _tempItems.Clear();
                _selItems.Clear();
                VirtualListSize = CurrentDirectories.Length + CurrentFiles.Length;
                if (_CurrentVirtualPath != "\\")
                {
                    AddElement("..", true);
                    VirtualListSize++;
                }
                Refresh();
            }
        }
        /// <summary>
        /// Each entry's path below the root: the root and the separator after it are cut off, so
        /// "&lt;root&gt;\Docs\a.txt" becomes "Docs\a.txt".
        /// </summary>
        public String[] AllVirtualFilesList
        {
            get
            {
                String[] Res = Directory.GetFiles(_TempPath + @"\", "*.*", SearchOption.AllDirectories);
                for (int i = 0; i < Res.Length; i++)
                    Res[i] = Res[i].Substring(_TempPath.Length + 1);
                return Res;
            }
        }
        /// <summary>
        /// Reads back the text of every entry in the whole tree, which is the real path written by
        /// AddFile or AddVirtualFile.
        /// </summary>
        public String[] AllRealList
        {
            get
            {
                String[] Res = Directory.GetFiles(_TempPath + @"\", "*.*", SearchOption.AllDirectories);
                for (int i = 0; i < Res.Length; i++)
                    Res[i] = File.ReadAllText(Res[i], Encoding.Default);
                return Res;
            }
        }
        private Collection<ListViewItem> _tempItems = new Collection<ListViewItem>() as Collection<ListViewItem>;
        private Collection<ListViewItem> _selItems = new Collection<ListViewItem>() as Collection<ListViewItem>;
        private int _selStart = -1;
        private int _selEnd = -1;

        /// <summary>
        /// The root directory takes the temp file's path without its extension, so
        /// "...\tmpAB12.tmp" gives the folder "...\tmpAB12" beside it.
        /// </summary>
        public VirtualFolder()
            : base()
        {
            InitializeComponent();
            _TempPath = Path.GetTempFileName();
            _TempPath = Path.GetDirectoryName(_TempPath) + @"\" + Path.GetFileNameWithoutExtension(_TempPath);
           Directory.CreateDirectory(_TempPath);
            VirtualMode = true;
            VirtualListSize = 0;
        }

        /// <summary>
        /// An empty name or one that already exists changes nothing; otherwise the count grows by
        /// one so the new folder gets a row.
        /// </summary>
        public void CreateFolder(String Name)
        {
            if (String.IsNullOrEmpty(Name))
                return;
            if (Directory.Exists(_TempPath + _CurrentVirtualPath + Name))
                return;
            if (Directory.CreateDirectory(_TempPath + _CurrentVirtualPath + Name) != null)
                VirtualListSize++;
        }

        public void AddDirectory(
            String DirPath, // Путь к добавляемой папке
            Boolean Recursive)// Добавлять вложения
        {
        }

        public void AddFiles(String[] Files)
        {
            foreach (String s in Files)
                AddFile(s);
        }

        /// <summary>
        /// The file is written into the folder now shown, not the root.
        /// </summary>
        public void AddFile(String FileName)
        {
            String RealFileName = FileName;
            FileName = Path.GetFileName(FileName);
            // The entry takes the real file's name and stores its full real path as content; a
            // name already in the folder is overwritten and not counted again.
            bool exists = File.Exists(_TempPath + _CurrentVirtualPath + FileName);
            FileStream fs = File.Create(_TempPath + _CurrentVirtualPath + FileName);
            fs.Write(Encoding.Default.GetBytes(RealFileName), 0, Encoding.Default.GetByteCount(RealFileName));
            fs.Close();
          
            if (!exists)
                VirtualListSize++;
        }

        public void AddVirtualFile(String VirtualFileName, String RealFileName)
        {
            // The root is recreated if it is missing, as is the folder of a name that has one.
            // This entry goes under the root, not the current folder, so the list then shows the
            // root, counted afresh.
            if (!Directory.Exists(_TempPath))
                Directory.CreateDirectory(_TempPath);
            Directory.CreateDirectory(Path.GetDirectoryName(_TempPath + @"\" + VirtualFileName));
            FileStream fs = File.Create(_TempPath + @"\" + VirtualFileName);
            fs.Write(Encoding.Default.GetBytes(RealFileName), 0, Encoding.Default.GetByteCount(RealFileName));
            fs.Close();
            CurrentDirectory = "\\";
        }

        /// <summary>
        /// A null answer leaves the folder unchanged; an empty one is turned away by CreateFolder.
        /// </summary>
        private void mnuAddDir_Click(object sender, EventArgs e)
        {
            String Name = InputBox.Show();
            if (Name != null)
                CreateFolder(Name);
        }

        /// <summary>
        /// Removes the whole tree and empties the list; Clear rebuilds the root right after.
        /// </summary>
        private void Dispose()
        {
            if (Directory.Exists(_TempPath))
                Directory.Delete(_TempPath, true);
            VirtualListSize = 0;
        }

        /// <summary>
        /// An index past the cache raises CacheVirtualItems, whose handler ignores the range and
        /// fills in every missing entry before the index is read.
        /// </summary>
        private void VirtualFolder_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            if (_tempItems.Count <= e.ItemIndex)
                OnCacheVirtualItems(new CacheVirtualItemsEventArgs(0, 0));
            e.Item = _tempItems[e.ItemIndex];
        }

        /// <summary>
        /// Directories are added before files, after any ".." row, so the order is "..", folders,
        /// files; matching by Name keeps an entry from being cached twice.
        /// </summary>
        private void VirtualFolder_CacheVirtualItems(object sender, CacheVirtualItemsEventArgs e)
        {
            foreach (String Dir in CurrentDirectories)
                if (FindElement(Dir) == null)
                    AddElement(Dir, true);
            foreach (String File in CurrentFiles)
                if (FindElement(File) == null)
                    AddElement(File, false);
        }

        /// <summary>
        /// ImageIndex is both the icon (0 folder, 1 document in imageList1) and the type flag that
        /// double-click and Delete test.
        /// </summary>
        private void AddElement(String Name, Boolean IsDirectory)
        {
            ListViewItem li = new ListViewItem(Name);
            if (IsDirectory)
                li.ImageIndex = 0;
            else
                li.ImageIndex = 1;
            _tempItems.Add(li);
            li.Name = Name;
        }

        /// <summary>
        /// Linear search by Name; returns null when no cached item has that name.
        /// </summary>
        private ListViewItem FindElement(String Name)
        {
            for (int i = 0; i < _tempItems.Count; i++)
                if (_tempItems[i].Name == Name)
                    return _tempItems[i];
            return null;
        }

        /// <summary>
        /// Only folder rows react. For "\A\B\" the search starts at index 4 and finds the backslash
        /// at 2, giving "\A", which the setter ends with "\"; for "\A\" it finds index 0 and the
        /// empty string becomes the root "\". Entering "C" from "\A\" gives "\A\C\".
        /// </summary>
        private void VirtualFolder_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ListViewItem li = GetItemAt(e.X, e.Y);
            if (li != null)
                if (li.ImageIndex == 0)
                    if (li.Name == "..")
                        CurrentDirectory = CurrentDirectory.Substring(0, CurrentDirectory.LastIndexOf('\\', CurrentDirectory.Length - 2));
                    else
                        CurrentDirectory += li.Name;
        }

        private void mnuDelete_Click(object sender, EventArgs e)
        {
            Delete();
        }

        private void VirtualFolder_VirtualItemsSelectionRangeChanged(object sender, ListViewVirtualItemsSelectionRangeChangedEventArgs e)
        {
            // A deselected range drops the tracked items in it that are no longer selected (Mono
            // raises one for the whole list right after a click has selected an item).
            if (!e.IsSelected)
                for (int i = _selItems.Count - 1; i >= 0; i--)
                {
                    int index = _tempItems.IndexOf(_selItems[i]);
                    if (index >= e.StartIndex && index <= e.EndIndex && !SelectedIndices.Contains(index))
                        _selItems.RemoveAt(i);
                }
        }

        public void Clear()
        {
            // The emptied root is made again and shown afresh, so the entries added next go into
            // it and the list forgets the removed ones.
            Dispose();
            Directory.CreateDirectory(_TempPath);
            CurrentDirectory = "\\";
        }

        /// <summary>
        /// Works on the current folder only; files are removed alone, folders with all their
        /// contents, and the ".." row is never deleted.
        /// </summary>
        public void Delete()
        {
            foreach (ListViewItem li in _selItems)
                if (li.ImageIndex == 1)
                {
                    File.Delete(_TempPath + _CurrentVirtualPath + li.Name);
                    _tempItems.Remove(li);
                    VirtualListSize--;
                }
                else
                    if (li.Name != "..")
                    {
                        Directory.Delete(_TempPath + _CurrentVirtualPath + li.Name, true);
                        _tempItems.Remove(li);
                        VirtualListSize--;
                    }
            // The deleted items are no longer selected, so a second Delete removes nothing more.
            _selItems.Clear();
        }

        /// <summary>
        /// Tracks single-item selection changes, the source Delete reads from.
        /// </summary>
        private void VirtualFolder_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (e.IsSelected)
                _selItems.Add(e.Item);
            else
                _selItems.Remove(e.Item);
        }

        private System.ComponentModel.IContainer components;
        private ContextMenuStrip main_menu;
        private ToolStripMenuItem mnuAddDir;
        private System.Windows.Forms.ImageList imageList1;
        private ToolStripMenuItem mnuDelete;
        /// <summary>
        /// Frees the menu and image list held in components before the base ListView is disposed.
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
        /// Wires the context menu, the two icons and the virtual-mode events; without the
        /// RetrieveVirtualItem and CacheVirtualItems handlers the list could not produce rows.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VirtualFolder));
            this.main_menu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuAddDir = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.mnuDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.main_menu.SuspendLayout();
            this.SuspendLayout();
            // 
            // main_menu
            // 
            this.main_menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAddDir,
            this.mnuDelete});
            this.main_menu.Name = "main_menu";
            this.main_menu.Size = new System.Drawing.Size(198, 48);
            // 
            // mnuAddDir
            // 
            this.mnuAddDir.Name = "mnuAddDir";
            this.mnuAddDir.Size = new System.Drawing.Size(197, 22);
            this.mnuAddDir.Text = "Добавить директорию";
            this.mnuAddDir.Click += new System.EventHandler(this.mnuAddDir_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "folder.png");
            this.imageList1.Images.SetKeyName(1, "document.png");
            // 
            // mnuDelete
            // 
            this.mnuDelete.Name = "mnuDelete";
            this.mnuDelete.Size = new System.Drawing.Size(197, 22);
            this.mnuDelete.Text = "Удалить";
            this.mnuDelete.Click += new System.EventHandler(this.mnuDelete_Click);
            // 
            // VirtualFolder
            // 
            this.ContextMenuStrip = this.main_menu;
            this.LargeImageList = this.imageList1;
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.VirtualFolder_MouseDoubleClick);
            this.VirtualItemsSelectionRangeChanged += new System.Windows.Forms.ListViewVirtualItemsSelectionRangeChangedEventHandler(this.VirtualFolder_VirtualItemsSelectionRangeChanged);
            this.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.VirtualFolder_RetrieveVirtualItem);
            this.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.VirtualFolder_ItemSelectionChanged);
            this.CacheVirtualItems += new System.Windows.Forms.CacheVirtualItemsEventHandler(this.VirtualFolder_CacheVirtualItems);
            this.main_menu.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
