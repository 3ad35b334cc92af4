/*
 * Edits one table_1 row on a form built on SellaBex_Add. The constructor runs the setup handler
 * directly, then writes read-only labels for the current and previous year into the cur and prev
 * fields. Setup makes every value nullable except nYear, ter and nKat, colors those three captions
 * blue and attaches the year check to nYear. The year check keeps its message in ErrorList and
 * enables the save button only while that list is empty. OnSave requires nYear and ter, gathers
 * the field values into a Hashtable keyed by column name and hands it to SaveAndClose, or shows an
 * error box instead.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using Interfaces;
using Common;
using IMsgBox = Interfaces.IMsgBox;
using MsgBox = Common.MsgBox;

namespace ObleNix.Forms.User
{
    /// <summary>
    /// Summary description for table_1_Add.
    /// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
	public class table_1_Add : SellaBex_Add
	{
		private System.ComponentModel.IContainer components;
		// коллекция ошибок
		StringCollection ErrorList = new StringCollection();

		/// <summary>
        /// пожалуйста не назывы редактируемые поля одним и тем же именем, как и учетку, и группу, и компанию
        /// и другие таблицы, если они не имеют одинаковой структуры, а у вас одинаковая структура у одной из таблиц.
        /// Хороший выбор имени редактируемого поля - НE ИСПОЛЬЗОВАННОЕ в любой другой таблице имя, тогда сложнее будет запутаться. УДАЧИ
        /// </summary>
        /// <param name="table_1"></param>
        /// <param name="EditState"></param>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		public table_1_Add(table_1 table_1, Interfaces.CommonEnums.RowEditorState EditState)
			: base(table_1, EditState)
		{
			SetDisableLogicConrol();
			// Runs the setup handler once by direct call instead of through an event; the handler
			// never reads its arguments, so FireEditor and null only fill the signature.
			FireEditor_OnEditorEndLoad(FireEditor, null);
			//позволяет поставить текущий год
			int CurYearDif = Sets.SystemSet.CurrentYear;
			
            // Each label is written only when the control under that key is a RowEdit. With a
            // current year of N, cur shows на 01.06.N and prev shows на 01.06.(N-1), and both are
            // then made read-only so the user cannot change them.
            if (FireEditor.RECI.MyControls["cur"] is RowEdit)
            {
                (FireEditor.RECI.MyControls["cur"] as RowEdit).SetValue("на 01.06." + CurYearDif.ToString());
                (FireEditor.RECI.MyControls["cur"] as RowEdit).ReadOnly = true;
            }
            if (FireEditor.RECI.MyControls["prev"] is RowEdit)
            {
                (FireEditor.RECI.MyControls["prev"] as RowEdit).SetValue("на 01.06." + (CurYearDif - 1).ToString());
                (FireEditor.RECI.MyControls["prev"] as RowEdit).ReadOnly = true;
            }
		}
         #region ----GLOBAL_LOGIC----

        /// <summary>
        /// Besides setting nullability and caption colors, this hooks table_1_LogControl2 to the
        /// OnValueChanged event of nYear as its last step, so the year range is checked every time
        /// that value changes.
        /// </summary>
        private void FireEditor_OnEditorEndLoad(object sender, EventArgs e)
        {
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
            {
                // Все параметры переведем в nullable
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            }


            // Resets every caption to the form's own fore color, so only the three captions
            // colored below stand out in blue.
            for (int i = 0; i < FireEditor.RECI.ControlCollect.Count; i++)
            {
                (FireEditor.RECI.ControlCollect[i].FieldCaption as Control).ForeColor = this.ForeColor;
            }
            // Must come after the loop above, which makes every value nullable; running these
            // three lines first would let the loop undo them.
            FireEditor.RECI.MyVals.ByName("nYear").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("ter").IsNullable = false;
            FireEditor.RECI.MyVals.ByName("nKat").IsNullable = false;

            (FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["ter"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;
            (FireEditor.RECI.MyControls["nKat"] as RowEdit).FieldCaption.ForeColor = System.Drawing.Color.Blue;


            (FireEditor.RECI.MyControls["nYear"] as RowEdit).OnValueChanged += new System.EventHandler(this.table_1_LogControl2);
        }
        protected override void OnSave()
        {
            // Only nYear and ter are checked here; when either is null the row is not saved and
            // the error box below is shown instead.
            if (table_1_LogControl13())
            {
                Hashtable htPars = new Hashtable();
                // Convert.ToString turns a null or DBNull id into an empty string, so a new row
                // gets a fresh value from DataBaseSQLite.cGuid.Guid() while an existing row keeps
                // its id as a string.
                if (string.IsNullOrEmpty(Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
                {
                    htPars["id"] = DataBaseSQLite.cGuid.Guid();
                }
                else
                {
                    htPars["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                }
                // The Hashtable keys repeat the control names, and each value is whatever that
                // RowEdit returns from GetValue.
                htPars["nYear"] = (FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue();         
                htPars["ter"] = (FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue();
                htPars["nKat"] = (FireEditor.RECI.MyControls["nKat"] as RowEdit).GetValue();
                htPars["nThisPlan"] = (FireEditor.RECI.MyControls["nThisPlan"] as RowEdit).GetValue();
                htPars["nThis"] = (FireEditor.RECI.MyControls["nThis"] as RowEdit).GetValue();
                htPars["nLastPlan"] = (FireEditor.RECI.MyControls["nLastPlan"] as RowEdit).GetValue();
                htPars["nLast"] = (FireEditor.RECI.MyControls["nLast"] as RowEdit).GetValue();
                SaveAndClose(htPars);
            }
            else
            {                
                string message = "При добавлении\\изменении информации возникла ошибка: \"Не заполнены обязательные поля\"";
                MsgBox.MsgBox.Show(this, message, IMsgBox.MsgBoxType.Error, IMsgBox.MsgBoxBtns.Ok);
            }
        }

        private void table_1_LogControl2(object sender, EventArgs e)
        {
            // Acts only when nYear reports a change, so raising the event without a real change
            // leaves the error state as it was.
            if ((FireEditor.RECI.MyControls["nYear"] as RowEdit).HasChanged)
            {
                int i = 0;
                bool bOrder = false;
                i = Convert.ToInt32((FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue());
                // Both bounds are exclusive: 1901 through 2078 pass, while 1900 or 2079 turn the
                // caption light pink and add the message.
                if (i > 1900 && i < 2079)
                {
                    bOrder = true;
                }
                Color clrLabel = (bOrder) ? Color.FromName("Control") : Color.LightPink;
                (FireEditor.RECI.MyControls["nYear"] as RowEdit).FieldCaption.BackColor = clrLabel;

                string strMessageErrors1 = " значение года должно быть больше 1900 и меньше 2079";
                // Contains keeps the message from being added twice when several bad years are
                // typed in a row; a valid year removes it, and Remove does nothing if it was never
                // added.
                if ((!bOrder) && (!ErrorList.Contains(strMessageErrors1)))
                {
                    ErrorList.Add(strMessageErrors1);
                }
                else if (bOrder)
                {
                    ErrorList.Remove(strMessageErrors1);
                }
                // The save button follows the list, enabled only when no message remains in
                // ErrorList.
                SaveBtn.Enabled = (ErrorList.Count == 0);
                Errors_Change();
            }
        }

        /// <summary>
        /// Returns false when nYear or ter has no value; nKat and the numeric fields are not
        /// checked here.
        /// </summary>
        private bool table_1_LogControl13()
        {
            bool bOk = true;
            if (((FireEditor.RECI.MyControls["nYear"] as RowEdit).GetValue() == null) ||
                ((FireEditor.RECI.MyControls["ter"] as RowEdit).GetValue() == null))
                bOk = false;

            return bOk;
        }
        #endregion ---GLOBAL_LOGIC---

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes the container only on an explicit dispose, then always lets the base form
			// release its own resources.
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion
	}
}
