/*
 * Shows a modal, fixed-size dialog with one text field and OK and Cancel buttons. It returns the
 * typed text when OK is pressed, and null when the user cancels or closes the window. The
 * parameterless overload starts with an empty field.
 */
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Окно ввода строки
    /// </summary>
    public static class InputBox
    {
        public static string Show()
        {
            return Show(string.Empty);
        }

        /// <summary>
        /// Введенная строка или null, если ввод отменен
        /// </summary>
        public static string Show(string DefaultValue)
        {
            using (Form form = new Form())
            {
                form.Text = "Ввод";
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.ClientSize = new System.Drawing.Size(300, 70);

                TextBox txt = new TextBox();
                txt.Name = "txtValue";
                txt.Text = DefaultValue;
                txt.SetBounds(10, 10, 280, 20);
                Button ok = new Button();
                ok.Text = "ОК";
                // Each button has a DialogResult, so a click closes the modal form and sets
                // ShowDialog's return value without any click handler.
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(130, 40, 75, 23);
                Button cancel = new Button();
                cancel.Text = "Отмена";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.SetBounds(215, 40, 75, 23);

                form.Controls.AddRange(new Control[] { txt, ok, cancel });
                // Enter triggers OK and Esc triggers Cancel, even while the caret is in the text
                // field.
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                // The text is read while the form still exists, before the using block disposes
                // it.
                return form.ShowDialog() == DialogResult.OK ? txt.Text : null;
            }
        }
    }
}
