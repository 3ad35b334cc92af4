// Stand-in for ObleNix's update server, written from its callers (Download/Updater and
// Forms/User/UpdateForm): at the address of ini.xml's app/UpdateSource/Uri it answers with the
// file version of the update package it serves, and with the package itself when the request
// asks "?function=download".
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UpdateServer
{
    public sealed class UpdateServer : IDisposable
    {
        private readonly string package;
        private readonly HttpListener listener = new HttpListener();

        /// <param name="package">The update package (an executable with its file version).</param>
        /// <param name="uri">The version address, e.g. http://127.0.0.1:8085/ObleNix/version.</param>
        public UpdateServer(string package, string uri)
        {
            this.package = package;
            listener.Prefixes.Add(uri.Substring(0, uri.LastIndexOf('/') + 1));
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                byte[] answer = context.Request.QueryString["function"] == "download"
                    ? File.ReadAllBytes(package)
                    : Encoding.UTF8.GetBytes(FileVersionInfo.GetVersionInfo(package).FileVersion + "\n");
                context.Response.ContentLength64 = answer.Length;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>
        /// mono UpdateServer.exe package.exe [uri]; uri by default http://127.0.0.1:8085/ObleNix/version.
        /// Serves until the process is ended.
        /// </summary>
        public static void Main(string[] args)
        {
            using (var server = new UpdateServer(args[0], args.Length > 1 ? args[1] : "http://127.0.0.1:8085/ObleNix/version"))
            {
                server.Start();
                Console.WriteLine("Update server is listening");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
