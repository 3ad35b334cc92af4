using System;
using System.Windows.Forms;
using DataBaseSQLite;
using Common.MsgBox;
using Interfaces;
using Sets;
using IMsgBox = Interfaces.IMsgBox;

namespace ObleNix
{
    /// <summary>
    /// Окно выбора принадлежности АРМа.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public partial class InitA_frm : Common.Forms.BaseForm
    {
        #region Message Text
        private static string sFirstLoad = "При первом запуске программы необходимо указать вашу принадлежность к авиабазе или авиаотделению";
        private static string sEditLoad = "Будьте внимательными, некорректные изменения могут повлечь нарушения в работе программы";
        private static string sKZ = "(если являетесь таковым)";
        private static string sAlo_BZO = "alo_bzo";
        private static string sAlo_Name = "alo_sokr";
        #endregion
        /// <summary>
        /// Конечный результат, в виде БЗО
        /// </summary>
        public string RezultPrinad
        {
            get
            {
                if (OtdelCheck.Checked)
                {
                    // A base with no active units leaves the unit list empty: no unit is chosen.
                    if (this.KZComboBox.SelectedIndex < 0) return null;
                    string bzo = Convert.ToString(((MyDataTable)this.KZComboBox.DataSource).Rows[this.KZComboBox.SelectedIndex][sAlo_BZO]);
                    // Returns the code exactly as stored for the chosen unit, re-read from the
                    // active rows of alo. An empty query result throws here instead of returning
                    // null.
                    return Convert.ToString(VDB.SQLExec("select * from alo where act=1 and alo_bzo = '" + bzo.Replace("'", "''") + "'").Rows[0][sAlo_BZO]);
                }
                else
                {
                    // Remove(2) keeps the first two characters of the code, which the shown code
                    // treats as the air base prefix. A code shorter than two characters throws.
                    string bzo = Convert.ToString(((MyDataTable)this.KBComboBox.DataSource).Rows[this.KBComboBox.SelectedIndex][sAlo_BZO]).Remove(2);
                    // Any active row whose code starts with the two-character prefix is accepted,
                    // and the first row returned wins. That need not be the base row ending in
                    // "0000".
                    return Convert.ToString(VDB.SQLExec("select * from alo where act=1 and substr(alo_bzo, 1, 2)= '" + bzo.Replace("'", "''") + "'").Rows[0][sAlo_BZO]);
                }
            }
        }

        private MyDataTable Tbl;
        private MyDataTable all_Tbl;
        private MyDataTable KZTbl;
        private string _s_name = "";
        private string _kz_s_name = "";
        /// <summary>
        /// Конструктор этого окна.
        /// </summary>
        public InitA_frm()
        {
            InitializeComponent();
            // Both lists display the alo_sokr column from the bound tables.
            this.KBComboBox.DisplayMember = InitA_frm.sAlo_Name;
            this.KZComboBox.DisplayMember = InitA_frm.sAlo_Name;
        }
        /// <summary>
        /// Устанавливает состояние окна.
        /// </summary>
        /// <param name="Value">Если true, то окно становится невозможно закрыть,
        /// если false, окно становится можно закрыть.</param>
        public void setNonClosingState(Boolean Value)
        {
            // true is used on first start, when the user must make a choice.
            if (Value)
            {
                this.ControlBox = false;
                CancelBtn.Visible = false;
                CancelBtn.Enabled = false;
                // When Cancel is hidden, OK moves into its place at the right edge. 232 and 126
                // match the designer positions of Cancel and OK.
                OKBtn.Left = 232;
            }
            else
            {
                this.ControlBox = true;
                CancelBtn.Visible = true;
                CancelBtn.Enabled = true;
                OKBtn.Left = 126;
            }
        }
        private void InitA_frm_Load(object sender, EventArgs e)
        {
            KZTbl = new MyDataTable();
            //Загружаем таблицу всех АБ и АО
            all_Tbl = VDB.SQLExec(@"select * from alo where act=1 and substr(alo_bzo, -4) = '0000' order by alo_name");
            // Placeholder text is shown while no unit is chosen. It is replaced once the list is
            // bound to a table.
            KZComboBox.Items.Add(sKZ);
            KZComboBox.SelectedIndex = 0;
            //Проверка, указана ли вообще принадлежность.
            if (string.IsNullOrEmpty(SystemSet.Prinad))
            {//Если это первый запуск программы, то ...
                setNonClosingState(true);
                TextED.Text = sFirstLoad;
                // On first start the alphabetically first base is preselected. This throws if
                // there are no active base rows.
                _s_name = ((MyDataTable)all_Tbl).Rows[0][sAlo_Name].ToString();

                KBComboBox.BeginUpdate();
                KBComboBox.DataSource = all_Tbl;
                KBComboBox.EndUpdate();

                for (int i = 0, count = all_Tbl.Count(); i < count; i++)
                {
                    if (((MyDataTable)all_Tbl).Rows[i][sAlo_Name].ToString() == _s_name)
                    {
                        KBComboBox.SelectedIndex = i;
                        break;
                    }
                }
            }
            else
            {//Если это не первый запуск, то ...
                setNonClosingState(false);
                TextED.Text = sEditLoad;

                if (!string.IsNullOrEmpty(SystemSet.Prinad))
                {
                    //Тепрь отделяем первые 2 символа обозначающие авиабазу.
                    string ab_bzo = SystemSet.Prinad.Remove(2);
                    //Запрашиваем таблицу в которой данные об авиабазе.
                    Tbl = VDB.SQLExec(@"select * from alo where act=1 and substr(alo_bzo, -4) = '0000' and substr(alo_bzo, 1, 2) = '" + ab_bzo.Replace("'", "''") + "' order by alo_name");
                    //Переменная, хранящая имя Авиабазы, для сравнения.
                    _s_name = ((MyDataTable)Tbl).Rows[0][sAlo_Name].ToString();
                    //Отрисовка фичи
                    KBComboBox.BeginUpdate();
                    KBComboBox.DataSource = all_Tbl;
                    KBComboBox.EndUpdate();
                    int cc1 = all_Tbl.Count();
                    for (int i = 0; i < cc1; i++)
                    {
                        // The stored base is matched by its short name, not by its code. If two
                        // bases share a name, the first one in list order is selected.
                        if (_s_name == ((MyDataTable)all_Tbl).Rows[i][sAlo_Name].ToString())
                        {
                            KBComboBox.SelectedIndex = i;
                            break;
                        }
                    }
                    //Отрисовка фичи закончилась.
                    //Получаем остаток принадлежности. Если он не равен 0000
                    //значит принадлежнось к авиаотделению или авиаотряду.
                    ab_bzo = SystemSet.Prinad.Substring(2);
                    // A remainder of "0000" means the choice is the base itself. Any other
                    // remainder names a unit under that base.
                    if (ab_bzo != "0000")
                    {//Если принадлежность равна авиаотделению либо авиаотряду.
                        this.OtdelCheck.Checked = true;
                        //Получаем полную принадлежность.
                        string kz_bzo = SystemSet.Prinad;
                        //Запрашиваем таблицу с таковой строкой.
                        Tbl = VDB.SQLExec("select * from alo where act=1 and alo_bzo = '" + kz_bzo.Replace("'", "''") + "'");
                        //Устанавливаем источник данных для чертова комбо объекта.
                        this.KZComboBox.DataSource = Tbl;
                        //Получаем имя Авиаотряда или Авиаотделения.
                        _kz_s_name = ((MyDataTable)Tbl).Rows[0][sAlo_Name].ToString();
                    }
                }
                else
                {
                    MsgBox.Show(this, "Не удалось инициализировать принадлежность!", Interfaces.IMsgBox.MsgBoxType.Error);
                }
            }
        }

        /// <summary>
        /// Each time the unit list gains focus, it is rebound to KZTbl, which replaces the
        /// single-row table set on load. The unit last chosen in it (at first the stored one) is
        /// then reselected by its short name.
        /// </summary>
        private void KZComboBox_Enter(object sender, EventArgs e)
        {
            //Устанавливаем Источник Данных обратно в КЗ.
            KZComboBox.DataSource = KZTbl;
            int cc2 = KZTbl.Count();
            for (int i = 0; i < cc2; i++)
            {
                if (((MyDataTable)KZTbl).Rows[i][sAlo_Name].ToString() == _kz_s_name)
                {
                    this.KZComboBox.SelectedIndex = i;
                    break;
                }
            }
        }
        /// <summary>
        /// The unit chosen in the list is the one reselected when the list gains focus again.
        /// </summary>
        private void KZComboBox_Leave(object sender, EventArgs e)
        {
            _kz_s_name = KZComboBox.Text;
        }
        /// <summary>
        /// This handler runs both on user clicks and when the checkbox is set from code, including
        /// from Load and from the base list's selection handler.
        /// </summary>
        private void OtdelCheck_CheckedChanged(object sender, EventArgs e)
        {
            this.KZComboBox.Enabled = OtdelCheck.Checked;
            if (!OtdelCheck.Checked)
            {//Если ЧекБокс не отмечен, то ...
                // DataSource must be cleared before Items can be edited. Windows Forms throws if
                // Items is changed while a data source is bound.
                this.KZComboBox.DataSource = null;
                this.KZComboBox.Items.Clear();
                this.KZComboBox.Items.Add(sKZ);
                this.KZComboBox.SelectedIndex = 0;
            }
            else
            {//Если чекБокс отмечен, то ...
                // KBComboBox is bound to all_Tbl, so the selected index is also a row index into
                // all_Tbl.
                int index = KBComboBox.SelectedIndex;
                string _cg = null;
                _cg = Convert.ToString(all_Tbl.Rows[index]["alo_bzo"]).Remove(2);
                // Lists the active units under the chosen base, meaning codes with that prefix
                // whose last four characters are not "0000".
                KZTbl = VDB.SQLExec(@"select * from alo where substr(alo_bzo, 1, 2) = '"
                    + _cg.Replace("'", "''") + @"' and substr(alo_bzo, -4) <> '0000' and act=1 order by alo_name");
                //Устанавливаем источник данных.
                KZComboBox.DataSource = KZTbl;
                KZComboBox.DataSource = KZTbl;
                KZComboBox.DisplayMember = sAlo_Name;
                //Устанавливаем фокус на ЧертовКомбоБокс.
                KZComboBox.Focus();
            }
        }

        /// <summary>
        /// Changing the base clears the unit choice. Unchecking the box also resets the unit list
        /// to the placeholder text.
        /// </summary>
        private void KBComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.KZComboBox.Enabled = false;
            this.OtdelCheck.Checked = false;
        }

        private void InitA_frm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A hidden Cancel button marks the first-start mode. In that mode, and on OK in the
            // other, the form stays open until RezultPrinad returns a non-empty value (it is
            // empty while the unit box is checked and no unit is chosen). Reading RezultPrinad
            // runs a query.
            if ((!CancelBtn.Visible || DialogResult == DialogResult.OK) && string.IsNullOrEmpty(RezultPrinad))
            {
                e.Cancel = true;
                MsgBox.Show(this, "Необходимо указать принадлежность!", IMsgBox.MsgBoxType.Default, IMsgBox.MsgBoxBtns.OK);
            }
        }
    }
}
