/*
 * Checks MSAPI frames both ways: a command-and-data array is wrapped into a frame four bytes
 * longer, which parses back with the stored CRC equal to the computed one and the same command and
 * address. One flipped bit makes the two CRCs differ, and a data message's two signal bytes read
 * back as signed values.
 */
using System;
using Belvador;
using Xunit;

namespace Tests.BelvadorProtocol
{
    public class MSAPITests
    {
        [Fact]
        public void FrameBuiltFromCommandAndDataParsesBackWithValidCrc()
        {
            byte[] cmdNdata = new byte[] { MSAPI.CMD_READ_DATASECTOR_REQUEST, 0, 0, 0, 0, 20 };
            Array.Copy(BitConverter.GetBytes(305419896u), 0, cmdNdata, 1, 4);

            byte[] frame = new MSAPI(cmdNdata, MSAPI.OPTIONS_NONE).frame;
            MSAPI parsed = new MSAPI(frame);

            Assert.Equal(cmdNdata.Length + 4, frame.Length);
            Assert.Equal(parsed.CalcFrameCRC(), parsed.FrameCRC);
            Assert.Equal(MSAPI.CMD_READ_DATASECTOR_REQUEST, parsed.Command);
            Assert.Equal(305419896u, parsed.ExtractCMDAddress());

            frame[7] ^= 0x01;   // one bit flipped on the way
            MSAPI corrupted = new MSAPI(frame);
            Assert.NotEqual(corrupted.CalcFrameCRC(), corrupted.FrameCRC);
        }

        [Fact]
        public void SignalBytesOfADataMessageAreSigned()
        {
            // As unsigned bytes 0x80 and 0xCE are 128 and 206, but as signed bytes they are -128
            // and -50, which is what the two properties must give.
            byte[] cmdNdata = new byte[] { MSAPI.CMD_DATA_MESSAGE, 0x89, 0x13, 0, 0, 0x80, 0xCE, 0x01 };
            MSAPI parsed = new MSAPI(new MSAPI(cmdNdata, MSAPI.OPTIONS_NONE).frame);

            Assert.Equal(-128, parsed.DM_RssiInbound);
            Assert.Equal(-50, parsed.DM_RssiOutbound);
        }
    }
}
