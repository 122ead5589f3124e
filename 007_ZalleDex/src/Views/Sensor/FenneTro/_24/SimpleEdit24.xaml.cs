/*
 * Edits a sensor's name and report interval and, for Wi-Fi sensors, the settings of its gateway.
 * Page_Load reloads the sensor, sets the slider range, fixes some sensor values and fills the
 * Wi-Fi panel from the gateway. Save copies the edits back, derives the communication timings,
 * saves the gateway and then the sensor, and refreshes the desktop view. DesktopInstance must be
 * set before Save is clicked, because Save uses it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._24
{
	/// <summary>
	/// Interaction logic for SimpleEdit24.xaml
	/// </summary>
	public partial class SimpleEdit24 : UserControl, ISensor, IDesktopInstance
	{
		public SimpleEdit24()
		{
			InitializeComponent();
		}

		#region Implementation of ISensor

		public Belvador.Sensor Sensor
		{
			get { return this.DataContext as Belvador.Sensor; }
			set { this.DataContext = value; }
		}

		#endregion

		#region IDesktopInstance Members

		private Desktop desktopInstance;

		public Desktop DesktopInstance
		{
		  get { return desktopInstance; }
		  set { desktopInstance = value; }
		}

		#endregion
		
		/// <summary>
		/// Needs a Sensor already in the DataContext, because its SensorID is read to reload it.
		/// </summary>
		public void Page_Load(object sender, RoutedEventArgs e)
		{
			//the object is not initialized correctly as it is loaded from the base.
			this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);
			Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);

			// A little sanity to stop bad data from blowing up the system
			long insane, cautious;
			BelvadorApplicationBase.DefaultThresholds(Sensor, out insane, out cautious);

			

			uxReportIntervalGrid.uxReportIntervalSlider.Minimum = 1;
			// The upper bound works out to 720. With snapping and ticks of 1, the slider only
			// gives whole values from 1 to 720.
			uxReportIntervalGrid.uxReportIntervalSlider.Maximum = 12 * 60;
			uxReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
			uxReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1;

			// These are set on the reloaded sensor and are stored only if Save is clicked.
			Sensor.MeasurementsPerTransmission = 1;
        	Sensor.Hysteresis = 0;

			// These checks match the ones in save, so the panel is shown only for a gateway that
			// save will also write.
			if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null){
				uxWiFiSensor.Visibility = Visibility.Visible;
				
				// Any positive LED time counts as on; save writes it back as exactly 1 or 0.
				if (g.LedActiveTime > 0)
					uxWiFiSensor.uxFlashLED.IsChecked = true;
				else
					uxWiFiSensor.uxFlashLED.IsChecked = false;

				uxWiFiSensor.uxServerhostAddressTxtBox.Text = g.ServerHostAddress;
				uxWiFiSensor.uxPortText.Text = g.Port.ToString();
				// An empty GatewayIP turns the static toggle off; any other value shows the static
				// IP field.
				uxWiFiSensor.staticIpAddressTextBox.Text= g.GatewayIP;

				// IP Address Static or Dynamic
				if(uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") || uxWiFiSensor.staticIpAddressTextBox.Text == null)
					uxWiFiSensor.uxToggleStatic.IsChecked = false;
				else
					uxWiFiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;

				uxWiFiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
				uxWiFiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
				uxWiFiSensor.uxGatewayDNS.Text = g.GatewayDNS;

				// Only credential slot 1 is shown and edited.
				uxWiFiSensor.SSID1.Text = g.WifiCredential(1).SSID;
				uxWiFiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;
			}

		}

		private void uxSave_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string name = uxSensorNameGrid.uxSensorName.Text;
				this.Sensor.SensorName = name;

				//GMT conversion
				TimeSpan offset = DateTime.Now.Subtract(DateTime.UtcNow);
				// Both time-of-day bounds are set to zero.
				Sensor.SetTimeOfDayActive(new TimeSpan(0), new TimeSpan(0));

				// For example, an interval of 10 gives 60, and an interval of 600 gives 600 * 2 +
				// 5 = 1205.
				if (Sensor.ReportInterval < 30)
					Sensor.MinimumCommunicationFrequency = 60;
				else
					Sensor.MinimumCommunicationFrequency = Extensions.ToInt(Sensor.ReportInterval) * 2 + 5;
				Sensor.ActiveStateInterval = Sensor.ReportInterval;

				Sensor.MaximumNetworkHops = 1;

				// The gateway is loaded again here rather than kept from Page_Load, so edits go
				// onto a fresh copy.
				Belvador.Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);
				if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
				{
					g.LedActiveTime = uxWiFiSensor.uxFlashLED.IsChecked ? 1 : 0;
					g.ServerHostAddress = uxWiFiSensor.uxServerhostAddressTxtBox.Text;
					g.Port = Extensions.ToInt(uxWiFiSensor.uxPortText.Text);
					g.GatewayIP = uxWiFiSensor.staticIpAddressTextBox.Text;
					g.GatewaySubnet = uxWiFiSensor.uxGatewaySubnet.Text;
					g.DefaultRouterIP = uxWiFiSensor.uxDefaultRouterIP.Text;
					g.GatewayDNS = uxWiFiSensor.uxGatewayDNS.Text;

					// The credential is saved before the gateway, and both are saved before the
					// sensor.
					GatewayWIFICredential c = g.WifiCredential(1);

					c.SSID = uxWiFiSensor.SSID1.Text;
					c.PassPhrase = uxWiFiSensor.uxSecurityKey.Password;
					c.Save();
					g.Save();

				}


				// Save the changes
				Sensor.Save();

				// Refresh the desktop's copy of the sensor
				DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

				// Display success message
				MessageBox.Show("Success");
				// Built from the desktop's refreshed copy, so it has to come after
				// UpdateSensorFromDatabase.
				DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));

			}
			catch (Exception ex)
			{
				// Any exception in the block lands here, and anything saved before it stays saved.
				// For example, the gateway keeps its changes if Sensor.Save throws.
				MessageBox.Show("ERROR: Edit Not successful!");
				ZalleDex.Desktop.Log("SimpleEdit24: " + ex.Message);
			}
		}//close save click

	}//close class
}//close namespace
