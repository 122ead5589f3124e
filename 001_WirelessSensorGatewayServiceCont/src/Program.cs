/*
 * Starts or stops a named Windows service from the command line, but only when the process runs
 * with administrator rights. Arguments are read in order: "start" or "stop", in any letter case,
 * set the action, and any other argument becomes the service name. Each failure is written both to
 * the console and to the Application event log under its own source.
 */
using System;
using System.ServiceProcess;
using System.Security.Principal;
using System.Diagnostics;

namespace WirelessSensorGatewayServiceController
{
    class Program
    {
        static void Main(string[] args)
        {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            bool isRunAsAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);

            if (isRunAsAdmin == false)
            {
                WriteErrorToLog("Unable to start service!  Service Controller was not started with administrative permissions.");
                Console.WriteLine("Unable to start service!  Service Controller was not started with administrative permissions.");
            }
            else
            {
                bool isStartService = false;
                string serviceName = string.Empty;

                // The last action word and the last other argument win, so "stop MySvc start"
                // starts MySvc; with no action word the default is stop.
                foreach (string arg in args)
                {
                    if (arg.ToLower() == "start")
                        isStartService = true;
                    else if (arg.ToLower() == "stop")
                        isStartService = false;
                    else
                        serviceName = arg;
                }

                if (string.IsNullOrEmpty(serviceName))
                {
                    WriteErrorToLog("Unable to control service!  No service name was given.");
                    Console.WriteLine("Unable to control service!  No service name was given.");
                    return;
                }

                ServiceController service = new ServiceController(serviceName);
                if (isStartService == true)
                {
                    // A service that is already running is left alone.
                    if ((service != null) && (service.Status != ServiceControllerStatus.Running))
                        service.Start();
                }
                else
                {
                    // Only a Running service is stopped, so a paused or pending service is left as
                    // it is.
                    if ((service != null) && (service.Status == ServiceControllerStatus.Running))
                        service.Stop();
                }
            }
        }

        private static void WriteErrorToLog(string error)
        {
            string sSource = "Wireless Sensor Gateway Service Controller";

            // The source is registered in the Application log the first time it is missing.
            if (!EventLog.SourceExists(sSource))
                EventLog.CreateEventSource(sSource, "Application");

            EventLog.WriteEntry(sSource, error, EventLogEntryType.Error);
        }
    }
}
