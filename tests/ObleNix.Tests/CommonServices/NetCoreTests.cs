/*
 * Starts a NetCore server and client on a free loopback port, both given the same form. A context
 * named "TS" is registered on each side. Its callbacks add incoming data to lists that are locked,
 * because data arrives on other threads. The test checks registration, data in both directions and
 * the ping echo, each by polling with Pump. Pump is also used by the other test classes to wait
 * for background work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Common.Net;
using Xunit;

namespace ObleNix.Tests.CommonServices
{
    public class NetCoreTests
    {
        /// <summary>
        /// Port 0 lets the system pick a free port. The listener is stopped right away so the
        /// server can bind that port.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void ServerAndClientOnLoopbackRegisterPingAndExchangeData()
        {
            ServicesEnvironment.Create("ini", ServicesEnvironment.Ini);
            using (var form = new Form())
            {
                // The form's window handle is created before the NetCore instances receive the
                // form.
                form.CreateControl();
                int port = FreePort();
                var server = new NetCore(form) { WorkingType = NetCoreWorkingTypeEnum.AsServer, LocalHost = "127.0.0.1", LocalPort = port };
                var client = new NetCore(form) { WorkingType = NetCoreWorkingTypeEnum.AsClient, RemoteHost = "127.0.0.1", RemotePort = port };
                try
                {
                    var toServer = new List<byte[]>();
                    var toClient = new List<byte[]>();
                    var echoes = new List<byte[]>();
                    // The server context is registered before Start, so the first client
                    // registration already finds it.
                    ServerContext serverContext = server.RegisterMeAsServerContext("TS", (data, point) => { lock (toServer) toServer.Add(data); });
                    Assert.True(server.Start());
                    Assert.True(server.Active);

                    Assert.True(client.Start());
                    // WaitForConnection must be true before the client contexts are registered.
                    Assert.True(client.WaitForConnection());
                    ClientContext clientContext = client.RegisterMeAsClientContext("TS", (data, point) => { lock (toClient) toClient.Add(data); });
                    // The system-sign context receives the server's replies to the client's pings.
                    client.RegisterMeAsClientContext(NetCore.CONST_SYSTEM_SIGN, (data, point) => { lock (echoes) echoes.Add(data); });

                    // Register reaches the server: its context gets the client.
                    Assert.True(Pump(() => serverContext.ServerClients.Count == 1));

                    Assert.True(clientContext.SendData(new byte[] { 10, 20, 30 }));
                    Assert.True(Pump(() => { lock (toServer) return toServer.Any(d => d.SequenceEqual(new byte[] { 10, 20, 30 })); }));

                    serverContext.SendData(new byte[] { 7, 8 });
                    Assert.True(Pump(() => { lock (toClient) return toClient.Any(d => d.SequenceEqual(new byte[] { 7, 8 })); }));

                    // The client's timer pings every second and the server answers 1,2,3,4.
                    Assert.True(Pump(() => { lock (echoes) return echoes.Any(d => d.SequenceEqual(new byte[] { 1, 2, 3, 4 })); }));
                }
                finally
                {
                    // The client is disposed before the server, and in finally, so a failed
                    // assertion does not leave the port bound.
                    client.Dispose();
                    server.Dispose();
                }
            }
        }

        /// <summary>Processes window messages until the condition holds or 10 s pass.</summary>
        internal static bool Pump(Func<bool> condition)
        {
            // Checks the condition, pumps pending messages and sleeps 20 ms, repeating until the
            // 10 s deadline, which allows at most about 500 rounds. The condition is checked once
            // more after the deadline, so a state reached during the last sleep still counts.
            DateTime until = DateTime.Now.AddSeconds(10);
            while (DateTime.Now < until)
            {
                if (condition())
                    return true;
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return condition();
        }
    }
}
