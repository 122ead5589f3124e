/*
 * Advanced settings screen for one sensor type, with Wi-Fi gateway settings shown only for Wi-Fi
 * sensors. The caller sets Sensor and DesktopInstance. On load, the sensor is reloaded by ID, its
 * gateway is looked up, and the child grids are filled, or locked when the sensor cannot accept
 * updates. Save copies the grids back into the sensor and, for Wi-Fi sensors, into the gateway and
 * its three credential slots. It then saves, refreshes the desktop's copy and opens the sensor
 * details.
 */
using Belvador;
using EllaTix;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using ToggleSwitch;
using WPFDesignUserControl;
using System.Timers;

namespace ZalleDex.Views.Sensor.FenneTro._64
{
    /// <summary>
    /// Interaction logic for AdvancedEdit64.xaml
    /// </summary>
    public partial class AdvancedEdit64 : UserControl, ISensor, IDesktopInstance
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(AdvancedEdit64), new UIPropertyMetadata(null));
        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set
            {
                DataContext = value;               
            }
        }

        private Desktop desktopInstance;
        /// <summary>
        /// Must be set before Save is clicked; the save handler uses it to refresh the sensor and
        /// switch the main content.
        /// </summary>
        public Desktop DesktopInstance { get { return desktopInstance; } set { desktopInstance = value; } }

        public AdvancedEdit64()
        {
            InitializeComponent();
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Reloads from the database using the ID of the sensor the caller assigned, so Sensor
            // must be set before Loaded fires; the new object replaces DataContext, which the
            // child grids inherit.
            Sensor = Belvador.Sensor.Load(Sensor.SensorID);
            Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);
            // The recovery and Wi-Fi sections are shown and filled only when the sensor is Wi-Fi
            // and a gateway with a type is found; the save handler checks the same condition.
            if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
            {
                uxRecoveryGrid.Visibility = Visibility.Visible;
                uxWiFiSensor.Visibility = Visibility.Visible;
                // Any positive LED time shows as on; saving writes back 1 or 0, so a stored 5
                // becomes 1.
                if (g.LedActiveTime > 0)
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = true;
                }
                else
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = false;
                }
                uxWiFiSensor.uxServerhostAddressTxtBox.Text = g.ServerHostAddress;  
                uxWiFiSensor.uxPortText.Text = g.Port.ToString();
                uxWiFiSensor.staticIpAddressTextBox.Text = g.GatewayIP;
                // An empty static IP turns the static toggle off; a non-empty one makes the
                // address box visible and leaves the toggle as it was.
                if (uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") || uxWiFiSensor.staticIpAddressTextBox.Text == null)
                    uxWiFiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWiFiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                uxWiFiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
                uxWiFiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                uxWiFiSensor.uxGatewayDNS.Text = g.GatewayDNS;
                // Credential slots 1 to 3 map to the three SSID and key pairs, in the same order
                // the save handler writes them.
                uxWiFiSensor.SSID1.Text = g.WifiCredential(1).SSID;
                uxWiFiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;
                uxWiFiSensor.SSID2.Text = g.WifiCredential(2).SSID;
                uxWiFiSensor.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;
                uxWiFiSensor.SSID3.Text = g.WifiCredential(3).SSID;
                uxWiFiSensor.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;
            }
            else
            {
                uxRecoveryGrid.Visibility = Visibility.Collapsed;
                uxWiFiSensor.Visibility = Visibility.Collapsed;
            }
            // When updates are blocked, the inputs keep showing their loaded values but become
            // read-only or disabled.
            if (!Sensor.CanUpdate)
            {
                uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
                uxEventDetectGrid.uxEventDropDown.IsReadOnly = true;
                uxEventDetectGrid.uxEventDetect.IsEnabled = false;
                uxEventDetectGrid.uxEventLabel.IsEnabled = false;
                uxRearmTimeGrid.uxRearmSlider.IsEnabled = false;
                uxRearmTimeGrid.uxRearmTime.IsEnabled = false;
                uxRearmTimeGrid.uxRearmTxtBox.IsReadOnly = true;
                uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;
                uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;
                uxStartEndTimeGrid.uxEndTime.IsEnabled = false;
                uxStartEndTimeGrid.uxSensorOn.IsEnabled = false;
                uxStartEndTimeGrid.uxSensorTime.IsEnabled = false;
                uxStartEndTimeGrid.uxStartTime.IsEnabled = false;
                uxWiFiSensor.uxDefaultRouterIP.IsReadOnly = true;
                uxWiFiSensor.uxFlashLED.IsEnabled = false;
                uxWiFiSensor.uxGatewayDNS.IsReadOnly = true;
                uxWiFiSensor.uxGatewaySubnet.IsReadOnly = true;
                uxWiFiSensor.uxPortText.IsReadOnly = true;
                uxWiFiSensor.uxSecurityKey.IsEnabled = false;
                uxWiFiSensor.uxSecurityKey2.IsEnabled = false;
                uxWiFiSensor.uxSecurityKey3.IsEnabled = false;
                uxWiFiSensor.uxSecurityTypeComboBox.IsReadOnly = true;
                uxWiFiSensor.uxSecurityTypeComboBox2.IsReadOnly = true;
                uxWiFiSensor.uxSecurityTypeComboBox3.IsReadOnly = true;
                uxWiFiSensor.uxServerhostAddressTxtBox.IsReadOnly = true;
                uxWiFiSensor.uxToggleStatic.IsEnabled = false;
                uxWiFiSensor.staticIpAddressTextBox.IsReadOnly = true;
                uxWiFiSensor.SSID1.IsReadOnly = true;
                uxWiFiSensor.SSID2.IsReadOnly = true;
                uxWiFiSensor.SSID3.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Sensor fields are set in memory first, the credentials and gateway are saved next and
        /// the sensor last, so an exception after the gateway save leaves the gateway changes
        /// stored while the sensor's are not.
        /// </summary>
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;
                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                // Fixed at 1 on every save, as is measurements per transmission below; the form
                // has no input for either.
                Sensor.MaximumNetworkHops = 1;
                // Local time minus UTC; in a UTC+2 zone this is 2 hours, so a start time of 08:00
                // is passed on as 06:00.
                TimeSpan localOffset = DateTime.Now.Subtract(DateTime.UtcNow);
                Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(localOffset), uxStartEndTimeGrid.uxEndTime.Time.Subtract(localOffset));
                Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
                Sensor.MeasurementsPerTransmission = 1;
                // The drop-down's selected index is stored as the detection type, so the item
                // order in that list defines the stored values.
                Sensor.EventDetectionType = uxEventDetectGrid.uxEventDropDown.SelectedIndex;
                // The gateway is looked up again rather than kept from load, under the same Wi-Fi
                // condition.
                Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);
                if ( Sensor.IsWiFiSensor && g != null && g.GatewayType != null )
                {
                        g.LedActiveTime = uxWiFiSensor.uxFlashLED.IsChecked ? 1 : 0;
                        g.ServerHostAddress = uxWiFiSensor.uxServerhostAddressTxtBox.Text;
                        g.Port = uxWiFiSensor.uxPortText.Text.ToInt();
                        g.GatewayIP = uxWiFiSensor.staticIpAddressTextBox.Text;
                        g.GatewaySubnet = uxWiFiSensor.uxGatewaySubnet.Text;
                        g.DefaultRouterIP = uxWiFiSensor.uxDefaultRouterIP.Text;
                        g.GatewayDNS = uxWiFiSensor.uxGatewayDNS.Text;
                        // Each credential slot is edited and saved on its own before the gateway
                        // itself.
                        GatewayWIFICredential w1 = g.WifiCredential(1);
                        GatewayWIFICredential w2 = g.WifiCredential(2);
                        GatewayWIFICredential w3 = g.WifiCredential(3);

                        w1.SSID = uxWiFiSensor.SSID1.Text;
                        w1.PassPhrase = uxWiFiSensor.uxSecurityKey.Password;
                        w2.SSID = uxWiFiSensor.SSID2.Text;
                        w2.PassPhrase = uxWiFiSensor.uxSecurityKey2.Password;
                        w3.SSID = uxWiFiSensor.SSID3.Text;
                        w3.PassPhrase = uxWiFiSensor.uxSecurityKey3.Password;

                        w1.Save();
                        w2.Save();
                        w3.Save();
                        g.Save();
                }
                Sensor.RearmTime = uxRearmTimeGrid.uxRearmTxtBox.Text.ToInt();
                Sensor.Save();
                // The desktop's copy is refreshed from the database before the details view is
                // built from FindSensor, so that view shows the saved values.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Only a generic message is shown; the exception text goes to the desktop log.
                MessageBox.Show("Error");
                Desktop.Log("AdvancedEdit: " + ex.Message);
            }
        }
    }
}
