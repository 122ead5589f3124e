/*
 * Round-trips gateway packets through the GatewayMessage builders and parsers. One test joins a
 * network-status packet and a data packet into one byte stream. NextPacket, given the stream by
 * ref, takes off the first whole packet, and ParseGatewayPacket turns each into its typed message.
 * A stream that lacks its last byte yields an empty packet and stays unchanged. The other test
 * checks that a command acknowledgement carries back its request type and that an unknown type
 * byte throws.
 */
using System;
using WirelessSensorGatewayAPI;
using Xunit;

namespace Tests.GatewayAPI
{
    public class GatewayMessageTests
    {
        [Fact]
        public void StatusAndDataPacketsInOneStreamSplitAndParseBack()
        {
            DateTime time = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            byte[] status = GatewayMessage.BuildNetworkStatus(123456, 15, true, 7);
            byte[] data = GatewayMessage.BuildDataMessage(4242, time, 1, new byte[] { 9, 8, 7 });
            byte[] stream = new byte[status.Length + data.Length];
            status.CopyTo(stream, 0);
            data.CopyTo(stream, status.Length);

            NetworkStatusMessage ns = (NetworkStatusMessage)GatewayMessage.ParseGatewayPacket(GatewayMessage.NextPacket(ref stream));
            Assert.Equal(123456, ns.GatewayID);
            Assert.Equal(15, ns.Channel);
            Assert.True(ns.Active);
            Assert.Equal(7, ns.DeviceCount);

            DataMessage dm = (DataMessage)GatewayMessage.ParseGatewayPacket(GatewayMessage.NextPacket(ref stream));
            // Both packets were taken, so NextPacket has shortened the stream to nothing.
            Assert.Empty(stream);
            Assert.Equal(4242, dm.SensorID);
            Assert.Equal(time, dm.UtcTime);
            Assert.Equal(new byte[] { 9, 8, 7 }, dm.Data);

            // a packet whose rest has not arrived yet is left whole for the next read
            byte[] cut = new byte[data.Length - 1];
            Array.Copy(data, cut, cut.Length);
            Assert.Empty(GatewayMessage.NextPacket(ref cut));
            Assert.Equal(data.Length - 1, cut.Length);
        }

        [Fact]
        public void CommandAckCarriesTheRequestAndUnknownTypesAreRejected()
        {
            int request;
            GatewayMessage.ParseCommandAck(GatewayMessage.BuildCommandAck((int)eRequestType.ReformNetwork), out request);
            Assert.Equal((int)eRequestType.ReformNetwork, request);
            // A one-byte packet whose type byte is not a known message type makes parsing throw
            // ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => GatewayMessage.ParseGatewayPacket(new byte[] { 0x42 }));
        }
    }
}
