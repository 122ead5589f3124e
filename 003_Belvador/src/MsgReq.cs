namespace Belvador
{
    /// <summary>
    /// Request types of the v1.0 (MSP) packets; the values are the MSP.MTYPE_* constants.
    /// </summary>
    public enum MsgReq : byte
    {
        SENSOR_CONFIG = MSP.MTYPE_RDATA,        // read a configuration sector
        SET_TIME = MSP.MTYPE_STIME,             // set the access point's time
        SET_MODE = MSP.MTYPE_SMODE,             // set the access point's mode (idle/active/test)
        SENSOR_ACTIVE_MODE = MSP.MTYPE_SMODE,   // mode request sent once the time is set
        SET_MDF = MSP.MTYPE_WMSG,               // waiting message flag for a device
        SET_ACTION_CTRL = MSP.MTYPE_ACTL,       // action control
        F_DATA = MSP.MTYPE_ACTL,                // action control (v1.0 form)
    }
}
