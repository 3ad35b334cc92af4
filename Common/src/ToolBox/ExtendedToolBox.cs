/*
 * Provides a ToolStrip that shows itself only while it holds at least one item. Items are added
 * and removed through AddToolStripItem and RemoveToolStripItem, and each change switches Visible
 * on or off.
 */
using System.Windows.Forms;
using Interfaces;
using Common.Forms;

namespace Common.ToolBox
{
    /// <summary>
    /// Класс расширенного тулбара
    /// </summary>
    public partial class ExtendedToolBox : ToolStrip, IExtendedToolBox
    {
        public ExtendedToolBox()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The empty check runs once, when the control is created. The handlers are attached only
        /// after that, so items added before creation are covered by this check and not by the
        /// events.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (Items.Count == 0)
            {
                Visible = false;

            }
            ItemAdded += ExtendedToolBox_ItemsChanged;
            ItemRemoved += ExtendedToolBox_ItemsChanged;
        }
        public void AddToolStripItem(ToolStripItem tsi)
        {
            Items.Add(tsi);
        }
        public void RemoveToolStripItem(ToolStripItem tsi)
        {
            Items.Remove(tsi);
        }

        /// <summary>
        /// Both events share this handler. Removing the last item hides the strip, and adding any
        /// item shows it again.
        /// </summary>
        void ExtendedToolBox_ItemsChanged(object sender, ToolStripItemEventArgs e)
        {
            if (Items.Count != 0)
            {
                Visible = true;
            }
            else
            {
                Visible = false;
            }

        }
    }
}
