/*
 * Numeric command codes for the gateway's TCP messages, stored as int values.
 */
namespace GatewayService
{
    public enum eTCPCommand : int
    {
        Ack = 0,
        Down_Messages = 1,
        SensorID_List = 2,
        Gateway_Config = 3,
        Reform_Network = 4,
        Reset_Gateway_Defaults = 5,
        Location_Information = 6, 
        Request_Identifiers_From_MAC = 7,
        Send_Gateway_Configuration = 8,
        File_Upload = 9,
        Status_Information = 10,
        Startup_Information = 11,
        /// <summary>
        /// Alias sharing the value 11, so a received 11 matches both this name and
        /// Startup_Information.
        /// </summary>
        Send_Version = Startup_Information,
        Gateway_Bootloader = 250,
        Sensor_Bootloader = 251
    }
}
