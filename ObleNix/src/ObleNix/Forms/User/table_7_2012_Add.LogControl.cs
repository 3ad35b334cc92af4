/*
 * Part of table_7_2012_Add's logical control. The Year check keeps one message in the shared error
 * list bw in step with the value, and saving is allowed only while bw is empty.
 */
namespace ObleNix.Forms.User
{
    using System;
    using System.Drawing;
    using Common;

    public partial class table_7_2012_Add
    {
        /// <summary>
        /// Логический контроль: год должен быть больше 1900 и меньше 2079 (проверяется, когда год
        /// изменен); пока есть ошибки, сохранение запрещено.
        /// </summary>
        private void table_7_LogControl1(object sender, EventArgs e)
        {
            // The check runs only after Edits["Year"] reports a change.
            if (!Edits["Year"].HasChanged)
                return;
            int year = Convert.ToInt32((FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue());
            // Both bounds are excluded, so 1901 through 2078 pass and 1900 or 2079 fail.
            bool ok = year > 1900 && year < 2079;
            (FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.BackColor = ok ? Color.FromName("Control") : Color.LightPink;
            string error = " значение года должно быть больше 1900 и меньше 2079";
            // The exact message text acts as the key. Adding it only when absent avoids
            // duplicates, and removal needs the same text.
            if (!ok && !bw.Contains(error))
                bw.Add(error);
            else if (ok)
                bw.Remove(error);
            SaveBtn.Enabled = (bw.Count == 0);
            // Errors_Change is called only after bw and the Save button have been updated.
            Errors_Change();
        }
    }
}
