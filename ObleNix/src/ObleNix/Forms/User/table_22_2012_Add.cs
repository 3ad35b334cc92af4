/*
 * Backs the add/edit form for table 22 rows. The constructor first runs the load logic and then
 * calls SetDisableLogicConrol. The load logic makes every field optional except Year and TerId,
 * colours those captions blue, and subscribes one checker to every editor. The checker keeps a
 * year-range message in bw and enables saving only while bw is empty. On save, null Year or TerId
 * shows an error. Otherwise an id plus more than twenty editor values, grouped as rows one to
 * four, are collected into a Hashtable for SaveAndClose.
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
    public partial class table_22_2012_Add : SellaBex_Add
    {
        /// <summary>
        /// The load handler runs directly with FireEditor as sender; its null event args are
        /// unused.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public table_22_2012_Add(SimpleForm parentForm, CommonEnums.RowEditorState EditState) : base(parentForm, EditState)
        {
            // Событие загрузки
            FireEditor_OnEditorEndLoad(FireEditor, null);
            // SetDisableLogicConrol is called only after the load logic, so by then the
            // nullability, caption colours and change subscriptions are already in place.
            SetDisableLogicConrol();
        }

        /// <summary>
        /// Пользовательская логика при загрузке формы Редактирования
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            // Resetting all values and captions first is what lets the later lines leave only Year
            // and TerId marked as required.
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
            {
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            }

            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
            {
                FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = this.ForeColor;
            }
            // These two non-nullable values are the same two that table_22_LogControl2 rejects
            // when null.
            FireEditor.RECI.MyVals.ByName("Year").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("TerId").IsNullable = false;

            // Не пусто
            (FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["TerId"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;

            // Подписываемся на события изменеия значений
            foreach (KeyValuePair<string, RowEdit> item in Edits)
            {
                // One handler serves all editors, so the year check is re-entered on every field
                // change and filtered by HasChanged.
                item.Value.OnValueChanged += new EventHandler(table_22_LogControl1);
            }
        }

        /// <summary>
        /// Нажатие кнопки сохранить
        /// </summary>
        protected override void OnSave()
        {
            // Only null Year or TerId blocks the save here; none of the counts is checked.
            if (table_22_LogControl2())
            {
                System.Collections.Hashtable lstDb = new System.Collections.Hashtable();

                // ID
                if (string.IsNullOrEmpty(Convert.ToString((FireEditor.RECI.MyVals.ByName("id").Value))))
                {
                    // An id that is null or converts to an empty string is replaced with a new
                    // cGuid.Guid() value; otherwise the existing id is kept.
                    lstDb["id"] = cGuid.Guid();
                }
                else
                {
                    lstDb["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                }
                // Every key below must have an editor of that name in MyControls; a missing one
                // makes the as-cast null, and the GetValue call then throws.
                lstDb["Year"] = (FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue();
                lstDb["TerId"] = (FireEditor.RECI.MyControls["TerId"] as RowEdit).GetValue();
                
                //===================Ряд1================
                lstDb["Range"] = (FireEditor.RECI.MyControls["Range"] as RowEdit).GetValue();

                //===================Ряд2================
                lstDb["CountTeleAotoRds"] = (FireEditor.RECI.MyControls["CountTeleAotoRds"] as RowEdit).GetValue();
                // The row-two counts are copied one to one from their editors and may be null,
                // since nothing here requires them.
                lstDb["CountMobAotoRds"] = (FireEditor.RECI.MyControls["CountMobAotoRds"] as RowEdit).GetValue();
                lstDb["CountRadioAotoRds"] = (FireEditor.RECI.MyControls["CountRadioAotoRds"] as RowEdit).GetValue();
                lstDb["CountRadioAotoVs"] = (FireEditor.RECI.MyControls["CountRadioAotoVs"] as RowEdit).GetValue();
                lstDb["CountRadioFireToAo"] = (FireEditor.RECI.MyControls["CountRadioFireToAo"] as RowEdit).GetValue();
                lstDb["CountSatFireToAo"] = (FireEditor.RECI.MyControls["CountSatFireToAo"] as RowEdit).GetValue();
                lstDb["CountRadioFireToVs"] = (FireEditor.RECI.MyControls["CountRadioFireToVs"] as RowEdit).GetValue();
                lstDb["CountRadioMobToAo"] = (FireEditor.RECI.MyControls["CountRadioMobToAo"] as RowEdit).GetValue();

                //===================Ряд3================
                lstDb["CountTeleLvoToRds"] = (FireEditor.RECI.MyControls["CountTeleLvoToRds"] as RowEdit).GetValue();
                // Row-three counts follow the same one-to-one copy as row two.
                lstDb["CountMobLvoToRds"] = (FireEditor.RECI.MyControls["CountMobLvoToRds"] as RowEdit).GetValue();
                lstDb["CountRadioLvoToRds"] = (FireEditor.RECI.MyControls["CountRadioLvoToRds"] as RowEdit).GetValue();
                lstDb["CountRadioLvoToVs"] = (FireEditor.RECI.MyControls["CountRadioLvoToVs"] as RowEdit).GetValue();

                // These three columns continue row three; they are gathered the same way.
                lstDb["CountRadioFireToLvo"] = (FireEditor.RECI.MyControls["CountRadioFireToLvo"] as RowEdit).GetValue();
                lstDb["CountSatFireToRdsLvo"] = (FireEditor.RECI.MyControls["CountSatFireToRdsLvo"] as RowEdit).GetValue();
                lstDb["CountMobFireToRdsLvo"] = (FireEditor.RECI.MyControls["CountMobFireToRdsLvo"] as RowEdit).GetValue();

                //===================Ряд4================
                lstDb["CountLeaseholderWithRadio"] = (FireEditor.RECI.MyControls["CountLeaseholderWithRadio"] as RowEdit).GetValue();

                // The Hashtable holds every column listed above plus id.
                SaveAndClose(lstDb);
            }
            else
            {
                // The message reports missing required fields without naming which one.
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
        private void table_22_LogControl1(object sender, EventArgs e)
        {
            #region Проверка диапазонов
            // The range logic is skipped unless the Year editor reports HasChanged.
            if (Edits["Year"].HasChanged)
            {
                int intMyDate = 0;
                bool bolErr = false;

                // A null year becomes 0 through Convert.ToInt32 and is treated as out of range.
                intMyDate = Convert.ToInt32((FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue());
                // The range is open at both ends: 1901 to 2078 pass, 1900 and 2079 fail; bolErr is
                // true for a passing year.
                if (intMyDate > 1900 && intMyDate < 2079)
                    bolErr = true;

                // The caption goes back to the system Control colour when valid and light pink
                // otherwise.
                System.Drawing.Color sys_color = bolErr == true ? System.Drawing.Color.FromName("Control") : System.Drawing.Color.LightPink;
                (FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.BackColor = sys_color;
                string error = " значение года должно быть больше 1900 и меньше 2079";
                // Checking Contains first keeps one copy of the message in bw however often an
                // invalid year is edited.
                if (!bolErr && !bw.Contains(error))
                {
                    bw.Add(error);
                }
                else if (bolErr)
                {
                    bw.Remove(error);
                }
                // Saving is allowed only while bw is empty.
                SaveBtn.Enabled = (bw.Count == 0);
                Errors_Change();
            }
            #endregion
        }

        /// <summary>
        /// Проверка значений перед сохранением
        /// </summary>
        /// <returns></returns>
        private bool table_22_LogControl2()
        {
            // Both required editors are checked, and a null from either gives false.
            bool bol = true;
            if ((FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue() == null)
                bol = false;
            if ((FireEditor.RECI.MyControls["TerId"] as RowEdit).GetValue() == null)
                bol = false;

            return bol;
        }

    }


}
