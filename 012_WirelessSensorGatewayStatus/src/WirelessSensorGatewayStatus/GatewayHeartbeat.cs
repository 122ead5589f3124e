using System;
using System.Windows.Forms;

namespace WirelessSensorGatewayStatus
{
    public partial class GatewayHeartbeat : Form
    {
        #region [ Members ]

        private GatewayStatus _StatusWindow;

        #endregion

        #region [ Constructors ]

        public GatewayHeartbeat(GatewayStatus statusWindow)
        {
            InitializeComponent();
            _StatusWindow = statusWindow;
        }

        #endregion

        // This event is called when the window is loaded.
        private void GatewayHeartbeat_Load(object sender, EventArgs e)
        {
            this.Top = _StatusWindow.Top;
            this.Left = _StatusWindow.Left;
        }

        // This event is called when the save button is clicked: the service takes the minutes as a UInt16, from 1 to 720.
        private void btnSaveHeartbeat_Click(object sender, EventArgs e)
        {
            ushort minutes;

            if (!ushort.TryParse(txtHeartbeat.Text, out minutes) || minutes < 1 || minutes > 720)
            {
                MessageBox.Show("Heartbeat must be a number of minutes from 1 to 720!");
                return;
            }

            byte[] data = new byte[3];
            data[0] = 101;
            Array.Copy(BitConverter.GetBytes(minutes), 0, data, 1, 2);

            _StatusWindow.SendRequestToGateway(data);
            this.Close();
        }
    }
}
