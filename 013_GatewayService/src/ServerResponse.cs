/*
 * Parses a server reply made of an 18-byte header followed by a payload of messages.
 */
using System;

namespace GatewayService
{
    public class ServerResponse
    {
        public long NetworkID { get; private set; }
        public long GatewayID { get; private set; }
        public int Version { get; private set; }
        public TimeSpan Time { get; private set; }
        public eTCPCommand Response { get; private set; } // Server Requested Action
        public int Count { get; private set; } // Number of messages contained in response

        public byte[] Payload { get; private set; } // byte array of messages

        public bool MoreFlag { get; private set; } // Indicates another request is on the way


        public ServerResponse(int size, byte[] buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            if (size < 18 || size > buffer.Length) throw new ArgumentOutOfRangeException("size");

            // Header: network ID at 0, gateway ID at 4, version at 8, seconds at 10, command at
            // 14, more flag at 15, count at 16, all read with BitConverter.
            NetworkID = BitConverter.ToUInt32(buffer, 0);
            GatewayID = BitConverter.ToUInt32(buffer, 4);
            Version = BitConverter.ToUInt16(buffer, 8);
            uint seconds = BitConverter.ToUInt32(buffer, 10);
            // The seconds count is split into hours, minutes and seconds, so 3725 gives 1:02:05.
            int hours = (int)(seconds / 3600);
            seconds %= 3600;
            int minutes = (int)(seconds / 60);
            int secs = (int)(seconds % 60);
            Time = new TimeSpan(hours, minutes, secs);
            Response = (eTCPCommand)buffer[14];

            // Any nonzero flag byte counts as true.
            MoreFlag = Convert.ToBoolean(buffer[15]);
            Count = BitConverter.ToUInt16(buffer, 16);
            // Everything after the header is payload, so a size of exactly 18 gives an empty
            // payload.
            Payload = new byte[size - 18];
            if (size > 0)
                Array.Copy(buffer, 18, Payload, 0, Payload.Length);
        }
    }
}
