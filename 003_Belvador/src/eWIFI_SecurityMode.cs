namespace Belvador
{
    /// <summary>
    /// Wi-Fi security mode of one access slot of a Wi-Fi sensor/gateway configuration page (byte 99 of the slot).
    /// The desktop program (007) names the modes Open/WEP/WPA, the Wi-Fi console tool (009) SECURITY_NONE/WEP/TKIP:
    /// SECURITY_NONE is Open and TKIP is WPA under their names (a list of the modes takes each value once).
    /// </summary>
    public enum eWIFI_SecurityMode
    {
        Open = 0,
        WEP = 1,
        WPA = 2,
        SECURITY_NONE = Open,
        TKIP = WPA
    }
}
