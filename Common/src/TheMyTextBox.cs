/*
 * A TextBox in which Enter in multiline mode moves focus to the next control on the enclosing Form
 * instead of inserting a line break. Other keys are handled normally.
 */
using System.Windows.Forms;


namespace Common
{
    public class TheMyTextBox : System.Windows.Forms.TextBox
    {
        public TheMyTextBox()
        {
            
        }
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                if (this.Multiline)
                {
                    RowEdit re = new RowEdit();                    
                    Control pf = this.Parent;
                    // The loop needs the box to sit inside a Form.
                    while (!(pf is Form))
                    {
                        pf = pf.Parent;
                    }
                    pf.SelectNextControl(this, true, true, true, true);
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
