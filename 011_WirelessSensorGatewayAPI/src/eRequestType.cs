/*
 * Request codes; BuildNetworkStatusRequest writes NetworkStatus as its leading byte.
 */
namespace WirelessSensorGatewayAPI {
    public enum eRequestType {
        NetworkStatus     = 0x00,
        SendData          = 0x01,
        DownloadNewSensors = 0x02,
        ReformNetwork      = 0x03,
        ResetDefaults       = 0x04
    }
}
