using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ObleNix.Tests.CommonServices
{
    /// <summary>
    /// Answers the program's modal windows while a test waits: file dialogs get the next queued
    /// file name, message boxes (the program's and Mono's) are read and confirmed.
    /// </summary>
    public sealed class DialogDriver : IDisposable
    {
        readonly Queue<string> _files = new Queue<string>();
        readonly Timer _timer = new Timer { Interval = 100 };
        public readonly List<string> Messages = new List<string>();

        public DialogDriver(params string[] files)
        {
            foreach (string f in files)
                _files.Enqueue(f);
            _timer.Tick += Tick;
            _timer.Start();
        }

        void Tick(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (form is Common.MsgBox.MsgBox)
                {
                    Messages.Add(PluginTests.Find<Label>(form).First().Text);
                    ((Button)form.AcceptButton).PerformClick();
                }
                else if (form.GetType().FullName == "System.Windows.Forms.MessageBox+MessageBoxForm")
                {
                    // Mono's MessageBox draws its text itself
                    Messages.Add((string)form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form));
                    form.Close();
                }
                else if (form.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm" && _files.Count > 0)
                {
                    // Mono's file dialog: the editable name box and the Save / Open button.
                    PluginTests.Find<ComboBox>(form).First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = _files.Dequeue();
                    PluginTests.Find<Button>(form).First(b => b.Text == "Save" || b.Text == "Open" || b.Text == "&Save" || b.Text == "&Open").PerformClick();
                }
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
