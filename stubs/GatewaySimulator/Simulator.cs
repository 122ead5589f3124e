// Stand-in for the USB radio gateway device: a small simulator that the USB driver stand-in (stubs/USBRadio,
// HaiTun.USBRadioWinAPI) reaches over loopback TCP. It keeps a network (gateway id, channel, network id, mode),
// the sensors registered on it and their data sectors, and answers the host's MSAPI v2 frames
// (C5 | len | options | cmd | payload | crc8) as the device does. Each frame on the wire is preceded by one length byte.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GatewaySimulator
{
    public class Simulator
    {
        public const byte START_FRAME = 0xC5;
        public const byte OPTIONS_SENSORWAITING = 0x04;

        private TcpListener _Listener;
        private Thread _AcceptThread;
        private readonly List<TcpClient> _Clients = new List<TcpClient>();   // hosts connected, newest last
        private volatile bool _Running;
        private readonly object _Lock = new object();
        private readonly Random _Random = new Random();

        private readonly List<uint> _Sensors = new List<uint>();
        private readonly HashSet<uint> _Waiting = new HashSet<uint>();
        private readonly Dictionary<long, byte[]> _Sectors = new Dictionary<long, byte[]>();
        private readonly List<byte[]> _Received = new List<byte[]>();

        public uint GatewayID { get; private set; }
        public byte Channel { get; private set; }
        public byte NetworkID { get; private set; }
        public byte Mode { get; private set; }
        public int Port { get; private set; }

        /// <summary>Where the simulator writes one line per frame in and out (null: quiet).</summary>
        public TextWriter Log { get; set; }

        /// <summary>Sensors registered on the network (0x22), in order.</summary>
        public uint[] RegisteredSensors
        {
            get { lock (_Lock) return _Sensors.ToArray(); }
        }

        /// <summary>Every valid frame the host sent, in order.</summary>
        public byte[][] ReceivedFrames
        {
            get { lock (_Lock) return _Received.ToArray(); }
        }

        /// <summary>True while a host is connected.</summary>
        public bool Connected
        {
            get { lock (_Lock) return _Clients.Count != 0; }
        }

        /// <summary>Listens on 127.0.0.1:port (0 picks a free port, see Port) as the gateway with this id.</summary>
        public void Start(int port, uint gatewayId, byte channel = 11)
        {
            GatewayID = gatewayId;
            Channel = channel;
            NetworkID = 1;
            Mode = 0;

            _Listener = new TcpListener(IPAddress.Loopback, port);
            _Listener.Start();
            Port = ((IPEndPoint)_Listener.LocalEndpoint).Port;
            _Running = true;

            _AcceptThread = new Thread(AcceptLoop);
            _AcceptThread.IsBackground = true;
            _AcceptThread.Start();
        }

        public void Stop()
        {
            _Running = false;
            if (_Listener != null)
                _Listener.Stop();

            TcpClient[] clients;
            lock (_Lock)
            {
                clients = _Clients.ToArray();
                _Clients.Clear();
            }
            foreach (TcpClient client in clients)
                Close(client);
        }

        /// <summary>Sends a sensor data frame (0x55) for this sensor to the host (the newest connection); false when no host is connected.</summary>
        public bool SendData(uint sensorId, byte[] data, ushort sensorType = 0)
        {
            if (data == null)
                data = new byte[0];

            byte[] payload = new byte[10 + data.Length];
            Array.Copy(BitConverter.GetBytes(sensorId), 0, payload, 0, 4);
            payload[4] = unchecked((byte)-50);   // rssi (dBm)
            payload[5] = unchecked((byte)-55);   // link quality
            payload[6] = 150;                    // volts: (150 + 150) / 100 = 3.0 V
            Array.Copy(BitConverter.GetBytes(sensorType), 0, payload, 7, 2);
            payload[9] = 0;                      // state
            Array.Copy(data, 0, payload, 10, data.Length);

            byte options;
            TcpClient client;
            lock (_Lock)
            {
                options = _Waiting.Contains(sensorId) ? OPTIONS_SENSORWAITING : (byte)0;
                client = _Clients.Count != 0 ? _Clients[_Clients.Count - 1] : null;
            }

            return Send(client, options, 0x55, payload);
        }

        /// <summary>Builds a frame: C5 | len (options + cmd + payload) | options | cmd | payload | crc8 over options..payload.</summary>
        public static byte[] BuildFrame(byte options, byte cmd, byte[] payload)
        {
            byte[] frame = new byte[payload.Length + 5];
            frame[0] = START_FRAME;
            frame[1] = (byte)(payload.Length + 2);
            frame[2] = options;
            frame[3] = cmd;
            Array.Copy(payload, 0, frame, 4, payload.Length);
            frame[frame.Length - 1] = Crc(frame, 2, frame.Length - 3);
            return frame;
        }

        public static byte Crc(byte[] data, int offset, int count)
        {
            byte crc = 0;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int bit = 8; bit > 0; --bit)
                {
                    if ((crc & 0x80) == 0x80)
                        crc = (byte)((crc << 1) ^ 0x97);
                    else
                        crc <<= 1;
                }
            }
            return crc;
        }

        private void AcceptLoop()
        {
            while (_Running)
            {
                TcpClient client;
                try
                {
                    client = _Listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }

                client.NoDelay = true;
                lock (_Lock)
                    _Clients.Add(client);

                Thread reader = new Thread(() => ReadLoop(client));
                reader.IsBackground = true;
                reader.Start();
            }
        }

        private void ReadLoop(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] length = new byte[1];
                while (ReadAll(stream, length))
                {
                    byte[] frame = new byte[length[0]];
                    if (!ReadAll(stream, frame))
                        break;
                    Handle(client, frame);
                }
            }
            catch (Exception)
            {
            }

            lock (_Lock)
                _Clients.Remove(client);
            Close(client);
        }

        // Answers go back to the host that sent the frame.
        private void Handle(TcpClient client, byte[] frame)
        {
            // The device only takes well formed, unencrypted v2 frames; anything else (v1 packets) it ignores.
            if (frame.Length < 5 || frame[0] != START_FRAME || frame.Length < frame[1] + 3 || (frame[2] & 0x01) != 0)
                return;
            if (Crc(frame, 2, frame[1]) != frame[frame[1] + 2])
                return;

            byte cmd = frame[3];
            byte[] p = new byte[frame[1] - 2];
            Array.Copy(frame, 4, p, 0, p.Length);

            byte[] received = new byte[frame[1] + 3];
            Array.Copy(frame, received, received.Length);
            lock (_Lock)
                _Received.Add(received);
            WriteLog("RX", received);

            switch (cmd)
            {
                case 0x21: // set network state [state, u32 time]
                    if (p.Length < 1) return;
                    Mode = p[0];
                    SendNetworkStatus(client);
                    break;
                case 0x20: // form network [u32 channel mask, network id]
                    if (p.Length < 5) return;
                    FormNetwork(BitConverter.ToUInt32(p, 0), p[4]);
                    SendNetworkStatus(client);
                    break;
                case 0x22: // register sensor [u32 sensor]
                    {
                        if (p.Length < 4) return;
                        uint sensor = BitConverter.ToUInt32(p, 0);
                        lock (_Lock)
                        {
                            if (!_Sensors.Contains(sensor))
                                _Sensors.Add(sensor);
                        }
                        SendSensorStatus(client, sensor, 0);     // has joined network
                    }
                    break;
                case 0x24: // message queued notification [u32 sensor, flag]
                    {
                        if (p.Length < 5) return;
                        uint sensor = BitConverter.ToUInt32(p, 0);
                        lock (_Lock)
                        {
                            if (p[4] != 0) _Waiting.Add(sensor);
                            else _Waiting.Remove(sensor);
                        }
                        SendSensorStatus(client, sensor, 2);     // has handled queued message notification
                    }
                    break;
                case 0x26: // registered sensor list request [index] -> [index, 4 x u32]
                    {
                        if (p.Length < 1) return;
                        byte[] answer = new byte[17];
                        answer[0] = p[0];
                        uint[] sensors = RegisteredSensors;
                        for (int i = 0; i < 4; i++)
                        {
                            int n = p[0] * 4 + i;
                            if (n < sensors.Length)
                                Array.Copy(BitConverter.GetBytes(sensors[n]), 0, answer, 1 + i * 4, 4);
                        }
                        Send(client, 0, 0x27, answer);
                    }
                    break;
                case 0x70: // read data sector [u32 sensor, sector] -> [u32 sensor, sector, status, 32 bytes]
                    {
                        if (p.Length < 5) return;
                        byte[] answer = new byte[39];
                        Array.Copy(p, 0, answer, 0, 5);
                        byte[] sector;
                        lock (_Lock)
                            _Sectors.TryGetValue(SectorKey(p), out sector);
                        if (sector != null)
                            Array.Copy(sector, 0, answer, 7, Math.Min(32, sector.Length));
                        Send(client, 0, 0x71, answer);
                    }
                    break;
                case 0x72: // write data sector [u32 sensor, sector, data] -> [u32 sensor, sector, status]
                    {
                        if (p.Length < 5) return;
                        byte[] sector = new byte[p.Length - 5];
                        Array.Copy(p, 5, sector, 0, sector.Length);
                        lock (_Lock)
                            _Sectors[SectorKey(p)] = sector;
                        byte[] answer = new byte[6];
                        Array.Copy(p, 0, answer, 0, 5);
                        Send(client, 0, 0x73, answer);
                    }
                    break;
                case 0x74: // application command [u32 sensor, command, data] -> [u32 sensor, command, status]
                    {
                        if (p.Length < 5) return;
                        byte[] answer = new byte[6];
                        Array.Copy(p, 0, answer, 0, 5);
                        Send(client, 0, 0x75, answer);
                    }
                    break;
                case 0xD4: // bootloader [u32 sensor, command, u16 sector, data] -> [u32 sensor, command, u16 sector, status]
                    {
                        if (p.Length < 7) return;
                        byte[] answer = new byte[8];
                        Array.Copy(p, 0, answer, 0, 7);
                        Send(client, 0, 0xD5, answer);
                    }
                    break;
            }
        }

        private static long SectorKey(byte[] p)
        {
            return ((long)BitConverter.ToUInt32(p, 0) << 8) | p[4];
        }

        private void FormNetwork(uint channelMask, byte networkId)
        {
            if (channelMask != 0 && Channel < 32 && (channelMask & (1u << Channel)) == 0)
            {
                for (byte c = 0; c < 32; c++)
                {
                    if ((channelMask & (1u << c)) != 0)
                    {
                        Channel = c;
                        break;
                    }
                }
            }

            NetworkID = networkId != 0 ? networkId : (byte)_Random.Next(1, 256);
            Mode = 0;
            lock (_Lock)
            {
                _Sensors.Clear();    // a new network: the sensors join again when registered
                _Waiting.Clear();
            }
        }

        // [u32 gateway, u16 devices, channel, network id, mode, status (protocol version << 4 | 0 = network ready)]
        private void SendNetworkStatus(TcpClient client)
        {
            byte[] payload = new byte[10];
            Array.Copy(BitConverter.GetBytes(GatewayID), 0, payload, 0, 4);
            Array.Copy(BitConverter.GetBytes((ushort)RegisteredSensors.Length), 0, payload, 4, 2);
            payload[6] = Channel;
            payload[7] = NetworkID;
            payload[8] = Mode;
            payload[9] = 0x20;
            Send(client, 0, 0x23, payload);
        }

        // [u32 sensor, u16 sensor type, status]
        private void SendSensorStatus(TcpClient client, uint sensor, byte status)
        {
            byte[] payload = new byte[7];
            Array.Copy(BitConverter.GetBytes(sensor), 0, payload, 0, 4);
            payload[6] = status;
            Send(client, 0, 0x25, payload);
        }

        private bool Send(TcpClient client, byte options, byte cmd, byte[] payload)
        {
            byte[] frame = BuildFrame(options, cmd, payload);
            byte[] packet = new byte[frame.Length + 1];
            packet[0] = (byte)frame.Length;
            Array.Copy(frame, 0, packet, 1, frame.Length);

            if (client == null)
                return false;

            try
            {
                lock (client)
                    client.GetStream().Write(packet, 0, packet.Length);
            }
            catch (Exception)
            {
                return false;
            }
            WriteLog("TX", frame);
            return true;
        }

        private void WriteLog(string direction, byte[] frame)
        {
            TextWriter log = Log;
            if (log == null)
                return;
            lock (log)
                log.WriteLine("{0:HH:mm:ss.fff} {1} {2}", DateTime.Now, direction, BitConverter.ToString(frame).Replace("-", " "));
        }

        private static void Close(TcpClient client)
        {
            if (client == null)
                return;
            try { client.Client.Shutdown(SocketShutdown.Both); }
            catch (Exception) { }
            client.Close();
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
