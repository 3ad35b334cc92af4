/*
 * Builds a bold caption row for a list of records in a dark table layout. A fixed 20-pixel first
 * column is left blank above the icons. The table, description and date-user captions share the
 * remaining width 40, 40 and 20 percent.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Common.Logging.RecDiffLog
{
    /// <summary>
    /// Строка заголовков над списком RecItem: колонки как в шапке записи (значок, таблица,
    /// описание, дата и пользователь).
    /// </summary>
    public class RecHeader : UserControl
    {
        public RecHeader()
        {
            TableLayoutPanel tbl = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 4, BackColor = SystemColors.ControlDark };
            tbl.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            tbl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40F));
            tbl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40F));
            tbl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            string[] captions = { "Таблица", "Описание", "Дата - пользователь" };
            for (int i = 0; i < captions.Length; i++)
                tbl.Controls.Add(new Label { Text = captions[i], Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(Font, FontStyle.Bold) }, i + 1, 0);
            Controls.Add(tbl);
        }
    }
}
