// Stand-in for the desktop program's gateway server (ExpressServer in 007_ZalleDex), which is a WPF program and cannot run here.
// It listens on loopback TCP and speaks the gateway header protocol that the gateway service (013) uses:
//   request  (16 bytes LE): u32 GatewayID, u32 NetworkID, u16 protocol, u16 time, u8 command, u8 more, u16 count, payload
//   response (18 bytes LE): u32 GatewayID, u32 NetworkID, u8 version, u8 sequence, u32 seconds since 2010, u8 command, u8 more, u16 count, payload
// It acks the version (startup) and heartbeat messages, answers the sensor list request with the sensor ids it was started with,
// prints each data message it receives (sensor id, date, data), and hands down the messages queued for the gateway.
// A server command queued for the gateway (a configuration page, reform network, send your configuration) answers its next
// heartbeat; the gateway's reply to it is printed (a configuration page as hex).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ServerStandIn
{
    public class GatewayServer
    {
        // commands (013's eTCPCommand)
        public const byte Ack = 0, Down_Messages = 1, SensorID_List = 2, Gateway_Config = 3, Reform_Network = 4, Send_Gateway_Configuration = 8, Startup_Information = 11;
        const int SensorsPerPage = 200;

        TcpListener _Listener;
        volatile bool _Running;
        readonly object _Lock = new object();
        readonly List<uint> _Sensors = new List<uint>();
        readonly Queue<byte[]> _DownMessages = new Queue<byte[]>();
        readonly Queue<KeyValuePair<byte, byte[]>> _Commands = new Queue<KeyValuePair<byte, byte[]>>();
        readonly List<Request> _Requests = new List<Request>();
        readonly List<DataMessage> _DataMessages = new List<DataMessage>();

        public int Port { get; private set; }

        /// <summary>Where one line per request and per data message goes (null: quiet).</summary>
        public TextWriter Log { get; set; }

        /// <summary>The firmware version the gateway reported at start ("major.minor.build.revision"), or null.</summary>
        public string GatewayVersion { get; private set; }

        public Request[] Requests { get { lock (_Lock) return _Requests.ToArray(); } }

        public DataMessage[] DataMessages { get { lock (_Lock) return _DataMessages.ToArray(); } }

        /// <summary>Listens on 127.0.0.1:port (0 picks a free port, see Port); the sensor list holds these ids.</summary>
        public void Start(int port, IEnumerable<uint> sensorIds)
        {
            lock (_Lock)
                _Sensors.AddRange(sensorIds);
            _Listener = new TcpListener(IPAddress.Loopback, port);
            _Listener.Start();
            Port = ((IPEndPoint)_Listener.LocalEndpoint).Port;
            _Running = true;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _Running = false;
            if (_Listener != null)
                _Listener.Stop();
        }

        /// <summary>Queues a message for the gateway: the command and data of an MSAPI frame (e.g. 0x74, u32 sensor, command, data).</summary>
        public void QueueDownMessage(byte[] cmdNdata)
        {
            byte[] frame = new byte[cmdNdata.Length + 4];
            frame[0] = 0xC5;
            frame[1] = (byte)(cmdNdata.Length + 1);
            frame[2] = 0;
            Array.Copy(cmdNdata, 0, frame, 3, cmdNdata.Length);
            byte crc = 0;
            for (int i = 2; i < frame.Length - 1; i++)
            {
                crc ^= frame[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x80) != 0 ? (byte)((crc << 1) ^ 0x97) : (byte)(crc << 1);
            }
            frame[frame.Length - 1] = crc;
            lock (_Lock)
                _DownMessages.Enqueue(frame);
        }

        /// <summary>Queues a server command for the gateway's next heartbeat: Gateway_Config with the configuration page, Reform_Network or Send_Gateway_Configuration.</summary>
        public void QueueCommand(byte command, byte[] payload)
        {
            lock (_Lock)
                _Commands.Enqueue(new KeyValuePair<byte, byte[]>(command, payload ?? new byte[0]));
        }

        void AcceptLoop()
        {
            while (_Running)
            {
                TcpClient client;
                try { client = _Listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 30000;
                byte[] buffer = new byte[4096];
                while (_Running)
                {
                    int size = stream.Read(buffer, 0, buffer.Length);
                    if (size <= 0)
                        break;
                    // the rest of a request that arrived in pieces
                    while (size < buffer.Length && WaitForData(stream))
                        size += stream.Read(buffer, size, buffer.Length - size);
                    if (size < 16)
                        continue;
                    byte[] request = new byte[size];
                    Array.Copy(buffer, request, size);
                    byte[] response = Handle(request);
                    stream.Write(response, 0, response.Length);
                    stream.Flush();
                }
            }
            catch (Exception) { }
            finally { client.Close(); }
        }

        static bool WaitForData(NetworkStream stream)
        {
            for (int i = 0; i < 5; i++)
            {
                if (stream.DataAvailable)
                    return true;
                Thread.Sleep(10);
            }
            return false;
        }

        byte[] Handle(byte[] packet)
        {
            Request request = new Request
            {
                GatewayID = BitConverter.ToUInt32(packet, 0),
                Command = packet[12],
                More = packet[13] != 0,
                Count = BitConverter.ToUInt16(packet, 14),
                Payload = new byte[packet.Length - 16]
            };
            Array.Copy(packet, 16, request.Payload, 0, request.Payload.Length);
            lock (_Lock)
                _Requests.Add(request);
            WriteLog("Gateway {0}: command {1}, more {2}, count {3}, {4} bytes", request.GatewayID, request.Command, request.More, request.Count, request.Payload.Length);

            switch (request.Command)
            {
                case Ack:
                    ReadMessages(request);
                    return request.More ? Response(packet, Ack, false, 0, new byte[0]) : Command(packet) ?? DownMessages(packet);
                case Down_Messages:
                    return DownMessages(packet);
                case SensorID_List:
                    return SensorList(packet, request.Count);
                case Startup_Information:
                    if (request.Payload.Length >= 4)
                    {
                        GatewayVersion = string.Format("{0}.{1}.{2}.{3}", request.Payload[0], request.Payload[1], request.Payload[2], request.Payload[3]);
                        WriteLog("Gateway {0}: version {1}", request.GatewayID, GatewayVersion);
                    }
                    return Response(packet, Startup_Information, false, 0, new byte[0]);
                case Gateway_Config:
                case Reform_Network:
                case Send_Gateway_Configuration:
                    WriteLog("Gateway {0} answers command {1}: {2}", request.GatewayID, request.Command, BitConverter.ToString(request.Payload).Replace("-", ""));
                    return Response(packet, Ack, false, 0, new byte[0]);
                default:
                    return Response(packet, Ack, false, 0, new byte[0]);
            }
        }

        // up messages: count x (u32 seconds since 2010, MSAPI frame C5 | len | options | cmd | data | crc)
        void ReadMessages(Request request)
        {
            int index = 0;
            for (int n = 0; n < request.Count && index + 6 < request.Payload.Length && request.Payload[index + 4] == 0xC5; n++)
            {
                byte[] p = request.Payload;
                int frameLength = p[index + 5] + 3;
                if (index + 4 + frameLength > p.Length)
                    break;
                DateTime date = new DateTime(2010, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(BitConverter.ToUInt32(p, index));
                int cmd = index + 4 + ((p[index + 6] & 0x01) == 0 ? 3 : 10);
                int dataStart = p[cmd] == 0x55 ? cmd + 11 : p[cmd] == 0x56 ? cmd + 15 : -1;
                int frameEnd = index + 4 + frameLength - 1;  // crc
                if (dataStart > 0 && dataStart <= frameEnd)
                {
                    DataMessage message = new DataMessage { GatewayID = request.GatewayID, SensorID = BitConverter.ToUInt32(p, cmd + 1), Date = date, Data = new byte[frameEnd - dataStart] };
                    Array.Copy(p, dataStart, message.Data, 0, message.Data.Length);
                    lock (_Lock)
                        _DataMessages.Add(message);
                    WriteLog("Data: sensor {0}, date {1:yyyy-MM-dd HH:mm:ss}Z, data {2}", message.SensorID, message.Date, BitConverter.ToString(message.Data).Replace("-", ""));
                }
                index += 4 + frameLength;
            }
        }

        byte[] Command(byte[] packet)
        {
            KeyValuePair<byte, byte[]> command;
            lock (_Lock)
            {
                if (_Commands.Count == 0)
                    return null;
                command = _Commands.Dequeue();
            }
            WriteLog("Command {0} sent, {1} bytes", command.Key, command.Value.Length);
            return Response(packet, command.Key, false, 0, command.Value);
        }

        byte[] DownMessages(byte[] packet)
        {
            List<byte[]> frames = new List<byte[]>();
            int length = 0;
            bool more;
            lock (_Lock)
            {
                while (_DownMessages.Count > 0 && length + _DownMessages.Peek().Length <= 1500)
                {
                    frames.Add(_DownMessages.Dequeue());
                    length += frames[frames.Count - 1].Length;
                }
                more = _DownMessages.Count > 0;
            }
            if (frames.Count == 0)
                return Response(packet, Ack, false, 0, new byte[0]);

            byte[] payload = new byte[length];
            int index = 0;
            foreach (byte[] frame in frames)
            {
                Array.Copy(frame, 0, payload, index, frame.Length);
                index += frame.Length;
            }
            WriteLog("Down messages: {0}{1}", frames.Count, more ? " (more)" : "");
            return Response(packet, Down_Messages, more, frames.Count, payload);
        }

        // the sensor ids after the first "alreadyHave", a page at a time
        byte[] SensorList(byte[] packet, int alreadyHave)
        {
            uint[] sensors;
            lock (_Lock)
                sensors = _Sensors.ToArray();
            int count = Math.Max(0, Math.Min(SensorsPerPage, sensors.Length - alreadyHave));
            byte[] payload = new byte[count * 4];
            for (int i = 0; i < count; i++)
                Array.Copy(BitConverter.GetBytes(sensors[alreadyHave + i]), 0, payload, i * 4, 4);
            return Response(packet, SensorID_List, alreadyHave + count < sensors.Length, count, payload);
        }

        static byte[] Response(byte[] request, byte command, bool more, int count, byte[] payload)
        {
            byte[] response = new byte[18 + payload.Length];
            Array.Copy(request, 0, response, 0, 8);                  // gateway id, network id
            response[8] = request[8];                                  // protocol version
            uint seconds = (uint)DateTime.UtcNow.Subtract(new DateTime(2010, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            Array.Copy(BitConverter.GetBytes(seconds), 0, response, 10, 4);
            response[14] = command;
            response[15] = (byte)(more ? 1 : 0);
            Array.Copy(BitConverter.GetBytes((ushort)count), 0, response, 16, 2);
            Array.Copy(payload, 0, response, 18, payload.Length);
            return response;
        }

        void WriteLog(string format, params object[] args)
        {
            TextWriter log = Log;
            if (log != null)
                lock (log)
                    log.WriteLine("{0:HH:mm:ss.fff} {1}", DateTime.Now, string.Format(format, args));
        }

        public class Request
        {
            public uint GatewayID;
            public byte Command;
            public bool More;
            public int Count;
            public byte[] Payload;
        }

        public class DataMessage
        {
            public uint GatewayID;
            public uint SensorID;
            public DateTime Date;
            public byte[] Data;
        }
    }
}
