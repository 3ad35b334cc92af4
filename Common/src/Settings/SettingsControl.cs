/*
 * Hosts a settings editor: a tree on the left whose nodes carry settings pages, a panel showing
 * the page of the selected node, and Save and Close buttons. Callers set DataSource first, then
 * call AddTab with slash-separated paths, and each tab is linked to a data-source entry keyed by
 * its SetsSign. Selecting a node moves its page into the panel, and the tree is owner-drawn with
 * icons and a selection marker. Save applies every added tab and persists values only if all
 * succeed, while Close cancels every tab; each then raises an event for the host.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Common;
using Common.CustomControls;
using Common.Settings;
using Sets;
using Interfaces;
using System.Collections.ObjectModel;
namespace Common.Settings
{
    public partial class SettingsControl : UserControl
    {
		/// <summary>
		/// Shared store of setting values; it must be assigned before any AddTab call, because
		/// AddTab indexes it directly.
		/// </summary>
		private SettingsDataSource _SetsDS = null;
		/// <summary>
		/// Every tab added, in order, so that Save and Close can apply or cancel each one.
		/// </summary>
		private  Collection< SetsBase > _AllTabs = new Collection<SetsBase>();
		public SettingsDataSource DataSource 
		{
			get { return _SetsDS; }
			set { _SetsDS = value; }

		}
		#region Конструктор, Деструктор, Инициализация компонентов
		public SettingsControl()
		{
		
            InitializeComponent();
			// Drops the nodes built by InitializeComponent, so the tree holds only what AddTab
			// creates.
			tvMain.Nodes.Clear();
			tvMain.AfterSelect += new TreeViewEventHandler(tvMain_AfterSelect);
		}
		#endregion


		public TreeView TvMain
		{
			get
			{
				return this.tvMain;
			}
		}
		
		public void ExpandAll()
		{
			this.tvMain.ExpandAll();
		}

		public void AddTab(string HierarchyPath, SetsBase Tab)
		{
			// Missing nodes along the path are created, and the tab becomes the Tag of the last
			// node, replacing any Tag it had.
			TreeNode N = NodeByHierarchy(HierarchyPath, true);
			if (N != null && Tab != null)
			{
				this._AllTabs.Add(Tab);
				N.Tag = Tab;
				// A database-backed entry is registered the first time a SetsSign is seen, so tabs
				// with the same SetsSign share one entry.
				if (this.DataSource[Tab.SetsSign] == null)
				{
					this.DataSource.RegSource (Tab.SetsSign, SetsValuesStoreTypeEnum.DataBase);
				}
				this.DataSource[Tab.SetsSign].IsNeedApply = true;
				Tab.DataSourceElement = this.DataSource[Tab.SetsSign];

				// Summary tabs get their node and can ask to be selected through
				// OnTabNeedToBeSelected.
				if (Tab is SummarySet)
				{
					(Tab as SummarySet).Node = N;
					(Tab as SummarySet).OnTabNeedToBeSelected += new EventHandler(SettingsControl_OnTabNeedToBeSelected);
				}
			
			}
		}
		public void AddTab(string HierarchyPath, SpecialSettingTab Tab)
		{
			SetsBase Nc = null; 
			// Only SummaryTab and DataBaseTab produce a tab; any other value adds nothing.
			switch (Tab)
			{
				case SpecialSettingTab.SummaryTab:
					Nc = new SummarySet();
					break;
				case SpecialSettingTab.DataBaseTab:
					Nc = new DatabaseSets();
					break;
			}
			if (Nc != null)
			{
				AddTab(HierarchyPath, Nc);
			}
		}
		
		public void AddTab(string HierarchyPath, SpecialSettingTab Tab, Image Img)
		{
			SetsBase Nc = null; 
			switch (Tab)
			{
				case SpecialSettingTab.SummaryTab:
					Nc = new SummarySet();
					break;
				case SpecialSettingTab.DataBaseTab:
					Nc = new DatabaseSets();
					break;
			}
			if (Nc != null)
			{
				// Same as the overload above, but the icon drawn beside the node is set before
				// adding.
				Nc.Image = Img;
				AddTab(HierarchyPath, Nc);
			}
		}
		public void SelectFirst()
		{
			if(tvMain.Nodes.Count > 0)
			{
				// Setting SelectedNode raises AfterSelect, which shows that node's page.
				this.tvMain.SelectedNode = this.tvMain.Nodes[0];
			}
		}
		private void SettingsControl_OnTabNeedToBeSelected(object sender, EventArgs e)
		{
		TreeNode tn = FindNodeByTab(this.tvMain.Nodes, sender as SetsBase);
			if (tn != null)
			{
				this.tvMain.SelectedNode = tn;
			}
		}

		private void tvMain_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// The previous page is removed first, so a node without a page leaves the panel empty.
			this.pnlSetsConteiner.Controls.Clear();
			Control page = e.Node.Tag as Control;
			if (page == null)
			{
				return;
			}
			this.pnlSetsConteiner.Controls.Add(page);
			page.Dock= DockStyle.Fill;
			
		}
		private void tvMain_DrawNode(object sender, DrawTreeNodeEventArgs e)
		{
		
			// Dx centres the text vertically in the row, and Iy centres a 24-pixel icon box; with
			// ItemHeight 32, Iy = (32 - 24) / 2 = 4.
			float Dx = (e.Bounds.Height - (int)e.Graphics.MeasureString ("A", this.tvMain.Font).Height)/2;
			float Iy = (e.Bounds.Height - 24) / 2;
			float IcoIndent = 40;
			float Level2ShiftN = 10;
			float Level2IconShiftN = 10;;
			RectangleF RectFnt = new RectangleF(0, e.Bounds.Y , this.ClientRectangle.Width , e.Bounds.Height );
			bool IsLevel2 = false;
			// Child nodes get a Snow band across the whole control width, which sets the second
			// level apart.
			if (e.Node.Parent != null)
			{
				IsLevel2 = true;
				e.Graphics.FillRectangle( Brushes.Snow, RectFnt);
			}
			else
			{
				e.Graphics.FillRectangle(new SolidBrush(this.tvMain.BackColor ), e.Bounds);
			}
			
			Font F = this.tvMain.Font;
			SolidBrush SB = new SolidBrush(this.tvMain.ForeColor);
			
			if (e.Node == this.tvMain.SelectedNode)
			{
				F = new Font(this.tvMain.Font, FontStyle.Bold);
				SB = new SolidBrush(Color.DarkBlue);
				int Rs = 10;
				int centrY = (e.Bounds.Height) / 2;
				// Draws a triangle at the row's right edge with its tip at the vertical centre and
				// its base about 5.6 pixels to the left and 10 pixels high.
				e.Graphics.FillPolygon(Brushes.DimGray, new PointF[] {new PointF(e.Bounds.Width, RectFnt.Y + centrY),new PointF(e.Bounds.Width  - Rs/1.8f, RectFnt.Y + centrY + Rs/2) ,new PointF(e.Bounds.Width  - Rs/1.8f, RectFnt.Y + centrY - Rs/2)});
			}
			Image img = null;
		SetsBase tab = e.Node.Tag as SetsBase;
		img = tab != null ? tab.Image : null;
		if (img != null)
		{
		int W24=0, H24=0;
		// The image is scaled to fit a 24x24 box keeping its aspect ratio; a 48x32 image becomes
		// 24x16 and is offset down by (24 - 16) / 2 = 4.
		if (img.Width > img.Height)
			{
				W24 = 24 ;
				H24 = System.Convert.ToInt32((float)img.Height / (float)img.Width * 24);
			}
			else
			{
				W24 = System.Convert.ToInt32((float)img.Width / (float)img.Height * 24);
				H24 = 24;
			}
			e.Graphics.DrawImage( img, (24 - W24)/2 + (IsLevel2 ? Level2IconShiftN : 0) + RectFnt.X + Level2ShiftN, (24 - H24)/2 + RectFnt.Y + Iy, W24, H24);
		}
			// Text starts 40 pixels in, plus 10 more for child nodes, leaving room for the icon.
			e.Graphics.DrawString(e.Node.Text, F, SB, (IsLevel2 ? Level2IconShiftN : 0) + RectFnt.X + IcoIndent, RectFnt.Y  + Dx);
		}
		/// <summary>
		/// Depth-first search returning the first node whose Tag is the given tab, or null if none
		/// matches.
		/// </summary>
		private TreeNode FindNodeByTab(TreeNodeCollection nodes, SetsBase Tab)
		{
			foreach(TreeNode tn in nodes)
			{
				if ( (tn.Tag as SetsBase) == Tab)
				{
					return tn;
				}
				TreeNode tnc = FindNodeByTab(tn.Nodes, Tab);
				if (tnc != null)
				{
					return tnc;
				}
			}
			return null;
		}
		private TreeNode NodeByHierarchy(string hierarchy, bool Create)
		{
			// Each '/'-separated segment is matched against node Name on the current level; for
			// example, "A/B" finds A at the root, then B under A.
			string[] nodes = hierarchy.Split('/');
			TreeNodeCollection tnc = this.tvMain.Nodes;
			TreeNode tn = null;
			foreach (string n in nodes)
			{
				int Ind = tnc.IndexOfKey(n);
				if (Ind < 0)
				{
					// Without Create, a missing segment returns null; with it, that segment and
					// the rest become new nodes whose Name and Text are the segment.
					if (Create)
					{
						TreeNode TN = new TreeNode(n);
						TN.Name = TN.Text = n;
						tnc.Add(TN);
						tn = TN;
						tnc = TN.Nodes;
					}
					else
						return null;
				}
				else
				{
					tn = tnc[Ind];
					tnc = tnc[Ind].Nodes;
				}
			}
			return tn;
		}
		public event EventHandler OnOkClicked;
		public event EventHandler OnCancelClicked;
		private void CancelBtn_Click(object sender, System.EventArgs e)
		{
			// Every tab is cancelled before the host is told, so reverting does not depend on a
			// subscriber.
			foreach (SetsBase sb in this._AllTabs)
			{
				sb.Cancel();
			}
			if (OnCancelClicked != null)
			{
				OnCancelClicked(this, e);
			}
		}

		private void SaveBtn_Click(object sender, System.EventArgs e)
		{
			bool B = true;
			foreach (SetsBase sb in this._AllTabs)
			{
				// &= still calls Apply on every tab after one fails, and B ends true only if all
				// returned true.
				B &= sb.Apply();
			}
			if(B ==true)
			{
				// If any tab failed, nothing is saved and OnOkClicked is not raised.
				_SetsDS.SaveValues();
				if (OnOkClicked != null)
				{
					OnOkClicked(this, e);
				}
			}
		}
	}
}
