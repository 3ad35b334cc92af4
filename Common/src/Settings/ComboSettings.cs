/*
 * Wraps a ComboBox so that it also carries a DataTable of items, exposed as SettingsItems and
 * edited at design time through ComboSettingsItemsEditor. The table is only stored: nothing here
 * copies its rows into the combo box's Items.
 */
using System.Data;
using System.Windows.Forms;
using Common.Settings.SettingsControls;

namespace Common.Settings
{
    public partial class ComboSettings : ComboBox
    {
        private DataTable m_TableItems;
        /// <summary>
        /// These attributes list the property in the designer's property grid under the "MY"
        /// category and open ComboSettingsItemsEditor instead of the default editor. The getter and
        /// setter only hold the reference, so null is accepted.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Значения")]
        [System.ComponentModel.Category("MY")]
        [System.ComponentModel.Editor(typeof(ComboSettingsItemsEditor), typeof(System.Drawing.Design.UITypeEditor))]

        public DataTable SettingsItems
        {
            get { return m_TableItems; }
            set { m_TableItems = value; }
        }
        public ComboSettings()
        {
            InitializeComponent();

        }
    }
}
