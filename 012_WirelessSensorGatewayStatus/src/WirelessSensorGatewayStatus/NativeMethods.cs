using System;
using System.Runtime.InteropServices;

namespace WirelessSensorGatewayStatus
{
    // This class contains methods which interface directly with native code DLLs also
    // known as Windows API functions
    public class NativeMethods
    {
        public const int HWND_BROADCAST = 0xffff;

        [DllImport("user32")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32")]
        public static extern int RegisterWindowMessage(string message);

        // user32 is not there under Mono: there WM_SHOWME is -1, the number of no window message
        public static readonly int WM_SHOWME = Type.GetType("Mono.Runtime") == null ? RegisterWindowMessage("WM_SHOWME") : -1;
    }
}
