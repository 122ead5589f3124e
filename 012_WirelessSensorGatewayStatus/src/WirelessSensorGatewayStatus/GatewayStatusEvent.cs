/*
 * Numeric event codes from 11000 upward, naming gateway connection failures.
 */
namespace WirelessSensorGatewayStatus
{
    public enum GatewayStatusEvent
    {
        Unknown = 11000,
        Unable_To_Connect = 11001,
        Read_Timeout = 11002,
        Write_Timeout = 11003,
        Socket_Error = 11004
    }
}
