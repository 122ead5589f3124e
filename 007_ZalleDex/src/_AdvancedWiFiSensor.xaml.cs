/*
 * Shows and edits the advanced Wi-Fi settings of a gateway sensor in a WPF user control whose
 * DataContext holds the Sensor. On load, a sensor of type 4 has its gateway record looked up by
 * sensor ID, and three Wi-Fi credential slots are copied into SSID boxes, security-mode combo
 * boxes and password boxes. Any other sensor type has the whole advanced panel collapsed. The
 * button handlers reload the gateway each time by the same sensor ID, change a field such as the
 * network count or the LED time, and save it. The static IP handlers only show or hide their input
 * controls.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex
{
    public partial class _AdvancedWiFiSensor : UserControl, ISensor
    {
        public _AdvancedWiFiSensor()
        {
            InitializeComponent();
        }

        public Sensor Sensor
        {
            get { return DataContext as Sensor; }
            set { DataContext = value; }
        }

        /// <summary>
        /// This is skipped in the designer, where no Sensor is bound. At run time it needs Sensor
        /// to be set, because SensorTypeID is read without a null check.
        /// </summary>
        public void Page_Load(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {                
                if (Sensor.SensorTypeID == 4) //Sensor is a SC-Gateway
                {
                    // The gateway row is loaded by the sensor's ID; when none is found, g is null
                    // and every field keeps its initial content.
                    Belvador.Gateway g = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);
                    
                    if (g != null)
                    {
                        // Slots 1 to 3 are the gateway's three credentials, and each SSID box
                        // shows the matching slot.
                        SSID1.Text = g.WifiCredential(1).SSID;
                        SSID2.Text = g.WifiCredential(2).SSID;
                        SSID3.Text = g.WifiCredential(3).SSID;

                        if (Sensor.CanUpdate && !g.IsDirty)
                        {
                            uxSecurityTypeComboBox.Visibility = Visibility.Visible;
                            // ItemsSource is the full list of eWIFI_SecurityMode values, so
                            // setting SelectedItem to the slot's stored mode picks the matching
                            // entry.
                            uxSecurityTypeComboBox.ItemsSource = Enum.GetValues(typeof(Belvador.eWIFI_SecurityMode));
                            uxSecurityTypeComboBox.SelectedItem = g.WifiCredential(1).WIFISecurityMode;

                            uxSecurityTypeComboBox2.Visibility = Visibility.Visible;
                            uxSecurityTypeComboBox2.ItemsSource = Enum.GetValues(typeof(Belvador.eWIFI_SecurityMode));
                            uxSecurityTypeComboBox2.SelectedItem = g.WifiCredential(2).WIFISecurityMode;

                            uxSecurityTypeComboBox3.Visibility = Visibility.Visible;
                            uxSecurityTypeComboBox3.ItemsSource = Enum.GetValues(typeof(Belvador.eWIFI_SecurityMode));
                            uxSecurityTypeComboBox3.SelectedItem = g.WifiCredential(3).WIFISecurityMode;
                        }
                        else
                        {
                            uxSecurityTypeComboBox.Visibility = Visibility.Visible;
                            uxSecurityTypeComboBox.ItemsSource = Enum.GetValues(typeof(Belvador.eWIFI_SecurityMode));
                            uxSecurityTypeComboBox.SelectedItem = g.WifiCredential(1).WIFISecurityMode;

                            uxSecurityTypeComboBox2.Visibility = Visibility.Visible;
                            uxSecurityTypeComboBox2.ItemsSource = Enum.GetValues(typeof(Belvador.eWIFI_SecurityMode));
                            uxSecurityTypeComboBox2.SelectedItem = g.WifiCredential(2).WIFISecurityMode;

                            uxSecurityTypeComboBox3.Visibility = Visibility.Visible;
                            uxSecurityTypeComboBox3.ItemsSource = Enum.GetValues(typeof(Belvador.eWIFI_SecurityMode));
                            uxSecurityTypeComboBox3.SelectedItem = g.WifiCredential(3).WIFISecurityMode;
                        }

                        // PasswordBox.Password is not a bindable property, so passphrases are
                        // copied in code.
                        uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;
                        uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;
                        uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;

                        // The port label, text box and image are only ever made visible here;
                        // nothing in this class collapses them.
                        if (g.GatewayType.SupportsHostPort == true)
                        {
                            uxPortLabel.Visibility = Visibility.Visible;
                            uxPortText.Visibility = Visibility.Visible;
                            uxPortImg.Visibility = Visibility.Visible;
                        }

                    }
                }
                else advancedWiFi.Visibility = Visibility.Collapsed;
            }

        }

        //ClearWiFiSetting removes all WiFi settings from the gateway and it's database
        //This function is called when the clear wifi settings button is clicked
        private void ClearWiFiSetting(object sender, RoutedEventArgs e)
        {
            // The gateway is re-read by sensor ID on each click; nothing is kept from Page_Load.
            Belvador.Gateway g = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);
            try
            {

                // When no gateway is found, nothing changes and no message appears.
                if (g != null)
                {
                    //Sets the gateway number of wifi credentials to 0
                    g.WiFiNetworkCount = 0;

                    //This will call a function on the next checkin that will erase the gateway's wifi credentials
                    g.IsDirty = true;

                    //Save the gateways in the gateway table
                    g.Save();

                    //Save changes to DB
                    Belvador.GatewayWIFICredential gatewayWifiCredential = g.WifiCredential(1);
                    // The gateway row is saved with a zero count and the dirty flag before any
                    // credential is deleted. Each slot is null-checked because WifiCredential can
                    // return null for a slot.
                    if (gatewayWifiCredential != null)
                    {
                        gatewayWifiCredential.Delete();
                    }
                    gatewayWifiCredential = g.WifiCredential(2);
                    if (gatewayWifiCredential != null)
                    {
                        gatewayWifiCredential.Delete();
                    }
                    gatewayWifiCredential = g.WifiCredential(3);
                    if (gatewayWifiCredential != null)
                    {
                        gatewayWifiCredential.Delete();
                    }

                    // Success appears only after the save and all three slot checks finish without
                    // throwing.
                    MessageBox.Show("Success");

                }
            }
            catch (Exception ex)
            {
                // Any exception from the save or the deletions ends up here: the user sees only
                // "Error", and the exception message is passed to Desktop.Log.
                MessageBox.Show("Error");
                Desktop.Log(ex.Message);
            }
        }

        //This is used to turn on Power LED
        //When this is called from the gateway UI it will inform the gateway to flash it's power LEd
        private void LED_On(object sender, RoutedEventArgs e)
        {
            // Each LED handler reloads the gateway by sensor ID and saves only the LedActiveTime
            // change: 1 here, 0 in LED_Off.
            Belvador.Gateway g = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);
            g.LedActiveTime = 1;
            g.Save();
        }

        //This is used to turn off Power LED
        private void LED_Off(object sender, RoutedEventArgs e)
        {
            Belvador.Gateway g = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);
            g.LedActiveTime = 0;
            g.Save();
        }

        /// <summary>
        /// The static IP handlers only switch the visibility of the label, text box and image; no
        /// value is read or stored here.
        /// </summary>
        private void StaticIPAddress_On(object sender, RoutedEventArgs e)
        {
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

        /// <summary>
        /// Registers a Sensor dependency property with a null default. The Sensor accessor above
        /// reads and writes DataContext rather than this property's value.
        /// </summary>
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(_AdvancedWiFiSensor), new UIPropertyMetadata(null));
    }
}
