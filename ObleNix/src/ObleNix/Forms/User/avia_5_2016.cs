/*
 * Editor form on SellaBex_Add with no required fields: the constructor makes every value nullable
 * and gives every caption the form's own color, and since OnSave is not overridden, saving is left
 * to the base form.
 */
using System.Windows.Forms;
using Common.Forms;

namespace ObleNix.Forms.User
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class avia_5_2016 : SellaBex_Add
    {
        private System.ComponentModel.IContainer components = null;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        public avia_5_2016(SimpleForm SellaBex, Interfaces.CommonEnums.RowEditorState EditState)
            : base(SellaBex, EditState) 
        { 
            // With every value nullable, this class marks no field as required.
            for (int i = 0; i < FireEditor.RECI.MyVals.Count; i++)
            {
                FireEditor.RECI.MyVals.ByIndex(i).IsNullable = true;
            }
            // Resets caption colors to the form's ForeColor, so no caption stands out as required.
            foreach (var item in FireEditor.RECI.ControlCollect)
            {
                item.FieldCaption.ForeColor = this.ForeColor;
            }
        }

        /// <summary>
        /// Disposes components only when disposing is true and the container exists, then hands
        /// over to the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "avia_5_2016";
        }
        #endregion
    }
}
