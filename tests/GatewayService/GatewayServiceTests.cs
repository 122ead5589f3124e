/*
 * Runs one gateway service end to end for the whole test class. The RunningGateway fixture starts
 * the radio simulator and the GatewayServer, gives the service the radio's port through
 * USBRADIO_PORT, and starts it inside a ServiceDomain. Before each test, the constructor waits
 * until the service is Active with every sensor listed. The tests then drive the radio or the
 * server and use WaitFor to poll for radio frames, server requests or settings. StatusReader talks
 * to the service's status port, sending a request and reading packets until the wanted answer type
 * arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GatewaySimulator;
using ServerStandIn;
using WirelessSensorGatewayAPI;
using Xunit;

namespace Tests.GatewayService
{
    // One gateway service, started as the service host starts it, against the gateway simulator and the server stand-in.
    public sealed class RunningGateway : IDisposable
    {
        /// <summary>
        /// The simulator reports this gateway id and the server hands out these sensors; the tests
        /// compare the service's state against both.
        /// </summary>
        public const uint GatewayId = 700321;
        public static readonly uint[] Sensors = { 5001, 5002, 5003 };
        public readonly Simulator Radio = new Simulator();
        public readonly GatewayServer Server = new GatewayServer();
        /// <summary>
        /// Picked before the service starts, since the service is given this port for its status
        /// listener.
        /// </summary>
        public readonly int StatusPort = FreePort();
        public readonly ServiceDomain Domain;
        /// <summary>
        /// Saved so Dispose can restore the variable for anything else run in the same process.
        /// </summary>
        private readonly string _OldRadioPort = Environment.GetEnvironmentVariable("USBRADIO_PORT");

        public RunningGateway()
        {
            // Port 0 lets each side pick a free port, read back through its Port property; 15 is
            // the channel the status test later expects back.
            Radio.Start(0, GatewayId, 15);
            Server.Start(0, Sensors);
            // Set before Domain starts the service, so the service sees the simulator's port.
            Environment.SetEnvironmentVariable("USBRADIO_PORT", Radio.Port.ToString());
            Domain = new ServiceDomain(Server.Port, StatusPort);
            Domain.Service.Start();
        }

        public void Dispose()
        {
            // Stops the service before the radio and server it talks to, then restores the
            // environment variable.
            Domain.Dispose();
            Radio.Stop();
            Server.Stop();
            Environment.SetEnvironmentVariable("USBRADIO_PORT", _OldRadioPort);
        }

        private static int FreePort()
        {
            // Binding to port 0 makes the system choose an unused loopback port, which is read and
            // then released for the service to use.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Polls every 50 ms until the condition holds or the time runs out. The condition is
        /// checked before the clock, so it gets at least one try even with 0 ms. With the default
        /// 10000 ms, a condition that never holds returns false after about ten seconds.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        // frames the service sent to the radio with this command for this sensor
        public IEnumerable<byte[]> RadioFrames(byte command, uint sensor)
        {
            // Byte 3 of a frame is taken as the command and bytes 4 to 7 as the sensor id, read
            // with BitConverter.
            return Radio.ReceivedFrames.Where(f => f[3] == command && BitConverter.ToUInt32(f, 4) == sensor);
        }
    }

    [Collection("USBRadio")]
    public class GatewayServiceTests : IClassFixture<RunningGateway>
    {
        private readonly RunningGateway _Gateway;
        private ServiceDriver Service { get { return _Gateway.Domain.Service; } }

        public GatewayServiceTests(RunningGateway gateway)
        {
            _Gateway = gateway;
            // xUnit builds a new class instance per test, so this wait runs before every test;
            // once the shared fixture is up it ends at once.
            Assert.True(RunningGateway.WaitFor(() => Service.Status == "Active" && Service.SensorIDList.Length == RunningGateway.Sensors.Length),
                "the gateway did not become active with its sensors: " + Service.Status);
        }

        [Fact]
        public void AttachesTheGatewaySetsItActiveAndSendsItsVersion()
        {
            Assert.Equal(RunningGateway.GatewayId, Service.GatewayID);
            Assert.Equal(1, _Gateway.Radio.Mode);
            Assert.Contains(_Gateway.Radio.ReceivedFrames, f => f[3] == 0x21 && f[4] == 1);
            var version = typeof(global::GatewayService.WirelessSensorGateway).Assembly.GetName().Version;
            Assert.Contains(_Gateway.Server.Requests, r => r.Command == 11 && r.GatewayID == RunningGateway.GatewayId);
            // The version the server received must equal the service assembly's four-part version,
            // joined with dots.
            Assert.Equal(string.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision), _Gateway.Server.GatewayVersion);
        }

        [Fact]
        public void DownloadsTheSensorListAndRegistersEachSensorOnTheRadio()
        {
            Assert.True(RunningGateway.WaitFor(() => RunningGateway.Sensors.All(s => _Gateway.RadioFrames(0x22, s).Any())));
            // The service lists sensor ids as long, so the uint ids are widened before comparing
            // them in order.
            Assert.Equal(RunningGateway.Sensors.Select(s => (long)s), Service.SensorIDList);
            // its first request carries the device count, network id and the radio's channel (15), a byte each
            Assert.Contains(_Gateway.Server.Requests, r => r.Command == 2 && r.GatewayID == RunningGateway.GatewayId && r.Payload.Length == 3 && r.Payload[2] == 15);
        }

        [Fact]
        public void StoresSensorDataAndForwardsItOnTheHeartbeatThenRemovesIt()
        {
            byte[] data = { 0x11, 0x22, 0x33 };
            Assert.True(_Gateway.Radio.SendData(5002, data));

            // the heartbeat (every 3 s here) sends what the local database holds
            Assert.True(RunningGateway.WaitFor(() => _Gateway.Server.DataMessages.Any(m => m.SensorID == 5002 && m.Data.SequenceEqual(data))));
            var forwarded = _Gateway.Server.DataMessages.First(m => m.SensorID == 5002);
            // The forwarded date must be within a minute of UtcNow, so a local-time date off by an
            // hour or more fails.
            Assert.True(Math.Abs((forwarded.Date - DateTime.UtcNow).TotalMinutes) < 1);
            // After forwarding, the stored 0x55 frame for sensor 5002 must leave the service's
            // local store within 3 s.
            Assert.True(RunningGateway.WaitFor(() => !Service.StoredFrames().Any(f => f[3] == 0x55 && BitConverter.ToUInt32(f, 4) == 5002), 3000));
        }

        [Fact]
        public void PassesTheServersDownMessagesToTheRadio()
        {
            byte[] appCommand = { 0x74, 0, 0, 0, 0, 0x07 };
            // Writes the sensor id into bytes 1 to 4, between command byte 0x74 and the last byte
            // 0x07; that last byte is checked later at radio frame offset 8.
            Array.Copy(BitConverter.GetBytes(5003u), 0, appCommand, 1, 4);
            _Gateway.Server.QueueDownMessage(appCommand);

            // on the next heartbeat the gateway takes it and tells the radio a message waits for the sensor ...
            Assert.True(RunningGateway.WaitFor(() => _Gateway.RadioFrames(0x24, 5003).Any(f => f[8] == 1)));
            // ... and hands it down when the sensor next reports
            Assert.True(_Gateway.Radio.SendData(5003, new byte[] { 0x01 }));
            Assert.True(RunningGateway.WaitFor(() => _Gateway.RadioFrames(0x74, 5003).Any(f => f[8] == 0x07)));

            // more than one response holds (7 of these fit in 1500 bytes): the rest is asked for in the same heartbeat
            for (int n = 0; n < 8; n++)
            {
                // With eight of these queued, at least one is left after the first response, so a
                // follow-up request within the heartbeat is expected.
                byte[] longCommand = new byte[206];
                longCommand[0] = 0x74;
                Array.Copy(BitConverter.GetBytes(5001u), 0, longCommand, 1, 4);
                _Gateway.Server.QueueDownMessage(longCommand);
            }
            Assert.True(RunningGateway.WaitFor(() => _Gateway.Server.Requests.Any(r => r.Command == GatewayServer.Down_Messages && r.Count == 7 && r.Payload.Length == 0)));
        }

        [Fact]
        public void AnswersTheStatusWindowsRequests()
        {
            using (TcpClient client = new TcpClient())
            {
                Assert.True(RunningGateway.WaitFor(() => Service.DeviceCount == RunningGateway.Sensors.Length));   // the radio's count after registering
                client.Connect(IPAddress.Loopback, _Gateway.StatusPort);
                StatusReader status = new StatusReader(client.GetStream());

                byte[] packet = status.Request(GatewayMessage.BuildNetworkStatusRequest(), eMessageType.NetworkStatus);
                long gatewayId; int channel; bool active; int deviceCount;
                GatewayMessage.ParseNetworkStatus(packet, out gatewayId, out channel, out active, out deviceCount);
                Assert.Equal(RunningGateway.GatewayId, gatewayId);
                Assert.Equal(15, channel);
                Assert.True(active);
                Assert.Equal(RunningGateway.Sensors.Length, deviceCount);

                // heartbeat time (minutes), then send data now: a heartbeat before the answer
                status.Ack(new byte[] { 101, 60, 0 });
                Assert.Equal("60", Service.Setting("Heartbeat"));
                // Waiting for an idle heartbeat keeps a heartbeat already in progress from being
                // counted as the one that SendData triggers.
                Assert.True(RunningGateway.WaitFor(() => Service.HeartbeatIdle, 3000));
                int heartbeats = _Gateway.Server.Requests.Count(r => r.Command == 0);
                status.Ack(new byte[] { (byte)eRequestType.SendData });
                // The count is taken right after the acknowledgement, with no wait, so the extra
                // command 0 request must have finished before the answer came.
                Assert.Equal(heartbeats + 1, _Gateway.Server.Requests.Count(r => r.Command == 0));

                // download new sensors
                int lists = _Gateway.Server.Requests.Count(r => r.Command == 2);
                status.Ack(new byte[] { (byte)eRequestType.DownloadNewSensors });
                Assert.True(_Gateway.Server.Requests.Count(r => r.Command == 2) > lists);

                // server location, as the status window's server dialog sends it; reset defaults brings back App.config's settings
                byte[] setServer = new byte[131];
                setServer[0] = 100;
                Array.Copy(BitConverter.GetBytes((ushort)4242), 0, setServer, 1, 2);
                Array.Copy(new byte[] { 127, 0, 0, 1, 0 }, 0, setServer, 3, 5);
                status.Ack(setServer);
                Assert.Equal("4242", Service.Setting("HostPort"));
                Assert.Equal("127.0.0.1", Service.Setting("HostAddress"));
                status.Ack(new byte[] { (byte)eRequestType.ResetDefaults });
                // After the reset the port is the server's again, and the heartbeat is 0.05
                // minutes, which is the 3 s the other tests rely on.
                Assert.Equal(_Gateway.Server.Port.ToString(), Service.Setting("HostPort"));
                Assert.Equal("0.05", Service.Setting("Heartbeat"));

                // reform network: the radio is told to form a network, then the gateway comes back active (with the default heartbeat)
                status.Ack(new byte[] { (byte)eRequestType.ReformNetwork });
                Assert.True(RunningGateway.WaitFor(() => _Gateway.Radio.ReceivedFrames.Any(f => f[3] == 0x20), 3000));
                Assert.True(RunningGateway.WaitFor(() => Service.Status == "Active"));
                // the new network holds every sensor again
                Assert.True(RunningGateway.WaitFor(() => RunningGateway.Sensors.All(s => _Gateway.Radio.RegisteredSensors.Contains(s))));
            }
        }

        [Fact]
        public void SendsMoreStoredMessagesThanOnePacketHoldsAllToTheServer()
        {
            // about 26 fit in one packet; sent within one heartbeat (3 s), most of them wait for the same heartbeat
            for (int i = 0; i < 120; i++)
                Assert.True(_Gateway.Radio.SendData(5001, Enumerable.Repeat((byte)i, 40).ToArray()));
            // Allows 20 s, several heartbeats, for all 120 messages to reach the server.
            Assert.True(RunningGateway.WaitFor(() => Enumerable.Range(0, 120).All(i => _Gateway.Server.DataMessages.Any(m => m.SensorID == 5001 && m.Data.Length == 40 && m.Data[0] == i)), 20000));
        }

        // Reads the service's answers on the status port; other messages it pushes meanwhile (joins, data) are skipped.
        private class StatusReader
        {
            private readonly NetworkStream _Stream;
            /// <summary>
            /// Holds bytes that were read but not yet taken as packets, kept between calls so a
            /// packet split across reads is completed.
            /// </summary>
            private byte[] _Pending = new byte[0];

            public StatusReader(NetworkStream stream)
            {
                _Stream = stream;
                // A read that waits longer than 10 s throws instead of hanging the test.
                _Stream.ReadTimeout = 10000;
            }

            /// <summary>
            /// Writes the request, then takes whole packets from _Pending and returns the first one
            /// whose type byte matches, dropping the others. When no whole packet is left, it reads
            /// more bytes and appends them.
            /// </summary>
            public byte[] Request(byte[] request, eMessageType answer)
            {
                _Stream.Write(request, 0, request.Length);
                while (true)
                {
                    while (_Pending.Length > 0)
                    {
                        byte[] packet = GatewayMessage.NextPacket(ref _Pending);
                        if (packet.Length == 0)
                            break;   // the rest comes with the next read
                        if (packet[0] == (byte)answer)
                            return packet;
                    }
                    byte[] buffer = new byte[4096];
                    int read = _Stream.Read(buffer, 0, buffer.Length);
                    // Read returns 0 only once the other side has closed the stream.
                    Assert.True(read > 0, "the status listener closed the connection");
                    _Pending = _Pending.Concat(buffer.Take(read)).ToArray();
                }
            }

            /// <summary>
            /// Sends a request and waits for its CommandAck, whose byte 1 must echo the request's
            /// type byte.
            /// </summary>
            public void Ack(byte[] request)
            {
                byte[] ack = Request(request, eMessageType.CommandAck);
                Assert.Equal(request[0], ack[1]);
            }
        }
    }
}
