/*
 * Edits a sensor's advanced settings, including its pitch and roll thresholds, hysteresis and
 * intervals. For Wi-Fi sensors it also edits the linked gateway's network settings and three Wi-Fi
 * credential slots. Page_Load reloads the sensor into DataContext, fills the Wi-Fi panel from the
 * gateway and locks every editor when the sensor cannot be updated. uxSave_Click validates the
 * form, copies the values onto the sensor and gateway, and saves them. It then asks the desktop to
 * refresh its copy and switches to the sensor details view. Sensor and DesktopInstance must be set
 * before the control loads or saves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;
using Belvador;
using ZalleDex;

namespace ZalleDex.Views.Sensor.FenneTro._75
{
	/// <summary>
	/// Interaction logic for AdvancedEdit75.xaml
	/// </summary>
	public partial class AdvancedEdit75 : UserControl, ISensor, IDesktopInstance
    {
        /// <summary>
        /// Registered dependency property. The Sensor property below keeps its value in DataContext
        /// instead, so nested grids that inherit DataContext see the same object.
        /// </summary>
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(AdvancedEdit75), new UIPropertyMetadata(null));

        /// <summary>
        /// Host used on save to refresh the stored sensor and to switch the main content. Save
        /// dereferences it, so it must be assigned first.
        /// </summary>
        private Desktop dInstance;
        public Desktop DesktopInstance
        {
            get { return dInstance; }
            set { dInstance = value; }
        }

        public AdvancedEdit75()
		{
			this.InitializeComponent();
		}

        /// <summary>
        /// Reads and writes DataContext. The getter yields null when DataContext holds anything
        /// other than a Sensor.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Requires Sensor to be set already, because its SensorID is used to load a fresh copy
        /// from storage. Assigning that copy replaces DataContext, so the bindings show the stored
        /// values.
        /// </summary>
        void Page_Load(object sender, RoutedEventArgs e)
        {
            Sensor = Belvador.Sensor.Load(Sensor.SensorID);
            Gateway G = Gateway.LoadBySensorID(Sensor.SensorID);
            // The Wi-Fi and recovery panels appear only for a Wi-Fi sensor whose gateway exists
            // and has a type; otherwise both stay collapsed.
            if (Sensor.IsWiFiSensor && G != null && G.GatewayType != null)
            {
                this.uxRecoveryGrid.Visibility = System.Windows.Visibility.Visible;
                this.uxWiFiSensor.Visibility = System.Windows.Visibility.Visible;
                // Any positive LED active time checks the flash box, and zero or a negative value
                // clears it.
                if (G.LedActiveTime > 0) { uxWiFiSensor.uxFlashLED.IsChecked = true; }
                else { uxWiFiSensor.uxFlashLED.IsChecked = false; }
                uxWiFiSensor.uxServerhostAddressTxtBox.Text = G.ServerHostAddress;
                uxWiFiSensor.uxPortText.Text = G.Port.ToString();
                uxWiFiSensor.staticIpAddressTextBox.Text = G.GatewayIP;
                // An empty stored gateway IP turns the static toggle off, while a non-empty one
                // makes the address box visible.
                if (uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") || uxWiFiSensor.staticIpAddressTextBox.Text == null)
                    uxWiFiSensor.uxToggleStatic.IsChecked = false;
                else
                    uxWiFiSensor.staticIpAddressTextBox.Visibility = System.Windows.Visibility.Visible;
                uxWiFiSensor.uxGatewaySubnet.Text = G.GatewaySubnet;
                uxWiFiSensor.uxDefaultRouterIP.Text = G.DefaultRouterIP;
                uxWiFiSensor.uxGatewayDNS.Text = G.GatewayDNS;
                // Credential slots are numbered 1 to 3 and map to the three SSID and key field
                // pairs.
                uxWiFiSensor.SSID1.Text = G.WifiCredential(1).SSID;
                uxWiFiSensor.uxSecurityKey.Password = G.WifiCredential(1).PassPhrase;
                uxWiFiSensor.SSID2.Text = G.WifiCredential(2).SSID;
                uxWiFiSensor.uxSecurityKey2.Password = G.WifiCredential(2).PassPhrase;
                uxWiFiSensor.SSID3.Text = G.WifiCredential(3).SSID;
                uxWiFiSensor.uxSecurityKey3.Password = G.WifiCredential(3).PassPhrase;
            }
            else
            {
                this.uxRecoveryGrid.Visibility = System.Windows.Visibility.Collapsed;
                this.uxWiFiSensor.Visibility = System.Windows.Visibility.Collapsed;
            }

            // When the sensor cannot be updated, every input in the nested grids is made read-only
            // or disabled, so the values can only be viewed.
            if (!Sensor.CanUpdate)
            {
                uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
                uxIsSensorActiveGrid.uxIsActive.IsEnabled = false;
                uxMinMaxHystGrid.uxHystTxt.IsReadOnly = true;
                uxMinMaxHystGrid.uxRollMaxTxt.IsReadOnly = true;
                uxMinMaxHystGrid.uxRollMinTxt.IsReadOnly = true;
                uxMinMaxHystGrid.uxRollMinSlide.IsEnabled = false;
                uxMinMaxHystGrid.uxRollMaxSlide.IsEnabled = false;
                uxMinMaxHystGrid.uxPitchMaxTxt.IsReadOnly = true;
                uxMinMaxHystGrid.uxPitchMinTxt.IsReadOnly = true;
                uxMinMaxHystGrid.uxPitchMinSlide.IsEnabled = false;
                uxMinMaxHystGrid.uxPitchMaxSlide.IsEnabled = false;
                uxSyncOffSetGrid.uxtogsync.IsEnabled = false;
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
        /// Runs all checks before any value is written. Any exception, whether from validation or
        /// saving, is reported and logged, and the view stays open.
        /// </summary>
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String sName = uxSensorNameGrid.uxSensorName.Text;
                double reportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                double activeStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
                if (reportInterval == double.MinValue)
                {
                    throw new Exception("Report Interval needs to be numeric");
                }
                if (activeStateInterval == double.MinValue)
                {
                    throw new Exception("Active Interval needs to be numeric");
                }
                // Each pitch and roll bound must lie within -180 to 180 degrees, and each minimum
                // must not exceed its maximum. For example, a roll minimum of 30 with a roll
                // maximum of 10 is rejected.
                if (uxMinMaxHystGrid.uxRollMinTxt.Text.ToInt() > 180 || uxMinMaxHystGrid.uxRollMinTxt.Text.ToInt() < -180)
                {
                    throw new Exception("Roll Minimum Can not be below -180 or above 180 degrees.");
                }
                if (uxMinMaxHystGrid.uxRollMaxTxt.Text.ToInt() > 180 || uxMinMaxHystGrid.uxRollMaxTxt.Text.ToInt() < -180)
                {
                    throw new Exception("Roll Maximum Can not be below -180 or above 180 degrees.");
                }
                if (uxMinMaxHystGrid.uxPitchMinTxt.Text.ToInt() > 180 || uxMinMaxHystGrid.uxPitchMinTxt.Text.ToInt() < -180)
                {
                    throw new Exception("Pitch Minimum Can not be below -180 or above 180 degrees.");
                }
                if (uxMinMaxHystGrid.uxPitchMaxTxt.Text.ToInt() > 180 || uxMinMaxHystGrid.uxPitchMaxTxt.Text.ToInt() < -180)
                {
                    throw new Exception("Pitch Maximum Can not be below -180 or above 180 degrees.");
                }
                if (uxMinMaxHystGrid.uxRollMinTxt.Text.ToInt() > uxMinMaxHystGrid.uxRollMaxTxt.Text.ToInt())
                {
                    throw new Exception("the minimum threshold can not be set Higher then the Maximum and the Maximum can not be set Lower then the Minimum.");
                }
                if (uxMinMaxHystGrid.uxPitchMinTxt.Text.ToInt() > uxMinMaxHystGrid.uxPitchMaxTxt.Text.ToInt())
                {
                    throw new Exception("the minimum threshold can not be set Higher then the Maximum and the Maximum can not be set Lower then the Minimum.");
                }
                // If any of the four threshold boxes is blank, more than one measurement per
                // transmission is refused.
                if (((((uxMinMaxHystGrid.uxRollMaxTxt.Text == "" || uxMinMaxHystGrid.uxPitchMinTxt.Text == "") || uxMinMaxHystGrid.uxRollMinTxt.Text == "") || uxMinMaxHystGrid.uxPitchMaxTxt.Text == "")) && uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt() > 1)
                {
                    throw new Exception("Multiple measurements not supported without thresholds set.");
                }
                // The prompt treats values under 60 as less than an hour. Cancel returns before
                // anything is changed, and OK continues the save.
                if (reportInterval < 60)
                {
                    if (MessageBox.Show("Heartbeats of less than one hour may severly impact battery life. \r\nPress OK to acknowledge.", "Heartbeat Confirmation", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                    {
                        //Heatbeat Interval is less then one hour. Will affect battery life.
                        return;
                    }
                }

                Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text; //Standard
                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                // The hop count is fixed at 1 whatever the form holds.
                Sensor.MaximumNetworkHops = 1;

                // Local time minus UTC. Subtracting it converts the picked local start and end
                // times to UTC, so at UTC+2 a start of 08:00 is stored as 06:00.
                TimeSpan timeZoneOffset = DateTime.Now.Subtract(DateTime.UtcNow);

                Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(timeZoneOffset), uxStartEndTimeGrid.uxEndTime.Time.Subtract(timeZoneOffset));
                Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();



                // Blank or below-1 input falls back to 1, so "0" stores 1 and "4" stores 4.
                if (uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt() < 1 || String.IsNullOrWhiteSpace(uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text))
                    Sensor.MeasurementsPerTransmission = 1;
                else
                    Sensor.MeasurementsPerTransmission = uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt();




                // Hysteresis is clamped: blank or negative input gives 0 and anything above 180
                // gives 180. For example, "200" stores 180, while an in-range value is kept as an
                // integer.
                if (String.IsNullOrEmpty(uxMinMaxHystGrid.uxHystTxt.Text) || uxMinMaxHystGrid.uxHystTxt.Text.ToDouble() < 0)
                    Sensor.Hysteresis = 0;
                else if (uxMinMaxHystGrid.uxHystTxt.Text.ToInt() > 180)
                {
                    Sensor.Hysteresis = 180;
                }
                else
                    Sensor.Hysteresis = uxMinMaxHystGrid.uxHystTxt.Text.ToInt().ToLong(); 

                // A blank threshold box skips its setter and leaves that stored limit as it was.
                if (!string.IsNullOrEmpty(uxMinMaxHystGrid.uxPitchMinTxt.Text))
                {

                    Tilt.SetPitchMin(Sensor, uxMinMaxHystGrid.uxPitchMinTxt.Text.ToInt());
                }
                if (!string.IsNullOrEmpty(uxMinMaxHystGrid.uxPitchMaxTxt.Text))
                {
                    Tilt.SetPitchMax(Sensor, uxMinMaxHystGrid.uxPitchMaxTxt.Text.ToInt());
                }
                if (!string.IsNullOrEmpty(uxMinMaxHystGrid.uxRollMinTxt.Text))
                {
                    Tilt.SetRollMin(Sensor, uxMinMaxHystGrid.uxRollMinTxt.Text.ToInt());
                }
                if (!string.IsNullOrEmpty(uxMinMaxHystGrid.uxRollMaxTxt.Text))
                {
                    Tilt.SetRollMax(Sensor, uxMinMaxHystGrid.uxRollMaxTxt.Text.ToInt());
                }

                // The link-mode transmission box is stored as an integer recovery value.
                Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();

                // The sync toggle selects a transmit offset of 5 when checked and 0 otherwise.
                if (uxSyncOffSetGrid.uxtogsync.IsChecked == true)
                    Sensor.TransmitOffset = 5;
                else
                    Sensor.TransmitOffset = 0;

                // The gateway is loaded again here rather than reused from Page_Load. It is
                // written only under the same Wi-Fi condition that showed the panel.
                Gateway G = Gateway.LoadBySensorID(Sensor.SensorID); //Gateway Information
                if (Sensor.IsWiFiSensor && G != null && G.GatewayType != null)
                {
                    // A checked flash box stores an LED active time of 1 and an unchecked box
                    // stores 0. The cast requires IsChecked to be non-null.
                    G.LedActiveTime = (bool)uxWiFiSensor.uxFlashLED.IsChecked ? 1 : 0;
                    G.ServerHostAddress = uxWiFiSensor.uxServerhostAddressTxtBox.Text;
                    G.Port = uxWiFiSensor.uxPortText.Text.ToInt();
                    G.GatewayIP = uxWiFiSensor.staticIpAddressTextBox.Text;
                    G.GatewaySubnet = uxWiFiSensor.uxGatewaySubnet.Text;
                    G.DefaultRouterIP = uxWiFiSensor.uxDefaultRouterIP.Text;
                    G.GatewayDNS = uxWiFiSensor.uxGatewayDNS.Text;

                    GatewayWIFICredential C1 = G.WifiCredential(1);
                    GatewayWIFICredential C2 = G.WifiCredential(2);
                    GatewayWIFICredential C3 = G.WifiCredential(3);

                    C1.SSID = uxWiFiSensor.SSID1.Text;
                    C1.PassPhrase = uxWiFiSensor.uxSecurityKey.Password;
                    C2.SSID = uxWiFiSensor.SSID2.Text;
                    C2.PassPhrase = uxWiFiSensor.uxSecurityKey2.Password;
                    C3.SSID = uxWiFiSensor.SSID3.Text;
                    C3.PassPhrase = uxWiFiSensor.uxSecurityKey3.Password;
                    // Credentials are saved before the gateway, and the gateway before the sensor.
                    // Each Save is separate, so an exception partway leaves the earlier ones
                    // written.
                    C1.Save();
                    C2.Save();
                    C3.Save();
                    G.Save();
                }

                // Saving before UpdateSensorFromDatabase lets the desktop reload the values just
                // written. The details view is then built from the desktop's refreshed copy.
                Sensor.Save(); //base sensor information
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception x)
            {
                // The form keeps its edits, so the user can correct them and press save again.
                MessageBox.Show("Error: " + x.Message);
                Desktop.Log("AdvancedEdit1: " + x.Message);
            }
        }
    }
}
