/*
 * Shows and saves the advanced settings of one sensor, and of its gateway when the sensor is on
 * Wi-Fi. Page_Load reloads the sensor from storage by ID and fills the child controls. It also
 * fixes the threshold slider ranges and locks every input when the sensor cannot be updated.
 * uxSave_Click reads the same controls back, clamps the thresholds, and saves the Wi-Fi
 * credentials, the gateway and then the sensor. Last, it refreshes the desktop and navigates to
 * the sensor details.
 */
namespace ZalleDex.Views.Sensor.FenneTro._55
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using Belvador;
  using EllaTix;

  /// <summary>
  /// Interaction logic for AdvancedEdit55.xaml
  /// </summary>
  public partial class AdvancedEdit55 : UserControl, ISensor, IDesktopInstance
  {

    #region ISensor
    /// <summary>
    /// The caller must set this before Save is clicked, because uxSave_Click uses it to refresh the
    /// cached sensor and to switch the main content.
    /// </summary>
    public Desktop DesktopInstance { get; set; }

    public AdvancedEdit55()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Backed by DataContext, so setting it rebinds the child controls. It reads null when
    /// DataContext holds anything other than a Sensor, and Page_Load would then fail when it reads
    /// SensorID.
    /// </summary>
    public Sensor Sensor
    {
      get { return this.DataContext as Sensor; }
      set { this.DataContext = value; }
    }
    #endregion

    private void Page_Load(object sender, RoutedEventArgs e)
    {
      // Replaces whatever Sensor the caller placed in DataContext with a fresh copy loaded by its
      // ID, so the bound controls show stored values.
      this.Sensor = Sensor.Load(this.Sensor.SensorID);

      // Load Gateway information
      Belvador.Gateway nGW = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);

      // Load wifi gateway information
      if (this.Sensor.IsWiFiSensor && nGW != null && nGW.GatewayType != null)
      {
        // Make the wifi settings sensor visible
        uxWifiSensor.Visibility = Visibility.Visible;
        
        // Flash LED
        if (nGW.LedActiveTime > 0)
        {
          // Any positive LED active time counts as on. Save writes back only 1 or 0.
          uxWifiSensor.uxFlashLED.IsChecked = true;
        }
        else
        {
          uxWifiSensor.uxFlashLED.IsChecked = false;
        }

        // Hostname
        uxWifiSensor.uxServerhostAddressTxtBox.Text = nGW.ServerHostAddress;

        // Port
        uxWifiSensor.uxPortText.Text = nGW.Port.ToString();

        // Static IP Address
        uxWifiSensor.staticIpAddressTextBox.Text = nGW.GatewayIP;
        // An empty gateway IP means the static-IP toggle starts off. Otherwise the address box is
        // shown so the stored value is visible.
        if (uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || uxWifiSensor.staticIpAddressTextBox.Text == null)
          uxWifiSensor.uxToggleStatic.IsChecked = false;
        else
          uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;

        // Subnet
        uxWifiSensor.uxGatewaySubnet.Text = nGW.GatewaySubnet;

        // Default Router IP
        uxWifiSensor.uxDefaultRouterIP.Text = nGW.DefaultRouterIP;

        // DNS
        uxWifiSensor.uxGatewayDNS.Text = nGW.GatewayDNS;

        // SSID 1
        uxWifiSensor.SSID1.Text = nGW.WifiCredential(1).SSID;

        // Security key 1
        uxWifiSensor.uxSecurityKey.Password = nGW.WifiCredential(1).PassPhrase;

        // SSID 2
        uxWifiSensor.SSID2.Text = nGW.WifiCredential(2).SSID;

        // Security key 2
        uxWifiSensor.uxSecurityKey2.Password = nGW.WifiCredential(2).PassPhrase;

        // SSID 3
        uxWifiSensor.SSID3.Text = nGW.WifiCredential(3).SSID;

        // Security key 3
        uxWifiSensor.uxSecurityKey3.Password = nGW.WifiCredential(3).PassPhrase;

      }
      else
      {
        // Non-Wi-Fi sensors hide the gateway panel, as do sensors with no gateway or no gateway
        // type. Its controls keep their defaults.
        uxWifiSensor.Visibility = Visibility.Collapsed;
      }






      // These sections are always shown for this sensor kind, whatever their default visibility
      // is.
      uxMeasurementsPerTransmissionGrid.Visibility = Visibility.Visible;
      uxMinMaxThresholdGrid.Visibility = Visibility.Visible;
      uxHysteresisGrid.Visibility = Visibility.Visible;
      uxSyncGrid.Visibility = Visibility.Visible;

      // Both threshold sliders run from 0 to 200 in whole steps, the same range uxSave_Click
      // clamps to.
      uxMinMaxThresholdGrid.uxMaxThresholdSlide.Minimum = 0;
      uxMinMaxThresholdGrid.uxMaxThresholdSlide.Maximum = 200;
      uxMinMaxThresholdGrid.uxMaxThresholdSlide.IsSnapToTickEnabled = true;
      uxMinMaxThresholdGrid.uxMaxThresholdSlide.TickFrequency = 1;

      uxMinMaxThresholdGrid.uxMinThresholdSlide.Minimum = 0;
      uxMinMaxThresholdGrid.uxMinThresholdSlide.Maximum = 200;
      uxMinMaxThresholdGrid.uxMinThresholdSlide.IsSnapToTickEnabled = true;
      uxMinMaxThresholdGrid.uxMinThresholdSlide.TickFrequency = 1;

      // When the sensor cannot be updated, text boxes become read-only and sliders, toggles and
      // pickers are disabled, so nothing can be changed before Save.
      if (!this.Sensor.CanUpdate)
      {
        uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
        uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
        uxIsSensorActiveGrid.uxIsActive.IsEnabled = false;
        uxCTSizeGrid.uxCalibration2TxtBox.IsReadOnly = true;
        uxCTSizeGrid.uxCalibration2Slider.IsEnabled = false;
        uxHysteresisGrid.uxAwareStateBuffer.IsReadOnly = true;
        uxHysteresisGrid.uxAwareStateBufferSlider.IsEnabled = false;
        uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
        uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;
        uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.IsReadOnly = true;
        uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmissionSlider.IsEnabled = false;
        uxMinMaxThresholdGrid.uxMaxThreshold.IsReadOnly = true;
        uxMinMaxThresholdGrid.uxMaxThresholdSlide.IsEnabled = false;
        uxMinMaxThresholdGrid.uxMinThreshold.IsReadOnly = true;
        uxMinMaxThresholdGrid.uxMinThresholdSlide.IsEnabled = false;
        uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
        uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;
        uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
        uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;
        uxStartEndTimeGrid.uxEndTime.IsEnabled = false;
        uxStartEndTimeGrid.uxSensorOn.IsEnabled = false;
        uxStartEndTimeGrid.uxSensorTime.IsEnabled = false;
        uxStartEndTimeGrid.uxStartTime.IsEnabled = false;
        uxSyncGrid.uxgSync.IsEnabled = false;
        uxSyncGrid.uxtogsync.IsEnabled = false;

        // New WiFi Sensor Settings
        uxWifiSensor.uxDefaultRouterIP.IsReadOnly = true;
        // The Wi-Fi inputs are locked even when that panel is collapsed.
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
    /// Keeps both threshold texts at or below the calibration value and narrows both slider maxima
    /// to it. For example, with calibration 100 and a minimum of 150, the minimum text becomes
    /// "100" and each slider tops out at 100.
    /// </summary>
    private void PropertyChange(object sender, RoutedEventArgs e)
    {
      if (uxMinMaxThresholdGrid.uxMinThreshold.Text.ToInt() > uxCTSizeGrid.uxCalibration2TxtBox.Text.ToInt())
        uxMinMaxThresholdGrid.uxMinThreshold.Text = uxCTSizeGrid.uxCalibration2TxtBox.Text;

      if (uxMinMaxThresholdGrid.uxMaxThreshold.Text.ToInt() > uxCTSizeGrid.uxCalibration2TxtBox.Text.ToInt())
        uxMinMaxThresholdGrid.uxMaxThreshold.Text = uxCTSizeGrid.uxCalibration2TxtBox.Text;

      uxMinMaxThresholdGrid.uxMaxThresholdSlide.Maximum = uxCTSizeGrid.uxCalibration2TxtBox.Text.ToInt();
      uxMinMaxThresholdGrid.uxMinThresholdSlide.Maximum = uxCTSizeGrid.uxCalibration2TxtBox.Text.ToInt();

    }

    /// <summary>
    /// Each step runs in order inside one try block. An exception stops the remaining steps and
    /// shows the error message. Anything already saved by then stays saved.
    /// </summary>
    private void uxSave_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        this.Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;
        this.Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();
        this.Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToLong();
        // Now minus UtcNow gives the local offset from UTC. Subtracting it stores the times in
        // UTC, so on a UTC+2 machine a start of 08:00 is stored as 06:00.
        TimeSpan localOffset = System.DateTime.Now.Subtract(System.DateTime.UtcNow);
        this.Sensor.SetTimeOfDayActive
          (
            uxStartEndTimeGrid.uxStartTime.Time.Subtract(localOffset),
            uxStartEndTimeGrid.uxEndTime.Time.Subtract(localOffset)
           );
        // Always written as 1, whatever is stored.
        this.Sensor.MaximumNetworkHops = 1;
        this.Sensor.MeasurementsPerTransmission = uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt();
        this.Sensor.Hysteresis = uxHysteresisGrid.uxAwareStateBuffer.Text.ToInt();
        // Each threshold is clamped to 0..200, then the maximum is raised to the minimum if
        // needed. For example, a minimum of -5 becomes 0 and a maximum of 250 becomes 200. A
        // minimum of 120 with a maximum of 80 saves both as 120.
        this.Sensor.MinimumThreshold = uxMinMaxThresholdGrid.uxMinThreshold.Text.ToInt();
        if (this.Sensor.MinimumThreshold < 0)
          this.Sensor.MinimumThreshold = 0;
        if (this.Sensor.MinimumThreshold > 200)
          this.Sensor.MinimumThreshold = 200;
        this.Sensor.MaximumThreshold = uxMinMaxThresholdGrid.uxMaxThreshold.Text.ToInt();
        if (this.Sensor.MaximumThreshold < 0)
          this.Sensor.MaximumThreshold = 0;
        if (this.Sensor.MaximumThreshold > 200)
          this.Sensor.MaximumThreshold = 200;
        if (this.Sensor.MinimumThreshold > this.Sensor.MaximumThreshold)
          this.Sensor.MaximumThreshold = this.Sensor.MinimumThreshold;
        // The sync toggle maps to an offset of 5 when on and 0 when off. A null IsChecked would
        // throw on this cast and end in the error branch.
        if ((bool)(uxSyncGrid.uxtogsync.IsChecked))
        {
          this.Sensor.TransmitOffset = 5;
        }
        else
        {
          this.Sensor.TransmitOffset = 0;
        }


        // The gateway is loaded again here under the same test as in Page_Load. Gateway fields are
        // written only when that panel was shown.
        Belvador.Gateway nGW = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);

        if (this.Sensor.IsWiFiSensor && nGW != null && nGW.GatewayType != null)
        {
          // Gateway Information
          // Flash LED
          nGW.LedActiveTime = uxWifiSensor.uxFlashLED.IsChecked ? 1 : 0;

          // Server Hostname
          nGW.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;

          // Port
          nGW.Port = uxWifiSensor.uxPortText.Text.ToInt();

          // Static IP Address
          nGW.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;

          // Subnet
          nGW.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;

          // Default Router IP
          nGW.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;

          // DNS
          nGW.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;

          // Load credentials
          Belvador.GatewayWIFICredential wfc1 = nGW.WifiCredential(1),
            wfc2 = nGW.WifiCredential(2),
            wfc3 = nGW.WifiCredential(3);

          // Wifi Credential Information
          // SSIDs
          wfc1.SSID = uxWifiSensor.SSID1.Text;
          // Passwords come from the password boxes, so an empty box saves an empty passphrase.
          wfc1.PassPhrase = uxWifiSensor.uxSecurityKey.Password;

          wfc2.SSID = uxWifiSensor.SSID2.Text;
          wfc2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;

          wfc3.SSID = uxWifiSensor.SSID3.Text;
          wfc3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;

          // Save them
          wfc1.Save();
          // The three credentials are saved before the gateway itself, and the gateway before the
          // sensor.
          wfc2.Save();
          wfc3.Save();
          nGW.Save();
        }

        this.Sensor.Save();

        // Refreshes the desktop's copy from the database before navigating. The details page is
        // then built from that refreshed copy, not from this control's Sensor.
        this.DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
        MessageBox.Show("Success");
        DesktopInstance.SetMainContent(new SensorDetails(this.DesktopInstance.FindSensor(this.Sensor.SensorID)));

      }
      catch (Exception aE)
      {
        MessageBox.Show("ERROR: Edit Not successful!");
        // Only the exception message is logged, prefixed with the control name. The user sees just
        // the generic error text.
        Desktop.Log("AdvancedEdit55" + aE.Message);
      }
    }
  }
}
