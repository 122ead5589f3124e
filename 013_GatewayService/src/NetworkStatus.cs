/*
 * Defines the numeric codes the gateway uses: command identifiers for messages exchanged with the
 * USB device, and identifiers for the service's logged events.
 */
namespace GatewayService
{
    public enum API_Commands : int
    {
        FORM_NETWORK_REQUEST = 0x20,
        /// <summary>
        /// Unassigned members count up from 0x20, so UPDATE_NETWORK_STATE is 0x21 and
        /// REGISTERED_SENSOR_RESPONSE is 0x27.
        /// </summary>
        UPDATE_NETWORK_STATE,
        REGISTER_SENSOR_REQUEST,
        NETWORK_STATUS_MESSAGE,
        MESSAGE_QUEUED_NOTIFY,
        SENSOR_STATUS_INTICATOR,
        REGISTERED_SENSOR_REQUEST,
        REGISTERED_SENSOR_RESPONSE,

        READ_DATASECTOR_REQUEST = 0x70,
        READ_DATASECTOR_RESPONSE,
        WRITE_DATASECTOR_REQUEST,
        WRITE_DATASECTOR_RESPONSE,

        /// <summary>
        /// Continues from WRITE_DATASECTOR_RESPONSE (0x73), making this 0x74 and APPCMD_RESPONSE
        /// 0x75.
        /// </summary>
        APPCMD_REQUEST,
        APPCMD_RESPONSE,
        DATA_MESSAGE = 0x55,

        BOOTLOADER_REQUEST = 0xD4,
        /// <summary>
        /// Implicitly 0xD5.
        /// </summary>
        BOOTLOADER_RESPONSE
    }

    public enum GatewayServiceEvent
    {
        Other = 10000,
        Service_Started = 10001,
        Service_Stopped = 10002,
        Server_Communication = 10003,
        USB_Event = 10004,
        Socket_Error = 10006,
        Message_From_USB = 10007
    }
}
