/*
 * Edits one record, with an ExtinguishTool value and five stage dates, through the inherited
 * FireEditor, keyed by Year and TerId. At construction, every value is made nullable except Year
 * and TerId and their captions are highlighted. A year-range check is subscribed to every edit and
 * a date-order check to the five date controls. Both checks write messages into the shared
 * ErrorList, and SaveBtn stays disabled while any message from either remains. OnSave requires
 * Year and TerId and collects the values, casting the dates to nullable DateTime. If anything in
 * that step throws, it shows an error instead of saving.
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
    /// <summary>
    /// Add/edit form whose dates are checked pairwise by table_23_2013_LogControl3 for the order
    /// SuggestDate ≤ DevelopDate ≤ IntroduceDate ≤ ThrustDate ≤ BeginUseDate.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
	public class table_23_2013_Add : SellaBex_Add
    {
        /// <summary>
        /// Shared by the year check and the date-order check; each message is held at most once,
        /// and SaveBtn is enabled only when none remain.
        /// </summary>
        StringCollection ErrorList = new StringCollection();
        /// <summary>
        /// Designer
        /// </summary>
        private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Runs the setup right after the base constructor; the handler ignores sender and the null
		/// arguments.
		/// </summary>
		public table_23_2013_Add(SimpleForm parentForm, CommonEnums.RowEditorState EditState) : base(parentForm, EditState)
        {

			FireEditor_OnEditorEndLoad(FireEditor, null);

        }

        /// <summary>
        /// The blanket settings come first (all values nullable, captions in the form's ForeColor),
        /// so the Year and TerId settings that follow override them.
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


            // All edits get the year handler. The five date controls also get the date-order
            // handler, so changing any date re-checks every date pair.
            foreach (var edit in Edits)
                edit.Value.OnValueChanged += this.table_23_2013_LogControl1;

            (((Common.EditorBase)FireEditor).RECI.MyControls["SuggestDate"] as RowEdit).OnValueChanged += new EventHandler(this.table_23_2013_LogControl3);
            (((Common.EditorBase)FireEditor).RECI.MyControls["DevelopDate"] as RowEdit).OnValueChanged += new EventHandler(this.table_23_2013_LogControl3);
            (((Common.EditorBase)FireEditor).RECI.MyControls["IntroduceDate"] as RowEdit).OnValueChanged += new EventHandler(this.table_23_2013_LogControl3);
            (((Common.EditorBase)FireEditor).RECI.MyControls["ThrustDate"] as RowEdit).OnValueChanged += new EventHandler(this.table_23_2013_LogControl3);
            (((Common.EditorBase)FireEditor).RECI.MyControls["BeginUseDate"] as RowEdit).OnValueChanged += new EventHandler(this.table_23_2013_LogControl3);
          

        }
        /// <summary>
        /// Saving is guarded twice: SaveBtn is off while ErrorList has entries, and here Year and
        /// TerId must be non-null.
        /// </summary>
        protected override void OnSave()
        {

            if (table_23_2013_LogControl2())
            {
                // Any exception while building the values or inside SaveAndClose is caught. It is
                // reported with the same required-field message as a failed check.
                try
                {

                    //получаем наши значения ключей редактируемой таблицы
                    var keyValues = new Hashtable();

                    // A null or empty id marks a new row that gets a key from cGuid.Guid();
                    // otherwise the existing id is kept as a string.
                    if (string.IsNullOrEmpty(Convert.ToString(((Common.EditorBase)FireEditor).RECI.MyVals.ByName("id").Value)))
                    {
                        keyValues["id"] = cGuid.Guid();
                    }
                    else
                    {
                        keyValues["id"] = ((Common.EditorBase)FireEditor).RECI.MyVals.ByName("id").Value.ToString();
                    }
                    // The ?. operator stores null when the looked-up control is not a RowEdit
                    // instead of throwing.
                    keyValues["Year"] = (((Common.EditorBase)FireEditor).RECI.MyControls["Year"] as RowEdit)?.GetValue();
                    keyValues["TerId"] = (((Common.EditorBase)FireEditor).RECI.MyControls["TerId"] as RowEdit)?.GetValue();
                    keyValues["ExtinguishTool"] = (((Common.EditorBase)FireEditor).RECI.MyControls["ExtinguishTool"] as RowEdit)?.GetValue();
                    // The cast to DateTime? maps null to null; a value that is not a boxed
                    // DateTime throws and lands in the catch below.
                    keyValues["SuggestDate"] = (System.DateTime?)((((Common.EditorBase)FireEditor).RECI.MyControls["SuggestDate"] as RowEdit)?.GetValue());
                    keyValues["DevelopDate"] = (System.DateTime?)((((Common.EditorBase)FireEditor).RECI.MyControls["DevelopDate"] as RowEdit)?.GetValue());
                    keyValues["IntroduceDate"] = (System.DateTime?)((((Common.EditorBase)FireEditor).RECI.MyControls["IntroduceDate"] as RowEdit)?.GetValue());
                    keyValues["ThrustDate"] = (System.DateTime?)((((Common.EditorBase)FireEditor).RECI.MyControls["ThrustDate"] as RowEdit)?.GetValue());
                    keyValues["BeginUseDate"] = (System.DateTime?)((((Common.EditorBase)FireEditor).RECI.MyControls["BeginUseDate"] as RowEdit)?.GetValue());            


                    // Receives the id and every field keyed by its column name.
                    SaveAndClose(keyValues);

                }
                catch
                {                    
                    MsgBox.Show(this, "При добавлении\\изменении информации возникла ошибка: " + "\"Не заполнены обязательные поля\"",
                        Interfaces.IMsgBox.MsgBoxType.Error, Interfaces.IMsgBox.MsgBoxBtns.OK);
                }
            }
            else
            {                
                MsgBox.Show(this, "При добавлении\\изменении информации возникла ошибка: " + "\"Не заполнены обязательные поля\"",
                    Interfaces.IMsgBox.MsgBoxType.Error, Interfaces.IMsgBox.MsgBoxBtns.OK);
            }
        }

        #region Область реализации событий элементов редактора.
        /// <summary>
        /// Only a change to Year runs the range check; Convert.ToInt32 turns a null value into 0,
        /// which fails.
        /// </summary>
        private void table_23_2013_LogControl1(object sender, System.EventArgs e)
        {
            if (Edits["Year"].HasChanged)
            {
                bool _year_val = false;
                int year = Convert.ToInt32((((Common.EditorBase)FireEditor).RECI.MyControls["Year"] as RowEdit).GetValue());
                // Exclusive bounds: 1901 to 2078 pass, 1900 and 2079 fail.
                if (year > 1900 && year < 2079)
                    _year_val = true;


                Color _back = Color.FromName("Control");
                if (!_year_val) _back = Color.LightPink;

                ((Control)(((Common.EditorBase)FireEditor).RECI.MyControls["Year"] as RowEdit).FieldCaption).BackColor = _back;


                // The year message is added once while the year is out of range and removed when
                // it is back in range. Date messages in the same list are left untouched.
                if ((!_year_val) && (!ErrorList.Contains(" значение года должно быть больше 1900 и меньше 2079")))
                    ErrorList.Add(" значение года должно быть больше 1900 и меньше 2079");
                else if (_year_val) ErrorList.Remove(" значение года должно быть больше 1900 и меньше 2079");


                // Because the list is shared, a failing date check keeps SaveBtn disabled here
                // even when the year is valid.
                SaveBtn.Enabled = ErrorList.Count == 0;

                Errors_Change();
            }

        }

        /// <summary>
        /// True only when both Year and TerId return non-null; OnSave saves nothing otherwise.
        /// </summary>
        private bool table_23_2013_LogControl2()
        {
            return ((((Common.EditorBase)FireEditor).RECI.MyControls["Year"] as RowEdit).GetValue() != null) &&
                   ((((Common.EditorBase)FireEditor).RECI.MyControls["TerId"] as RowEdit).GetValue() != null);
        }
        /// <summary>
        /// Recomputes all nine pairwise date checks from the current control values on every date
        /// change, repaints the five captions and syncs one message per check in ErrorList. A check
        /// fails only when both dates are set and the later stage is strictly earlier, so empty
        /// dates and equal dates always pass.
        /// </summary>
        private void table_23_2013_LogControl3(object sender, System.EventArgs e)
        {
            // Each flag starts true and is cleared by exactly one comparison below; the if
            // statements show which pair each flag tests.
            bool ValidBeginUseDate = true;
            bool ValidThrustDate = true;
            bool ValidIntroduceDate = true;
            bool ValidDevelopDate = true;
            bool ValidSuggestDate = true;


            bool ValidThrustDateAndLessSuggestDate = true;
            bool ValidIntroduceDateAndLessSuggestDate = true;
            bool ValidDevelopDateAndLessSuggestDate = true;
            bool ValidSuggestDateAndLessThrustDate = true;

            

            // An empty control is read as DateTime.MinValue. Every check below requires both dates
            // to differ from it, so a pair with an unset date never fails.
            DateTime temp = DateTime.MinValue;
            // A control actually holding DateTime.MinValue is treated the same as an empty one.
            DateTime BeginUseDate = (((Common.EditorBase)FireEditor).RECI.MyControls["BeginUseDate"] as RowEdit).GetValue() != null ? Convert.ToDateTime((((Common.EditorBase)FireEditor).RECI.MyControls["BeginUseDate"] as RowEdit).GetValue()) : temp;
            DateTime ThrustDate = (((Common.EditorBase)FireEditor).RECI.MyControls["ThrustDate"] as RowEdit).GetValue() != null ? Convert.ToDateTime((((Common.EditorBase)FireEditor).RECI.MyControls["ThrustDate"] as RowEdit).GetValue()) : temp;
            DateTime IntroduceDate = (((Common.EditorBase)FireEditor).RECI.MyControls["IntroduceDate"] as RowEdit).GetValue() != null ? Convert.ToDateTime((((Common.EditorBase)FireEditor).RECI.MyControls["IntroduceDate"] as RowEdit).GetValue()) : temp;
            DateTime DevelopDate = (((Common.EditorBase)FireEditor).RECI.MyControls["DevelopDate"] as RowEdit).GetValue() != null ? Convert.ToDateTime((((Common.EditorBase)FireEditor).RECI.MyControls["DevelopDate"] as RowEdit).GetValue()) : temp;
            DateTime SuggestDate = (((Common.EditorBase)FireEditor).RECI.MyControls["SuggestDate"] as RowEdit).GetValue() != null ? Convert.ToDateTime((((Common.EditorBase)FireEditor).RECI.MyControls["SuggestDate"] as RowEdit).GetValue()) : temp;

            // Each message string is used to add, find and remove its check's entry, so the text
            // identifies the check in ErrorList.
            string BeginUseDateMsg = "Начало использования >= Запущено в производство";
            string ThrustDateMsg = "Запущено в производство >= Внедрено";
            string IntroduceDateMsg = "Внедрено > Разработано";
            string DevelopDateMsg = "Разработано > Предложено";
            string BeginUseDateMsg2 = "Начало использования >= Внедрено";
            string BeginUseDateMsg3 = "Начало использования >= Разработано";
            string BeginUseDateMsg4 = "Начало использования > Предложено";            
            string ThrustDateMsg3 = "Запущено в производство > Разработано";
            string ThrustDateMsg4 = "Запущено в производство > Предложено";

            // Example: with ThrustDate one day after BeginUseDate, BeginUseDate < ThrustDate, so
            // ValidBeginUseDate becomes false and both captions turn pink; the same day passes.
            if ((BeginUseDate != temp) && (ThrustDate != temp) && (BeginUseDate < ThrustDate))
                ValidBeginUseDate = false;

            if ((ThrustDate != temp) && (IntroduceDate != temp) && (ThrustDate < IntroduceDate))
                ValidThrustDate = false;

            if ((IntroduceDate != temp) && (DevelopDate != temp) && (IntroduceDate < DevelopDate))
                ValidIntroduceDate = false;

            if ((DevelopDate != temp) && (SuggestDate != temp) && (DevelopDate < SuggestDate))
                ValidDevelopDate = false;            

            // The next three checks compare BeginUseDate with IntroduceDate, DevelopDate and
            // SuggestDate. The two after them compare ThrustDate with DevelopDate and SuggestDate.
            if ((BeginUseDate != temp) && (IntroduceDate != temp) && (BeginUseDate < IntroduceDate))
                ValidIntroduceDateAndLessSuggestDate = false;

            if ((BeginUseDate != temp) && (DevelopDate != temp) && (BeginUseDate < DevelopDate))
                ValidDevelopDateAndLessSuggestDate = false;

            if ((BeginUseDate != temp) && (SuggestDate != temp) && (BeginUseDate < SuggestDate))
                ValidSuggestDate = false;            

            if ((ThrustDate != temp) && (DevelopDate != temp) && (ThrustDate < DevelopDate))
                ValidThrustDateAndLessSuggestDate = false;

            if ((ThrustDate != temp) && (SuggestDate != temp) && (ThrustDate < SuggestDate))
                ValidSuggestDateAndLessThrustDate = false;


            // All five captions are reset to the system Control colour in one chained assignment
            // before any is turned pink, so a caption whose checks now all pass loses an earlier
            // highlight.
            NorlafenLabel BeginUseDateCaption = (((Common.EditorBase)FireEditor).RECI.MyControls["BeginUseDate"] as RowEdit).FieldCaption;
            NorlafenLabel ThrustDateCaption = (((Common.EditorBase)FireEditor).RECI.MyControls["ThrustDate"] as RowEdit).FieldCaption;
            NorlafenLabel IntroduceDateCaption = (((Common.EditorBase)FireEditor).RECI.MyControls["IntroduceDate"] as RowEdit).FieldCaption;            
            ((Control)(((Common.EditorBase)FireEditor).RECI.MyControls["DevelopDate"] as RowEdit).FieldCaption).BackColor = ((Control)(((Common.EditorBase)FireEditor).RECI.MyControls["SuggestDate"] as RowEdit).FieldCaption).BackColor =
                ((Control)(IntroduceDateCaption)).BackColor = ((Control)(ThrustDateCaption)).BackColor = ((Control)(BeginUseDateCaption)).BackColor = Color.FromName("Control");

            // Each caption turns pink when any failed check involves its date. BeginUseDate takes
            // part in the four checks whose flags are listed here.
            if (!ValidBeginUseDate || !ValidIntroduceDateAndLessSuggestDate ||  !ValidDevelopDateAndLessSuggestDate || !ValidSuggestDate)
                ((Control)(((Common.EditorBase)FireEditor).RECI.MyControls["BeginUseDate"] as RowEdit).FieldCaption).BackColor = Color.LightPink;

            if (!ValidBeginUseDate || !ValidThrustDate || !ValidThrustDateAndLessSuggestDate || !ValidSuggestDateAndLessThrustDate)
                ((Control)(((Common.EditorBase)FireEditor).RECI.MyControls["ThrustDate"] as RowEdit).FieldCaption).BackColor = Color.LightPink;
            
            if (!ValidThrustDate || !ValidIntroduceDate || !ValidIntroduceDateAndLessSuggestDate)
                ((Control)(((Common.EditorBase)FireEditor).RECI.MyControls["IntroduceDate"] as RowEdit).FieldCaption).BackColor = Color.LightPink;

            if (!ValidIntroduceDate || !ValidDevelopDate || !ValidDevelopDateAndLessSuggestDate || !ValidThrustDateAndLessSuggestDate)
                ((Control)(((Common.EditorBase)FireEditor).RECI.MyControls["DevelopDate"] as RowEdit).FieldCaption).BackColor = Color.LightPink;

            if (!ValidDevelopDate || !ValidSuggestDate || !ValidSuggestDateAndLessThrustDate)
                ((Control)(((Common.EditorBase)FireEditor).RECI.MyControls["SuggestDate"] as RowEdit).FieldCaption).BackColor = Color.LightPink;

            


            // The same sequence repeats for each of the nine checks: add the message once when
            // failing, remove it when passing, then recompute SaveBtn and call Errors_Change. The
            // year message from table_23_2013_LogControl1 stays in the list and still counts.
            if ((!ValidBeginUseDate) && (!ErrorList.Contains(BeginUseDateMsg)))
                ErrorList.Add(BeginUseDateMsg);
            else if (ValidBeginUseDate) ErrorList.Remove(BeginUseDateMsg);
            SaveBtn.Enabled = (ErrorList.Count == 0);
            this.Errors_Change();


            if ((!ValidThrustDate) && (!ErrorList.Contains(ThrustDateMsg)))
                ErrorList.Add(ThrustDateMsg);
            else if (ValidThrustDate) ErrorList.Remove(ThrustDateMsg);
            SaveBtn.Enabled = (ErrorList.Count == 0);
            this.Errors_Change();


            if ((!ValidIntroduceDate) && (!ErrorList.Contains(IntroduceDateMsg)))
                ErrorList.Add(IntroduceDateMsg);
            else if (ValidIntroduceDate) ErrorList.Remove(IntroduceDateMsg);
            SaveBtn.Enabled = (ErrorList.Count == 0);
            this.Errors_Change();


            if ((!ValidDevelopDate) && (!ErrorList.Contains(DevelopDateMsg)))
                ErrorList.Add(DevelopDateMsg);
            else if (ValidDevelopDate) ErrorList.Remove(DevelopDateMsg);
            SaveBtn.Enabled = (ErrorList.Count == 0);
            this.Errors_Change();


            if ((!ValidIntroduceDateAndLessSuggestDate) && (!ErrorList.Contains(BeginUseDateMsg2)))
                ErrorList.Add(BeginUseDateMsg2);
            else if (ValidIntroduceDateAndLessSuggestDate) ErrorList.Remove(BeginUseDateMsg2);
            SaveBtn.Enabled = (ErrorList.Count == 0);
            this.Errors_Change();


            if ((!ValidDevelopDateAndLessSuggestDate) && (!ErrorList.Contains(BeginUseDateMsg3)))
                ErrorList.Add(BeginUseDateMsg3);
            else if (ValidDevelopDateAndLessSuggestDate) ErrorList.Remove(BeginUseDateMsg3);
            SaveBtn.Enabled = (ErrorList.Count == 0);
            this.Errors_Change();

            if ((!ValidSuggestDate) && (!ErrorList.Contains(BeginUseDateMsg4)))
                ErrorList.Add(BeginUseDateMsg4);
            else if (ValidSuggestDate) ErrorList.Remove(BeginUseDateMsg4);
            SaveBtn.Enabled = (ErrorList.Count == 0);
            this.Errors_Change();


            if ((!ValidThrustDateAndLessSuggestDate) && (!ErrorList.Contains(ThrustDateMsg3)))
                ErrorList.Add(ThrustDateMsg3);
            else if (ValidThrustDateAndLessSuggestDate) ErrorList.Remove(ThrustDateMsg3);
            SaveBtn.Enabled = (ErrorList.Count == 0);
            this.Errors_Change();

            if ((!ValidSuggestDateAndLessThrustDate) && (!ErrorList.Contains(ThrustDateMsg4)))
                ErrorList.Add(ThrustDateMsg4);
            else if (ValidSuggestDateAndLessThrustDate) ErrorList.Remove(ThrustDateMsg4);
            SaveBtn.Enabled = (ErrorList.Count == 0);
            // After the last step, SaveBtn reflects every check of this method together with the
            // year check.
            this.Errors_Change();

            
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
