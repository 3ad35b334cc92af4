using System;
using System.Drawing;
using System.Windows.Forms;
using DataBaseSQLite;

namespace Common.Settings
{
    /// <summary>
    /// Страница окна настроек. Контролы страницы привязываются к элементу источника настроек
    /// (DataSourceElement.SetBindings) с меткой SetsSign; "Сохранить" применяет изменения (Apply),
    /// "Закрыть" отменяет их (Cancel).
    /// </summary>
    public class SetsBase : UserControl
    {
        /// <summary> метка группы значений настроек страницы </summary>
        public string SetsSign = "0000000000";

        public SetsBase()
        {
        }

        /// <summary> страница настроек серверного приложения (LogPage сервера сопряжения) </summary>
        public SetsBase(Interfaces.ISyncServerMainForm p_serverForm)
        {
        }
        /// <summary> картинка страницы в дереве настроек </summary>
        public Image Image;
        /// <summary> контролы страницы привязаны к источнику настроек </summary>
        protected bool FullyLoaded;
        protected SettingSourceElement _DataSourceElement;

        public virtual SettingSourceElement DataSourceElement
        {
            get { return _DataSourceElement; }
            set { _DataSourceElement = value; }
        }

        /// <summary>
        /// Применяет измененные на странице значения; false - значения не приняты, окно не закрывается
        /// </summary>
        public virtual bool Apply()
        {
            if (_DataSourceElement != null)
                _DataSourceElement.ApplyChanges();
            DoApply();
            return true;
        }

        /// <summary> дополнительные действия страницы при применении настроек </summary>
        public virtual void DoApply()
        {
        }

        /// <summary> возвращает контролы страницы к сохраненным значениям </summary>
        public virtual void Cancel()
        {
            if (_DataSourceElement != null)
                _DataSourceElement.SetValues(_DataSourceElement.GetValues());
        }
    }

    /// <summary>
    /// Сводная страница раздела: ссылки на вложенные страницы раздела дерева настроек
    /// </summary>
    public class SummarySet : SetsBase
    {
        private TreeNode _Node;
        private FlowLayoutPanel pnlLinks;

        /// <summary> запрос перейти к странице (sender - страница) </summary>
        public event EventHandler OnTabNeedToBeSelected;

        public SummarySet()
        {
            SetsSign = "Сводка";
            pnlLinks = new FlowLayoutPanel();
            pnlLinks.Dock = DockStyle.Fill;
            pnlLinks.FlowDirection = FlowDirection.TopDown;
            pnlLinks.Padding = new Padding(20);
            Controls.Add(pnlLinks);
        }

        /// <summary> узел дерева настроек, дочерние узлы которого показываются ссылками </summary>
        public TreeNode Node
        {
            get { return _Node; }
            set { _Node = value; }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible || _Node == null)
                return;
            pnlLinks.Controls.Clear();
            foreach (TreeNode child in _Node.Nodes)
            {
                LinkLabel link = new LinkLabel();
                link.AutoSize = true;
                link.Text = child.Text;
                link.Tag = child.Tag;
                link.LinkClicked += link_LinkClicked;
                pnlLinks.Controls.Add(link);
            }
        }

        private void link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (OnTabNeedToBeSelected != null && (sender as LinkLabel).Tag is SetsBase)
                OnTabNeedToBeSelected((sender as LinkLabel).Tag, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Страница базы данных: текущее подключение
    /// </summary>
    public class DatabaseSets : SetsBase
    {
        private Label lblConnection;

        public DatabaseSets()
        {
            SetsSign = "БазаДанных";
            lblConnection = new Label();
            lblConnection.Dock = DockStyle.Top;
            lblConnection.Padding = new Padding(20);
            lblConnection.AutoSize = true;
            Controls.Add(lblConnection);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
                lblConnection.Text = "Подключение к базе данных:\n" + VDB.ConnectionString +
                    (VDB.IsConnectionOK ? "\n\nСоединение установлено" : "\n\nСоединение не установлено");
        }
    }
}
