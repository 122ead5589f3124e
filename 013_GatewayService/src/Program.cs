/*
 * Starts the gateway as a Windows service, or shows a DebugStart form instead when a debugger is
 * attached.
 */
using System.Windows.Forms;
using GatewayService;

namespace GatewayService
{
    static class Program
    {
        static void Main()
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                Application.Run(new DebugStart());
            }
            else System.ServiceProcess.ServiceBase.Run(new System.ServiceProcess.ServiceBase[] { new WirelessSensorGateway() });
        }
    }
}
