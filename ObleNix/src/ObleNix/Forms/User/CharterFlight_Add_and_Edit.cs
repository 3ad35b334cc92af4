/*
 * Charter flight editor built on SellaBex_Add that marks ten listed fields as required and saves
 * exactly those fields plus the row id. The constructor sets up the editor's captions once after
 * the base constructor runs. OnSave checks that every required field has a value before handing
 * the Hashtable to SaveAndClose.
 */
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Common;
using Common.MsgBox;
using DataBaseSQLite;
using Interfaces;

namespace ObleNix.Forms.User
{
    public partial class CharterFlight : SellaBex_Add
    {
        #region Конструкторы

      public CharterFlight(Common.Forms.SimpleForm parentForm, CommonEnums.RowEditorState EditState)
           : base(parentForm, EditState)
        {
            // Called directly. _requiredFields is set by a field initializer, so it is already
            // filled when this runs.
            FireEditor_OnEditorEndLoad(this.FireEditor, null);
           
           
        }
        #endregion

      /// <summary>
      /// Заполненный редактор
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void FireEditor_OnEditorEndLoad(object sender, System.EventArgs e)
      {
          // Every value is made nullable first, and the loop below then makes only the required
          // ones non-nullable; reversing the order would undo the required marks.
          for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
              FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
        
          foreach (RowEdit rowedit in FireEditor.RECI.ControlCollect)
              rowedit.FieldCaption.ForeColor = this.ForeColor;

          foreach (var field in _requiredFields)
          {
              FireEditor.RECI.MyVals.ByName(field).IsNullable = false;
              if (FireEditor.RECI.MyControls[field] is RowEdit rel)
              {
                  rel.FieldCaption.ForeColor = System.Drawing.Color.Blue;
              }
          }
          
      }

      private readonly string[] _requiredFields = {
          "Year","TerId","FlightDate","Route","TeamInfo", "ChartererName",
          "CompanyName","MarkaId","FlightTimeHours","Cost"
      };

        protected override void OnSave()
        {
            if (CharterFlightLogicControlOther())
            {
                Hashtable ht = new Hashtable();
                
                // An empty id means a new row and gets a fresh key; otherwise the existing row is
                // overwritten.
                if (string.IsNullOrEmpty(System.Convert.ToString(FireEditor.RECI.MyVals.ByName("id").Value)))
                {
                    ht["id"] = cGuid.Guid();
                }
                else
                {
                    ht["id"] = FireEditor.RECI.MyVals.ByName("id").Value.ToString();
                }
                
                // Only the required fields are copied, so any other editor field is not passed to
                // SaveAndClose.
                foreach (var field in _requiredFields)
                    ht[field] = (FireEditor.RECI.MyControls[field] as RowEdit).GetValue();

                SaveAndClose(ht);
            }
            else
            {
                MsgBox.Show(this,
                    "При добавлении\\изменении информации возникла ошибка: \"Не заполнены обязательные поля\"",
                    Interfaces.IMsgBox.MsgBoxType.Error, Interfaces.IMsgBox.MsgBoxBtns.OK);
            }
        }

        private bool CharterFlightLogicControlOther()
        {
            // True only when every required field holds a non-null value; All stops at the first
            // empty one.
            return _requiredFields.All(field => (FireEditor.RECI.MyControls[field] as RowEdit).GetValue() != null);
        }
    }
}
