/*
 * Provides the advanced settings editor for one sensor, with an extra WiFi gateway panel.
 * Page_Load reloads the sensor by the ID already in DataContext, so a Sensor must be assigned
 * before the control loads. It then fills the WiFi panel when the sensor is WiFi and has a gateway
 * with a non-null type, and locks every input when the sensor cannot be updated. uxSave_Click
 * clamps and cross-checks the typed values, writing corrected values back into the boxes. It then
 * copies them onto the sensor and gateway, passes the thresholds to SetProfileSettings, saves, and
 * shows SensorDetails. Both click handlers need DesktopInstance set by the host.
 */
namespace ZalleDex.Views.Sensor.FenneTro._21;

using ToggleSwitch;
using ZalleDex;
using EllaTix;
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for AdvancedEdit21.xaml
/// </summary>
public partial class AdvancedEdit21 : UserControl, ISensor, IDesktopInstance
{
    public AdvancedEdit21()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Assigned by the host. If it is null, uxDefault_Click throws unhandled, while uxSave_Click
    /// fails inside its try block, after the sensor has been saved.
    /// </summary>
    private Desktop _DesktopInstance;

    public Desktop DesktopInstance
    {
        get { return this._DesktopInstance; }
        set { this._DesktopInstance = value; }
    }

    /// <summary>
    /// The sensor lives in DataContext so XAML bindings see it. Because of the `as` cast, any other
    /// DataContext type reads as null, and Page_Load then throws on SensorID.
    /// </summary>
    public Belvador.Sensor Sensor
    {
        get { return this.DataContext as Belvador.Sensor; }
        set { this.DataContext = value; }
    }

    private void Page_Load(object sender, RoutedEventArgs e)
    {
        // The WiFi panel starts hidden and is shown only when the gateway check below passes.
        uxWifiSensor.Visibility = Visibility.Hidden;
        // Replaces the DataContext with a freshly loaded copy, so bound fields show stored values
        // rather than the object the host passed in.
        this.Sensor = Belvador.Sensor.Load(this.Sensor.SensorID);

        Belvador.Gateway g = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);
        
        if(this.Sensor.IsWiFiSensor && g != null && (g.GatewayType != null))
        {
            uxWifiSensor.Visibility = Visibility.Visible;
        
            // Any positive LedActiveTime ticks the box, but saving writes back exactly 1 or 0, so
            // a stored 5 becomes 1 after a save.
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
        
            // An empty gateway IP turns the static toggle off; any other value makes the static IP
            // box visible instead.
            if(uxWifiSensor.staticIpAddressTextBox.Text.Equals("") || (uxWifiSensor.staticIpAddressTextBox.Text == null))
                uxWifiSensor.uxToggleStatic.IsChecked = false;
            else
                uxWifiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
            
            uxWifiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
            uxWifiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
            uxWifiSensor.uxGatewayDNS.Text = g.GatewayDNS;
        
            // Gateway credential slots 1 to 3 map to the three SSID and key pairs, and
            // uxSave_Click writes them back in the same order.
            uxWifiSensor.SSID1.Text = g.WifiCredential(1).SSID;
            uxWifiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;
            uxWifiSensor.SSID2.Text = g.WifiCredential(2).SSID;
            uxWifiSensor.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;
            uxWifiSensor.SSID3.Text = g.WifiCredential(3).SSID;
            uxWifiSensor.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;
        }

        // Makes the form view-only: text boxes and combo boxes become read-only, while sliders,
        // toggles, time pickers and password boxes are disabled.
        if (this.Sensor.CanUpdate == false)
        {
            uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
            uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
            uxMinMaxHystGrid.uxHysteresis.IsReadOnly = true;
            uxMinMaxHystGrid.uxMaxThreshold.IsReadOnly = true;
            uxMinMaxHystGrid.uxMinThreshold.IsReadOnly = true;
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

    private void uxDefault_Click(object sender, RoutedEventArgs e)
    {
        // Resets the in-memory sensor and saves it. The desktop copy is then refreshed by ID
        // before FindSensor looks it up for the details view.
        this.Sensor.SetDefaults(false);
        this.Sensor.Save();

        this.DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
        this.DesktopInstance.SetMainContent(new SensorDetails(this.DesktopInstance.FindSensor(this.Sensor.SensorID)));
    }

    private void uxSave_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // Each key starts as an empty string, so a blank threshold box sends "" for that
            // setting to SetProfileSettings.
            NameValueCollection manualModeSettings = new NameValueCollection();
            manualModeSettings.Add("Hysteresis_Manual", "");
            manualModeSettings.Add("MinimumThreshold_Manual", "");
            manualModeSettings.Add("MaximumThreshold_Manual", "");

            this.Sensor.SensorName = uxSensorNameGrid.uxSensorName.Text;

            // Clamps both intervals to .017 through 720 and writes the result back into the box.
            // For example, "0" becomes ".017" and "1000" becomes "720".
            if (uxReportIntervalGrid.uxReportInterval.Text.ToDouble() < .017)
                uxReportIntervalGrid.uxReportInterval.Text = ".017";
            if (uxReportIntervalGrid.uxReportInterval.Text.ToDouble() > 720)
                uxReportIntervalGrid.uxReportInterval.Text = "720";
            if (uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble() < .017)
                uxActiveStateIntervalGrid.uxActiveStateInterval.Text = ".017";
            if (uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble() > 720)
                uxActiveStateIntervalGrid.uxActiveStateInterval.Text = "720";

            // Cancel returns before anything is saved, though SensorName on the in-memory sensor
            // has already been changed.
            if (uxReportIntervalGrid.uxReportInterval.Text.ToDouble() < 60)
            {
                if (MessageBox.Show("Heartbeats of less than one hour may severly impact battery life. \r\nPress OK to acknowledge.", "Heartbeat Confirmation", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                    return;
            }

            this.Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
            // The active interval may not exceed the report interval. With a report of 30 and an
            // active value of 45, the active box is set to "30".
            if (this.Sensor.ReportInterval < uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble())
                uxActiveStateIntervalGrid.uxActiveStateInterval.Text = this.Sensor.ReportInterval.ToString();
            this.Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();

            // The offset is local time minus UTC, so subtracting it turns the picked local times
            // into UTC. At UTC+2, a start of 08:00 is stored as 06:00.
            TimeSpan offset = DateTime.Now.Subtract(DateTime.UtcNow);
            this.Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(offset), uxStartEndTimeGrid.uxEndTime.Time.Subtract(offset));

            this.Sensor.MeasurementsPerTransmission = uxMeasurementsPerTransmissionGrid.uxMesurementsPerTransmission.Text.ToInt();
            
            if (String.IsNullOrWhiteSpace(uxMinMaxHystGrid.uxMinThreshold.Text) == false)
            {
                // Both thresholds are clamped to 0 through 1000 as whole numbers before they go
                // into the settings collection.
                if (uxMinMaxHystGrid.uxMinThreshold.Text.ToLong() < 0)
                    uxMinMaxHystGrid.uxMinThreshold.Text = "0";
                if (uxMinMaxHystGrid.uxMinThreshold.Text.ToLong() > 1000)
                    uxMinMaxHystGrid.uxMinThreshold.Text = "1000";
                manualModeSettings["MinimumThreshold_Manual"] = uxMinMaxHystGrid.uxMinThreshold.Text;
            }
            if (String.IsNullOrWhiteSpace(uxMinMaxHystGrid.uxMaxThreshold.Text) == false)
            {
                if (uxMinMaxHystGrid.uxMaxThreshold.Text.ToLong() < 0)
                    uxMinMaxHystGrid.uxMaxThreshold.Text = "0";
                if (uxMinMaxHystGrid.uxMaxThreshold.Text.ToLong() > 1000)
                    uxMinMaxHystGrid.uxMaxThreshold.Text = "1000";
                // A minimum above the maximum raises the maximum to match. For example, min 600
                // and max 400 saves max 600.
                if (uxMinMaxHystGrid.uxMinThreshold.Text.ToLong() > uxMinMaxHystGrid.uxMaxThreshold.Text.ToLong())
                    uxMinMaxHystGrid.uxMaxThreshold.Text = uxMinMaxHystGrid.uxMinThreshold.Text;
                manualModeSettings["MaximumThreshold_Manual"] = uxMinMaxHystGrid.uxMaxThreshold.Text;
            }
            if (String.IsNullOrWhiteSpace(uxMinMaxHystGrid.uxHysteresis.Text) == false)
            {
                // Hysteresis is capped at half the threshold span using integer division. With min
                // 100 and max 401, the cap is 301 / 2 = 150. A negative result is then raised to
                // 0.
                if (uxMinMaxHystGrid.uxHysteresis.Text.ToLong() > (manualModeSettings["MaximumThreshold_Manual"].ToLong() - manualModeSettings["MinimumThreshold_Manual"].ToLong()) / 2)
                    uxMinMaxHystGrid.uxHysteresis.Text = ((manualModeSettings["MaximumThreshold_Manual"].ToLong() - manualModeSettings["MinimumThreshold_Manual"].ToLong()) / 2).ToString();

                if (uxMinMaxHystGrid.uxHysteresis.Text.ToLong() < 0)
                    uxMinMaxHystGrid.uxHysteresis.Text = "0";

                manualModeSettings["Hysteresis_Manual"] = uxMinMaxHystGrid.uxHysteresis.Text;
            }
            
            // Hops are always set to 1. The sync toggle picks a transmit offset of 5 when on and 0
            // otherwise.
            this.Sensor.MaximumNetworkHops = 1;
            if (uxSyncGrid.uxtogsync.IsChecked == true)
            {
                this.Sensor.TransmitOffset = 5;
            }
            else
            {
                this.Sensor.TransmitOffset = 0;
            }
            
            // The gateway is reloaded here rather than kept from Page_Load, and the same
            // three-part check decides whether the WiFi fields are written.
            Belvador.Gateway g = Belvador.Gateway.LoadBySensorID(this.Sensor.SensorID);
            
            if(this.Sensor.IsWiFiSensor && g != null && (g.GatewayType != null))
            {
                g.LedActiveTime = uxWifiSensor.uxFlashLED.IsChecked == true ? 1 : 0;
                g.ServerHostAddress = uxWifiSensor.uxServerhostAddressTxtBox.Text;
                g.Port = uxWifiSensor.uxPortText.Text.ToInt();
                g.GatewayIP = uxWifiSensor.staticIpAddressTextBox.Text;
                g.GatewaySubnet = uxWifiSensor.uxGatewaySubnet.Text;
                g.DefaultRouterIP = uxWifiSensor.uxDefaultRouterIP.Text;
                g.GatewayDNS = uxWifiSensor.uxGatewayDNS.Text;
                
                var wifiCred = g.WifiCredential(1);
                var wifiCred2 = g.WifiCredential(2);
                var wifiCred3 = g.WifiCredential(3);
                
                wifiCred.SSID = uxWifiSensor.SSID1.Text;
                wifiCred.PassPhrase = uxWifiSensor.uxSecurityKey.Password;
                wifiCred2.SSID = uxWifiSensor.SSID2.Text;
                wifiCred2.PassPhrase = uxWifiSensor.uxSecurityKey2.Password;
                wifiCred3.SSID = uxWifiSensor.SSID3.Text;
                wifiCred3.PassPhrase = uxWifiSensor.uxSecurityKey3.Password;
                
                // The three credentials are saved before the gateway itself.
                wifiCred.Save();
                wifiCred2.Save();
                wifiCred3.Save();
                g.Save();
            }
                
            // Recovery is clamped to 0 through 10 before it is stored on the sensor.
            if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() > 10)
                uxRecoveryGrid.uxLinkModeTransmission.Text = "10";
            if (uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt() < 0)
                uxRecoveryGrid.uxLinkModeTransmission.Text = "0";

            this.Sensor.Recovery = uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();
            
            // Passed by ref to SetProfileSettings and never read afterwards.
            NameValueCollection m = null;

            Belvador.BelvadorApplicationBase.SetProfileSettings(this.Sensor, manualModeSettings, ref m);

            // Truncated to int after doubling. A report interval of 60 gives 130; .017 gives
            // 0.034, which truncates to 0, plus 10 gives 10.
            this.Sensor.MinimumCommunicationFrequency = (int)(this.Sensor.ReportInterval * 2) + 10;
            this.Sensor.Save();
            this.DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
            // Success is shown after the sensor is saved and the desktop copy refreshed, before
            // moving to the details view.
            MessageBox.Show("Success");
            this.DesktopInstance.SetMainContent(new SensorDetails(this.DesktopInstance.FindSensor(this.Sensor.SensorID)));
        }
        catch (Exception ex)
        {
            // Any exception shows a generic message and logs only its Message. Credentials or the
            // gateway saved before the failure stay saved.
            MessageBox.Show("ERROR: Edit Was not successful!");
            Desktop.Log("AdvancedEdit21: " + ex.Message);
        }
    }
}
