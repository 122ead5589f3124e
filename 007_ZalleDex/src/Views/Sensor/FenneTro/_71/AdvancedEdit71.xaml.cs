/*
 * Lets a user view and change one sensor's advanced settings and, for WiFi sensors, the network
 * settings of the gateway tied to it. On load it reloads the sensor by the ID of whatever sensor
 * sits in DataContext, fills the WiFi panel from the gateway, and locks the inputs if the sensor
 * cannot be updated. Saving copies the inputs back onto the sensor and gateway and writes them. It
 * then asks the hosting Desktop to refresh its copy of the sensor and replaces the main content
 * with a details view. The host must set DesktopInstance before a save, since the save path calls
 * it three times.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;
using Belvador;
using System.Threading;
using Business;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using ToggleSwitch;
using System.Windows.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace ZalleDex.Views.Sensor.FenneTro._71
{
    /// <summary>
    /// Interaction logic for AdvancedEdit71.xaml
    /// </summary>
    public partial class AdvancedEdit71 : UserControl, ISensor, IDesktopInstance
    {
        /// <summary>
        /// The Sensor accessor below stores its value in DataContext rather than in this registered
        /// property, so XAML bindings see the sensor as their data context.
        /// </summary>
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(global::Belvador.Sensor), typeof(global::ZalleDex.Views.Sensor.FenneTro._71.AdvancedEdit71), new UIPropertyMetadata(null));
        public global::Belvador.Sensor Sensor
        {
            get { return this.DataContext as global::Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Set by the host. Page_Load does not read it, but uxSave_Click uses it to refresh the
        /// sensor and to switch the main content.
        /// </summary>
        private Desktop _DesktopInstance;
        public Desktop DesktopInstance
        {
            get { return _DesktopInstance; }
            set { _DesktopInstance = value; }
        }

        public AdvancedEdit71()
        {
            InitializeComponent();
        }
        #region Page Events
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Replaces the sensor in DataContext with a fresh load by its ID, so the caller must
            // set Sensor before the view loads. The same ID then finds the gateway.
            Sensor = global::Belvador.Sensor.Load(Sensor.SensorID);
            Gateway gateway = Gateway.LoadBySensorID(Sensor.SensorID);
            // The recovery and WiFi panels show only when the sensor is WiFi and a gateway with a
            // type exists. uxSave_Click checks the same condition before it writes any gateway
            // field.
            if (Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
            {
                uxRecoveryGrid.Visibility = System.Windows.Visibility.Visible;
                uxWiFiSensor.Visibility = System.Windows.Visibility.Visible;
                // Any positive LedActiveTime checks the box, and saving writes back 1 or 0. A
                // stored 5 is therefore saved as 1 unless the box is cleared.
                if (gateway.LedActiveTime > 0)
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = true;
                }
                else
                {
                    uxWiFiSensor.uxFlashLED.IsChecked = false;
                }
                uxWiFiSensor.uxServerhostAddressTxtBox.Text = gateway.ServerHostAddress;
                uxWiFiSensor.uxPortText.Text = gateway.Port.ToString();
                uxWiFiSensor.staticIpAddressTextBox.Text = gateway.GatewayIP;
                // An empty static address turns the static toggle off. Any other address makes its
                // text box visible.
                if (uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") || uxWiFiSensor.staticIpAddressTextBox.Text == null)
                    uxWiFiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWiFiSensor.staticIpAddressTextBox.Visibility = System.Windows.Visibility.Visible;

                uxWiFiSensor.uxGatewaySubnet.Text = gateway.GatewaySubnet;
                uxWiFiSensor.uxDefaultRouterIP.Text = gateway.DefaultRouterIP;
                uxWiFiSensor.uxGatewayDNS.Text = gateway.GatewayDNS;
                // The gateway keeps three credential slots, numbered 1 to 3, and each is shown as
                // an SSID box and a password box.
                uxWiFiSensor.SSID1.Text = gateway.WifiCredential(1).SSID;
                uxWiFiSensor.uxSecurityKey.Password = gateway.WifiCredential(1).PassPhrase;
                uxWiFiSensor.SSID2.Text = gateway.WifiCredential(2).SSID;
                uxWiFiSensor.uxSecurityKey2.Password = gateway.WifiCredential(2).PassPhrase;
                uxWiFiSensor.SSID3.Text = gateway.WifiCredential(3).SSID;
                uxWiFiSensor.uxSecurityKey3.Password = gateway.WifiCredential(3).PassPhrase;
                
            }
            else
            {
                uxRecoveryGrid.Visibility = System.Windows.Visibility.Collapsed;
                uxWiFiSensor.Visibility = System.Windows.Visibility.Collapsed;
            }
            // When the sensor cannot be updated, the input controls become read-only or disabled
            // while still showing the loaded values.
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
        /// Copies the form onto the sensor and, under the same WiFi condition as Page_Load, onto
        /// the gateway and its three credentials, then saves.
        /// </summary>
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;
                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                // Hop count and measurements per transmission are fixed at 1 here rather than read
                // from the form.
                Sensor.MaximumNetworkHops = 1;
                // Shift the local times by the UTC offset so they are stored in UTC
                System.TimeSpan targetOffset = DateTime.Now.Subtract(DateTime.UtcNow);
                // Example: at a local offset of +02:00, a start of 08:00 is stored as 06:00; at
                // -05:00 it becomes 13:00. The offset is taken at the moment of saving.
                Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(targetOffset), uxStartEndTimeGrid.uxEndTime.Time.Subtract(targetOffset));
                Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
                Sensor.MeasurementsPerTransmission = 1;
                Sensor.EventDetectionType = uxEventDetectGrid.uxEventDropDown.SelectedIndex;
                // The gateway is loaded again rather than kept from Page_Load, so the edits go
                // onto the record as it is stored now.
                Gateway gateway = Gateway.LoadBySensorID(Sensor.SensorID);
                if (Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
                {
                    gateway.LedActiveTime = uxWiFiSensor.uxFlashLED.IsChecked ? 1 : 0;
                    gateway.ServerHostAddress = uxWiFiSensor.uxServerhostAddressTxtBox.Text;
                    gateway.Port = uxWiFiSensor.uxPortText.Text.ToInt();
                    gateway.GatewayIP = uxWiFiSensor.staticIpAddressTextBox.Text;
                    gateway.GatewaySubnet = uxWiFiSensor.uxGatewaySubnet.Text;
                    gateway.DefaultRouterIP = uxWiFiSensor.uxDefaultRouterIP.Text;
                    gateway.GatewayDNS = uxWiFiSensor.uxGatewayDNS.Text;

                    // Credential slots are saved before the gateway, and each Save is separate. If
                    // a later step throws, the earlier writes stay in place.
                    GatewayWIFICredential k = gateway.WifiCredential(1);
                    GatewayWIFICredential j = gateway.WifiCredential(2);
                    GatewayWIFICredential l = gateway.WifiCredential(3);
                    k.SSID = uxWiFiSensor.SSID1.Text;
                    k.PassPhrase = uxWiFiSensor.uxSecurityKey.Password;
                    j.SSID = uxWiFiSensor.SSID2.Text;
                    j.PassPhrase = uxWiFiSensor.uxSecurityKey2.Password;
                    l.SSID = uxWiFiSensor.SSID3.Text;
                    l.PassPhrase = uxWiFiSensor.uxSecurityKey3.Password;
                    k.Save();
                    j.Save();
                    l.Save();
                    gateway.Save();

                }
                Sensor.RearmTime = uxRearmTimeGrid.uxRearmTxtBox.Text.ToInt();
                // Sensor.Save runs before UpdateSensorFromDatabase, so the desktop's refresh by ID
                // happens after the write.
                Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                // The details view gets the desktop's own sensor object, found by ID, not the
                // instance edited here.
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception aee)
            {
                // Any exception from parsing, loading or saving lands here. The user sees only a
                // generic message, and the log gets the exception text with an AdvancedEdit
                // prefix.
                MessageBox.Show("Error");
                Desktop.Log("AdvancedEdit: " + aee.Message);
            }
        }
        #endregion
    }
}
