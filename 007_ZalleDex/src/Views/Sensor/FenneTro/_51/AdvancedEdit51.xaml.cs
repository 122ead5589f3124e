/*
 * Provides the advanced edit screen for a sensor and, for a WiFi sensor with a typed gateway, that
 * gateway's network and WiFi settings. Page_Load reloads the sensor by ID, sets up the
 * report-interval slider, fills the WiFi panel from the gateway and locks the editing controls
 * when the sensor cannot be updated. uxSave_Click copies the child grids' fields into the sensor.
 * When the same WiFi condition holds, it also writes the gateway and its three credentials. It
 * then saves the sensor, refreshes the desktop copy and returns to the details view.
 * DesktopInstance must be set first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._51
{
	public partial class AdvancedEdit51 : UserControl, ISensor, IDesktopInstance
	{
		public AdvancedEdit51()
		{
			InitializeComponent();
		}

		#region Private members

		private Desktop _DesktopInstance;
		public Desktop DesktopInstance
		{
			get { return _DesktopInstance; }
			set { _DesktopInstance = value; }
		}
		public Belvador.Sensor Sensor
		{
			get { return DataContext as Belvador.Sensor; }
			set
			{
				DataContext = value;
			}
		}
		#endregion

		private void Page_Load(object sender, RoutedEventArgs e)
		{
			// Replaces DataContext with a fresh copy loaded by the incoming sensor's ID, so the
			// child grids bind to stored values rather than to in-memory edits; an incoming sensor
			// is needed to read that ID.
			Sensor = Belvador.Sensor.Load(Sensor.SensorID);
			Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);

			// The report interval slider runs from 1 to 720 in steps of one.
			uxReportIntervalGrid.uxReportIntervalSlider.Minimum = 1;
			uxReportIntervalGrid.uxReportIntervalSlider.Maximum = 720;
			uxReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
			uxReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1;

			// The WiFi panel and recovery grid are shown only for WiFi sensors whose gateway
			// exists and has a GatewayType; otherwise both are collapsed and save skips the
			// gateway.
			if (Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
			{
				uxRecoveryGrid.Visibility = Visibility.Visible;
				uxWiFiSensor.Visibility = Visibility.Visible;
				// Populate Hardline Fields

				if (gateway.LedActiveTime > 0)
				{
					// Any positive LedActiveTime shows as checked; save writes back 1 or 0, so
					// other positive values become 1.
					uxWiFiSensor.uxFlashLED.IsChecked = true;
				}
				else
				{
					uxWiFiSensor.uxFlashLED.IsChecked = false;
				}

				uxWiFiSensor.uxServerhostAddressTxtBox.Text = gateway.ServerHostAddress;
				uxWiFiSensor.uxPortText.Text = gateway.Port.ToString();

				// An empty GatewayIP unchecks the static-IP toggle; a non-empty one makes the
				// static IP box visible.
				uxWiFiSensor.staticIpAddressTextBox.Text = gateway.GatewayIP;
				if (uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") || uxWiFiSensor.staticIpAddressTextBox.Text == null) uxWiFiSensor.uxToggleStatic.IsChecked = false;
				else uxWiFiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;

				uxWiFiSensor.uxGatewaySubnet.Text = gateway.GatewaySubnet;
				uxWiFiSensor.uxDefaultRouterIP.Text = gateway.DefaultRouterIP;
				uxWiFiSensor.uxGatewayDNS.Text = gateway.GatewayDNS;

				// Credential slots 1 to 3 each map to a fixed SSID box and password box.
				uxWiFiSensor.SSID1.Text = gateway.WifiCredential(1).SSID;
				uxWiFiSensor.uxSecurityKey.Password = gateway.WifiCredential(1).PassPhrase;

				uxWiFiSensor.SSID2.Text = gateway.WifiCredential(2).SSID;
				uxWiFiSensor.uxSecurityKey2.Password = gateway.WifiCredential(2).PassPhrase;

				uxWiFiSensor.SSID3.Text = gateway.WifiCredential(3).SSID;
				uxWiFiSensor.uxSecurityKey3.Password = gateway.WifiCredential(3).PassPhrase;
			}
			else
			{
				uxRecoveryGrid.Visibility = Visibility.Collapsed;
				uxWiFiSensor.Visibility = Visibility.Collapsed;
			}

			// Sensors that cannot be updated keep their displayed values, but the listed fields,
			// sliders and toggles are made read-only or disabled.
			if (!Sensor.CanUpdate)
			{
				uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
				uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;

				uxAssessmentCalValGrid.uxCalibration1.IsReadOnly = true;
				uxAssessmentCalValGrid.uxCalibration1Slider.IsEnabled = false;

				uxIsSensorActiveGrid.uxIsActive.IsEnabled = false;

				uxMaxThresholdGrid.uxMaxThreshold.IsReadOnly = true;
				uxMaxThresholdGrid.uxMaxThresholdSlider.IsEnabled = false;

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

		private void uxSave_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				String name = uxSensorNameGrid.uxSensorName.Text;
				Sensor.SensorName = name; 

				// Both bounds of the active window are written as zero TimeSpans on every save.
				Sensor.SetTimeOfDayActive(new TimeSpan(00, 00, 00), new TimeSpan(00, 00, 00));
				
				Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();

				Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
				Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();

				// Thresholds are typed in whole units and stored in thousandths: "2.5" becomes
				// 2500 and a blank box stores 2000. _MaxThreshold51 divides by 1000 to show it.
				if (!String.IsNullOrWhiteSpace(uxMaxThresholdGrid.uxMaxThreshold.Text))
					Sensor.MaximumThreshold = (uxMaxThresholdGrid.uxMaxThreshold.Text.ToDouble() * 1000).ToLong();
				else
					Sensor.MaximumThreshold = 2 * 1000L;

				// The same times-1000 scaling applies: "5" stores 5000, and a blank box also
				// stores 5000. _AssessmentIntervalCalVal1_51 divides it back for display.
				if (!String.IsNullOrWhiteSpace(uxAssessmentCalValGrid.uxCalibration1.Text))
					Sensor.Calibration1 = (uxAssessmentCalValGrid.uxCalibration1.Text.ToDouble() * 1000).ToLong();
				else
					Sensor.Calibration1 = 5 * 1000L;

				Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();
				// MeasurementsPerTransmission comes from the same active-state text box as
				// ActiveStateInterval, parsed as an integer; network hops are fixed at one.
				Sensor.MeasurementsPerTransmission = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToInt();
				Sensor.MaximumNetworkHops = 1;

				// The gateway is loaded again here, so the saved values come only from the
				// controls, not from the object Page_Load used.
				Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);

				// If selected an update for HardLine Sensor to write all values back to sensor
				if (Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
				{
					gateway.LedActiveTime = (uxWiFiSensor.uxFlashLED.IsChecked == true) ? 1 : 0;
					gateway.ServerHostAddress = uxWiFiSensor.uxServerhostAddressTxtBox.Text;
					gateway.Port = uxWiFiSensor.uxPortText.Text.ToInt();
					gateway.GatewayIP = uxWiFiSensor.staticIpAddressTextBox.Text;
					gateway.GatewaySubnet = uxWiFiSensor.uxGatewaySubnet.Text;
					gateway.DefaultRouterIP = uxWiFiSensor.uxDefaultRouterIP.Text;
					gateway.GatewayDNS = uxWiFiSensor.uxGatewayDNS.Text;

					Belvador.GatewayWIFICredential gateway_wifi_credential1 = gateway.WifiCredential(1);
					Belvador.GatewayWIFICredential gateway_wifi_credential2 = gateway.WifiCredential(2);
					Belvador.GatewayWIFICredential gateway_wifi_credential3 = gateway.WifiCredential(3);

					gateway_wifi_credential1.SSID = uxWiFiSensor.SSID1.Text;
					gateway_wifi_credential1.PassPhrase = uxWiFiSensor.uxSecurityKey.Password;

					gateway_wifi_credential2.SSID = uxWiFiSensor.SSID2.Text;
					gateway_wifi_credential2.PassPhrase = uxWiFiSensor.uxSecurityKey2.Password;

					gateway_wifi_credential3.SSID = uxWiFiSensor.SSID3.Text;
					gateway_wifi_credential3.PassPhrase = uxWiFiSensor.uxSecurityKey3.Password;

					// Credentials and gateway are saved before the sensor, so if Sensor.Save
					// throws they stay written while the sensor changes do not.
					gateway_wifi_credential1.Save();
					gateway_wifi_credential2.Save();
					gateway_wifi_credential3.Save();
					gateway.Save();
				}

				Sensor.Save();
				DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
				MessageBox.Show("Success");
				DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
			}
			catch (Exception ex)
			{
				// Any failure shows a generic message and logs only the exception message,
				// prefixed with this control's name.
				MessageBox.Show("ERROR: Edit Not successful!");
				Desktop.Log("AdvancedEdit51: " + ex.Message);
			}
		}
	}
}
