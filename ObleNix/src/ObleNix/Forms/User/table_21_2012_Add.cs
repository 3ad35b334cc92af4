/*
 * Backs the add/edit form for table 21 rows, where only Year and TerId are required. Construction
 * runs the load logic, which resets every field to optional, then marks those two and colours
 * their captions blue. It also subscribes one checker to every editor's value-change event. The
 * checker keeps a year-range message in bw and enables saving only while bw is empty. OnSave
 * checks the two required values for null, then builds a column-keyed Hashtable for SaveAndClose.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.Forms;
using Common.MsgBox;
using DataBaseSQLite;
using Interfaces;
namespace ObleNix.Forms.User
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public partial class table_21_2012_Add : SellaBex_Add
    {
        /// <summary>
        /// The load logic is run straight from the constructor, after the base form is built; the
        /// null event args are never read.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public table_21_2012_Add(SimpleForm parentForm, CommonEnums.RowEditorState EditState)
            : base(parentForm, EditState)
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
            // The blanket reset must come before the required marks below, or it would overwrite
            // them.
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
            {
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            }

            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
            {
                FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = this.ForeColor;
            }
            // Year and TerId are the only non-nullable values here, matching the two null tests in
            // table_21_LogControl2.
            FireEditor.RECI.MyVals.ByName("Year").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("TerId").IsNullable = false;

            // Не пусто
            (FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["TerId"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;

            // Подписываемся на события изменеия значений
            foreach (KeyValuePair<string, RowEdit> item in Edits)
            {
                // Every editor shares the one handler, so any field change re-runs the year check,
                // which guards itself with HasChanged.
                item.Value.OnValueChanged += new EventHandler(table_21_LogControl1);
            }
        }

        /// <summary>
        /// Нажатие кнопки сохранить
        /// </summary>
        protected override void OnSave()
        {
            // A null in Year or TerId sends control to the error message instead of saving.
            if (table_21_LogControl2())
            {
                System.Collections.Hashtable lstDb = new System.Collections.Hashtable();

                // ID
                if (string.IsNullOrEmpty(Convert.ToString((FireEditor.RECI.MyVals.ByName("id").Value))))
                {
                    // A null or empty id yields a fresh value from cGuid.Guid(); a present id is
                    // kept as its string form.
                    lstDb["id"] = cGuid.Guid();
                }
                else
                {
                    lstDb["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                }
                lstDb["Year"] = (FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue();
                lstDb["TerId"] = (FireEditor.RECI.MyControls["TerId"] as RowEdit).GetValue();
                // SupportType is optional and is stored as GetValue returns it, possibly null.
                lstDb["SupportType"] = (FireEditor.RECI.MyControls["SupportType"] as RowEdit).GetValue();

                // The three Count1 columns are always written as 0 whatever the form shows; only
                // the Count2 columns take editor values.
                lstDb["PortableCount1"] = 0;
                lstDb["PortableCount2"] = (FireEditor.RECI.MyControls["PortableCount2"] as RowEdit).GetValue();
                lstDb["MoveableCount1"] = 0;
                lstDb["MoveableCount2"] = (FireEditor.RECI.MyControls["MoveableCount2"] as RowEdit).GetValue();
                lstDb["StationaryCount1"] = 0;
                lstDb["StationaryCount2"] = (FireEditor.RECI.MyControls["StationaryCount2"] as RowEdit).GetValue();

                SaveAndClose(lstDb);
            }
            else
            {
                // The same fixed text is shown whatever required field is empty; it does not name
                // the field.
                string Message = "При добавлении\\изменении информации возникла ошибка: " +
                    "\"Не заполнены обязательные поля\"";
                MsgBox.Show(this, Message, Interfaces.IMsgBox.MsgBoxType.Error, Interfaces.IMsgBox.MsgBoxBtns.Ok);
            }
        }

        /// <summary>
        /// Статус проверки поля
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void table_21_LogControl1(object sender, EventArgs e)
        {
            #region Проверка диапазонов
            // Only a change flagged on the Year editor triggers the range check.
            if (Edits["Year"].HasChanged)
            {
                int intMyDate = 0;
                bool bolErr = false;

                // A null year converts to 0 and so fails the range below.
                intMyDate = Convert.ToInt32((FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue());
                // Exclusive bounds: 1901 through 2078 pass, 1900 and 2079 fail; bolErr is true for
                // a passing year.
                if (intMyDate > 1900 && intMyDate < 2079)
                    bolErr = true;

                System.Drawing.Color sys_color = bolErr == true ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                (FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.BackColor = sys_color;
                string error = " значение года должно быть больше 1900 и меньше 2079";
                // The message is added only if absent and is removed once the year passes, so bw
                // holds at most one copy of it.
                if (!bolErr && !bw.Contains(error))
                {
                    bw.Add(error);
                }
                else if (bolErr)
                {
                    bw.Remove(error);
                }
                // The button stays disabled while bw holds any message, not only the year one.
                SaveBtn.Enabled = (bw.Count == 0);
                Errors_Change();
            }
            #endregion
        }

        /// <summary>
        /// Проверка значений перед сохранением
        /// </summary>
        /// <returns></returns>
        private bool table_21_LogControl2()
        {
            bool bol = true;
            // Both tests run; either null makes the method return false.
            if ((FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue() == null) bol = false;
            if ((FireEditor.RECI.MyControls["TerId"] as RowEdit).GetValue() == null) bol = false;

            return bol;
        }
    }
}
