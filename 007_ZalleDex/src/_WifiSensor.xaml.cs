/*
 * Edits the Wi-Fi settings of the gateway tied to a sensor. On load, only sensors with type ID 4
 * keep the panel. The gateway is fetched by sensor ID, its first Wi-Fi credential fills the SSID,
 * security mode and passphrase, and the port fields appear when the gateway type supports a host
 * port. The button and the toggles each reload the gateway by sensor ID and save at once, so
 * nothing is kept between handlers.
 */
using System;
using Belvador;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _WifiSensor.xaml
    /// </summary>
    public partial class _WifiSensor : UserControl, ISensor
    {

        public _WifiSensor()
        {
            InitializeComponent();
        }
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_WifiSensor), new UIPropertyMetadata(null));
        public Belvador.Sensor Sensor
        {
            get
            {
                return this.DataContext as Belvador.Sensor;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public void Page_Load(object sender, RoutedEventArgs e)
        {

            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // Any other sensor type collapses the whole grid, so the button and toggles can't
                // be reached for it.
                if (Sensor.SensorTypeID == 4)
                {
                    Gateway gw = Gateway.LoadBySensorID(Sensor.SensorID);
                    // When no gateway is found, the fields keep their XAML defaults and the port
                    // row stays collapsed.
                    if (gw != null)
                    {
                        //this section is the new wifi config (3 network settings)
                        SSID1.Text = gw.WifiCredential(1).SSID;
                        if (Sensor.CanUpdate && !gw.IsDirty)
                        {                            
                            uxSecurityTypeComboBox.Visibility = Visibility.Visible;
                            // Both branches make the combo box visible and list every
                            // eWIFI_SecurityMode value, so the list shown does not depend on
                            // CanUpdate or IsDirty.
                            uxSecurityTypeComboBox.ItemsSource = Enum.GetValues(typeof(eWIFI_SecurityMode));
                        }
                        else
                        {
                            uxSecurityTypeComboBox.Visibility = Visibility.Visible;
                            uxSecurityTypeComboBox.ItemsSource = Enum.GetValues(typeof(eWIFI_SecurityMode));                            
                        }
                        // Only credential slot 1 is shown here, while clearing removes slots 1 to
                        // 3.
                        uxSecurityTypeComboBox.SelectedItem = gw.WifiCredential(1).WIFISecurityMode;
                        uxSecurityKey.Password = gw.WifiCredential(1).PassPhrase;

                        //port
                        if (gw.GatewayType.SupportsHostPort)
                        {
                            uxPortLabel.Visibility = Visibility.Visible;
                            uxPortText.Visibility = Visibility.Visible;
                            uxPortImg.Visibility = Visibility.Visible;
                        }
                    }
                }
                else
                    Wifi.Visibility = Visibility.Collapsed;
            }
        }

        private void ClearWiFiSetting(object sender, RoutedEventArgs e)
        {
            Gateway gw = Gateway.LoadBySensorID(Sensor.SensorID);
            try
            {
                if (gw != null)
                {
                    // The network count is set to zero and the gateway is marked dirty and saved
                    // before any credential is deleted; each of slots 1, 2 and 3 is then deleted
                    // only if it exists.
                    gw.WiFiNetworkCount = 0;
                    gw.IsDirty = true;
                    gw.Save();
                    Belvador.GatewayWIFICredential credential = gw.WifiCredential(1);
                    if (credential != null)
                    {
                        credential.Delete();
                    }
                    credential = gw.WifiCredential(2);
                    if (credential != null)
                    {
                        credential.Delete();
                    }
                    credential = gw.WifiCredential(3);
                    if (credential != null)
                    {
                        credential.Delete();
                    }
                    // Success is shown only when a gateway was found; when there is none, the
                    // click does nothing visible.
                    System.Windows.MessageBox.Show("Success");
                }
            }
            catch(Exception ex)
            {
                // Any exception from saving or deleting shows a generic message and logs only the
                // exception's message text.
                System.Windows.MessageBox.Show("Error");
                Desktop.Log(ex.Message);
            }
        }

        private void LED_On(object sender, RoutedEventArgs e)
        {
            Gateway gw = Gateway.LoadBySensorID(Sensor.SensorID);
            // LedActiveTime is set to 1 when the switch turns on and to 0 when it turns off, and
            // is saved at once.
            if (gw == null)
                return;
            gw.LedActiveTime = 1;
            gw.Save();
        }

        private void LED_Off(object sender, RoutedEventArgs e)
        {
            Gateway gw = Gateway.LoadBySensorID(Sensor.SensorID);
            if (gw == null)
                return;
            gw.LedActiveTime = 0;
            gw.Save();
        }

        private void StaticIPAddress_On(object sender, RoutedEventArgs e)
        {
            // Turning the static IP switch on shows the IP address label, box and image to enter
            // the address in; turning it off hides them.
            staticIpAddressLabel.Visibility = Visibility.Visible;
            staticIpAddressTextBox.Visibility = Visibility.Visible;
            staticIpAddressimg.Visibility = Visibility.Visible;
        }

        private void StaticIPAddress_Off(object sender, RoutedEventArgs e)
        {
            staticIpAddressLabel.Visibility = Visibility.Collapsed;
            staticIpAddressTextBox.Visibility = Visibility.Collapsed;
            staticIpAddressimg.Visibility = Visibility.Collapsed;
        }
    }
}
