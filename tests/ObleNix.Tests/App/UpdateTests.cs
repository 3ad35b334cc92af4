using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ObleNix.Forms.User;
using Xunit;

namespace ObleNix.Tests.App
{
    public class UpdateTests
    {
        [Fact]
        public void ANewerVersionAtTheUpdateSourceIsOfferedAtStart()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var http = new HttpListener())
            {
                http.Prefixes.Add("http://127.0.0.1:" + port + "/ObleNix/");
                http.Start();
                Task.Run(() =>
                {
                    HttpListenerContext request = http.GetContext();
                    byte[] version = Encoding.UTF8.GetBytes("99.0.0.0\n");
                    request.Response.OutputStream.Write(version, 0, version.Length);
                    request.Response.Close();
                });
                // the check answers on the UI thread, as under Application.Run; the offer is modal
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                string offer = null;
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    UpdateForm form = Application.OpenForms.OfType<UpdateForm>().FirstOrDefault();
                    if (form != null && form.Visible)
                    {
                        timer.Stop();
                        offer = string.Join(" ", form.Controls.OfType<Label>().Select(l => l.Text));
                        ((Button)form.CancelButton).PerformClick();
                    }
                };
                timer.Start();
                using (AppEnvironment.Start(updateSource: "http://127.0.0.1:" + port + "/ObleNix/version"))
                {
                    for (DateTime end = DateTime.Now.AddSeconds(30); offer == null && DateTime.Now < end; Thread.Sleep(20))
                        Application.DoEvents();
                    timer.Dispose();
                    Assert.NotNull(offer);
                    Assert.Contains("99.0.0.0", offer);
                }
            }
        }
    }
}
