/*
 * Edits a sensor's name, report interval and recovery setting. For WiFi sensors with a gateway
 * record, it also edits the gateway's network settings and three WiFi credential slots. Page_Load
 * reloads the sensor by ID, copies gateway fields into uxWifiSensor and locks inputs when the
 * sensor cannot be updated. uxSave_Click reads the same controls back; it saves credentials,
 * gateway and sensor, refreshes the Desktop's copy and returns to the details view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using EllaTix;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._20
{
    /// <summary>
    /// Interaction logic for advancededit20.xaml
    /// </summary>
    public partial class AdvancedEdit20 : UserControl, ISensor, IDesktopInstance
    {
        public Desktop DesktopInstance { get; set; }

		public AdvancedEdit20()
        {
            this.InitializeComponent();
        }

		/// <summary>Gets or sets Sensor.</summary>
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

		#region Private Methods

		/// <summary>The page_ load.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void Page_Load(object sender, RoutedEventArgs e)
		{
			// Replaces the DataContext with a freshly loaded Sensor, so the form shows stored
			// values. The host must still assign a Sensor beforehand, because its SensorID is read
			// first.
			this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);

			Gateway g = Gateway.LoadBySensorID(this.Sensor.SensorID);

			long defaultReportInterval;
			long tmp;
			Belvador.BelvadorApplicationBase.DefaultThresholds(this.Sensor, out defaultReportInterval, out tmp);

			// The WiFi panel is filled and shown only when the sensor is a WiFi sensor and a
			// gateway with a non-null GatewayType was found for it.
			if (this.Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
			{
				this.uxWifiSensor.Visibility = Visibility.Visible;

				if (g.LedActiveTime > 0)
				{
					this.uxWifiSensor.uxFlashLED.IsChecked = true;
				}
				else
				{
					this.uxWifiSensor.uxFlashLED.IsChecked = false;
				}

				this.uxWifiSensor.uxServerhostAddressTxtBox.Text = g.ServerHostAddress;
				this.uxWifiSensor.uxPortText.Text = g.Port.ToString();
				this.uxWifiSensor.staticIpAddressTextBox.Text = g.GatewayIP;

				// An empty gateway IP unchecks the static toggle; any other value makes the
				// address box visible.
				if (this.uxWifiSensor.staticIpAddressTextBox.Text.Equals(string.Empty) || this.uxWifiSensor.staticIpAddressTextBox.Text == null)
					this.uxWifiSensor.uxToggleStatic.IsChecked = false;
				else
					this.uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
				
				this.uxWifiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
				this.uxWifiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
				this.uxWifiSensor.uxGatewayDNS.Text = g.GatewayDNS;
				// Credential slots 1, 2 and 3 map in order to SSID1–SSID3 and uxSecurityKey,
				// uxSecurityKey2 and uxSecurityKey3; uxSave_Click writes them back the same way.
				this.uxWifiSensor.SSID1.Text = g.WifiCredential(1).SSID;
				this.uxWifiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;
				this.uxWifiSensor.SSID2.Text = g.WifiCredential(2).SSID;
				this.uxWifiSensor.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;
				this.uxWifiSensor.SSID3.Text = g.WifiCredential(3).SSID;
				this.uxWifiSensor.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;
			}
			else
			{
				this.uxWifiSensor.Visibility = Visibility.Collapsed;
			}

			// Without CanUpdate, the interval, recovery and WiFi inputs become read-only or
			// disabled, while the sensor name box stays editable.
			if (!this.Sensor.CanUpdate)
			{
				this.uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
				this.uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;

				this.uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
				this.uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;
				this.uxWifiSensor.uxDefaultRouterIP.IsReadOnly = true;
				this.uxWifiSensor.uxFlashLED.IsEnabled = false;
				this.uxWifiSensor.uxGatewayDNS.IsReadOnly = true;
				this.uxWifiSensor.uxGatewaySubnet.IsReadOnly = true;
				this.uxWifiSensor.uxPortText.IsReadOnly = true;
				this.uxWifiSensor.uxSecurityKey.IsEnabled = false;
				this.uxWifiSensor.uxSecurityKey2.IsEnabled = false;
				this.uxWifiSensor.uxSecurityKey3.IsEnabled = false;
				this.uxWifiSensor.uxSecurityTypeComboBox.IsReadOnly = true;
				this.uxWifiSensor.uxSecurityTypeComboBox2.IsReadOnly = true;
				this.uxWifiSensor.uxSecurityTypeComboBox3.IsReadOnly = true;
				this.uxWifiSensor.uxServerhostAddressTxtBox.IsReadOnly = true;
				this.uxWifiSensor.uxToggleStatic.IsEnabled = false;
				this.uxWifiSensor.staticIpAddressTextBox.IsReadOnly = true;
				this.uxWifiSensor.SSID1.IsReadOnly = true;
				this.uxWifiSensor.SSID2.IsReadOnly = true;
				this.uxWifiSensor.SSID3.IsReadOnly = true;
			}
		}

        #endregion

		#region Private Methods

		/// <summary>The ux save_ click.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Sensor.SensorName = this.uxSensorNameGrid.uxSensorName.Text;
				this.Sensor.ReportInterval = this.uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                // ActiveStateInterval takes the same value as ReportInterval, active time of day
                // gets zero start and end, and hops are fixed at 1; none of these has its own
                // input here.
                this.Sensor.ActiveStateInterval = this.Sensor.ReportInterval;
                TimeSpan tsOffset = DateTime.Now - DateTime.UtcNow;
                this.Sensor.SetTimeOfDayActive(new TimeSpan(0, 0, 0), new TimeSpan(0, 0, 0));
                this.Sensor.MaximumNetworkHops = 1;

                this.Sensor.Recovery = this.uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();

                // The gateway is loaded again rather than reused from Page_Load, and the same
                // three-part condition decides whether its settings are written.
                Gateway gateway = Gateway.LoadBySensorID(this.Sensor.SensorID);

                GatewayWIFICredential credent1;
                GatewayWIFICredential credent2;
                GatewayWIFICredential credent3;

                if (this.Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
                {
                    // IsChecked is a nullable bool, so comparing it to true maps both unchecked
                    // and indeterminate to 0.
                    gateway.LedActiveTime = this.uxWifiSensor.uxFlashLED.IsChecked == true ? 1 : 0;
                    gateway.ServerHostAddress = this.uxWifiSensor.uxServerhostAddressTxtBox.Text;
                    gateway.Port = this.uxWifiSensor.uxPortText.Text.ToInt();
                    gateway.GatewayIP = this.uxWifiSensor.staticIpAddressTextBox.Text;
                    gateway.GatewaySubnet = this.uxWifiSensor.uxGatewaySubnet.Text;
                    gateway.DefaultRouterIP = this.uxWifiSensor.uxDefaultRouterIP.Text;
                    gateway.GatewayDNS = this.uxWifiSensor.uxGatewayDNS.Text;

                    credent1 = gateway.WifiCredential(1);
                    credent2 = gateway.WifiCredential(2);
                    credent3 = gateway.WifiCredential(3);
                    credent1.SSID = this.uxWifiSensor.SSID1.Text;
                    credent1.PassPhrase = this.uxWifiSensor.uxSecurityKey.Password;
                    credent2.SSID = this.uxWifiSensor.SSID2.Text;
                    credent2.PassPhrase = this.uxWifiSensor.uxSecurityKey2.Password;
                    credent3.SSID = this.uxWifiSensor.SSID3.Text;
                    credent3.PassPhrase = this.uxWifiSensor.uxSecurityKey3.Password;
                    
                    // Credentials and gateway are saved before the sensor, so if a later step
                    // throws, the catch reports failure although these saves have already been
                    // made.
                    credent1.Save();
                    credent2.Save();
                    credent3.Save();
                    gateway.Save();
				}

				this.Sensor.Save();
                this.DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
                // MessageBox.Show blocks until dismissed, so the switch to the details view
                // follows the user's acknowledgement.
                MessageBox.Show("Success");
                this.DesktopInstance.SetMainContent(new SensorDetails(this.DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Any exception in the sequence ends here: the user sees a generic message, and
                // only ex.Message is logged, prefixed with the class name.
                MessageBox.Show("ERROR: Edit Not successful!");
				Desktop.Log("AdvancedEdit20: " + ex.Message);
            }
        }

		#endregion
	}
}
