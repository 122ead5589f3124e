/*
 * Lists the stages the gateway tracks for its USB device.
 */
namespace GatewayService
{
    public enum USB_State
    {
        Not_Present,
        /// <summary>
        /// Not_Present is 0, so Startup_Message_Sent is 10.
        /// </summary>
        Searching_For_USB = 1,
        Present,
        Checking_Network_State,
        Load_Sensor_List,
        Loading_Sensor_List,
        Forming_Network,
        Idle,
        Active,
        Send_Startup,
        Startup_Message_Sent
    }
}
