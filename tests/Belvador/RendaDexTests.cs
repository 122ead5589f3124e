using System;
using System.Threading;
using Belvador;
using GatewaySimulator;
using Xunit;

namespace Tests.BelvadorProtocol
{
    // RendaDex and the USB stand-in keep process-wide state (GlobalAPN, USBRADIO_PORT): these tests run one at a time.
    [Collection("USBRadio")]
    public class RendaDexTests : IDisposable
    {
        private const uint GatewayId = 500123;
        private readonly Simulator _Simulator = new Simulator();
        private readonly RendaDex _APN;

        public RendaDexTests()
        {
            _Simulator.Start(0, GatewayId, 15);   // a free loopback port
            Environment.SetEnvironmentVariable("USBRADIO_PORT", _Simulator.Port.ToString());
            _APN = new RendaDex(IntPtr.Zero);
        }

        public void Dispose()
        {
            // CloseDown ends the pending read, whose callback closes down once more: wait for it before the next test.
            Semaphore closed = new Semaphore(0, Int32.MaxValue);
            _APN.ClosingDown += (sender, e) => closed.Release();
            _APN.CloseDown();
            closed.WaitOne(5000);
            closed.WaitOne(5000);
            _Simulator.Stop();
        }

        [Fact]
        public void ConnectThroughTheStandInReadsTheGatewaysNetworkStatus()
        {
            Assert.True(_APN.Connect());

            Assert.True(GlobalAPN.present);
            Assert.True(GlobalAPN.APNCommValid);
            Assert.Equal("2.0", GlobalAPN.VersionEnumerator);
            Assert.Equal(GatewayId, GlobalAPN.SID);
            Assert.Equal(15, GlobalAPN.Channel);

            // the first network state goes out before the protocol version is known (0): half-seconds of the UTC day
            byte[] state = Array.Find(_Simulator.ReceivedFrames, f => f[3] == 0x21);
            double halfSeconds = DateTime.UtcNow.TimeOfDay.TotalSeconds * 2;
            Assert.InRange(BitConverter.ToUInt32(state, 5), halfSeconds - 20, halfSeconds);
        }

        [Fact]
        public void DataFrameFromTheGatewayReachesTheDataMessageEvent()
        {
            Assert.True(_APN.Connect());

            DataMessageEventArgs received = null;
            string logLine = null;
            ManualResetEvent arrived = new ManualResetEvent(false);
            ManualResetEvent logged = new ManualResetEvent(false);
            _APN.ProcessData += (sender, e) => { received = e; arrived.Set(); };
            _APN.OutputMessage += (sender, e) => { if (e.Str.Contains("Sensor Data")) { logLine = e.Str; logged.Set(); } };

            Assert.True(_Simulator.SendData(4242, new byte[] { 0x01, 0xA2, 0x03 }));

            Assert.True(arrived.WaitOne(5000));
            Assert.Equal(4242, received.SensorID);
            Assert.Equal(new byte[] { 0x01, 0xA2, 0x03 }, received.Data);
            Assert.Equal(3.0, received.Voltage);

            Assert.True(logged.WaitOne(5000));
            Assert.Equal(logLine.IndexOf("RX: "), logLine.LastIndexOf("RX: "));   // one time stamp and direction
            Assert.Contains("Device: 4242", logLine);
        }
    }
}
