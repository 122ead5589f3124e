namespace GatewayService
{
    // Requests of the gateway status window on the status port (the first byte of each request; 0-4 as WirelessSensorGatewayAPI.eRequestType).
    public enum TCPMessageType : byte
    {
        GetStatus = 0,
        SendData = 1,
        UpdateList = 2,
        ForceNewNetwork = 3,
        ResetDefaults = 4,
        SetServer = 100,
        SetHeartbeatTime
    }
}
