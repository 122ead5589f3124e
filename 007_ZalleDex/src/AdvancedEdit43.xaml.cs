/*
 * Lets the user edit a humidity sensor's settings and write them back to the local database.
 * Page_Load reloads the sensor named by the DataContext and fills the child grids from it. It
 * shows either the interval-profile controls (thresholds, hysteresis, sync offset) or the
 * trigger-profile controls (event detection, rearm time). The Wi-Fi gateway section appears only
 * for Wi-Fi sensors. uxSave_Click reads the same controls back, encodes thresholds and hysteresis,
 * and saves the Wi-Fi credentials, the gateway and the sensor in that order. It then refreshes the
 * desktop's copy of the sensor and navigates to its details view.
 */
using Belvador;
using BelvadorApplicationBase = Belvador.BelvadorApplicationBase;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ToggleSwitch;
using EllaTix;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for AdvancedEdit43.xaml
    /// </summary>
    public partial class AdvancedEdit43 : UserControl, ISensor, IDesktopInstance
    {
        /// <summary>
        /// Must be set before Save is clicked; uxSave_Click uses it to refresh the sensor and to
        /// switch the main content.
        /// </summary>
        public Desktop DesktopInstance { get; set; }

        public AdvancedEdit43()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Backed by DataContext, so the child grids that bind to DataContext see whichever sensor
        /// is assigned here.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return base.DataContext as Belvador.Sensor; }
            set { base.DataContext = value; }
        }


        #region Binding

        /// <summary>
        /// Registers Sensor with a null default and no change callback; the Sensor accessor above
        /// stores its value in DataContext, not through this property.
        /// </summary>
        public static readonly DependencyProperty SensorProperty =
                DependencyProperty.Register("Sensor",
                typeof(Belvador.Sensor), typeof(AdvancedEdit43),
                new UIPropertyMetadata(null, null)
                );

        #endregion

        #region Browser Events

        private void Page_Load(object sender, RoutedEventArgs e)
        {


            // Replaces the DataContext sensor with a fresh copy loaded by its ID, so a sensor must
            // already be assigned before the control loads.
            Sensor = Sensor.Load(this.Sensor.SensorID);

            // The gateway may be null; the Wi-Fi section below checks for that before reading from
            // it.
            var g = Gateway.LoadBySensorID(this.Sensor.SensorID);

            this.IsFahenheit.IsChecked = Temperature.IsFahrenheit(this.Sensor.SensorID);
            this.uxShowDewpoint.IsChecked = Humidity.ShowDewpoint(this.Sensor.SensorID);

            long defaultMin, defaultMax;
            BelvadorApplicationBase.DefaultThresholds(this.Sensor, out defaultMin, out defaultMax);

            // The report interval slider runs from 1 to 720 in whole steps.
            uxReportIntervalGrid.uxReportIntervalSlider.Minimum = 1;
            uxReportIntervalGrid.uxReportIntervalSlider.Maximum = 720;
            uxReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
            uxReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1;

            // Interval-profile sensors get thresholds, hysteresis and sync offset, while
            // trigger-profile sensors get event detection and rearm time instead.
            if (this.Sensor.BelvadorApplication.IsTriggerProfile == eApplicationProfileType.Interval)
            {
                uxEventDetectGrid.Visibility = Visibility.Collapsed;
                uxRearmTimeGrid.Visibility = Visibility.Collapsed;

                uxMesureTransmissionGrid.Visibility = Visibility.Visible;
                uxMinMaxThresholdGrid.Visibility = Visibility.Visible;
                uxHysteresisGrid.Visibility = Visibility.Visible;
                uxSyncOffsetGrid.Visibility = Visibility.Visible;

                uxMesureTransmissionGrid.uxMesurementsPerTransmission.Text = this.Sensor.MeasurementsPerTransmission.ToString();
                // Thresholds hold hundredths in their upper 16 bits, and 0xFFFFFFFF leaves the box
                // empty. For example, 298249336 >> 16 = 4550, shown as 45.5; any low 16 bits added
                // on save are dropped here.
                uxMinMaxThresholdGrid.uxMinThreshold.Text = (this.Sensor.MinimumThreshold == 0xFFFFFFFF ? "" : ((this.Sensor.MinimumThreshold >> 16).ToDouble() / 100.0).ToString());
                uxMinMaxThresholdGrid.uxMaxThreshold.Text = (this.Sensor.MaximumThreshold == 0xFFFFFFFF ? "" : ((this.Sensor.MaximumThreshold >> 16).ToDouble() / 100.0).ToString());
                // Both threshold sliders run from 0 to 100 in whole steps.
                uxMinMaxThresholdGrid.uxMaxThresholdSlide.Minimum = (0).ToDouble();
                uxMinMaxThresholdGrid.uxMaxThresholdSlide.Maximum = (100).ToDouble();
                uxMinMaxThresholdGrid.uxMaxThresholdSlide.IsSnapToTickEnabled = true;
                uxMinMaxThresholdGrid.uxMaxThresholdSlide.TickFrequency = (1).ToDouble();

                uxMinMaxThresholdGrid.uxMinThresholdSlide.Minimum = (0).ToDouble();
                uxMinMaxThresholdGrid.uxMinThresholdSlide.Maximum = (100).ToDouble();
                uxMinMaxThresholdGrid.uxMinThresholdSlide.IsSnapToTickEnabled = true;
                uxMinMaxThresholdGrid.uxMinThresholdSlide.TickFrequency = (1).ToDouble();

                // Hysteresis uses the same upper-16-bit, hundredths encoding as the thresholds.
                uxHysteresisGrid.uxAwareStateBuffer.Text = (this.Sensor.Hysteresis == 0xFFFFFFFF ? "" : ((this.Sensor.Hysteresis >> 16).ToDouble() / 100.0).ToString());

                // Any offset of 5 or more shows as synced; on save the toggle writes back exactly
                // 5 or 0.
                if (Sensor.TransmitOffset < 5)
                    uxSyncOffsetGrid.uxtogsync.IsChecked = false;
                else
                    uxSyncOffsetGrid.uxtogsync.IsChecked = true;
            }
            else
            {
                uxEventDetectGrid.Visibility = Visibility.Visible;
                uxRearmTimeGrid.Visibility = Visibility.Visible;

                uxMesureTransmissionGrid.Visibility = Visibility.Collapsed;
                uxMinMaxThresholdGrid.Visibility = Visibility.Collapsed;
                uxHysteresisGrid.Visibility = Visibility.Collapsed;
                uxSyncOffsetGrid.Visibility = Visibility.Collapsed;

                // Trigger-profile sensors are forced in memory to one measurement per transmission
                // and zero hysteresis. These values reach SaveIntervalProfileSettings because the
                // hysteresis box is not filled on this path.
                Sensor.MeasurementsPerTransmission = 1;
                Sensor.Hysteresis = 0;
            }

            IsFahenheit.CheckedContent = "Fahrenheit";
            IsFahenheit.UncheckedContent = "Celsius";

            // Wi-Fi fields are shown and filled only for a Wi-Fi sensor whose gateway was found
            // and has a gateway type.
            if (Sensor.IsWiFiSensor && (g != null) && (g.GatewayType != null))
            {
                uxWiFiSensor.Visibility = Visibility.Visible;
                // The LED toggle reflects any positive active time; save writes back 1 or 0.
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

                if (uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") || uxWiFiSensor.staticIpAddressTextBox.Text == null)
                    uxWiFiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWiFiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;


                uxWiFiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
                uxWiFiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                uxWiFiSensor.uxGatewayDNS.Text = g.GatewayDNS;
                // Credential slots 1 to 3 map one-to-one onto the three SSID and security key
                // pairs.
                uxWiFiSensor.SSID1.Text = g.WifiCredential(1).SSID;
                uxWiFiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;
                uxWiFiSensor.SSID2.Text = g.WifiCredential(2).SSID;
                uxWiFiSensor.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;
                uxWiFiSensor.SSID3.Text = g.WifiCredential(3).SSID;
                uxWiFiSensor.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;
            }

            // When the sensor cannot be updated, the edit fields become read-only and their
            // sliders are disabled.
            if (!Sensor.CanUpdate)
            {
                this.uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                this.uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
                this.uxIsSensorActiveGrid.uxIsActive.IsEnabled = false;

                this.uxEventDetectGrid.uxEventDropDown.IsReadOnly = true;
                this.uxEventDetectGrid.uxEventDetect.IsEnabled = false;
                this.uxEventDetectGrid.uxEventLabel.IsEnabled = false;

                this.uxHysteresisGrid.uxAwareStateBuffer.IsReadOnly = true;
                this.uxHysteresisGrid.uxAwareStateBufferSlider.IsEnabled = false;

                this.uxMesureTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
                this.uxMesureTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;

                this.uxMinMaxThresholdGrid.uxMaxThreshold.IsReadOnly = true;
                this.uxMinMaxThresholdGrid.uxMaxThresholdSlide.IsEnabled = false;
                this.uxMinMaxThresholdGrid.uxMinThreshold.IsReadOnly = true;
                this.uxMinMaxThresholdGrid.uxMinThresholdSlide.IsEnabled = false;

                this.uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                this.uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;

                this.uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                this.uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;

                this.uxShowDewpoint.IsEnabled = false;


                this.uxStartEndTimeGrid.uxEndTime.IsEnabled = false;
                this.uxStartEndTimeGrid.uxSensorOn.IsEnabled = false;
                this.uxStartEndTimeGrid.uxSensorTime.IsEnabled = false;
                this.uxStartEndTimeGrid.uxStartTime.IsEnabled = false;


                this.uxSyncOffsetGrid.uxgSync.IsEnabled = false;
                this.uxSyncOffsetGrid.uxtogsync.IsEnabled = false;


            }
        }

        #endregion

        #region UI Events

        /// <summary>
        /// Any exception from parsing or saving lands in the catch. Writes made before the failure
        /// stay in place; for example, the gateway and credentials are kept if Sensor.Save throws.
        /// </summary>
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //save name
                string name = uxSensorNameGrid.uxSensorName.Text;
                Sensor.SensorName = name;

                // The active time window from the start and end time editors, in UTC.
                TimeSpan offset = DateTime.Now.Subtract(DateTime.UtcNow);
                Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(offset), uxStartEndTimeGrid.uxEndTime.Time.Subtract(offset));

                //save report interval, active state interval, and hysteresis
                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
                if (!String.IsNullOrEmpty(uxHysteresisGrid.uxAwareStateBuffer.Text))
                {
                    // Encodes the typed value as hundredths in the upper 16 bits. For example, 2.5
                    // becomes 250 << 16 = 16384000. An empty box keeps the current hysteresis.
                    Sensor.Hysteresis = ((uxHysteresisGrid.uxAwareStateBuffer.Text.ToDouble() * 100.0).ToInt() << 16);
                }

                //save low and high thresholds
                if (!String.IsNullOrEmpty(uxMinMaxThresholdGrid.uxMinThreshold.Text))
                {
                    // Typed 45.5 becomes 4550 << 16 = 298188800, and the next line adds 60536 to
                    // give 298249336. An empty box keeps the old threshold.
                    Sensor.MinimumThreshold = ((uxMinMaxThresholdGrid.uxMinThreshold.Text.ToDouble() * 100.0).ToInt() << 16);
                    Sensor.MinimumThreshold = Sensor.MinimumThreshold + 60536;

                }
                if (!String.IsNullOrEmpty(uxMinMaxThresholdGrid.uxMaxThreshold.Text))
                {
                    // The maximum uses the same encoding as the minimum, but adds 15000 to the low
                    // bits.
                    Sensor.MaximumThreshold = ((uxMinMaxThresholdGrid.uxMaxThreshold.Text.ToDouble() * 100.0).ToInt() << 16);
                    Sensor.MaximumThreshold = Sensor.MaximumThreshold + 15000;
                }

                // Passes the encoded hysteresis and thresholds as strings, together with the unit
                // toggle, so the sensor fields set above must be final by this point.
                ApplicationControlBase.SaveIntervalProfileSettings(Sensor, Sensor.MeasurementsPerTransmission.ToString(),
                                                                  "5",
                                                                         Sensor.Hysteresis.ToString(),
                                                                         Sensor.MinimumThreshold.ToStringSafe(),
                                                                         Sensor.MaximumThreshold.ToStringSafe(),
                                                                         this.IsFahenheit.IsChecked);

                // The intervals are assigned again after the profile-settings call, so the values
                // in place at Sensor.Save come from the text boxes.
                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();

                // The unit preference is stored per sensor ID, separately from the sensor record.
                if (!this.IsFahenheit.IsChecked)
                    Temperature.MakeCelsius(this.Sensor.SensorID);
                else
                    Temperature.MakeFahrenheit(this.Sensor.SensorID);

                if (!this.uxShowDewpoint.IsChecked)
                {
                    Humidity.HideDewpoint(this.Sensor.SensorID);
               }
                else
                {
                    // Showing the dewpoint makes two calls, where hiding it makes one.
                    Humidity.ShowDewpoint(this.Sensor.SensorID);
                    Humidity.MakeDewpointVisible(this.Sensor.SensorID);

                }
                // Every save sets the hop limit to 1, whatever it was before.
                Sensor.MaximumNetworkHops = 1;

                if (this.Sensor.BelvadorApplication.IsTriggerProfile == eApplicationProfileType.Interval)
                {
                    if ((bool)uxSyncOffsetGrid.uxtogsync.IsChecked)
                        Sensor.TransmitOffset = 5;
                    else
                        Sensor.TransmitOffset = 0;
                }

                // The gateway is loaded again instead of reusing the one from Page_Load, and the
                // same guard decides whether the Wi-Fi fields are written.
                Gateway g = Gateway.LoadBySensorID(this.Sensor.SensorID);
                if (Sensor.IsWiFiSensor && (g != null) && (g.GatewayType != null))
                {
                    g.LedActiveTime = uxWiFiSensor.uxFlashLED.IsChecked == true ? 1 : 0;
                    g.ServerHostAddress = uxWiFiSensor.uxServerhostAddressTxtBox.Text;
                    // Non-numeric port text goes through ToInt; failures reach the catch below.
                    g.Port = uxWiFiSensor.uxPortText.Text.ToInt();
                    g.GatewayIP = uxWiFiSensor.staticIpAddressTextBox.Text;
                    g.GatewaySubnet = uxWiFiSensor.uxGatewaySubnet.Text;
                    g.DefaultRouterIP = uxWiFiSensor.uxDefaultRouterIP.Text;
                    g.GatewayDNS = uxWiFiSensor.uxGatewayDNS.Text;
                    GatewayWIFICredential w1 = g.WifiCredential(1);
                    GatewayWIFICredential w2 = g.WifiCredential(2);
                    GatewayWIFICredential w3 = g.WifiCredential(3);
                    w1.SSID = uxWiFiSensor.SSID1.Text;
                    w1.PassPhrase = uxWiFiSensor.uxSecurityKey.Password;
                    w2.SSID = uxWiFiSensor.SSID2.Text;
                    w2.PassPhrase = uxWiFiSensor.uxSecurityKey2.Password;
                    w3.SSID = uxWiFiSensor.SSID3.Text;
                    w3.PassPhrase = uxWiFiSensor.uxSecurityKey3.Password;
                    // The credentials are saved before the gateway itself.
                    w1.Save();
                    w2.Save();
                    w3.Save();
                    g.Save();
                }
                // The sensor is saved last, after the gateway and credentials.
                Sensor.Save();

                // Refreshes the desktop's cached sensor from the database before the details view
                // looks it up by ID.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // The user sees a generic message, and only the exception message is logged,
                // prefixed with the control's name.
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit43" + ex.Message);
            }
        }

        #endregion

    }
}
