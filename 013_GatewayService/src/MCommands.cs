namespace GatewayService
{
    // Host -> USB radio gateway commands (the first byte of an MSAPI frame's command and data).
    public enum MCommands : byte
    {
        CMD_FORM_NETWORK = 0x20,
        CMD_SET_NETWORK_STATE = 0x21,
        CMD_ADD_DEVICE_TO_NETWORK = 0x22,
        CMD_NOTIFY_MSG_QUEUED = 0x24,
        CMD_SEND_RSL_REQUEST = 0x26,
        CMD_SEND_MESSAGE_REQUEST_READ = 0x70,
        CMD_SEND_MESSAGE_REQUEST_WRITE = 0x72,
        CMD_SEND_MESSAGE_REQUEST_APPLICATION = 0x74,
        CMD_SEND_MESSAGE_BOOTLOADER = 0xD4
    }
}
