/*
 * Lists records of the filter's year whose reference field is empty or points to a row missing
 * from its reference table. LoadData takes the year from the filter, walks the tables in the
 * parsed Tables.xml that have a year column, and runs one check query per ComboQuery combo column.
 * Each offending id becomes a list row whose Tag holds alias, id and caption. A double-click on a
 * row passes that Tag to OnPreviewItem. ErrorsCheck reports whether the last load found anything.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Common;
using Common.Filter;
using DataBaseSQLite;
using Interfaces;

namespace ObleNix.Forms.User.Error_Search
{
    /// <summary>
    /// Список записей за год из фильтра, у которых поле-ссылка на справочник (поле с выпадающим
    /// списком в XMLS/Tables.xml) пусто или указывает на строку, которой в справочнике нет.
    /// Двойной щелчок открывает запись на просмотр (OnPreviewItem: псевдоним, id, заголовок).
    /// </summary>
    public class ControlData : UserControl
    {
        /// <summary>
        /// Every item's Tag is a string[3] with alias, record id and table caption, which
        /// List_DoubleClick relies on.
        /// </summary>
        private readonly ListView list = new ListView();

        /// <summary>Просмотр записи: псевдоним таблицы, id записи, заголовок окна.</summary>
        public event SimpleTemplateTripple<string, string, string> OnPreviewItem;

        /// <summary>Найдены ли ошибки при последней загрузке.</summary>
        public bool ErrorsCheck { get; private set; }

        public ControlData()
        {
            list.Dock = DockStyle.Fill;
            list.View = View.Details;
            list.FullRowSelect = true;
            list.Columns.Add("Таблица", 300);
            list.Columns.Add("Поле", 200);
            list.Columns.Add("Ошибка", 300);
            list.DoubleClick += List_DoubleClick;
            Controls.Add(list);
        }

        /// <summary>
        /// Проверяет записи года, заданного в фильтре (элемент «year»).
        /// </summary>
        public void LoadData(BaseFilterComponent filter)
        {
            // Old results are cleared first, even when there turns out to be no year to check.
            list.Items.Clear();
            object year = null;
            object[] values;
            string[] names;
            string text;
            if (filter.FilterElementCollection["year"] != null
                && filter.FilterElementCollection["year"].TryGetObjects(false, out values, out names, out text) && values != null)
                year = values[0];
            XmlDocument tables = Common.MyXML.XMLTableParser.GetInstance().dXML;
            // Without a year or a parsed table list, the list stays empty and ErrorsCheck is
            // false.
            if (year == null || tables == null)
            {
                ErrorsCheck = false;
                return;
            }
            foreach (XmlElement table in tables.SelectNodes("/Tables/Table"))
            {
                string name = table.GetAttribute("Name");
                string yearColumn = YearColumn(name);
                // Tables with no nYear or year column are skipped entirely.
                if (yearColumn == null)
                    continue;
                foreach (XmlElement column in table.SelectNodes("Column[@Type='ctComboBox' and @ComboType='ComboQuery']"))
                {
                    // The reference table is the first word after "from" in the column's
                    // ComboQuery. For example, "select id, name from Regions order by name" gives
                    // Regions.
                    Match source = Regex.Match(column.GetAttribute("ComboQuery"), @"from\s+(\w+)", RegexOptions.IgnoreCase);
                    string field = column.GetAttribute("Name");
                    // For table Fires, year column nYear, field ter, MeanColumn id and source
                    // Regions, the query is: select id from "Fires" where nYear = @year and (ter
                    // is null or ter not in (select id from "Regions")). It catches both empty and
                    // dangling references.
                    string sql = string.Format("select id from \"{0}\" where {1} = @year and ({2} is null or {2} not in (select {3} from \"{4}\"))",
                        name, yearColumn, field, column.GetAttribute("MeanColumn"), source.Groups[1].Value);
                    foreach (string id in Ids(sql, year))
                    {
                        var item = new ListViewItem(new[] { table.GetAttribute("Caption"), column.GetAttribute("Caption"), "Значение не найдено в справочнике" });
                        item.Tag = new[] { table.GetAttribute("Aliase"), id, table.GetAttribute("Caption") };
                        list.Items.Add(item);
                    }
                }
            }
            ErrorsCheck = list.Items.Count > 0;
        }

        private static string YearColumn(string table)
        {
            MyDataTable columns = VDB.SQLExec("select name from pragma_table_info('" + VDB.Escape(table) + "') where lower(name) in ('nyear', 'year')");
            return columns != null && columns.Rows.Count > 0 ? columns.Rows[0][0].ToString() : null;
        }

        private static IEnumerable<string> Ids(string sql, object year)
        {
            var result = new List<string>();
            using (var cmd = new SQLiteCommand(sql, VDB.SystemSQLConnection))
            {
                // The year is passed as a parameter, so its type is whatever the filter returned.
                cmd.Parameters.AddWithValue("@year", year);
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                        result.Add(reader.GetValue(0).ToString());
            }
            return result;
        }

        private void List_DoubleClick(object sender, EventArgs e)
        {
            // A double-click with nothing selected, or with no subscriber, is ignored.
            if (list.SelectedItems.Count == 0 || OnPreviewItem == null)
                return;
            var record = (string[])list.SelectedItems[0].Tag;
            OnPreviewItem(record[0], record[1], record[2]);
        }
    }
}
