/*
 * Edits the advanced settings of one sensor in a WPF user control whose DataContext is the sensor.
 * Page_Load runs on the control's Loaded event and reloads the sensor by ID. It then fills the
 * power-option and Wi-Fi gateway fields, shows or hides grids by sensor version, and locks every
 * input when the sensor cannot be updated. uxSave_Click copies the controls back into the sensor
 * and, for Wi-Fi sensors, into the gateway and its three credential slots, then saves. Afterwards
 * it asks DesktopInstance to refresh its copy and show the details view. The caller must set
 * Sensor before the control loads and DesktopInstance before a save.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._22
{
	public partial class AdvancedEdit22:UserControl, ISensor, IDesktopInstance
	{
		/// <summary>
		/// Host desktop; uxSave_Click uses it only after Sensor.Save, to refresh the cached sensor
		/// and switch to the details view.
		/// </summary>
		private Desktop _DesktopInstance;
		public Desktop DesktopInstance
		{
			get { return _DesktopInstance; }
			set { _DesktopInstance = value; }
		}

		public AdvancedEdit22()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Backed by DataContext, so assigning a sensor rebinds every XAML control; returns null
		/// when the DataContext is not a Belvador.Sensor.
		/// </summary>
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

		private void Page_Load(object sender, RoutedEventArgs e)
		{
			// Needs Sensor already set, since its SensorID is read here; the fresh load replaces
			// the passed-in object so the bound fields show stored values.
			Sensor = Belvador.Sensor.Load(Sensor.SensorID);

			Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);

			// Compared as an exact, case-sensitive string, so any value but "True" collapses the
			// power section.
			if(ConfigData.FindValue("AdvancedShowPowerOptions") == "True")
			{
				List<ComboboxPairs> pp = new List<ComboboxPairs>();

				// Type 4 gets the first three options; every other type also gets value 3.
				if(Sensor.SensorTypeID == 4)
				{
					pp.Add(new ComboboxPairs("None", 0));
					pp.Add(new ComboboxPairs("Digital High", 1));
					pp.Add(new ComboboxPairs("Digital Low", 2));
				}
				else
				{
					pp.Add(new ComboboxPairs("None", 0));
					pp.Add(new ComboboxPairs("Digital High", 1));
					pp.Add(new ComboboxPairs("Digital Low", 2));
					pp.Add(new ComboboxPairs("Amplifier SP9 Active Low", 3));
				}

				uxPowerOptions.DisplayMemberPath = "Display";
				uxPowerOptions.SelectedValuePath = "Value";
				uxPowerOptions.ItemsSource = pp;
				// Calibration3 holds the option number, and each Value equals its list position,
				// so the index lines up: Calibration3 = 2 selects "Digital Low". long.MinValue
				// marks an unset value and leaves nothing selected.
				uxPowerOptions.SelectedIndex = Sensor.Calibration3 == long.MinValue ? -1 : (int)Sensor.Calibration3;
				// Calibration4 holds the delay; an unset value (long.MinValue) is shown as 0.
				uxDelay.Text = Sensor.Calibration4 == long.MinValue ? "0" : Sensor.Calibration4.ToString();
			}
			else
			{
				uxAdvancedPowerOptions.Visibility = Visibility.Collapsed;
			}

			// The Wi-Fi section needs a Wi-Fi sensor plus a gateway with a type; uxSave_Click
			// tests the same condition before writing gateway settings.
			if(Sensor.IsWiFiSensor && g != null && g.GatewayType != null )
			{
				uxWifiSensor.Visibility = Visibility.Visible;
				// Any positive LED time shows as on; saving writes back only 1 or 0.
				if(g.LedActiveTime > 0)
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
				// An empty static IP turns the static toggle off; otherwise the IP box is made
				// visible.
				if(uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null)
					uxWifiSensor.uxToggleStatic.IsChecked = false;
				else
					uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
				uxWifiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
				uxWifiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
				uxWifiSensor.uxGatewayDNS.Text = g.GatewayDNS;

				// Credentials are read from slots 1 to 3, the same slots uxSave_Click writes back.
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
			}
			
			// Version 1.0 sensors hide the measurement, threshold and sync grids; event detection
			// and rearm stay hidden for every version.
			if(VersionHelper.IsVersion_1_0(Sensor))
			{
				uxMeasurementsPerTransmissionGrid.Visibility = Visibility.Collapsed;
				uxMinMaxHystGrid.Visibility = Visibility.Collapsed;
				uxSyncGrid.Visibility = Visibility.Collapsed;
				uxEventDetectGrid.Visibility = Visibility.Collapsed;
				uxRearmTimeGrid.Visibility = Visibility.Collapsed;
			}
			else
			{
				uxMeasurementsPerTransmissionGrid.Visibility = Visibility.Visible;
				uxMinMaxHystGrid.Visibility = Visibility.Visible;
				uxSyncGrid.Visibility = Visibility.Visible;
				uxEventDetectGrid.Visibility = Visibility.Collapsed;
				uxRearmTimeGrid.Visibility = Visibility.Collapsed;
			}

			// Locks every input grid, including the Wi-Fi ones even when that section is
			// collapsed.
			if(Sensor.CanUpdate == false)
			{
				uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
				uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
				uxIsSensorActiveGrid.uxIsActive.IsEnabled = false;
				uxLowHighLabelGrid.uxLabel.IsReadOnly = true;
				uxLowHighLabelGrid.uxLowValue.IsReadOnly = true;
				uxLowHighLabelGrid.uxHighValue.IsReadOnly = true;
				uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
				uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;
				uxMinMaxHystGrid.uxHysteresis.IsReadOnly = true;
				uxMinMaxHystGrid.uxMaxThreshold.IsReadOnly = true;
				uxMinMaxHystGrid.uxMinThreshold.IsReadOnly = true;
				uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
				uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;
				uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
				uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;
				uxRearmTimeGrid.uxRearmSlider.IsEnabled = false;
				uxRearmTimeGrid.uxRearmTime.IsEnabled = false;
				uxRearmTimeGrid.uxRearmTxtBox.IsReadOnly = true;
				uxStartEndTimeGrid.uxEndTime.IsEnabled = false;
				uxStartEndTimeGrid.uxSensorOn.IsEnabled = false;
				uxStartEndTimeGrid.uxSensorTime.IsEnabled = false;
				uxStartEndTimeGrid.uxStartTime.IsEnabled = false;
				uxSyncGrid.uxgSync.IsEnabled = false;
				uxSyncGrid.uxtogsync.IsEnabled = false;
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
		/// Order matters: sensor fields are set in memory, then the gateway and credentials are
		/// saved, then 0–20 mA values are written, then the sensor is saved. An exception at any
		/// step stops the rest, but anything already saved stays saved.
		/// </summary>
		private void uxSave_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;
				Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
				// Always 1, whatever the sensor held before.
				Sensor.MaximumNetworkHops = 1;
				// localDiff is local time minus UTC, so subtracting it turns the picked local
				// times into UTC: at UTC+2, a start of 08:00 is stored as 06:00.
				TimeSpan localDiff = DateTime.Now.Subtract(DateTime.UtcNow);
				Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(localDiff), uxStartEndTimeGrid.uxEndTime.Time.Subtract(localDiff));
				Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
				// A blank field falls back to one measurement per transmission.
				if (string.IsNullOrWhiteSpace(uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text))
					Sensor.MeasurementsPerTransmission = 1;
				else
					Sensor.MeasurementsPerTransmission = uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt();

				// Blank fields take the application defaults; filled fields are scaled by 100 and
				// stored as whole numbers, so "1.5" is stored as 150.
				if (string.IsNullOrEmpty(uxMinMaxHystGrid.uxHysteresis.Text))
					Sensor.Hysteresis = BelvadorApplicationBase.DefaultHysteresis;
				if (string.IsNullOrEmpty(uxMinMaxHystGrid.uxMinThreshold.Text))
					Sensor.MinimumThreshold = BelvadorApplicationBase.DefaultMinimumThreshold;
				if (string.IsNullOrEmpty(uxMinMaxHystGrid.uxMaxThreshold.Text))
					Sensor.MaximumThreshold = BelvadorApplicationBase.DefaultMaximumThreshold;

				if (!string.IsNullOrEmpty(uxMinMaxHystGrid.uxHysteresis.Text))
					Sensor.Hysteresis = (uxMinMaxHystGrid.uxHysteresis.Text.ToDouble() * 100).ToLong();
				if (!string.IsNullOrEmpty(uxMinMaxHystGrid.uxMinThreshold.Text))
					Sensor.MinimumThreshold = (uxMinMaxHystGrid.uxMinThreshold.Text.ToDouble() * 100).ToLong();
				if (!string.IsNullOrEmpty(uxMinMaxHystGrid.uxMaxThreshold.Text))
					Sensor.MaximumThreshold = (uxMinMaxHystGrid.uxMaxThreshold.Text.ToDouble() * 100).ToLong();

				if(ConfigData.FindValue("AdvancedShowPowerOptions") == "True")
				{
					// Clamps the delay to the slider's 0–30000 range: "-5" and blank become 0, "45000"
					// becomes 30000.
					if (uxDelay.Text.ToInt() < 0 || String.IsNullOrEmpty(uxDelay.Text))
					{
						Sensor.Calibration4 = 0;
					}
					else if (uxDelay.Text.ToInt() > 30000)
					{
						Sensor.Calibration4 = 30000;
					}
					else if (string.IsNullOrWhiteSpace(uxDelay.Text) == false)
					{
						Sensor.Calibration4 = uxDelay.Text.ToLong();
					}
					// Stores the selected option's Value, the same number Page_Load uses as the list
					// index.
					Sensor.Calibration3 = uxPowerOptions.SelectedValue.ToInt();
				}
				
				Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();
				
				// The sync toggle picks an offset of 5 or 0.
				if (uxSyncGrid.uxtogsync.IsChecked)
					Sensor.TransmitOffset = 5;
				else
					Sensor.TransmitOffset = 0;
				
				if (!string.IsNullOrWhiteSpace(uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text))
					Sensor.MeasurementsPerTransmission = uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt();

				// The gateway is loaded again here rather than kept from Page_Load; every shown
				// field overwrites the stored value.
				Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);

				if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
				{
					g.LedActiveTime = uxWifiSensor.uxFlashLED.IsChecked ? 1 : 0;
					g.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
					g.Port = uxWifiSensor.uxPortText.Text.ToInt();
					g.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
					g.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
					g.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
					g.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;

					GatewayWIFICredential g1 = g.WifiCredential(1);
					GatewayWIFICredential g2 = g.WifiCredential(2);
					GatewayWIFICredential g3 = g.WifiCredential(3);
					g1.SSID = uxWifiSensor.SSID1.Text;
					g1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
					g2.SSID = uxWifiSensor.SSID2.Text;
					g2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;
					g3.SSID = uxWifiSensor.SSID3.Text;
					g3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

					// All three credential slots are saved before the gateway itself.
					g1.Save();
					g2.Save();
					g3.Save();
					g.Save();
				}

				if(new Version(Sensor.FirmwareVersion) > new Version("2.0.0.0"))
				{
					if (!string.IsNullOrEmpty(uxLowHighLabelGrid.uxLowValue.Text))
						ZeroToTwentyMilliamp.SetLowValue(Sensor.SensorID, uxLowHighLabelGrid.uxLowValue.Text.ToDouble());
					if (!string.IsNullOrEmpty(uxLowHighLabelGrid.uxHighValue.Text))
						ZeroToTwentyMilliamp.SetHighValue(Sensor.SensorID, uxLowHighLabelGrid.uxHighValue.Text.ToDouble());
					if (!string.IsNullOrEmpty(uxLowHighLabelGrid.uxLabel.Text))
						ZeroToTwentyMilliamp.SetLabel(Sensor.SensorID, uxLowHighLabelGrid.uxLabel.Text);
				}

				// Saved first so that UpdateSensorFromDatabase reads the new values; the details
				// view is then built from the desktop's refreshed copy.
				Sensor.Save();
				DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
				MessageBox.Show("Success");
				DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
			}
			catch (Exception ex)
			{
				MessageBox.Show("ERROR: Edit Not successful!");
				Desktop.Log("AdvancedEdit22: " + ex.Message);
			}
		}
	}
}
