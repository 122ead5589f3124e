using System;
using System.Windows.Forms;
using Microsoft.VisualBasic.ApplicationServices;

namespace WirelessSensorGatewayStatus
{
    static class Program
    {
        // Starts the status window once: a second start brings the running window to the front.
        [STAThread]
        static void Main(string[] args)
        {
            new SingleInstanceApplication().Run(args);
        }
    }

    public class SingleInstanceApplication : WindowsFormsApplicationBase
    {
        public SingleInstanceApplication()
        {
            this.IsSingleInstance = true;
            this.EnableVisualStyles = true;
        }

        protected override void OnCreateMainForm()
        {
            this.MainForm = new GatewayStatus();
        }
    }
}
