/*
 * Edits one report record through the inherited FireEditor, keyed by Year and TerId. At
 * construction, a setup step makes every value nullable except Year and TerId, recolours the
 * captions and subscribes a validation handler to every edit. That handler checks numeric
 * consistency rules and a year range as values change. Year-range failures are kept in ErrorList,
 * which gates SaveBtn. OnSave refuses to save unless Year and TerId hold values. It then copies
 * each control value into a Hashtable with an id and hands it to SaveAndClose.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using Common;
using Common.MsgBox;
using Common.Forms;
using DataBaseSQLite;
using ObleNix;
using Interfaces;
using Torsalin.Common;


namespace ObleNix.Forms.User
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
	public class table_11_2013_Add : SellaBex_Add
    {
        /// <summary>
        /// Holds the messages of year checks that currently fail. A message is added at most once
        /// and removed when its check passes, and SaveBtn is enabled only while the collection is
        /// empty.
        /// </summary>
        StringCollection ErrorList = new StringCollection();
        /// <summary>
        /// Designer
        /// </summary>
        private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Runs the editor setup directly once the base constructor returns; the handler uses
		/// neither sender nor the null event arguments.
		/// </summary>
		public table_11_2013_Add(SimpleForm parentForm, CommonEnums.RowEditorState EditState) : base(parentForm, EditState)
        {

			FireEditor_OnEditorEndLoad(FireEditor, null);

        }

        /// <summary>
        /// Order matters here: every value is first made nullable and every caption reset to the
        /// form's ForeColor, and only then are the required fields singled out. The later lines
        /// override the blanket ones; OrgName and BploName get blue captions but stay nullable.
        /// </summary>
        private void FireEditor_OnEditorEndLoad(object sender, System.EventArgs e)
        {
            for (int i = 0; i < ((Common.EditorBase)FireEditor).RECI.MyVals.Count; i++)
            {
                ((Common.EditorBase)FireEditor).RECI.MyVals.ByIndex(i).IsNullable = true;
            }

            for (int i = 0; i < ((Common.EditorBase)FireEditor).RECI.ControlCollect.Count; i++)
            {                
                ((System.Windows.Forms.Control)((Common.EditorBase)FireEditor).RECI.ControlCollect[i].FieldCaption).ForeColor = this.ForeColor;
            }

            ((Common.EditorBase)FireEditor).RECI.MyVals.ByName("Year").IsNullable = false;
            ((Common.EditorBase)FireEditor).RECI.MyVals.ByName("TerId").IsNullable = false;            
            ((Control)(((Common.EditorBase)FireEditor).RECI.MyControls["Year"] as RowEdit).FieldCaption).ForeColor = Color.Blue;
            ((Control)(((Common.EditorBase)FireEditor).RECI.MyControls["TerId"] as RowEdit).FieldCaption).ForeColor = Color.Blue;

            ((Control)(((Common.EditorBase)FireEditor).RECI.MyControls["OrgName"] as RowEdit).FieldCaption).ForeColor = Color.Blue;
            ((Control)(((Common.EditorBase)FireEditor).RECI.MyControls["BploName"] as RowEdit).FieldCaption).ForeColor = Color.Blue;


            // Every edit in Edits reports value changes to table_11_2013_LogControl1, so the rules
            // are re-evaluated whichever field the user changes.
            foreach (var edit in Edits)
                edit.Value.OnValueChanged += this.table_11_2013_LogControl1;

        }
        protected override void OnSave()
        {

            // When Year or TerId is null nothing is saved and the form stays open with the error
            // message below.
            if (table_11_2013_LogControl2())
            {
                //получаем наши значения ключей редактируемой таблицы
                var keyValues = new Hashtable();

                // A null or empty id marks a new row (Convert.ToString yields an empty string for
                // null), so a fresh key from cGuid.Guid() is used; otherwise the existing id is
                // reused as a string.
                if (string.IsNullOrEmpty(Convert.ToString(((Common.EditorBase)FireEditor).RECI.MyVals.ByName("id").Value)))
                {
                    keyValues["id"] = cGuid.Guid();
                }
                else
                {
                    keyValues["id"] = ((Common.EditorBase)FireEditor).RECI.MyVals.ByName("id").Value.ToString();
                }

                // Values are read from the RowEdit controls rather than from RECI.MyVals, so
                // whatever each control currently holds is saved; an empty control contributes
                // null.
                keyValues["Year"] = (((Common.EditorBase)FireEditor).RECI.MyControls["Year"] as RowEdit).GetValue();
                keyValues["TerId"] = (((Common.EditorBase)FireEditor).RECI.MyControls["TerId"] as RowEdit).GetValue();
                keyValues["BploName"] = (((Common.EditorBase)FireEditor).RECI.MyControls["BploName"] as RowEdit).GetValue();
                keyValues["BploCount"] = (((Common.EditorBase)FireEditor).RECI.MyControls["BploCount"] as RowEdit).GetValue();
                keyValues["OrgName"] = (((Common.EditorBase)FireEditor).RECI.MyControls["OrgName"] as RowEdit).GetValue();
                keyValues["ExploitationYear"] = (((Common.EditorBase)FireEditor).RECI.MyControls["ExploitationYear"] as RowEdit).GetValue();
                keyValues["TotalFlightTime"] = (((Common.EditorBase)FireEditor).RECI.MyControls["TotalFlightTime"] as RowEdit).GetValue();
                keyValues["DetectionFlightTime"] = (((Common.EditorBase)FireEditor).RECI.MyControls["DetectionFlightTime"] as RowEdit).GetValue();
                keyValues["DetectedFiresCount"] = (((Common.EditorBase)FireEditor).RECI.MyControls["DetectedFiresCount"] as RowEdit).GetValue();
                keyValues["ObservedFiresCount"] = (((Common.EditorBase)FireEditor).RECI.MyControls["ObservedFiresCount"] as RowEdit).GetValue();
                keyValues["CumulativeFlightTime"] = (((Common.EditorBase)FireEditor).RECI.MyControls["CumulativeFlightTime"] as RowEdit).GetValue();
                keyValues["FailureCount"] = (((Common.EditorBase)FireEditor).RECI.MyControls["FailureCount"] as RowEdit).GetValue();
                keyValues["EmergencyCount"] = (((Common.EditorBase)FireEditor).RECI.MyControls["EmergencyCount"] as RowEdit).GetValue();
                keyValues["ReadyBploCount"] = (((Common.EditorBase)FireEditor).RECI.MyControls["ReadyBploCount"] as RowEdit).GetValue();
                keyValues["NonReadyBploCount"] = (((Common.EditorBase)FireEditor).RECI.MyControls["NonReadyBploCount"] as RowEdit).GetValue();


                SaveAndClose(keyValues);
            }
            else
            {
                MsgBox.Show(this, "При добавлении\\изменении информации возникла ошибка: " + "\"Не заполнены обязательные поля\"",
                    Interfaces.IMsgBox.MsgBoxType.Error, Interfaces.IMsgBox.MsgBoxBtns.OK);
            }
        }

        #region Область реализации событий элементов редактора.
        /// <summary>
        /// Runs on every value change of any edit. Each Require call passes a predicate, a message
        /// and the names of the fields involved. The year range check applies only when Year itself
        /// has changed.
        /// </summary>
        private void table_11_2013_LogControl1(object sender, System.EventArgs e)
        {


            // Example: 120 total hours with 80 on detection passes; 50 with 80 fails.
            Require(() => Edits["TotalFlightTime"].GetValue<int>() >= Edits["DetectionFlightTime"].GetValue<int>(), "Количество летных часов всего должно быть больше или равно 'в т.ч. на обнаружение и тушение пожаров'", 
                   "TotalFlightTime", "DetectionFlightTime");


            // Example: BploCount 5 passes with 3 ready and 2 not ready (3 + 2 = 5) and fails with
            // 3 and 1.
            Require(() => Edits["BploCount"].GetValue<int>() == Edits["ReadyBploCount"].GetValue<int>() + Edits["NonReadyBploCount"].GetValue<int>(), "Количество комплексов всего должно быть равно сумме аппаратов готовых и не готовых к работе",
                 "BploCount", "ReadyBploCount", "NonReadyBploCount");

            Require(() => Edits["Year"].GetValue<int>() >= Edits["ExploitationYear"].GetValue<int>(), "Год начала эксплуатации комплекса должен быть меньше или равен отчетному году",
                 "Year", "ExploitationYear");

            if (Edits["Year"].HasChanged)
            {
                bool _year_val = false;
                // Convert.ToInt32 turns a null value into 0, which then fails the range test.
                int year = Convert.ToInt32((((Common.EditorBase)FireEditor).RECI.MyControls["Year"] as RowEdit).GetValue());
                // Bounds are exclusive: 1901 through 2078 pass, 1900 and 2079 fail.
                if (year > 1900 && year < 2079)
                    _year_val = true;


                // The caption background returns to the system Control colour when valid and turns
                // light pink when not.
                Color _back = Color.FromName("Control");
                if (!_year_val) _back = Color.LightPink;

                ((Control)(((Common.EditorBase)FireEditor).RECI.MyControls["Year"] as RowEdit).FieldCaption).BackColor = _back;


                // Contains keeps the message from being added twice across repeated changes; Add,
                // Contains and Remove must use the identical string.
                if ((!_year_val) && (!ErrorList.Contains(" значение года должно быть больше 1900 и меньше 2079")))
                    ErrorList.Add(" значение года должно быть больше 1900 и меньше 2079");
                else if (_year_val) ErrorList.Remove(" значение года должно быть больше 1900 и меньше 2079");


                // SaveBtn follows ErrorList after each update, and Errors_Change is called after
                // that.
                SaveBtn.Enabled = ErrorList.Count == 0;

                Errors_Change();
            }

        }

        /// <summary>
        /// Required-field check used by OnSave: true only when both the Year and TerId controls
        /// return non-null values.
        /// </summary>
        private bool table_11_2013_LogControl2()
        {
            return ((((Common.EditorBase)FireEditor).RECI.MyControls["Year"] as RowEdit).GetValue() != null) &&
                   ((((Common.EditorBase)FireEditor).RECI.MyControls["TerId"] as RowEdit).GetValue() != null);
        }
        #endregion Область реализациии событий элементов редактора.

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором

        private void InitializeComponent()
        {
        }

        #endregion
    }
}
