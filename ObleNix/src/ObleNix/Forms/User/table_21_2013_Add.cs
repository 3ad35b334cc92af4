/*
 * Edits one report record through the inherited FireEditor, keyed by Year and TerId, with
 * SolutionType, UseCount and RestCount as the other fields. At construction, setup makes every
 * value nullable except Year and TerId, highlights those two captions and subscribes a year-range
 * check to every edit. Failing checks are kept in ErrorList, which gates SaveBtn. OnSave saves
 * only when Year and TerId are filled, sending an id and each control value to SaveAndClose.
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
	public class table_21_2013_Add : SellaBex_Add
    {
        /// <summary>
        /// Currently failing validation messages; SaveBtn is enabled only while this is empty.
        /// </summary>
        StringCollection ErrorList = new StringCollection();
        /// <summary>
        /// Designer
        /// </summary>
        private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Runs the setup directly after the base constructor; the handler uses neither sender nor
		/// the null arguments.
		/// </summary>
		public table_21_2013_Add(SimpleForm parentForm, CommonEnums.RowEditorState EditState) : base(parentForm, EditState)
        {

			FireEditor_OnEditorEndLoad(FireEditor, null);

        }

        /// <summary>
        /// The blanket settings come first: all values nullable and all captions in the form's
        /// ForeColor. Year and TerId are then made required and blue, so the order of these steps
        /// decides the result.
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


            // Any edit's value change reruns table_21_2013_LogControl1.
            foreach (var edit in Edits)
                edit.Value.OnValueChanged += this.table_21_2013_LogControl1;


        }
        protected override void OnSave()
        {

            if (table_21_2013_LogControl2())
            {
                //получаем наши значения ключей редактируемой таблицы
                var keyValues = new Hashtable();

                // A null or empty id means a new row and gets a new key from cGuid.Guid(); an
                // existing id is kept as a string.
                if (string.IsNullOrEmpty(Convert.ToString(((Common.EditorBase)FireEditor).RECI.MyVals.ByName("id").Value)))
                {
                    keyValues["id"] = cGuid.Guid();
                }
                else
                {
                    keyValues["id"] = ((Common.EditorBase)FireEditor).RECI.MyVals.ByName("id").Value.ToString();
                }
                // Values come from the RowEdit controls; empty controls contribute null.
                keyValues["Year"] = (((Common.EditorBase)FireEditor).RECI.MyControls["Year"] as RowEdit).GetValue();
                keyValues["TerId"] = (((Common.EditorBase)FireEditor).RECI.MyControls["TerId"] as RowEdit).GetValue();
                keyValues["SolutionType"] = (((Common.EditorBase)FireEditor).RECI.MyControls["SolutionType"] as RowEdit).GetValue();                
                keyValues["UseCount"] = (((Common.EditorBase)FireEditor).RECI.MyControls["UseCount"] as RowEdit).GetValue();
                keyValues["RestCount"] = (((Common.EditorBase)FireEditor).RECI.MyControls["RestCount"] as RowEdit).GetValue();


                SaveAndClose(keyValues);
            }
            else
            {
                
                MsgBox.Show(this, "При добавлении\\изменении информации возникла ошибка: " + "\"Не заполнены обязательные поля\"",
                    Interfaces.IMsgBox.MsgBoxType.Error, Interfaces.IMsgBox.MsgBoxBtns.OK);
            }
        }

        #region Область реализации событий элементов редактора.
        private void table_21_2013_LogControl1(object sender, System.EventArgs e)
        {
            // Only a change to Year triggers the range check; changes to other edits have no
            // effect here.
            if (Edits["Year"].HasChanged)
            {
                bool _year_val = false;
                // A null Year converts to 0 and fails.
                int year = Convert.ToInt32((((Common.EditorBase)FireEditor).RECI.MyControls["Year"] as RowEdit).GetValue());
                // Exclusive bounds: 1901 to 2078 pass, 1900 and 2079 fail.
                if (year > 1900 && year < 2079)
                    _year_val = true;


                Color _back = Color.FromName("Control");
                if (!_year_val) _back = Color.LightPink;

                ((Control)(((Common.EditorBase)FireEditor).RECI.MyControls["Year"] as RowEdit).FieldCaption).BackColor = _back;


                // The message is added once while the year is invalid and removed when it becomes
                // valid, so repeated changes never duplicate it.
                if ((!_year_val) && (!ErrorList.Contains(" значение года должно быть больше 1900 и меньше 2079")))
                    ErrorList.Add(" значение года должно быть больше 1900 и меньше 2079");
                else if (_year_val) ErrorList.Remove(" значение года должно быть больше 1900 и меньше 2079");


                // Since this is the only check writing ErrorList, SaveBtn is disabled exactly
                // while Year is out of range.
                SaveBtn.Enabled = ErrorList.Count == 0;

                Errors_Change();
            }
        }

        /// <summary>
        /// True only when both the Year and TerId controls return non-null; OnSave refuses to save
        /// otherwise.
        /// </summary>
        private bool table_21_2013_LogControl2()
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
