using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ObleNix.Forms.User;
using ObleNix.Tests.CommonServices;
using Xunit;

namespace ObleNix.Tests.App
{
    public class UpdateTests
    {
        /// <summary>
        /// A newer build (a library, which ends at once when started) and a free update-source
        /// address on this machine to serve it at.
        /// </summary>
        internal static string NewerBuild(out string uri)
        {
            // Port 0 makes the system pick a free loopback port. The listener is stopped at once
            // so the update server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            uri = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/ObleNix/version";
            probe.Stop();
            // The compiled library carries only a file version attribute. It is written as the
            // program's executable name inside a fresh temporary folder.
            return ServicesEnvironment.Compile("[assembly: System.Reflection.AssemblyFileVersion(\"99.0.0.0\")]",
                Path.Combine(Path.GetTempPath(), "ObleNix-" + Guid.NewGuid().ToString("N"), "ObleNix.exe"));
        }

        [Fact]
        public void ANewerVersionAtTheUpdateSourceIsOfferedAtStartAndTheSameOneIsNot()
        {
            string newer = NewerBuild(out string uri);
            // the check answers on the UI thread, as under Application.Run; the offer is modal
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            string offer = null;
            // The timer ticks only while messages are pumped, either by Pump or by a modal
            // dialog's own loop. That lets it close the offer even while the offer blocks.
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                UpdateForm form = Application.OpenForms.OfType<UpdateForm>().FirstOrDefault();
                if (form != null && form.Visible)
                {
                    offer = string.Join(" ", form.Controls.OfType<Label>().Select(l => l.Text));
                    ((Button)form.CancelButton).PerformClick();
                }
            };
            timer.Start();
            using (var server = new UpdateServer.UpdateServer(newer, uri))
            {
                server.Start();
                using (AppEnvironment.Start(updateSource: uri))
                {
                    // Pump waits up to 10 s for the timer to have seen and cancelled the offer.
                    Assert.True(NetCoreTests.Pump(() => offer != null));
                    Assert.Contains("99.0.0.0", offer);
                }
            }
            // The flag is cleared so the second phase can prove that no offer appears.
            offer = null;
            using (var server = new UpdateServer.UpdateServer(Path.Combine(TestDatabase.Bin, "ObleNix.exe"), uri))
            {
                server.Start();
                using (main_frm frm = AppEnvironment.Start(updateSource: uri))
                using (var driver = new DialogDriver())
                {
                    // the check at start is over before the menu's check uses the same client
                    object updater = typeof(main_frm).GetField("updater", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm);
                    // A WebClient runs only one operation at a time and throws when started while
                    // busy. The test therefore waits for IsBusy to turn false before using the
                    // menu.
                    var client = (WebClient)updater.GetType().GetField("wc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(updater);
                    Assert.True(NetCoreTests.Pump(() => !client.IsBusy));
                    ((ToolStripMenuItem)frm.MainMenuStrip.Items["serviceMenu"]).DropDownItems["updateMenu"].PerformClick();
                    Assert.True(NetCoreTests.Pump(() => driver.Messages.Any()));
                    Assert.Equal("Обновление не требуется", driver.Messages[0]);
                    Assert.Null(offer);
                }
            }
            timer.Dispose();
        }
    }
}
