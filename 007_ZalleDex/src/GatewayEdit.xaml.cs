/*
 * Edits one gateway's settings in a user control whose data context is the gateway object itself.
 * On load it formats the MAC address for display and shows or collapses form rows by what the
 * gateway's type supports. The DHCP check box and SetUIForGatewayIP keep the static IP rows in
 * step. The Reform, Reset and Save buttons each change the gateway and then ask the desktop host
 * to reload it from the database by its ID.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;


namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for GatewayEdit.xaml
    /// </summary>
    public partial class GatewayEdit : UserControl, IDesktopInstance
    {
        public Desktop DesktopInstance { get; set; }
        
        
        public static readonly DependencyProperty GatewayProperty = DependencyProperty.Register("Gateway", typeof(Belvador.Gateway), typeof(GatewayEdit), new UIPropertyMetadata(null));
        /// <summary>
        /// Reads and writes DataContext directly, so assigning a gateway here also rebinds every
        /// binding in the XAML.
        /// </summary>
        public Belvador.Gateway Gateway
        {
            get { return this.DataContext as Belvador.Gateway; }
            set { this.DataContext = value; }
        }

        public GatewayEdit()
        {
            InitializeComponent();
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(Gateway.MacAddress))
            {
                switch (Gateway.GatewayTypeID)
                {
                    case 4:
                    case 5:
                    case 6:
                    case 7: 
                        // A 12-character MAC gets colons inserted from the right so earlier
                        // indices stay valid: "AABBCCDDEEFF" becomes "AA:BB:CC:DD:EE:FF". Any
                        // other length is shown as stored.
                        uxMacAddress.Text = Gateway.MacAddress.Length == 12 ? Gateway.MacAddress.Insert(10, ":").Insert(8, ":").Insert(6, ":").Insert(4, ":").Insert(2, ":") : Gateway.MacAddress;
                        break;
                    case 17:
                    case 18:
                    case 22:
                    case 23:
                        // Expects two parts split by '|'. The first part is parsed as a number and
                        // shown in hex, so "255" becomes "FF". The second part needs at least six
                        // characters and is grouped by inserts from the right, so "5551234567"
                        // becomes "(555) 123-4567".
                        uxMacAddress.Text = string.Format("{0}:{1}", Convert.ToInt64(Gateway.MacAddress.Split('|')[0]).ToString("X"), Gateway.MacAddress.Split('|')[1].Insert(6, "-").Insert(3, ") ").Insert(0, "("));
                        break;
                }
            }
            else
            {
                rowMacAddress.Height = new GridLength(0);
            }

            // Each row is 30 units tall when the gateway type supports the field and collapses to
            // 0 when it does not.
            rowHost.Height = new GridLength((Gateway.GatewayType.SupportsHostAddress ? 30 : 0));
            rowPort.Height = new GridLength((Gateway.GatewayType.SupportsHostPort ? 30 : 0));
            rowHost2.Height = new GridLength((Gateway.GatewayType.SupportsHostAddress2 ? 30 : 0));
            rowPort2.Height = new GridLength((Gateway.GatewayType.SupportsHostPort2 ? 30 : 0));

            uxDHCP.IsChecked = Gateway.GatewayIP == "0.0.0.0" ? true : false;
            SetUIForGatewayIP();

            // A reset request that is already pending keeps the button disabled, matching the
            // state Reform_Click leaves it in.
            if (Gateway.SendResetNetworkRequest)
            {
                uxReform.Content = "Command Set";
                uxReform.IsEnabled = false;
            }
        }

        void DHCP_CheckedChanged(object sender, RoutedEventArgs e)
        {
            SetUIForGatewayIP();
        }

        void SetUIForGatewayIP()
        {
            // Types without gateway IP support hide the DHCP row and every address row, whatever
            // the check box says.
            if (Gateway.GatewayType.SupportsGatewayIP == false)
            {
                rowDHCP.Height = new GridLength(0);
                rowIPAddress.Height = new GridLength(0);
                rowNetworkMask.Height = new GridLength(0);
                rowDefualtGateway.Height = new GridLength(0);
                rowDNS.Height = new GridLength(0);
                rowDNS2.Height = new GridLength(0);
                return;
            }

            if(uxDHCP.IsChecked == true)
            {
                rowIPAddress.Height = new GridLength(0);
                rowNetworkMask.Height = new GridLength(0);
                rowDefualtGateway.Height = new GridLength(0);
                rowDNS.Height = new GridLength(0);
                rowDNS2.Height = new GridLength(0);
            }
            else
            {
                rowIPAddress.Height = new GridLength(30);
                rowNetworkMask.Height = new GridLength(30);
                rowDefualtGateway.Height = new GridLength(30);
                rowDNS.Height = new GridLength(30);
                // The secondary DNS row appears only under static addressing and only when the
                // type supports it.
                rowDNS2.Height = new GridLength((Gateway.GatewayType.SupportsSecondaryDNS ? 30 : 0));
            }
        }

        void Reform_Click(object sender, RoutedEventArgs e)
        {
            // Saves the request flag first, then reloads so the desktop's copy of the gateway
            // matches the database.
            Gateway.SendResetNetworkRequest = true;
            Gateway.Save();
            DesktopInstance.UpdateGatewayFromDatabase(Gateway.GatewayID);
            uxReform.Content = "Command Set";
            uxReform.IsEnabled = false;
        }

        void Reset_Click(object sender, RoutedEventArgs e)
        {
            // No Save call follows, so the desktop reload must see whatever ResetToDefault stored.
            Gateway.ResetToDefault();
            DesktopInstance.UpdateGatewayFromDatabase(Gateway.GatewayID);
            MessageBox.Show("Configurations set to default");
        }

        void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When DHCP is unchecked, GatewayIP keeps the value bound from the form.
                if (uxDHCP.IsChecked == true)
                    Gateway.GatewayIP = "0.0.0.0";

                Gateway.IsDirty = true;
                // The server address is known only once the gateway's configuration page was read: read it before the settings go down.
                if (string.IsNullOrEmpty(Gateway.ServerHostAddress))
                    Gateway.RequestConfigPage = true;
                Gateway.Save();
                DesktopInstance.UpdateGatewayFromDatabase(Gateway.GatewayID);

                MessageBox.Show("Success");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to save settings");
                // The user sees only a generic message, and the log records just the exception's
                // message text.
                Desktop.Log(ex.Message);
            }
        }
    }
}
