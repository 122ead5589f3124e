using System;

namespace Belvador
{
    /// <summary>
    /// State of the attached access point (the USB radio gateway), shared by RendaDex and the message parsers.
    /// </summary>
    public static class GlobalAPN
    {
        public static String VersionEnumerator = "1.0";     // protocol in use: "1.0" (MSP packets) or "2.0" (MSAPI frames)
        public static UInt32 SID = 0;                        // gateway (access point) id
        public static UInt32 CID = 0;                        // id read from the gateway's data sector (the gateway id from protocol 2 on)
        public static Boolean present = false;               // device attached and opened
        public static Boolean APNCommValid = false;          // the gateway has answered
        public static Boolean active = false;                // network state active (else idle)
        public static Boolean NetworkReady = false;          // network formed
        public static Boolean NetworkForming = false;        // no network found, a new one is being formed
        public static int ProtocolVersion = 0;               // high nibble of the network status
        public static int NetDevCount = 0;                   // devices in the network
        public static int Channel = 0;                       // selected radio channel
        public static Int64 NetIDFilter = 0;                 // network id

        public static void Reset()
        {
            VersionEnumerator = "1.0";
            SID = 0;
            CID = 0;
            present = false;
            APNCommValid = false;
            active = false;
            NetworkReady = false;
            NetworkForming = false;
            ProtocolVersion = 0;
            NetDevCount = 0;
            Channel = 0;
            NetIDFilter = 0;
        }
    }
}
