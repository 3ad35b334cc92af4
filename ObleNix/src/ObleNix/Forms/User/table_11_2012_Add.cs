/*
 * Backs the add/edit form for table 11 rows. The constructor runs the load logic, which makes
 * every field optional except Year, TerId and ParachutePropId, paints those captions blue, and
 * hooks one checker to every editor's value-change event. The checker keeps a year-range message
 * in the bw list and enables the save button only while that list is empty. On save, a second
 * check rejects the form if any of the three required editors returns null. Otherwise the values
 * are gathered into a Hashtable keyed by column name and passed to SaveAndClose.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Common;
using Common.Forms;
using Common.MsgBox;
using DataBaseSQLite;
using Interfaces;

namespace ObleNix.Forms.User
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public partial class table_11_2012_Add : SellaBex_Add
    {
        /// <summary>
        /// The load handler is called directly once the base constructor has finished. It gets
        /// FireEditor as sender and null event args, which it never reads.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public table_11_2012_Add(SimpleForm parentForm, CommonEnums.RowEditorState EditState) : base(parentForm, EditState)
        {
            // Событие загрузки
            FireEditor_OnEditorEndLoad(FireEditor, null);
        }
        /// <summary>
        /// Пользовательская логика при загрузке формы Редактирования
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            // Every value is first made nullable and every caption reset to the form's fore
            // colour, so the required marks set below are the only ones left; doing these loops
            // afterwards would wipe those marks out.
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
            {
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            }

            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
            {
                FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = this.ForeColor;
            }
            // Only these three become non-nullable, and they are exactly the three that
            // table_11_LogControl2 tests for null before saving.
            FireEditor.RECI.MyVals.ByName("Year").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("TerId").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("ParachutePropId").IsNullable = false;

            // Не пусто
            (FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["TerId"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["ParachutePropId"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;

            // Подписываемся на события изменеия значений
            foreach (KeyValuePair<string, RowEdit> item in Edits)
            {
                // The same checker is attached to every editor, so it runs after a change to any
                // field, not just Year; it filters on HasChanged itself.
                item.Value.OnValueChanged += new EventHandler(table_11_LogControl1);
            }
        }

        /// <summary>
        /// Нажатие кнопки сохранить
        /// </summary>
        protected override void OnSave()
        {
            // In this method the required-field check is the only condition; the year range acts
            // only through the save button state set by table_11_LogControl1.
            if (table_11_LogControl2())
            {
                System.Collections.Hashtable lstDb = new System.Collections.Hashtable();

                // ID
                if (string.IsNullOrEmpty(Convert.ToString((FireEditor.RECI.MyVals.ByName("id").Value))))
                {
                    // Convert.ToString gives an empty string for a null value, so a missing id and
                    // an empty id both lead to a newly generated one; otherwise the existing id is
                    // reused as a string.
                    lstDb["id"] = cGuid.Guid();
                }
                else
                {
                    lstDb["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                }
                // Each column takes the current value of the editor of the same name; unchecked
                // fields are stored as whatever GetValue returns, null included.
                lstDb["Year"] = (FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue();
                lstDb["TerId"] = (FireEditor.RECI.MyControls["TerId"] as RowEdit).GetValue();
                lstDb["ParachutePropId"] = (FireEditor.RECI.MyControls["ParachutePropId"] as RowEdit).GetValue();
                lstDb["PrimaryRefusalCount"] = (FireEditor.RECI.MyControls["PrimaryRefusalCount"] as RowEdit).GetValue();
                lstDb["PrimaryRefusalInfo"] = (FireEditor.RECI.MyControls["PrimaryRefusalInfo"] as RowEdit).GetValue();
                lstDb["SecondaryUseCount"] = (FireEditor.RECI.MyControls["SecondaryUseCount"] as RowEdit).GetValue();
                lstDb["SecondaryRefusalCount"] = (FireEditor.RECI.MyControls["SecondaryRefusalCount"] as RowEdit).GetValue();
                lstDb["SecondaryRefusalInfo"] = (FireEditor.RECI.MyControls["SecondaryRefusalInfo"] as RowEdit).GetValue();

                SaveAndClose(lstDb);
            }
            else
            {
                // The doubled backslash puts one literal backslash between the two words of the
                // message.
                string Message = "При добавлении\\изменении информации возникла ошибка: " +
                    "\"Не заполнены обязательные поля\"";
                MsgBox.Show(
                    this,
                    Message,
                    Interfaces.IMsgBox.MsgBoxType.Error,
                    Interfaces.IMsgBox.MsgBoxBtns.Ok
                    );
            }
        }

        // Проверка полей
        private void table_11_LogControl1(object sender, EventArgs e)
        {
            #region Проверка диапазонов
            // The range check runs only while the Year editor reports HasChanged, whichever field
            // raised the event.
            if (Edits["Year"].HasChanged)
            {
                int intMyDate = 0;
                bool bolErr = false;

                // Convert.ToInt32 turns a null value into 0, which lies outside the range, so an
                // empty year is flagged the same as a bad one.
                intMyDate = Convert.ToInt32((FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue());
                // Both bounds are exclusive: 1901 and 2078 pass, while 1900 and 2079 fail; bolErr
                // becomes true when the year is acceptable.
                if (intMyDate > 1900 && intMyDate < 2079)
                    bolErr = true;

                // An acceptable year restores the system Control colour on the caption; any other
                // year turns it light pink.
                System.Drawing.Color sys_color = bolErr == true ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                (FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.BackColor = sys_color;
                string error = " значение года должно быть больше 1900 и меньше 2079";
                // The Contains test stops the message being added twice when several edits in a
                // row leave the year out of range.
                if (!bolErr && !bw.Contains(error))
                {
                    bw.Add(error);
                }
                else if (bolErr)
                {
                    bw.Remove(error);
                }
                // Saving is enabled only while bw is empty, so it stays disabled if bw holds any
                // other message.
                SaveBtn.Enabled = (bw.Count == 0);
                Errors_Change();
            }
            #endregion
        }

        /// <summary>
        /// Проверка значений перед сохранением
        /// </summary>
        /// <returns></returns>
        private bool table_11_LogControl2()
        {
            // All three required editors are tested without stopping early; a null from any one
            // makes the result false.
            bool bol = true;
            if ((FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue() == null)
                bol = false;
            if ((FireEditor.RECI.MyControls["TerId"] as RowEdit).GetValue() == null)
                bol = false;
            if ((FireEditor.RECI.MyControls["ParachutePropId"] as RowEdit).GetValue() == null)
                bol = false;

            return bol;
        }
    }
}
