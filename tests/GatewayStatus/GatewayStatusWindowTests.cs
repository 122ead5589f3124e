/*
 * Exercises the status window end to end: each test starts a FakeGatewayService on a free loopback
 * port, opens a StatusWindow in its own domain pointed at that port, and drives controls through
 * window.Driver. It then checks both what the window shows and which requests reach the fake
 * service. Requests are matched by their first byte through service.Next, which drops other
 * requests on the way, so the checks follow the order the clicks produce. Waits poll through
 * WaitFor, because the window talks to the service on its own threads.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Tests.GatewayStatus
{
    // The status window (012) against a fake status listener of the gateway service, each job as the user starts it.
    public class GatewayStatusWindowTests
    {
        /// <summary>
        /// Polls the condition every 100 ms for up to 10 s and returns false on timeout rather than
        /// throwing, so the caller's Assert reports the failure.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            DateTime until = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                if (DateTime.Now > until) return false;
                Thread.Sleep(100);
            }
            return true;
        }

        [Fact]
        public void ShowsTheGatewayStatusReadFromTheService()
        {
            using (FakeGatewayService service = new FakeGatewayService(12345))
            using (StatusWindow window = new StatusWindow(service.Port, 1))
            {
                // The fake answers every type-0 request with one status message built from the ID,
                // 17, true and 3, so once the ID shows, the other labels are read without waiting.
                Assert.True(WaitFor(() => window.Driver.Text("lblGatewayID") == "12345"));
                Assert.Equal("Active", window.Driver.Text("lblStatus"));
                Assert.Equal("17", window.Driver.Text("lblChannel"));
                Assert.Equal("3", window.Driver.Text("lblDevices"));
            }
        }

        [Fact]
        public void ActionsSendTheirRequestsAndTheViewerShowsMessagesAndAcks()
        {
            using (FakeGatewayService service = new FakeGatewayService(12345))
            using (StatusWindow window = new StatusWindow(service.Port, 1))
            {
                // The clicks start only once this menu item is enabled; Next then expects request
                // types 1 to 4 in click order, each within its 8 s deadline.
                Assert.True(WaitFor(() => window.Driver.Enabled("reformNetworkToolStripMenuItem")));

                window.Driver.Click("btnSendMessages");
                Assert.NotNull(service.Next(1));
                window.Driver.Click("downloadNewSensorsToolStripMenuItem");
                Assert.NotNull(service.Next(2));
                window.Driver.Click("reformNetworkToolStripMenuItem");
                Assert.NotNull(service.Next(3));
                window.Driver.Click("resetDefaultConfigurationsToolStripMenuItem");
                Assert.NotNull(service.Next(4));

                // Opening the viewer shows lbMsgHistory and renames the menu item; the history
                // fills as answers arrive, so the test waits for the last ack (ResetDefaults)
                // before reading a snapshot.
                window.Driver.Click("messageViewerToolStripMenuItem");
                Assert.True(WaitFor(() => window.Driver.Visible("lbMsgHistory")));
                Assert.Equal("Hide Message Viewer", window.Driver.Text("messageViewerToolStripMenuItem"));
                Assert.True(WaitFor(() => window.Driver.MessageHistory().Any(m => m.Contains("Gateway received command ResetDefaults"))));
                string[] history = window.Driver.MessageHistory();
                // This is the fake's single data message on the connection: sensor 5555 with
                // payload AA BB CC.
                Assert.Contains(history, m => m.StartsWith("SensorID: 5555 ") && m.EndsWith("Data: AABBCC"));
                Assert.Contains("Gateway received command SendData", history);
            }
        }

        [Fact]
        public void ServerLocationIsCheckedWithTheServerAndSentToTheService()
        {
            // A one-shot loopback server on an OS-chosen port answers the window's server check;
            // its port becomes the window's DefaultServerPort.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            int serverPort = ((IPEndPoint)server.LocalEndpoint).Port;
            byte[] header = new byte[16];
            Thread answer = new Thread(() =>
            {
                using (TcpClient client = server.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    // Loops until all 16 header bytes arrive, since one Read may return fewer; the
                    // reply echoes the first four bytes, sets byte 8 and leaves the rest zero.
                    for (int read = 0; read < 16; ) read += stream.Read(header, read, 16 - read);
                    byte[] reply = new byte[18];
                    Array.Copy(header, 0, reply, 0, 4);  // gateway id
                    reply[8] = 2;                        // action
                    stream.Write(reply, 0, reply.Length);
                }
            }) { IsBackground = true };
            answer.Start();

            using (FakeGatewayService service = new FakeGatewayService(4242))
            using (StatusWindow window = new StatusWindow(service.Port, serverPort))
            {
                Assert.True(WaitFor(() => window.Driver.Enabled("configureServerLocationToolStripMenuItem")));
                window.Driver.Click("configureServerLocationToolStripMenuItem");
                // The port box is emptied, yet the request below must carry serverPort from
                // DefaultServerPort; "localhost" must arrive as 127.0.0.1.
                window.Driver.Dialog("ServerLocation", "btnSaveServerSettings", "txtServerAddress", "localhost", "txtServerPort", "");

                byte[] request = service.Next(100);
                Assert.NotNull(request);
                // The request is type 100, which the fake frames as 131 bytes: bytes 1–2 hold the
                // port as BitConverter reads a UInt16, and bytes 3–7 the four address bytes
                // followed by a zero.
                Assert.Equal(serverPort, BitConverter.ToUInt16(request, 1));
                Assert.Equal(new byte[] { 127, 0, 0, 1, 0 }, request.Skip(3).Take(5).ToArray());
                // The window must have passed on the gateway ID it got from the fake service
                // (4242) in the first four bytes of its header to the server.
                Assert.Equal(4242u, BitConverter.ToUInt32(header, 0));
            }
            server.Stop();
        }

        [Fact]
        public void HeartbeatMinutesAreSentToTheService()
        {
            using (FakeGatewayService service = new FakeGatewayService(12345))
            using (StatusWindow window = new StatusWindow(service.Port, 1))
            {
                Assert.True(WaitFor(() => window.Driver.Enabled("gatewayHeartbeatToolStripMenuItem")));
                window.Driver.Click("gatewayHeartbeatToolStripMenuItem");
                window.Driver.Dialog("GatewayHeartbeat", "btnSaveHeartbeat", "txtHeartbeat", "15");

                // The heartbeat request is three bytes: type 101, then 15 as a 16-bit value, low
                // byte first.
                Assert.Equal(new byte[] { 101, 15, 0 }, service.Next(101));
            }
        }

        [Fact]
        public void SelectingAnotherGatewayAddressConnectsToIt()
        {
            using (FakeGatewayService first = new FakeGatewayService(12345))
            using (FakeGatewayService second = new FakeGatewayService(777))
            using (StatusWindow window = new StatusWindow(first.Port, 1))
            {
                Assert.True(WaitFor(() => window.Driver.Text("lblGatewayID") == "12345"));
                // No fields have these names, so Driver.Click calls the form's handlers by name,
                // with the window as sender and null event args.
                window.Driver.Click("label5_DoubleClick");
                window.Driver.Click("lnkSelectGateway_LinkClicked");
                string[] shown = window.Driver.Dialog("GatewayLocation", "btnSaveGatewaySettings",
                    "txtGatewayAddress", "localhost", "txtGatewayPort", second.Port.ToString());

                // Dialog returns the boxes' texts from before they were overwritten: the address
                // and port the window was using.
                Assert.Equal(new[] { "127.0.0.1", first.Port.ToString() }, shown);
                Assert.True(WaitFor(() => window.Driver.Text("lblGatewayID") == "777"));
                Assert.Equal("localhost:" + second.Port, window.Driver.Text("lblGatewayAddress"));
                // The chosen port must also be written back into the window's own copy of
                // App.config.
                Assert.Contains("value=\"" + second.Port + "\"", File.ReadAllText(window.ConfigFile));
            }
        }
    }
}
