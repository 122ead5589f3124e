/*
 * Event data that carries one raw byte array, kept as given and exposed through a read-only
 * property.
 */
using System;

using WirelessSensorGatewayAPI;

namespace GatewayService
{
    public class BinaryMessageEventArgs : EventArgs
    {
        byte[] _Message;
        public byte[] Message
        {
            get { return _Message; }
        }

        public BinaryMessageEventArgs(byte[] dm)
        {
            _Message = dm;
        }
    }
}
