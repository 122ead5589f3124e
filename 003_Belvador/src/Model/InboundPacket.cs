using System;

namespace Belvador
{
    /// <summary>
    /// A packet a gateway sent to the gateway server: the 16-byte header fields and the whole
    /// message; Payload is what follows the header.
    /// </summary>
    public class InboundPacket
    {
        public long CSNetID { get; set; }
        public long APNID { get; set; }
        public long Security { get; set; }
        public int Version { get; set; }
        public int Sequence { get; set; }
        public int Power { get; set; }
        public int Response { get; set; }
        public bool More { get; set; }
        public int MessageCount { get; set; }
        public byte[] Message { get; set; }
        public DateTime ReceivedDate { get; set; }

        public byte[] Payload
        {
            get
            {
                if (Message == null || Message.Length <= 16) return new byte[0];
                byte[] payload = new byte[Message.Length - 16];
                Array.Copy(Message, 16, payload, 0, payload.Length);
                return payload;
            }
        }
    }
}
