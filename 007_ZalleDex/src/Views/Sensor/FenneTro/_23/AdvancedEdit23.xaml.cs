/*
 * Edits a sensor's advanced settings, and also the Wi-Fi gateway record tied to it when it is a
 * Wi-Fi sensor. Page_Load reloads the sensor, shows the firmware-gated panels and copies the
 * gateway network settings and three Wi-Fi credentials into the child grids. It also locks every
 * input when the sensor cannot be updated. uxSave_Click copies the grids back under the same
 * conditions, saves the credentials, the gateway and then the sensor, refreshes the desktop and
 * returns to the details screen. Any exception during save is reported and logged rather than
 * propagated.
 */
using Belvador;
using EllaTix;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._23;

public partial class AdvancedEdit23 : UserControl, ISensor, IDesktopInstance
{
	public Desktop DesktopInstance { get; set; }

	public AdvancedEdit23( )
	{
		this.InitializeComponent( );
	}

	public Belvador.Sensor Sensor
	{
		get => this.DataContext as Belvador.Sensor;
		set => this.DataContext = value;
	}
	private void Page_Load( object sender, RoutedEventArgs eventArgse )
	{
		// Replaces the DataContext with a fresh database copy, so the bindings and the later save
		// work on stored values. The Sensor set before loading must be non-null, because its ID is
		// read here.
		this.Sensor = Belvador.Sensor.Load( this.Sensor.SensorID );
		Gateway GatewayWiFi = Gateway.LoadBySensorID( this.Sensor.SensorID );

		BelvadorApplicationBase.DefaultThresholds( this.Sensor, out _, out _ );

		if(new Version( this.Sensor.FirmwareVersion ) > new Version( "2.0.1.0" ) || this.Sensor.SensorTypeID == 4 && new Version( this.Sensor.FirmwareVersion ) > new Version( "1.1.2.0" ))
		{
			this.uxBiStableGrid.Visibility = System.Windows.Visibility.Visible;
		}

		if(new Version( this.Sensor.FirmwareVersion ) > new Version( "2.2.0.0" ) || this.Sensor.SensorTypeID == 4 && new Version( this.Sensor.FirmwareVersion ) > new Version( "1.1.2.2" ))
		{
			this.uxEventDetectGrid.uxEventLabel.Content = "Aware when there is";
			this.uxEventDetectGrid.Visibility = System.Windows.Visibility.Visible;
		}

		// Both Wi-Fi panels need a Wi-Fi sensor and a gateway with a type. Otherwise they are
		// collapsed and none of their fields are filled.
		if(this.Sensor.IsWiFiSensor && GatewayWiFi != null && GatewayWiFi.GatewayType != null)
		{
			this.uxRecoveryGrid.Visibility = System.Windows.Visibility.Visible;
			this.uxWifiSensor.Visibility = System.Windows.Visibility.Visible;

			// Any positive LedActiveTime checks the box, and saving writes back 1 or 0, so a
			// stored 5 returns as 1.
			if(GatewayWiFi.LedActiveTime > 0)
			{
				this.uxWifiSensor.uxFlashLED.IsChecked = true;
			}
			else
			{
				this.uxWifiSensor.uxFlashLED.IsChecked = false;
			}

			this.uxWifiSensor.uxServerhostAddressTxtBox.Text = GatewayWiFi.ServerHostAddress;
			this.uxWifiSensor.uxPortText.Text = GatewayWiFi.Port.ToString( );
			this.uxWifiSensor.staticIpAddressTextBox.Text = GatewayWiFi.GatewayIP;
			// An empty static IP turns the static toggle off; any other value keeps the address
			// box visible.
			if(this.uxWifiSensor.staticIpAddressTextBox.Text.Equals( "" ) || this.uxWifiSensor.staticIpAddressTextBox.Text == null)
				this.uxWifiSensor.uxToggleStatic.IsChecked = false;
			else
				this.uxWifiSensor.staticIpAddressTextBox.Visibility = System.Windows.Visibility.Visible;

			this.uxWifiSensor.uxGatewaySubnet.Text = GatewayWiFi.GatewaySubnet;
			this.uxWifiSensor.uxDefaultRouterIP.Text = GatewayWiFi.DefaultRouterIP;
			this.uxWifiSensor.uxGatewayDNS.Text = GatewayWiFi.GatewayDNS;

			// Credential slots 1 to 3 map to the three SSID and password pairs, and save writes
			// them back to the same slots.
			this.uxWifiSensor.SSID1.Text = GatewayWiFi.WifiCredential( 1 ).SSID;
			this.uxWifiSensor.uxSecurityKey.Password = GatewayWiFi.WifiCredential( 1 ).PassPhrase;
			this.uxWifiSensor.SSID2.Text = GatewayWiFi.WifiCredential( 2 ).SSID;
			this.uxWifiSensor.uxSecurityKey2.Password = GatewayWiFi.WifiCredential( 2 ).PassPhrase;
			this.uxWifiSensor.SSID3.Text = GatewayWiFi.WifiCredential( 3 ).SSID;
			this.uxWifiSensor.uxSecurityKey3.Password = GatewayWiFi.WifiCredential( 3 ).PassPhrase;
		}
		else
		{
			this.uxRecoveryGrid.Visibility = System.Windows.Visibility.Collapsed;
			this.uxWifiSensor.Visibility = System.Windows.Visibility.Collapsed;
		}

		// The Wi-Fi inputs are locked too, even when that panel is collapsed. Values stay visible
		// but cannot be edited.
		if(!this.Sensor.CanUpdate)
		{
			this.uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
			this.uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
			this.uxIsActiveGrid.uxIsActive.IsEnabled = false;
			this.uxBiStableGrid.uxBiStableChk.IsEnabled = false;
			this.uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
			this.uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;
			this.uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
			this.uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;
			this.uxRearmGrid.uxRearmSlider.IsEnabled = false;
			this.uxRearmGrid.uxRearmTime.IsEnabled = false;
			this.uxRearmGrid.uxRearmTxtBox.IsReadOnly = true;
			this.uxStartEndTimeGrid.uxEndTime.IsEnabled = false;
			this.uxStartEndTimeGrid.uxSensorOn.IsEnabled = false;
			this.uxStartEndTimeGrid.uxSensorTime.IsEnabled = false;
			this.uxStartEndTimeGrid.uxStartTime.IsEnabled = false;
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

	private void uxSave_Click( object sender, RoutedEventArgs eventArgse )
	{
		try
		{
			this.Sensor.SensorName = this.uxSensorNameGrid.uxSensorName.Text;
			this.Sensor.ReportInterval = this.uxReportIntervalGrid.uxReportInterval.Text.ToDouble( );
			this.Sensor.ActiveStateInterval = this.uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble( );
			// The offset is local time minus UTC, taken at the moment of saving. At UTC-5, a local
			// start of 08:00 is passed on as 13:00.
			TimeSpan timeOffset = DateTime.Now.Subtract( DateTime.UtcNow );
			this.Sensor.SetTimeOfDayActive( this.uxStartEndTimeGrid.uxStartTime.Time.Subtract( timeOffset ), this.uxStartEndTimeGrid.uxEndTime.Time.Subtract( timeOffset ) );
			this.Sensor.IsActive = this.uxIsActiveGrid.uxIsActive.IsChecked;
			this.Sensor.RearmTime = this.uxRearmGrid.uxRearmTxtBox.Text.ToInt( );
			this.Sensor.Recovery = this.uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt( );

			// These are the same gates as in Page_Load, so hidden controls are never read. Each
			// condition appears in both places, and both copies must change together.
			if(new Version( this.Sensor.FirmwareVersion ) > new Version( "2.0.1.0" ) || this.Sensor.SensorTypeID == 4 && new Version( this.Sensor.FirmwareVersion ) > new Version( "1.1.2.0" )) // bistable
			{
				this.Sensor.BiStable = this.uxBiStableGrid.uxBiStableChk.IsChecked ? 1 : 0;
			}

			if(new Version( this.Sensor.FirmwareVersion ) > new Version( "2.2.0.0" ) || this.Sensor.SensorTypeID == 4 && new Version( this.Sensor.FirmwareVersion ) > new Version( "1.1.2.2" )) // event detection
			{
				this.Sensor.EventDetectionType = this.uxEventDetectGrid.uxEventDropDown.SelectedIndex;
			}

			// Every save forces a single network hop, whatever the sensor held before.
			this.Sensor.MaximumNetworkHops = 1;

			// The gateway is loaded again here rather than kept from Page_Load, under the same
			// Wi-Fi condition.
			Gateway GatewayWiFi = Gateway.LoadBySensorID( this.Sensor.SensorID );
			if(this.Sensor.IsWiFiSensor && GatewayWiFi != null && GatewayWiFi.GatewayType != null)
			{
				this.Sensor.Recovery = this.uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt( );
				GatewayWiFi.LedActiveTime = this.uxWifiSensor.uxFlashLED.IsChecked ? 1 : 0;
				GatewayWiFi.ServerHostAddress = this.uxWifiSensor.uxServerhostAddressTxtBox.Text;
				GatewayWiFi.Port = this.uxWifiSensor.uxPortText.Text.ToInt( );
				GatewayWiFi.GatewayIP = this.uxWifiSensor.staticIpAddressTextBox.Text;
				GatewayWiFi.GatewaySubnet = this.uxWifiSensor.uxGatewaySubnet.Text;
				GatewayWiFi.DefaultRouterIP = this.uxWifiSensor.uxDefaultRouterIP.Text;
				GatewayWiFi.GatewayDNS = this.uxWifiSensor.uxGatewayDNS.Text;

				// Each credential object is fetched, updated and saved on its own before the
				// gateway record itself is saved.
				GatewayWIFICredential wifi1 = GatewayWiFi.WifiCredential( 1 );
				GatewayWIFICredential wifi2 = GatewayWiFi.WifiCredential( 2 );
				GatewayWIFICredential wifi3 = GatewayWiFi.WifiCredential( 3 );

				wifi1.SSID = this.uxWifiSensor.SSID1.Text;
				wifi1.PassPhrase = this.uxWifiSensor.uxSecurityKey.Password;
				wifi2.SSID = this.uxWifiSensor.SSID2.Text;
				wifi2.PassPhrase = this.uxWifiSensor.uxSecurityKey2.Password;
				wifi3.SSID = this.uxWifiSensor.SSID3.Text;
				wifi3.PassPhrase = this.uxWifiSensor.uxSecurityKey3.Password;

				wifi1.Save( );
				wifi2.Save( );
				wifi3.Save( );

				GatewayWiFi.Save( );
			}


			// The sensor is saved last, so an exception in any earlier save skips this line and
			// the success message.
			this.Sensor.Save( );

			// The refresh runs before FindSensor, which supplies the sensor for the details
			// screen.
			this.DesktopInstance.UpdateSensorFromDatabase( this.Sensor.SensorID );
			_ = MessageBox.Show( "Success" );
			this.DesktopInstance.SetMainContent( new SensorDetails( this.DesktopInstance.FindSensor( this.Sensor.SensorID ) ) );
		}
		catch(Exception ex)
		{
			// The user sees only a generic message, while the exception text goes to the log with
			// the class name. Nothing here undoes saves that already ran.
			_ = MessageBox.Show( "ERROR: Edit Not successful!" );
			Desktop.Log( "AdvancedEdit23: " + ex.Message );
		}
	}
}
