/*
 * Starts, stops and queries a Windows service through ServiceController. The parameterless
 * overloads act on the WirelessSensorGateway service. Each public call opens its own controller
 * and disposes it. Start and stop check the private status method first, so starting a running
 * service or stopping a stopped one does nothing.
 */
using System.ServiceProcess;

namespace WirelessSensorGatewayAPI
{
    public class WindowsServiceHelper
    {
        public const string WindowsServiceName = "WirelessSensorGateway";

        public static void WindowsServiceStart()
        {
            WindowsServiceStart(WindowsServiceName);
        }

        public static void WindowsServiceStart(string serviceName)
        {
            using (ServiceController windowsController = new ServiceController(serviceName))
            {
                if (!IsWindowsServiceRunning(windowsController))
                    windowsController.Start();
            }
        }

        public static void WindowsServiceStop()
        {
            WindowsServiceStop(WindowsServiceName);
        }
		
        public static void WindowsServiceStop(string serviceName)
        {
            using (ServiceController windowsController = new ServiceController(serviceName))
            {
                if (IsWindowsServiceRunning(windowsController))
                    windowsController.Stop();
            }
        }

        public static bool IsWindowsServiceRunning()
        {
            return IsWindowsServiceRunning(WindowsServiceName);
        }
		
        public static bool IsWindowsServiceRunning(string serviceName)
        {
            using (ServiceController windowsController = new ServiceController(serviceName))
            {
                return IsWindowsServiceRunning(windowsController);
            }
        }
		
        /// <summary>
        /// A null controller counts as not running. Any error reading Status other than
        /// NotImplementedException, such as the service not being installed, also gives false. In
        /// that case WindowsServiceStart still calls Start, which throws from the
        /// ServiceController.
        /// </summary>
        private static bool IsWindowsServiceRunning(ServiceController windowsServiceController)
        {
            try
            {
                return ((windowsServiceController != null) && (windowsServiceController.Status == ServiceControllerStatus.Running));
            }
            catch (System.NotImplementedException) { return true; } // Mono cannot ask the service manager: take the service as running
            catch { return false; }
        }
    }
}
