using System;
using System.Configuration;
using System.Reflection;
using System.Windows.Forms;

namespace WirelessSensorGatewayStatus
{
    public partial class GatewayLocation : Form
    {
        #region [ Members ]

        private GatewayStatus _StatusWindow;

        #endregion

        #region [ Constructors ]

        public GatewayLocation(GatewayStatus statusWindow)
        {
            InitializeComponent();
            _StatusWindow = statusWindow;
        }

        #endregion

        // This event is called when the window is loaded.
        private void GatewayLocation_Load(object sender, EventArgs e)
        {
            this.Top = _StatusWindow.Top;
            this.Left = _StatusWindow.Left;
            txtGatewayAddress.Text = ConfigurationManager.AppSettings["StatusListenerAddress"];
            txtGatewayPort.Text = ConfigurationManager.AppSettings["StatusListenerPort"];
        }

        // This event is called when the save button is clicked.
        private void btnSaveGatewaySettings_Click(object sender, EventArgs e)
        {
            string gatewayAddress = txtGatewayAddress.Text;
            int port;

            if (!int.TryParse(txtGatewayPort.Text, out port))
            {
                MessageBox.Show("Port must be a number!");
                return;
            }

            if (gatewayAddress.ToLower() == "localhost") gatewayAddress = "127.0.0.1";

            // Store the address in the configuration file the status window reads it from.
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile },
                ConfigurationUserLevel.None);
            config.AppSettings.Settings["StatusListenerAddress"].Value = gatewayAddress;
            config.AppSettings.Settings["StatusListenerPort"].Value = port.ToString();
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
            // Mono's RefreshSection does nothing: drop Mono's cached configuration so the new address is read (no such field on .NET)
            object configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null);
            configSystem?.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(configSystem, null);

            _StatusWindow.GatewayAddressChanged();
            this.Close();
        }
    }
}
