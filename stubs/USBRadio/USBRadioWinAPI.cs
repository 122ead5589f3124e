// Stand-in for the USB radio gateway driver wrapper (the WinUSB device API of the wireless sensor gateway).
// The device is not attached here: each "device" is a loopback TCP connection to 127.0.0.1 on the port in the
// environment variable USBRADIO_PORT (default 47001), where the gateway simulator (stubs/GatewaySimulator) listens.
// Whole frames travel in both directions, each preceded by one length byte.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Microsoft.Win32.SafeHandles;

namespace HaiTun
{
    public static class USBRadioWinAPI
    {
        public const int DefaultPort = 47001;

        private static readonly Dictionary<long, TcpClient> _Devices = new Dictionary<long, TcpClient>();
        private static long _NextHandle = 0;

        private static int Port
        {
            get
            {
                int port;
                string value = Environment.GetEnvironmentVariable("USBRADIO_PORT");
                if (!String.IsNullOrEmpty(value) && Int32.TryParse(value, out port))
                    return port;
                return DefaultPort;
            }
        }

        /// <summary>
        /// Looks for the gateway: true (and its path) when something listens on the loopback port.
        /// </summary>
        public static bool FindDeviceFromGuid(Guid interfaceGuid, ref string devicePath)
        {
            int port = Port;
            try
            {
                using (TcpClient probe = new TcpClient())
                    probe.Connect("127.0.0.1", port);
            }
            catch (SocketException)
            {
                return false;
            }

            devicePath = "127.0.0.1:" + port;
            return true;
        }

        public static bool GetDeviceHandle(string devicePath, ref SafeFileHandle hDevice)
        {
            if (String.IsNullOrEmpty(devicePath))
                return false;

            hDevice = new SafeFileHandle(new IntPtr(devicePath.GetHashCode() | 1), false);
            return true;
        }

        public static bool RegisterForDeviceNotifications(string devicePath, IntPtr formHandle, Guid classGuid, ref IntPtr deviceNotificationHandle)
        {
            deviceNotificationHandle = new IntPtr(1);
            return true;
        }

        /// <summary>
        /// Opens the connection to the gateway and hands out its handle and pipe ids.
        /// </summary>
        public static bool InitializeDevice(SafeFileHandle hDevice, ref IntPtr hWinUSB, ref byte pipeInID, ref byte pipeOutID)
        {
            if (hDevice == null)
                return false;

            TcpClient client = new TcpClient();
            try
            {
                client.NoDelay = true;
                client.Connect("127.0.0.1", Port);
            }
            catch (SocketException)
            {
                client.Close();
                return false;
            }

            lock (_Devices)
            {
                _NextHandle++;
                _Devices.Add(_NextHandle, client);
                hWinUSB = new IntPtr(_NextHandle);
            }
            pipeInID = 0x81;
            pipeOutID = 0x01;
            return true;
        }

        public static bool CloseDeviceHandle(ref IntPtr hWinUSB, ref SafeFileHandle hDevice)
        {
            TcpClient client = Take(hWinUSB);
            if (client != null)
            {
                try { client.Client.Shutdown(SocketShutdown.Both); }
                catch (Exception) { }
                client.Close();
            }

            hWinUSB = IntPtr.Zero;
            hDevice = null;
            return client != null;
        }

        /// <summary>
        /// Blocks until one whole frame arrives; returns it in a buffer of at least bytesToRead bytes, or null when the device is gone.
        /// </summary>
        public static byte[] InterruptTransferIn(IntPtr hWinUSB, byte pipeInID, uint bytesToRead, ref uint bytesRead)
        {
            bytesRead = 0;
            TcpClient client = Find(hWinUSB);
            if (client == null)
                return null;

            try
            {
                NetworkStream stream = client.GetStream();
                byte[] length = new byte[1];
                if (!ReadAll(stream, length))
                    return null;

                byte[] frame = new byte[length[0]];
                if (!ReadAll(stream, frame))
                    return null;

                byte[] buffer = new byte[Math.Max(bytesToRead, (uint)frame.Length)];
                Array.Copy(frame, buffer, frame.Length);
                bytesRead = (uint)frame.Length;
                return buffer;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends the first bytesToWrite bytes of buffer to the gateway as one frame.
        /// </summary>
        public static bool InterruptTransferOut(IntPtr hWinUSB, byte pipeOutID, byte[] buffer, uint bytesToWrite)
        {
            TcpClient client = Find(hWinUSB);
            if (client == null || buffer == null || bytesToWrite > buffer.Length || bytesToWrite > 255)
                return false;

            byte[] packet = new byte[bytesToWrite + 1];
            packet[0] = (byte)bytesToWrite;
            Array.Copy(buffer, 0, packet, 1, bytesToWrite);
            try
            {
                lock (client)
                    client.GetStream().Write(packet, 0, packet.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static TcpClient Find(IntPtr hWinUSB)
        {
            TcpClient client;
            lock (_Devices)
                return _Devices.TryGetValue(hWinUSB.ToInt64(), out client) ? client : null;
        }

        private static TcpClient Take(IntPtr hWinUSB)
        {
            TcpClient client;
            lock (_Devices)
            {
                if (!_Devices.TryGetValue(hWinUSB.ToInt64(), out client))
                    return null;
                _Devices.Remove(hWinUSB.ToInt64());
                return client;
            }
        }

        private static bool ReadAll(NetworkStream stream, byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int n = stream.Read(buffer, offset, buffer.Length - offset);
                if (n <= 0)
                    return false;
                offset += n;
            }
            return true;
        }
    }
}
