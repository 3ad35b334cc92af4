/*
 * Extends MaskedTextBox so that a typed space is swallowed and the caret moves one position
 * forward instead.
 */
using System.Windows.Forms;

namespace Common.Editor.RCtrls.EditSubControls
{
    public class AdvMaskedTextBox : System.Windows.Forms.MaskedTextBox
    {
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (e.KeyChar == ' ')
            {
                e.Handled = true;
                SelectionStart += 1;
            }
            else
            {
                base.OnKeyPress(e);
            }
        }
    }
}
