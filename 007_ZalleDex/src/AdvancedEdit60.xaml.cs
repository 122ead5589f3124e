/*
 * Edits one sensor's advanced settings. On load it reloads the sensor by ID, sets up the child
 * input grids, shows the Wi‑Fi section only for a Wi‑Fi sensor whose gateway exists and has a
 * type, and locks the inputs when the sensor cannot be updated. On Save it copies the grid values
 * back, clamps the three calibration values, writes the gateway and its three credential records
 * for Wi‑Fi sensors, saves the sensor, refreshes the desktop's copy and opens the sensor's
 * details. The sensor lives in DataContext, so child grids that read DataContext work on the same
 * object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex
{
	public partial class AdvancedEdit60 : UserControl, ISensor, IDesktopInstance
    { 
        #region Constructor
        public AdvancedEdit60()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Save depends on this; if it is null, the sensor is already saved when the refresh call
        /// throws, and the catch shows the error.
        /// </summary>
        public Desktop DesktopInstance { get; set; }

		public static readonly DependencyProperty SensorProperty =
			DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(AdvancedEdit60), new UIPropertyMetadata(null));

		/// <summary>
		/// Stored in DataContext, so child controls that inherit DataContext get the same sensor;
		/// returns null when DataContext holds anything else.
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
        /// Needs DataContext to already hold a sensor with its SensorID. That sensor is replaced by
        /// a fresh copy loaded by the same ID, so edits start from the stored values.
        /// </summary>
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            Sensor = Belvador.Sensor.Load(Sensor.SensorID);
            // Loaded here to decide whether the Wi‑Fi section is visible and to fill it; Save
            // loads the gateway again.
            var g = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);
            // Report Interval Setup
            uxReportIntervalGrid.uxReportIntervalSlider.Minimum = 1.00;
            // Snapping with a tick of 1 keeps the slider on whole values from 1 to 720; for
            // example, a drag to 12.4 lands on 12.
            uxReportIntervalGrid.uxReportIntervalSlider.Maximum = 720.00;
            uxReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
            uxReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1;

            // Hide Hysteresis and Measurements per Transmission
            Sensor.MeasurementsPerTransmission = 1;
            // Set only on the in-memory sensor; they reach the database when Save calls
            // Sensor.Save.
            Sensor.Hysteresis = 0;

            //Set Name of Sensor on Expander
            uxSensorNameGrid.uxSensorName.Text = Sensor.SensorName;

            //Check if it is Wifi
			if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
            {
                // All three conditions must hold. A Wi‑Fi sensor with no gateway, or with an
                // untyped gateway, gets the section collapsed, and Save skips the gateway writes
                // under the same test.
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
                // Locks the inputs only; the current values stay visible.
                uxIsActiveGrid.uxIsActive.IsEnabled = false;

                uxCalValSetGrid.uxCalibration1.IsReadOnly = true;
                uxCalValSetGrid.uxCalibration2.IsReadOnly = true;
                uxCalValSetGrid.uxCalibration3.IsReadOnly = true;
               
                uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;

                uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;

               
                // The Wi‑Fi inputs are locked whether or not that section is visible.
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
        /// Applies the edits in order: name, fixed active time and hop count, clamped calibration,
        /// then Wi‑Fi records, then the sensor. Any exception in these steps lands in the catch,
        /// and records saved before the failure stay saved because nothing here undoes them.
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

                // Same parse-and-clamp as Calibration1, with range 1 to 500: text "750" is saved
                // as 500, "0" as 1, and "42" stays 42.
                if (uxCalValSetGrid.uxCalibration2.Text.ToDouble().ToLong() < 1)
                    Sensor.Calibration2 = 1;
                else if (uxCalValSetGrid.uxCalibration2.Text.ToDouble().ToLong() > 500)
                    Sensor.Calibration2 = 500;
                else
                    Sensor.Calibration2 = uxCalValSetGrid.uxCalibration2.Text.ToDouble().ToLong();

                // Range 10 to 250, the same limits _CalValSet60 applies on load; text "5" is saved
                // as 10.
                if (uxCalValSetGrid.uxCalibration3.Text.ToDouble().ToLong() < 10)
                    Sensor.Calibration3 = 10;
                else if (uxCalValSetGrid.uxCalibration3.Text.ToDouble().ToLong() > 250)
                    Sensor.Calibration3 = 250;
                else
                    Sensor.Calibration3 = uxCalValSetGrid.uxCalibration3.Text.ToDouble().ToLong();


                //WIFI SENSOR
                var g = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);

				// The gateway is reloaded so its fields are written onto the current stored
				// record; this is the same test as on load.
				if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
                {
                    // IsChecked is a nullable bool; only true gives 1, while false or null gives
                    // 0.
                    g.LedActiveTime = uxWifiSensor.uxFlashLED.IsChecked == true ? 1 : 0;
                    g.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    g.Port = uxWifiSensor.uxPortText.Text.ToInt();
                    g.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                    g.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                    g.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                    g.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;

					// Credential slots 1, 2 and 3 pair with SSID1/uxSecurityKey,
					// SSID2/uxSecurityKey2 and SSID3/uxSecurityKey3.
					var c = g.WifiCredential(1);
					var c1 = g.WifiCredential(2);
					var c2 = g.WifiCredential(3);

                    c.SSID = uxWifiSensor.SSID1.Text;
                    c.PassPhrase = uxWifiSensor.uxSecurityKey.Password;

                    c1.SSID = uxWifiSensor.SSID2.Text;
                    c1.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;

                    c2.SSID = uxWifiSensor.SSID3.Text;
                    c2.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

					// Credentials are saved before the gateway, so if g.Save fails, the credential
					// changes are already stored.
					c.Save();
					c1.Save();
					c2.Save();

					g.Save();

                }

				// Saved after the Wi‑Fi records, so if those throw, the sensor's changes are not
				// written.
				Sensor.Save();

                // The refresh comes first so that FindSensor below returns the saved values for
                // the details view.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR: Edit Not successful!");
                // The log entry is the class name followed directly by the exception message.
                Desktop.Log("AdvancedEdit60" + ex.Message); 
            }

        }
		#endregion
    }
}
