/*
 * Lets a user view and edit one sensor's advanced settings. On load it shows the section for the
 * sensor's application profile, fills the Wi-Fi gateway section from the gateway found by the
 * sensor's ID, and locks every input when the user cannot update. On save it copies the form back
 * onto the sensor and the gateway, saves them, refreshes the desktop's copy of the sensor and
 * moves to its details view. The Sensor and the child controls share one object, because the
 * Sensor property is simply the control's DataContext. A small child control also sets the range
 * of the active-state-interval slider.
 */
using Belvador;
using EllaTix;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    public partial class AdvancedEdit : UserControl, ISensor, IDesktopInstance
    {
        /// <summary>
        /// The host sets this before Save is clicked. uxSave_Click calls it to refresh and navigate
        /// after the sensor is already saved, so a null value ends in the generic error message.
        /// </summary>
        private Desktop desktopInstance;

        #region Constructor

        public Desktop DesktopInstance
        {
            get { return this.desktopInstance; }
            set { this.desktopInstance = value; }
        }

        public AdvancedEdit()
        {
            InitializeComponent();
        }

        #region Load and Save

        /// <summary>
        /// Reads and writes DataContext. The cast gives null when the DataContext is not a
        /// Belvador.Sensor. Child controls that don't set their own DataContext inherit it in WPF, so
        /// they work on the same sensor.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Runs on the Loaded event. One try covers everything, so an exception part way through
        /// leaves the fields set so far, shows a message and logs the text.
        /// </summary>
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            try
            {

                // Skips the sensor-specific setup while the designer renders the control.
                if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                {
                    // Triggered profiles use per-transmission measurements, thresholds with
                    // hysteresis and sync offset. Other profiles use event detection and rearm
                    // time. uxSave_Click branches on the same test, so both methods must change
                    // together.
                    if (Sensor.BelvadorApplication.IsTriggerProfile == Belvador.eApplicationProfileType.Triggered)
                    {
                        uxMeasurementsPerTransmissionGrid.Visibility = Visibility.Visible;
                        uxMinMaxHystGrid.Visibility = Visibility.Visible;
                        uxSyncOffSetGrid.Visibility = Visibility.Visible;
                        uxEventDetectGrid.Visibility = Visibility.Collapsed;
                        uxRearmTimeGrid.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        uxMeasurementsPerTransmissionGrid.Visibility = Visibility.Collapsed;
                        uxMinMaxHystGrid.Visibility = Visibility.Collapsed;
                        uxSyncOffSetGrid.Visibility = Visibility.Collapsed;
                        uxEventDetectGrid.Visibility = Visibility.Visible;
                        uxRearmTimeGrid.Visibility = Visibility.Visible;
                    }

                    // The gateway is looked up by the sensor's ID. A missing gateway, or one with
                    // no type, hides the Wi-Fi and recovery sections.
                    Belvador.Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);

                    if (this.Sensor.IsWiFiSensor == true && g != null && g.GatewayType != null)
                    {
                        uxRecoveryGrid.Visibility = Visibility.Visible;
                        uxWifiSensor.Visibility = Visibility.Visible;

                        // Any positive LED active time shows as checked. Saving writes back only 1
                        // or 0, so a stored value such as 5 comes back as 1.
                        if (g.LedActiveTime > 0)
                        {
                            uxWifiSensor.uxFlashLED.IsChecked = true;

                        }
                        else
                        {
                            uxWifiSensor.uxFlashLED.IsChecked = false;
                        }
                        uxWifiSensor.uxServerhostAddressTxtBox.Text = g.ServerHostAddress;
                        uxWifiSensor.uxPortText.Text = g.Port.ToString();
                        uxWifiSensor.staticIpAddressTextBox.Text = g.GatewayIP;
                        // An empty static IP turns the static toggle off. Otherwise the IP box is
                        // shown with the stored address.
                        if (uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null)
                        {
                            uxWifiSensor.uxToggleStatic.IsChecked = false;
                        }
                        else
                        {
                            uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                        }
                        uxWifiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
                        uxWifiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                        uxWifiSensor.uxGatewayDNS.Text = g.GatewayDNS;
                        // Credential slots 1 to 3 fill the three SSID/password pairs. The save
                        // path writes the same slots back.
                        uxWifiSensor.SSID1.Text = g.WifiCredential(1).SSID;
                        uxWifiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;
                        uxWifiSensor.SSID2.Text = g.WifiCredential(2).SSID;                       
                        uxWifiSensor.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;
                        uxWifiSensor.SSID3.Text = g.WifiCredential(3).SSID;
                        uxWifiSensor.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;
                    }
                    else
                    {
                        uxWifiSensor.Visibility = Visibility.Collapsed;
                        uxRecoveryGrid.Visibility = Visibility.Collapsed;
                    }

                }

                //this user cannot edit the sensor object
                if (!Sensor.CanUpdate)
                {
                    // Locks the inputs of every section, hidden or not, by making text boxes
                    // read-only and disabling sliders, toggles and pickers. This runs outside the
                    // design-mode check.
                    uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                    uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
                    uxEventDetectGrid.uxEventDropDown.IsReadOnly = true;
                    uxEventDetectGrid.uxEventDetect.IsEnabled = false;
                    uxEventDetectGrid.uxEventLabel.IsEnabled = false;
                    uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
                    uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;
                    uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
                    uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;
                    uxMinMaxHystGrid.uxHysteresis.IsReadOnly = true;
                    uxMinMaxHystGrid.uxMaxThreshold.IsReadOnly = true;
                    uxMinMaxHystGrid.uxMinThreshold.IsReadOnly = true;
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
                    uxSyncOffSetGrid.uxgSync.IsEnabled = false;
                    uxSyncOffSetGrid.uxtogsync.IsEnabled = false;
                    uxWifiSensor.uxDefaultRouterIP.IsReadOnly = true;
                    uxWifiSensor.uxFlashLED.IsEnabled = false;
                    uxWifiSensor.uxGatewayDNS.IsReadOnly = true;
                    uxWifiSensor.uxGatewaySubnet.IsReadOnly = true;
                    uxWifiSensor.uxPortText.IsReadOnly = true;
                    uxWifiSensor.uxSecurityKey.IsEnabled = false;
                    uxWifiSensor.uxSecurityKey2.IsEnabled = false;
                    uxWifiSensor.uxSecurityKey3.IsEnabled = false;
                    uxWifiSensor.uxSecurityTypeComboBox.IsReadOnly = true;
                    uxWifiSensor.uxSecurityTypeComboBox2.IsReadOnly = true;
                    uxWifiSensor.uxSecurityTypeComboBox3.IsReadOnly = true;
                    uxWifiSensor.uxServerhostAddressTxtBox.IsReadOnly = true;
                    uxWifiSensor.uxToggleStatic.IsEnabled = false;
                    uxWifiSensor.staticIpAddressTextBox.IsReadOnly = true;
                    uxWifiSensor.SSID1.IsReadOnly = true;
                    uxWifiSensor.SSID2.IsReadOnly = true;
                    uxWifiSensor.SSID3.IsReadOnly = true;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: Page_Load not successful");
                Desktop.Log("AdvancedEdit: " + ex.Message);
            }
        }

        /// <summary>
        /// Copies the form onto the sensor and, for a Wi-Fi sensor, onto its gateway. It then
        /// saves, refreshes and navigates. Any exception stops the remaining steps, shows "Error"
        /// and logs the message, and anything saved before that point stays saved.
        /// </summary>
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                //Common elements
                Sensor.SensorName = this.uxSensorNameGrid.uxSensorName.Text;
                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                // Network hops is always set to 1 here, whatever value was stored before.
                Sensor.MaximumNetworkHops = 1;


                // offset is local time minus UTC. Subtracting it turns the chosen local times of
                // day into UTC. In UTC-5 the offset is -5h, so a start of 08:00 becomes 13:00.
                var offset = DateTime.Now.Subtract(DateTime.UtcNow);
                Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(offset), uxStartEndTimeGrid.uxEndTime.Time.Subtract(offset));


                Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();

                

                // Default for non-triggered profiles. The triggered branch below overwrites it
                // with the value in the form.
                Sensor.MeasurementsPerTransmission = 1;

                if (Sensor.BelvadorApplication.IsTriggerProfile == Belvador.eApplicationProfileType.Triggered)
                {
                    Sensor.MeasurementsPerTransmission = uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt();

                    // Thresholds and hysteresis are stored as scaled whole numbers, and the factor
                    // depends on the application ID. For IDs 25 and 59 the factor is 1000, so 1.5
                    // becomes 1500. For 26 and 36 it is 100, and for 32 and 41 it is 10.
                    if (Sensor.BelvadorApplicationID == 25 || Sensor.BelvadorApplicationID == 59)
                    {
                        Sensor.Hysteresis = (uxMinMaxHystGrid.uxHysteresis.Text.ToDouble() * 1000).ToLong();
                        Sensor.MinimumThreshold = (uxMinMaxHystGrid.uxMinThreshold.Text.ToDouble() * 1000).ToLong();
                        Sensor.MaximumThreshold = (uxMinMaxHystGrid.uxMaxThreshold.Text.ToDouble() * 1000).ToLong();
                    }
                    else if (Sensor.BelvadorApplicationID == 26 || Sensor.BelvadorApplicationID == 36)
                    {
                        Sensor.Hysteresis = (uxMinMaxHystGrid.uxHysteresis.Text.ToDouble() * 100).ToLong();
                        Sensor.MaximumThreshold = (uxMinMaxHystGrid.uxMaxThreshold.Text.ToDouble() * 100).ToLong();
                        Sensor.MinimumThreshold = (uxMinMaxHystGrid.uxMinThreshold.Text.ToDouble() * 100).ToLong();
                    }
                    else if (Sensor.BelvadorApplicationID == 32 || Sensor.BelvadorApplicationID == 41)
                    {
                        Sensor.Hysteresis = (uxMinMaxHystGrid.uxHysteresis.Text.ToDouble() * 10).ToLong();
                        Sensor.MaximumThreshold = (uxMinMaxHystGrid.uxMaxThreshold.Text.ToDouble() * 10).ToLong();
                        Sensor.MinimumThreshold = (uxMinMaxHystGrid.uxMinThreshold.Text.ToDouble() * 10).ToLong();
                    }
                    else
                    {
                        // All other triggered applications take the form value as a whole number,
                        // with no scaling.
                        Sensor.Hysteresis = uxMinMaxHystGrid.uxHysteresis.Text.ToInt();
                        Sensor.MinimumThreshold = uxMinMaxHystGrid.uxMinThreshold.Text.ToInt();
                        Sensor.MaximumThreshold = uxMinMaxHystGrid.uxMaxThreshold.Text.ToInt();
                    }

                    // A checked sync toggle stores an offset of 5, and an unchecked one stores 0.
                    if (this.uxSyncOffSetGrid.uxtogsync.IsChecked == true)
                    {
                        Sensor.TransmitOffset = 5;
                    }
                    else
                    {
                        Sensor.TransmitOffset = 0;
                    }
                    
                }
                else
                {
                    // The inner try means a failure to set the event type shows and logs an error,
                    // and the save still continues with the rearm time and beyond.
                    try
                    {
                        // The position of the item in the drop-down is stored as the detection
                        // type, so the order of the drop-down items must match the type values.
                        Sensor.EventDetectionType = uxEventDetectGrid.uxEventDropDown.SelectedIndex;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error");
                        Desktop.Log("AdvancedEdit: " + ex.Message);
                    }
                    


                    Sensor.RearmTime = uxRearmTimeGrid.uxRearmTxtBox.Text.ToInt();
                }


                // The gateway is loaded fresh rather than reused from Page_Load. It is written
                // only under the same conditions that showed the Wi-Fi section.
                Belvador.Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);

                if (this.Sensor.IsWiFiSensor == true && g != null && g.GatewayType != null)
                {
                    // The checkbox collapses to 1 or 0 here, as noted in Page_Load.
                    g.LedActiveTime = uxWifiSensor.uxFlashLED.IsChecked ? 1 : 0;

                    g.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    g.Port = uxWifiSensor.uxPortText.Text.ToInt();

                    // Whatever is in the static IP box is saved, even when the static toggle is
                    // off.
                    g.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    g.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    g.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    g.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;

                    // Slots 1 to 3 correspond to the three SSID/password pairs filled in
                    // Page_Load.
                    GatewayWIFICredential wifi = g.WifiCredential(0x1);
                    GatewayWIFICredential wifi2 = g.WifiCredential(0x2);
                    GatewayWIFICredential wifi3 = g.WifiCredential(0x3);

                    wifi.SSID = uxWifiSensor.SSID1.Text;
                    wifi.PassPhrase = uxWifiSensor.uxSecurityKey.Password;

                    wifi2.SSID = uxWifiSensor.SSID2.Text;
                    wifi2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;

                    wifi3.SSID = uxWifiSensor.SSID3.Text;
                    wifi3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

                    // The credentials are saved before the gateway, and both are saved before the
                    // sensor.
                    wifi.Save();
                    wifi2.Save();
                    wifi3.Save();
                    g.Save();
                }

                Sensor.Save();
                // Runs after Sensor.Save so the desktop's cached sensor reflects the saved values.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                // The details view receives the desktop's refreshed sensor, found by ID, not this
                // control's DataContext object.
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error");
                Desktop.Log("AdvancedEdit: " + ex.Message);
            }
        }

        #endregion

        #endregion

       
    }

    public partial class _ActiveStateInterval : UserControl, ISensor
    {
        #region Constructor

        public _ActiveStateInterval()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on Loaded. The slider ranges from 1 to 720 with snapping to ticks 1 apart, so it
        /// only produces whole numbers.
        /// </summary>
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            uxActiveStateIntervalSlider.Minimum = 1.00;
            uxActiveStateIntervalSlider.Maximum = 60 * 12;
            uxActiveStateIntervalSlider.IsSnapToTickEnabled = true;
            uxActiveStateIntervalSlider.TickFrequency = 1.00;
        }
        #endregion

        #region Load and Save

        /// <summary>
        /// Like AdvancedEdit.Sensor, it reads and writes DataContext. Inside AdvancedEdit it
        /// inherits the parent's sensor unless it is given its own.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Registered under the name "Sensor" with a null default. The CLR property above reads
        /// DataContext, not this property.
        /// </summary>
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_ActiveStateInterval), new UIPropertyMetadata(null));

        #endregion

    }
}
