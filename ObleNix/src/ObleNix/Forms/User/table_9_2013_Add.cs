/*
 * Backs the add/edit form for table 9 rows. Year, TerId and AloId are required, and
 * DateBeginPatrol also gets a blue caption. The load logic subscribes a checker to every editor.
 * On each change, the checker passes two comparisons to Require, the big-fire count against the
 * count over five hectares and the big-fire area against the area over five hectares, and also
 * keeps a year-range message in bw. OnSave rejects null Year, TerId or AloId. Otherwise it sends
 * an id and the form's values to SaveAndClose in a Hashtable.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Common;
using Common.Forms;
using Common.MsgBox;
using DataBaseSQLite;
using Interfaces;
namespace ObleNix.Forms.User
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public partial class table_9_2013_Add : SellaBex_Add
    {
        /// <summary>
        /// The load handler runs straight after the base constructor; its event args are null and
        /// unused.
        /// </summary>
        public table_9_2013_Add(SimpleForm parentForm, CommonEnums.RowEditorState EditState) : base(parentForm, EditState)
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
            // The blanket reset to nullable and default caption colour has to precede the required
            // marks below, or it would erase them.
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
            {
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            }

            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
            {
                FireEditor.RECI.ControlCollect[i].FieldCaption.ForeColor = this.ForeColor;
            }
            // Year, TerId and AloId become non-nullable; table_9_2013_LogControl2 tests exactly
            // these three.
            FireEditor.RECI.MyVals.ByName("Year").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("TerId").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("AloId").IsNullable = false;

            // Не пусто
            (FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["TerId"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["AloId"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["DateBeginPatrol"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
             
            // Подписываемся на события изменеия значений
            foreach (KeyValuePair<string, RowEdit> item in Edits)
            {
                // Every editor shares this handler, so both Require comparisons are re-evaluated
                // after any field changes.
                item.Value.OnValueChanged += new EventHandler(table_9_2013_LogControl1);
            }
        }

        /// <summary>
        /// Нажатие кнопки сохранить
        /// </summary>
        protected override void OnSave()
        {
            // Only null Year, TerId or AloId prevents the save in this method.
            if (table_9_2013_LogControl2())
            {
                System.Collections.Hashtable lstDb = new System.Collections.Hashtable();

                // ID
                if (string.IsNullOrEmpty(Convert.ToString((FireEditor.RECI.MyVals.ByName("id").Value))))
                {
                    // A null or empty id gets a new cGuid.Guid() value; an existing id is reused
                    // as its string.
                    lstDb["id"] = cGuid.Guid();
                }
                else
                {
                    lstDb["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                }
                lstDb["Year"] = (FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue();
                lstDb["TerId"] = (FireEditor.RECI.MyControls["TerId"] as RowEdit).GetValue();
                lstDb["AloId"] = (FireEditor.RECI.MyControls["AloId"] as RowEdit).GetValue();
                // DateBeginPatrol has a blue caption but is neither made non-nullable nor
                // null-checked here, so this method reaches SaveAndClose even when it returns
                // null.
                lstDb["DateBeginPatrol"] = (FireEditor.RECI.MyControls["DateBeginPatrol"] as RowEdit).GetValue();
                // The Require pairs link these fields: 5 fires over five hectares with 3 big fires
                // satisfies the first condition, while 2 with 3 fails it; the areas follow the
                // same rule.
                lstDb["CountFiresBeforePatrol"] = (FireEditor.RECI.MyControls["CountFiresBeforePatrol"] as RowEdit).GetValue();
                lstDb["CountFiresMoreFiveGectare"] = (FireEditor.RECI.MyControls["CountFiresMoreFiveGectare"] as RowEdit).GetValue();
                lstDb["SquareMoreFiveGectare"] = (FireEditor.RECI.MyControls["SquareMoreFiveGectare"] as RowEdit).GetValue();
                lstDb["CountBigFires"] = (FireEditor.RECI.MyControls["CountBigFires"] as RowEdit).GetValue();
                lstDb["SquareBigFires"] = (FireEditor.RECI.MyControls["SquareBigFires"] as RowEdit).GetValue();
                SaveAndClose(lstDb);
            }
            else
            {
                // One fixed message covers any missing required field.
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
        void table_9_2013_LogControl1(object sender, EventArgs e)
        {
            // Уточняет CountFiresMoreFiveGectare.[CountBigFires]
            Require(()=> Edits["CountFiresMoreFiveGectare"].GetValue<int>() >= Edits["CountBigFires"].GetValue<int>(),
                "Количество крупных пожаров должно быть меньше или равно количеству пожаров, обнаруженных на площади более 5 га",
                new string[] { "CountFiresMoreFiveGectare", "CountBigFires" });

            // Уточняет SquareMoreFiveGectare.[SquareBigFires]
            Require(() => Edits["SquareMoreFiveGectare"].GetValue<int>() >= Edits["SquareBigFires"].GetValue<int>(),
                "Площадь крупных пожаров должна быть меньше или равна площади пожаров, обнаруженных на площади более 5 га",
                new string[] { "SquareMoreFiveGectare", "SquareBigFires" });


            #region Проверка диапазонов
            // Unlike the two Require calls above, which are evaluated on every change, the year
            // check runs only while Year reports HasChanged.
            if (Edits["Year"].HasChanged)
            {
                bool boolErr = false;
                // Convert.ToInt32 maps a null year to 0, which then fails the range test.
                int intMyDate = Convert.ToInt32((FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue());
                // Both bounds are exclusive, so 1901 to 2078 pass; boolErr is true for a passing
                // year.
                if (intMyDate > 1900 && intMyDate < 2079)
                    boolErr = true;

                // A valid year restores the system Control colour on the caption; an invalid one
                // paints it light pink.
                Color sys_color = boolErr == true ? Color.FromName("Control") : Color.LightPink;
                (FireEditor.RECI.MyControls["Year"] as RowEdit).FieldCaption.BackColor = sys_color;
                // The message text appears three times and must match exactly, or Contains and
                // Remove will not find the copy added here.
                if (!boolErr && !bw.Contains(" значение года должно быть больше 1900 и меньше 2079"))
                {
                    bw.Add(" значение года должно быть больше 1900 и меньше 2079");
                }
                else if (boolErr)
                {
                    bw.Remove(" значение года должно быть больше 1900 и меньше 2079");
                }
                // The save button is enabled only when bw holds no messages at all.
                SaveBtn.Enabled = (bw.Count == 0);
                Errors_Change();
            }
            #endregion
        }

        /// <summary>
        /// Проверка значений перед сохранением
        /// </summary>
        /// <returns></returns>
        bool table_9_2013_LogControl2()
        {
            bool blReturn = true;
            // Each of the three required editors is tested in turn, and any null makes the result
            // false.
            if ((FireEditor.RECI.MyControls["Year"] as RowEdit).GetValue() == null)
                blReturn = false;
            if ((FireEditor.RECI.MyControls["TerId"] as RowEdit).GetValue() == null)
                blReturn = false;
            if ((FireEditor.RECI.MyControls["AloId"] as RowEdit).GetValue() == null)
                blReturn = false;

            return blReturn;
        }


    }
}
