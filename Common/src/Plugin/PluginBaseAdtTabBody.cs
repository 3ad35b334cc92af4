using System.Collections;
using System.Windows.Forms;

namespace Common.Plugin
{
	/// <summary>
    /// Базовый класс для отображения дополнительных параметров плагинов.
    /// Необходимо для совместимости с механизмом, изменения параметров плагов через PluginManager_frm.
    /// </summary>

	public class PluginBaseAdtTabBody : UserControl, IPluginBasePage
	{
		/// <summary>
		/// Set either by the constructor or the ParentPlugin setter; both raise
		/// OnParentPluginChanged.
		/// </summary>
		protected PluginBase _parentPlugin;

	    private string _pageCaption;

        /// <summary>
        /// Declared but never raised by this class.
        /// </summary>
        public event System.EventHandler OnParentPluginInitialized;

        public event OnParentPluginChangedDelegate OnParentPluginChanged;

        public PluginBaseAdtTabBody()
        {
        }

        /// <summary>
        /// The change event fires from the constructor, before any caller can subscribe, so
        /// subscribers added later miss it.
        /// </summary>
        public PluginBaseAdtTabBody(PluginBase parentPlugin)
		{
			this._parentPlugin = parentPlugin;

		    ParentPluginChanged(_parentPlugin);
		}

        /// <summary>
        /// Never called by the constructors, so these layout settings are not applied.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AutoScroll = true;
            this.Name = "PluginBaseAdtTabBody";
            this.Size = new System.Drawing.Size(242, 163);

            this.ResumeLayout(false);

        }

	    protected virtual void ParentPluginChanged(PluginBase p_parentPlugin)
	    {
            if (OnParentPluginChanged != null)
                OnParentPluginChanged(p_parentPlugin);
	    }

        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Main")]
        public virtual PluginBase ParentPlugin
		{
			get { return this._parentPlugin; }
			set
			{
				// Assigning the same plugin again raises no event.
				if (this._parentPlugin != value)
				{
					this._parentPlugin = value;
                    
                    ParentPluginChanged(value);
				}
			}
		}

        [System.ComponentModel.Browsable(true), System.ComponentModel.Category("Main")]
        public string PageCaption 
        {
            get { return _pageCaption; } 
            set { _pageCaption = value; } 
        }
				
        /// <summary>
        /// Получить базовые настраиваемые параметры (из PluginBaseAdtTabBody).
        /// </summary>
        /// <returns></returns>
        public virtual Hashtable GetVals() {  return null; }

        /// <summary>
        /// Инициализация страницы данными
        /// (Установка значений элементов управления в соответствии со значениями параметров).
        /// </summary>
        /// <param name="SetsHT"></param>
        public virtual void SetVals(Hashtable SetsHT){ }

        /// <summary>
        /// Возвращает значение параметра из таблицы настроек или значение по умолчанию.
        /// </summary>
        /// <param name="p_setsHt"></param>
        /// <param name="p_templName"></param>
        /// <param name="p_defaultValue"></param>
        /// <returns></returns>
        public static object GetSetsHTVal(Hashtable p_setsHt, string p_templName, object p_defaultValue)
        {
            // Returns the default for an empty name or a missing table, but a key stored with a
            // null value returns null.
            if (!string.IsNullOrEmpty(p_templName) && p_setsHt != null && p_setsHt.ContainsKey(p_templName))
                return p_setsHt[p_templName];
            return p_defaultValue;
        }

        /// <summary>
        /// Выбор значения Value элемента управления.
        /// </summary>
        /// <param name="p_comboBox">Элемент управления.</param>
        /// <param name="p_value">Объект для выбора.</param>
        /// <returns>true, если элемент найден и выбран</returns>
        public static bool SelectComboBoxValue(ComboBox p_comboBox, object p_value)
        {
            if (p_comboBox != null && p_comboBox.Items != null)
            {
                for (int i = 0; i < p_comboBox.Items.Count; i++)
                {
                    // Equals compares with each item, so a value of a different type than the
                    // items, e.g. int against string, never matches.
                    if (p_comboBox.Items[i].Equals(p_value))
                    {
                        p_comboBox.SelectedIndex = i;
                        return true;
                    }
                }
            }

             return false;
        }
	}
}
