/*
 * Lets the gateway be started from a window. The button disables itself and starts a worker
 * thread, which builds a WirelessSensorGateway and runs its DebugStart with this form's handle.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace GatewayService
{
    public partial class DebugStart : Form
    {
        public DebugStart()
        {
            InitializeComponent();
        }

        private void btnRunGateway_Click(object sender, EventArgs e)
        {
            Thread thS = new System.Threading.Thread(new ParameterizedThreadStart(delegate(object handle) 
            {
                try
                {
                    WirelessSensorGateway gs = new WirelessSensorGateway();
                    gs.DebugStart((IntPtr)handle);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Could Start Server \r\n" + ex.Message);
                    Action a = () => 
                    {
                        this.btnRunGateway.Enabled = true;
                    };

                    // The worker is not the UI thread, so re-enabling the button after a failed
                    // start is marshalled through BeginInvoke.
                    this.BeginInvoke(a);
                }
            }));

            this.btnRunGateway.Enabled = false;

            thS.Start(this.Handle);
        }
    }
}
