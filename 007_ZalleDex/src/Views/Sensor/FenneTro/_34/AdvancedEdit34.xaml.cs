using Belvador;
using EllaTix;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using ToggleSwitch;

namespace ZalleDex.Views.Sensor.FenneTro._34
{
	public class AdvancedEdit34 : UserControl, ISensor, IDesktopInstance, IComponentConnector
	{
		internal _SensorName uxSensorNameGrid;

		internal HorizontalToggleSwitch uxDisplayAs;

		internal _LsActive uxIsSensorActiveGrid;

		internal _ReportInterval uxReportIntervalGrid;

		internal _StartEndTime uxStartEndTimeGrid;

		internal _ActiveStateInterval uxActiveStateIntervalGrid;

		internal _MeasurementsPerTransmission uxMeasurementsPerTransmissionGrid;

		internal _Hysteresis34 uxHysteresisGrid;

		internal _SyncronizeOffset uxSyncGrid;

		internal _Recovery uxRecoveryGrid;

		internal _AdvancedWiFiSensor uxWifiSensor;

		internal Button uxSave;

		private bool _contentLoaded;

		public Desktop DesktopInstance
		{
			get;
			set;
		}

		public Belvador.Sensor Sensor
		{
			get
			{
				return base.DataContext as Belvador.Sensor;
			}
			set
			{
				base.DataContext = value;
			}
		}

		public AdvancedEdit34()
		{
			this.InitializeComponent();
		}

		private void Page_Load(object sender, RoutedEventArgs e)
		{
			this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);
			Gateway gateway = Gateway.LoadBySensorID(this.Sensor.SensorID);
			this.uxDisplayAs.IsChecked = Gas_CO.IsFahrenheit(this.Sensor.SensorID);
			this.uxDisplayAs.CheckedContent = "Fahrenheit";
			this.uxDisplayAs.UncheckedContent = "Celsius";
			if (this.Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null)
			{
				this.uxWifiSensor.Visibility = Visibility.Visible;
				if (gateway.LedActiveTime > 0)
				{
					this.uxWifiSensor.uxFlashLED.IsChecked = true;
				}
				else
				{
					this.uxWifiSensor.uxFlashLED.IsChecked = false;
				}
				this.uxWifiSensor.uxServerhostAddressTxtBox.Text = gateway.ServerHostAddress;
				this.uxWifiSensor.uxPortText.Text = gateway.Port.ToString();
				this.uxWifiSensor.staticIpAddressTextBox.Text = gateway.GatewayIP;
				bool flag = this.uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || this.uxWifiSensor.staticIpAddressTextBox.Text == null;
				if (flag)
				{
					this.uxWifiSensor.uxToggleStatic.IsChecked = false;
				}
				else
				{
					this.uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
				}
				this.uxWifiSensor.uxGatewaySubnet.Text = gateway.GatewaySubnet;
				this.uxWifiSensor.uxDefaultRouterIP.Text = gateway.DefaultRouterIP;
				this.uxWifiSensor.uxGatewayDNS.Text = gateway.GatewayDNS;
				this.uxWifiSensor.SSID1.Text = gateway.WifiCredential(1).SSID;
				this.uxWifiSensor.uxSecurityKey.Password = gateway.WifiCredential(1).PassPhrase;
				this.uxWifiSensor.SSID2.Text = gateway.WifiCredential(2).SSID;
				this.uxWifiSensor.uxSecurityKey2.Password = gateway.WifiCredential(2).PassPhrase;
				this.uxWifiSensor.SSID3.Text = gateway.WifiCredential(3).SSID;
				this.uxWifiSensor.uxSecurityKey3.Password = gateway.WifiCredential(3).PassPhrase;
			}
			bool canUpdate = this.Sensor.CanUpdate;
			if (!(canUpdate))
			{
				this.uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
				this.uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
				this.uxIsSensorActiveGrid.uxIsActive.IsEnabled = false;
				this.uxHysteresisGrid.uxPPMHyst.IsReadOnly = true;
				this.uxHysteresisGrid.uxPPMMaxThresholdSlide.IsEnabled = false;
				this.uxHysteresisGrid.uxPPMMaxThreshold.IsReadOnly = true;
				this.uxHysteresisGrid.uxPPMMinThreshold.IsReadOnly = true;
				this.uxHysteresisGrid.uxPPMMinThresholdSlide.IsEnabled = false;
				this.uxHysteresisGrid.uxTempHyst.IsReadOnly = true;
				this.uxHysteresisGrid.uxTempMaxThreshold.IsReadOnly = true;
				this.uxHysteresisGrid.uxTempMaxThresholdSlide.IsEnabled = false;
				this.uxHysteresisGrid.uxTempMinThreshold.IsReadOnly = true;
				this.uxHysteresisGrid.uxTempMinThresholdSlide.IsEnabled = false;
				this.uxHysteresisGrid.uxTWAHyst.IsReadOnly = true;
				this.uxHysteresisGrid.uxTWAMaxThreshold.IsReadOnly = true;
				this.uxHysteresisGrid.uxTWAMaxThresholdSlide.IsEnabled = false;
				this.uxHysteresisGrid.uxTWAMinThreshold.IsReadOnly = true;
				this.uxHysteresisGrid.uxTWAMinThresholdSlide.IsEnabled = false;
				this.uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
				this.uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;
				this.uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
				this.uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;
				this.uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
				this.uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;
				this.uxStartEndTimeGrid.uxEndTime.IsEnabled = false;
				this.uxStartEndTimeGrid.uxSensorOn.IsEnabled = false;
				this.uxStartEndTimeGrid.uxSensorTime.IsEnabled = false;
				this.uxStartEndTimeGrid.uxStartTime.IsEnabled = false;
				this.uxSyncGrid.uxgSync.IsEnabled = false;
				this.uxSyncGrid.uxtogsync.IsEnabled = false;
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

		private void Fahrenheit(object sender, RoutedEventArgs e)
		{
			this.uxDisplayAs.IsChecked = true;
			Gas_CO.MakeFahrenheit(this.Sensor.SensorID);
		}

		private void Celsius(object sender, RoutedEventArgs e)
		{
			this.uxDisplayAs.IsChecked = false;
			Gas_CO.MakeCelsius(this.Sensor.SensorID);
		}

		private void uxSave_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string sensorName = this.uxSensorNameGrid.uxSensorName.Text;
				bool flag = this.uxHysteresisGrid.uxTWAMinThreshold.Text.ToLong() > this.uxHysteresisGrid.uxTWAMaxThreshold.Text.ToLong() || this.uxHysteresisGrid.uxTWAMaxThreshold.Text.ToLong() < this.uxHysteresisGrid.uxTWAMinThreshold.Text.ToLong();
				if (flag)
				{
					throw new Exception("The TWA Minimum Threshold can not be set higher then the TWA Maximum Threshold.");
				}
				bool flag2 = this.uxHysteresisGrid.uxTempMinThreshold.Text.ToDouble() > this.uxHysteresisGrid.uxTempMaxThreshold.Text.ToDouble() || this.uxHysteresisGrid.uxTempMaxThreshold.Text.ToDouble() < this.uxHysteresisGrid.uxTempMinThreshold.Text.ToDouble();
				if (flag2)
				{
					throw new Exception("The Temperature Minimum Threshold can not be set higher then the Temperature Maximum Threshold.");
				}
				bool flag3 = this.uxHysteresisGrid.uxPPMMinThreshold.Text.ToLong() > this.uxHysteresisGrid.uxPPMMaxThreshold.Text.ToLong() || this.uxHysteresisGrid.uxPPMMaxThreshold.Text.ToLong() < this.uxHysteresisGrid.uxPPMMinThreshold.Text.ToLong();
				if (flag3)
				{
					throw new Exception("The PPM Minimum Threshold can not be set higher then the PPM Maximum Threshold.");
				}
				bool flag4 = Gas_CO.IsFahrenheit(this.Sensor.SensorID);
				if (!string.IsNullOrEmpty(this.uxHysteresisGrid.uxPPMMinThreshold.Text))
				{
					Gas_CO.ConcentrationMinimumThreshold(this.Sensor, Convert.ToInt16(this.uxHysteresisGrid.uxPPMMinThreshold.Text));
				}
				if (!string.IsNullOrEmpty(this.uxHysteresisGrid.uxPPMMaxThreshold.Text))
				{
					Gas_CO.ConcentrationMaximumThreshold(this.Sensor, Convert.ToInt16(this.uxHysteresisGrid.uxPPMMaxThreshold.Text));
				}
				if (!string.IsNullOrEmpty(this.uxHysteresisGrid.uxPPMHyst.Text))
				{
					Gas_CO.ConcentrationHysteresis(this.Sensor, Convert.ToInt16(this.uxHysteresisGrid.uxPPMHyst.Text));
				}
				if (!string.IsNullOrEmpty(this.uxHysteresisGrid.uxTWAMinThreshold.Text))
				{
					Gas_CO.AverageMinimumThreshold(this.Sensor, this.uxHysteresisGrid.uxTWAMinThreshold.Text.ToInt());
				}
				if (!string.IsNullOrEmpty(this.uxHysteresisGrid.uxTWAMaxThreshold.Text))
				{
					Gas_CO.AverageMaximumThreshold(this.Sensor, this.uxHysteresisGrid.uxTWAMaxThreshold.Text.ToInt());
				}
				if (!string.IsNullOrEmpty(this.uxHysteresisGrid.uxTWAHyst.Text))
				{
					Gas_CO.AverageHysteresis(this.Sensor, this.uxHysteresisGrid.uxTWAHyst.Text.ToInt());
				}
				bool flag5 = !string.IsNullOrEmpty(this.uxHysteresisGrid.uxTempHyst.Text);
				if (flag5)
				{
					double num = this.uxHysteresisGrid.uxTempHyst.Text.ToDouble();
					bool flag6 = flag4;
					if (flag6)
					{
						num *= 0.5555555555555556;
					}
					Gas_CO.TemperatureHysteresis(this.Sensor, num);
				}
				bool flag7 = !string.IsNullOrEmpty(this.uxHysteresisGrid.uxTempMinThreshold.Text);
				if (flag7)
				{
					double num2 = this.uxHysteresisGrid.uxTempMinThreshold.Text.ToDouble();
					bool flag8 = flag4;
					if (flag8)
					{
						num2 = ExtentionMethods.ToCelsius(num2);
					}
					Gas_CO.TemperatureMinimumThreshold(this.Sensor, num2);
				}
				bool flag9 = !string.IsNullOrEmpty(this.uxHysteresisGrid.uxTempMaxThreshold.Text);
				if (flag9)
				{
					double num3 = this.uxHysteresisGrid.uxTempMaxThreshold.Text.ToDouble();
					bool flag10 = flag4;
					if (flag10)
					{
						num3 = ExtentionMethods.ToCelsius(num3);
					}
					Gas_CO.TemperatureMaximumThreshold(this.Sensor, num3);
				}
				int measurementsPerTransmission = 1;
				bool flag11 = !string.IsNullOrEmpty(this.uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text);
				if (flag11)
				{
					measurementsPerTransmission = this.uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt();
				}
				bool isChecked = this.uxSyncGrid.uxtogsync.IsChecked;
				int transmitOffset;
				if (isChecked)
				{
					transmitOffset = 5;
				}
				else
				{
					transmitOffset = 0;
				}
				this.Sensor.SensorName = sensorName;
				this.Sensor.ReportInterval = this.uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
				this.Sensor.ActiveStateInterval = this.uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
				TimeSpan difference = DateTime.Now.Subtract(DateTime.UtcNow);
				this.Sensor.SetTimeOfDayActive(this.uxStartEndTimeGrid.uxStartTime.Time.Subtract(difference), this.uxStartEndTimeGrid.uxEndTime.Time.Subtract(difference));
				this.Sensor.MeasurementsPerTransmission = measurementsPerTransmission;
				this.Sensor.MaximumNetworkHops = 1;
				this.Sensor.TransmitOffset = transmitOffset;
				this.Sensor.Recovery = this.uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();
				Gateway gateway = Gateway.LoadBySensorID(this.Sensor.SensorID);
				bool flag12 = this.Sensor.IsWiFiSensor && gateway != null && gateway.GatewayType != null;
				if (flag12)
				{
					gateway.LedActiveTime = (this.uxWifiSensor.uxFlashLED.IsChecked ? 1 : 0);
					gateway.ServerHostAddress = this.uxWifiSensor.uxServerhostAddressTxtBox.Text;
					gateway.Port = this.uxWifiSensor.uxPortText.Text.ToInt();
					gateway.GatewayIP = this.uxWifiSensor.staticIpAddressTextBox.Text;
					gateway.GatewaySubnet = this.uxWifiSensor.uxGatewaySubnet.Text;
					gateway.DefaultRouterIP = this.uxWifiSensor.uxDefaultRouterIP.Text;
					gateway.GatewayDNS = this.uxWifiSensor.uxGatewayDNS.Text;
					GatewayWIFICredential item = gateway.WifiCredential(1);
					GatewayWIFICredential item2 = gateway.WifiCredential(2);
					GatewayWIFICredential item3 = gateway.WifiCredential(3);
					item.SSID = this.uxWifiSensor.SSID1.Text;
					item.PassPhrase = this.uxWifiSensor.uxSecurityKey.Password;
					item2.SSID = this.uxWifiSensor.SSID2.Text;
					item2.PassPhrase = this.uxWifiSensor.uxSecurityKey2.Password;
					item3.SSID = this.uxWifiSensor.SSID3.Text;
					item3.PassPhrase = this.uxWifiSensor.uxSecurityKey3.Password;
					item.Save();
					item2.Save();
					item3.Save();
					gateway.Save();
				}
				this.Sensor.Save();
				this.DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
				MessageBox.Show("Success");
				this.DesktopInstance.SetMainContent(new SensorDetails(this.DesktopInstance.FindSensor(this.Sensor.SensorID)));
			}
			catch (Exception exception)
			{
				MessageBox.Show("ERROR: Edit Not successful!");
				Desktop.Log("AdvancedEdit34: " + exception.Message);
			}
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
		public void InitializeComponent()
		{
			bool contentLoaded = this._contentLoaded;
			if (!(contentLoaded))
			{
				this._contentLoaded = true;
				Uri resourceLocator = new Uri("/Express;component/views/sensor/fennetro/34/advancededit34.xaml", UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
		internal Delegate _CreateDelegate(Type delegateType, string handler)
		{
			return Delegate.CreateDelegate(delegateType, this, handler);
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				((AdvancedEdit34)target).Loaded += new RoutedEventHandler(this.Page_Load);
				break;
			case 2:
				this.uxSensorNameGrid = (_SensorName)target;
				break;
			case 3:
				this.uxDisplayAs = (HorizontalToggleSwitch)target;
				this.uxDisplayAs.Checked += new RoutedEventHandler(this.Fahrenheit);
				this.uxDisplayAs.Unchecked += new RoutedEventHandler(this.Celsius);
				break;
			case 4:
				this.uxIsSensorActiveGrid = (_LsActive)target;
				break;
			case 5:
				this.uxReportIntervalGrid = (_ReportInterval)target;
				break;
			case 6:
				this.uxStartEndTimeGrid = (_StartEndTime)target;
				break;
			case 7:
				this.uxActiveStateIntervalGrid = (_ActiveStateInterval)target;
				break;
			case 8:
				this.uxMeasurementsPerTransmissionGrid = (_MeasurementsPerTransmission)target;
				break;
			case 9:
				this.uxHysteresisGrid = (_Hysteresis34)target;
				break;
			case 10:
				this.uxSyncGrid = (_SyncronizeOffset)target;
				break;
			case 11:
				this.uxRecoveryGrid = (_Recovery)target;
				break;
			case 12:
				this.uxWifiSensor = (_AdvancedWiFiSensor)target;
				break;
			case 13:
				this.uxSave = (Button)target;
				this.uxSave.Click += new RoutedEventHandler(this.uxSave_Click);
				break;
			default:
				this._contentLoaded = true;
				break;
			}
		}
	}
}
