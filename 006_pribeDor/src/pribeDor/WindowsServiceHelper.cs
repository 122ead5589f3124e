/*
 * Starts, stops and checks Windows services through ServiceController, with parameterless
 * overloads that target the fixed gateway service name. Each public call opens its own controller,
 * disposes of it afterwards, and consults the private status check first. As a result, start is
 * skipped when the service is already running and stop is skipped when it is not.
 */
using System.ServiceProcess;

namespace pribeDor
{
    public class WindowsServiceHelper
    {
        /// <summary>
        /// Used by the parameterless start and status overloads; stop always needs an explicit
        /// name.
        /// </summary>
        public const string WindowsServiceName = "Wireless Gateway Server";
        #region Start Wireless Gateway Server
        public static void WindowsServiceStart()
        {
            WindowsServiceStart(WindowsServiceName);
        }
		public static void WindowsServiceStart(string serviceName)
		{
			using (ServiceController windowsServiceController = new ServiceController(serviceName))
			{
				// A service in a pending or paused state counts as not running, so Start is still
				// called for it; the call returns without waiting for the Running state.
				if (!IsWindowsServiceRunning(windowsServiceController))
					windowsServiceController.Start();
			}
		}
        #endregion

        #region Stop Wireless Gateway Server
		public static void WindowsServiceStop(string serviceName)
		{
			using (ServiceController windowsServiceController = new ServiceController(serviceName))
			{
				// Stop is requested only from the Running state, and the method does not wait for
				// the service to stop.
				if (IsWindowsServiceRunning(windowsServiceController))
					windowsServiceController.Stop();
			}
		}
        #endregion

        #region Check Wireless Gateway Server is running or not
        public static bool IsWindowsServiceRunning()
		{
			return IsWindowsServiceRunning(WindowsServiceName);
		}
		public static bool IsWindowsServiceRunning(string serviceName)
		{
			using (ServiceController windowsServiceController = new ServiceController(serviceName))
				return IsWindowsServiceRunning(windowsServiceController);
		}
		private static bool IsWindowsServiceRunning(ServiceController windowsServiceController)
		{
            try
            {
                // Any exception from reading Status, such as for a service name that does not
                // exist, becomes false, so an unknown service reads as not running.
                return windowsServiceController != null && windowsServiceController.Status == ServiceControllerStatus.Running;

            }
            catch
            {
                return false;
            }
        }
        #endregion



        
    }
}
