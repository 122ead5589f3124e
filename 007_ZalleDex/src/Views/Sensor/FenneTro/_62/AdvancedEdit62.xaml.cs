/*
 * Edits one sensor's advanced settings, in the same flow as the other edit screen but with
 * Calibration2 limited to 1000 to 50000. Load reloads the sensor by ID, configures the report
 * interval slider, decides whether the gateway-backed Wi‑Fi section is visible, and locks inputs
 * when updates are not allowed. Save clamps the calibration text, writes gateway and credential
 * records for Wi‑Fi sensors, saves the sensor, refreshes the desktop copy and shows the details
 * view. The sensor is held in DataContext, which child grids such as _CalValSet62 read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._62
{
	public partial class AdvancedEdit62 : UserControl, ISensor, IDesktopInstance
    { 
        #region Constructor
        public AdvancedEdit62()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Must be set before Save; it is used both to refresh the stored sensor and to swap in the
        /// details view.
        /// </summary>
        public Desktop DesktopInstance { get; set; }

		/// <summary>
		/// Backed by DataContext; set through ISensor by the screen that opens this one.
		/// </summary>
		public Belvador.Sensor Sensor
		{
			get
			{
				return DataContext as Belvador.Sensor;
			}
			set
			{
				DataContext = value;
			}
		}
        #endregion  

        #region Method
        /// <summary>
        /// The sensor already in DataContext only supplies its SensorID; it is replaced by a copy
        /// freshly loaded from the database.
        /// </summary>
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            Sensor = Belvador.Sensor.Load(Sensor.SensorID);
            // Used for the visibility test and the Wi‑Fi fields below; Save fetches the gateway again.
            var g = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);
            // Report Interval Setup
            uxReportIntervalGrid.uxReportIntervalSlider.Minimum = 1.00;
            // With IsSnapToTickEnabled and TickFrequency 1, the slider moves only in whole steps
            // between 1 and 720.
            uxReportIntervalGrid.uxReportIntervalSlider.Maximum = 720.00;
            uxReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
            uxReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1;

            // Hide Hysteresis and Measurements per Transmission
            Sensor.MeasurementsPerTransmission = 1;
            // Changed in memory only; these values are persisted when Save calls Sensor.Save.
            Sensor.Hysteresis = 0;

            //Set Name of Sensor on Expander
            uxSensorNameGrid.uxSensorName.Text = Sensor.SensorName;

            //Check if it is Wifi
			if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
            {
                // Shown only when the sensor is Wi‑Fi and its gateway exists with a non-null type;
                // Save uses the same test before writing gateway data.
                uxWifiSensor.Visibility = System.Windows.Visibility.Visible;

                uxWifiSensor.uxFlashLED.IsChecked = g.LedActiveTime != 0;
                uxWifiSensor.uxServerhostAddressTxtBox.Text = g.ServerHostAddress;
                uxWifiSensor.uxPortText.Text = g.Port.ToString();
                uxWifiSensor.staticIpAddressTextBox.Text = g.GatewayIP;
                uxWifiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
                uxWifiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                uxWifiSensor.uxGatewayDNS.Text = g.GatewayDNS;
            }
            else
            {
                uxWifiSensor.Visibility = System.Windows.Visibility.Collapsed;
            }

            //Readonly Stuff
            if (!Sensor.CanUpdate)
            {
                // Disables or makes inputs read-only without clearing them.
                uxIsActiveGrid.uxIsActive.IsEnabled = false;

                uxCalValSetGrid.uxCalibration1.IsReadOnly = true;
                uxCalValSetGrid.uxCalibration2.IsReadOnly = true;
                uxCalValSetGrid.uxCalibration3.IsReadOnly = true;
               
                uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;

                uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;

               
                // The Wi‑Fi inputs are locked even when that section is collapsed.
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

        /// <summary>
        /// Order matters: Wi‑Fi credentials, then the gateway, then the sensor are saved, and the
        /// desktop is refreshed before the details view is built. An exception at any step shows an
        /// error, but records saved earlier in the try are not undone.
        /// </summary>
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                //Sensor Name
                Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;

                //IsActive
                Sensor.SetTimeOfDayActive(new TimeSpan(0), new TimeSpan(0));

                //LinkModeTransmission;
                Sensor.MaximumNetworkHops = 1;


                //Calibration
                if (uxCalValSetGrid.uxCalibration1.Text.ToDouble().ToLong() < 20)
                    Sensor.Calibration1 = 20;
                else if (uxCalValSetGrid.uxCalibration1.Text.ToDouble().ToLong() > 30000)
                    Sensor.Calibration1 = 30000;
                else
                    Sensor.Calibration1 = uxCalValSetGrid.uxCalibration1.Text.ToDouble().ToLong();

                // Calibration2 range here is 1000 to 50000: "800" is saved as 1000, "60000" as
                // 50000, and "2500" stays 2500.
                if (uxCalValSetGrid.uxCalibration2.Text.ToDouble().ToLong() < 1000)
                    Sensor.Calibration2 = 1000;
                else if (uxCalValSetGrid.uxCalibration2.Text.ToDouble().ToLong() > 50000)
                    Sensor.Calibration2 = 50000;
                else
                    Sensor.Calibration2 = uxCalValSetGrid.uxCalibration2.Text.ToDouble().ToLong();

                // Range 10 to 250, matching the display clamp in _CalValSet62.
                if (uxCalValSetGrid.uxCalibration3.Text.ToDouble().ToLong() < 10)
                    Sensor.Calibration3 = 10;
                else if (uxCalValSetGrid.uxCalibration3.Text.ToDouble().ToLong() > 250)
                    Sensor.Calibration3 = 250;
                else
                    Sensor.Calibration3 = uxCalValSetGrid.uxCalibration3.Text.ToDouble().ToLong();


                //WIFI SENSOR
                var g = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);

				// A fresh load, so the writes below start from the gateway's stored state.
				if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
                {
                    // Only a checked box (true) gives 1; unchecked or indeterminate (null) gives
                    // 0.
                    g.LedActiveTime = uxWifiSensor.uxFlashLED.IsChecked == true ? 1 : 0;
                    g.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    g.Port = uxWifiSensor.uxPortText.Text.ToInt();
                    g.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    g.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    g.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    g.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;

					// Slots 1 to 3 take the first, second and third SSID and security key boxes.
					var c = g.WifiCredential(1);
					var c1 = g.WifiCredential(2);
					var c2 = g.WifiCredential(3);

                    c.SSID = uxWifiSensor.SSID1.Text;
                    c.PassPhrase = uxWifiSensor.uxSecurityKey.Password;

                    c1.SSID = uxWifiSensor.SSID2.Text;
                    c1.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;

                    c2.SSID = uxWifiSensor.SSID3.Text;
                    c2.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

					// If a later save throws, these credential writes remain stored.
					c.Save();
					c1.Save();
					c2.Save();

					g.Save();

                }

				// Skipped when any Wi‑Fi save above throws.
				Sensor.Save();

                // Refreshes the desktop's copy first so FindSensor hands the saved sensor to
                // SensorDetails.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR: Edit Not successful!");
                // Logs the class name followed directly by the exception message.
                Desktop.Log("AdvancedEdit62" + ex.Message); 
            }

        }
		#endregion
    }
}
