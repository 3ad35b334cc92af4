/*
 * Starts the application on an empty setup and checks that it asks for the affiliation in a modal
 * window and keeps the accepted value both in SystemSet.Prinad and in the ini file. The test
 * cannot press OK itself while the window blocks Start, so a WinForms timer presses it.
 */
using System.Linq;
using System.Windows.Forms;
using Common;
using Sets;
using Xunit;

namespace ObleNix.Tests.App
{
    public class AffiliationTests
    {
        [Fact]
        public void FirstStartAsksForTheAffiliationAndKeepsIt()
        {
            // The affiliation window is modal: OK is pressed as soon as it shows.
            var timer = new Timer { Interval = 200 };
            // A WinForms timer ticks on the UI thread, so the modal window's own message loop runs
            // this handler while Start waits for the window to close.
            timer.Tick += (s, e) =>
            {
                var frm = Application.OpenForms.OfType<InitA_frm>().FirstOrDefault();
                if (frm != null && frm.Visible)
                {
                    // Stopping first keeps a later tick from looking for the form again and
                    // pressing OK a second time.
                    timer.Stop();
                    ((Button)frm.Controls.Find("OKBtn", true)[0]).PerformClick();
                }
            };
            timer.Start();
            using (AppEnvironment.Start(""))
            {
                // The timer is disposed as soon as Start returns, so it stops ticking before the
                // assertions and before any later test opens its own windows.
                timer.Dispose();
                Assert.Equal("010000", SystemSet.Prinad);
                Assert.Equal("010000", MyIni.ReadIniVal("Prinad"));
            }
        }
    }
}
