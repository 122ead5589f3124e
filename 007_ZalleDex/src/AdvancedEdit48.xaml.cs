/*
 * Loads a sensor and its gateway when the control appears, clamps the stored thresholds into the 1
 * to 65535 slider range and fills the child edit panels. It shows the Wi-Fi and recovery panels
 * only for a Wi-Fi sensor whose gateway has a type, and locks every input when the sensor cannot
 * be updated. The Save click reads the same fields back and clamps the thresholds again. It saves
 * the three Wi-Fi credential slots and the gateway before the sensor, then has the desktop reload
 * the sensor and show its details. Sensor must hold a sensor with its ID before Loaded fires, and
 * DesktopInstance must be set before Save is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Belvador;
using EllaTix;
namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for AdvancedEdit48.xaml
    /// </summary>
    public partial class AdvancedEdit48 : UserControl, ISensor, IDesktopInstance
    {
        #region Sensor

        /// <summary>
        /// The Sensor accessor below keeps the sensor in DataContext rather than in this property;
        /// because DataContext is inherited down the WPF tree, child panels such as
        /// _Calval3SetsAccumulation read the same sensor through it.
        /// </summary>
        public static readonly DependencyProperty SensorProperty =
            DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(AdvancedEdit48), new UIPropertyMetadata(null));
        public Belvador.Sensor Sensor
        {
            // The as cast yields null when DataContext holds anything other than a Sensor, and
            // Page_Load then fails on its first line when it reads SensorID.
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }
        #endregion

        /// <summary>
        /// Backing field for DesktopInstance; it stays null until the host assigns it, and
        /// uxSave_Click calls through it after saving.
        /// </summary>
        private Desktop _DesktopInstance;

        /// <summary>
        /// Method get and set DesktopInstance.
        /// </summary>
        public Desktop DesktopInstance
        {
            get { return _DesktopInstance; }
            set { _DesktopInstance = value; }
        }

        /// <summary>
        /// Constructor for the AdvancedEdit48 method.
        /// </summary>
        public AdvancedEdit48()
        {
            // Builds the XAML tree, which also wires the Loaded event to Page_Load.
            InitializeComponent();
        }

        /// <summary>
        /// Method  Page_Load.
        /// </summary>
        /// <param name="sender">sender parameter</param>
        /// <param name="e">RoutedEventArgs</param>
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // Replaces the sensor in DataContext with a fresh copy loaded by ID, so this control
            // and every child panel that inherits DataContext work from stored values rather than
            // from the object handed in.
            Sensor = Belvador.Sensor.Load(Sensor.SensorID);
            // May be null; the Wi-Fi branch below checks for that before reading any gateway
            // field.
            Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);

            long min = 0, max = 0;
            BelvadorApplicationBase.DefaultThresholds(Sensor, out min, out max);
            
            // Snapping with a tick frequency of 1 keeps the report interval slider on whole values
            // from 1 to 720.
            uxReportIntervalGrid.uxReportIntervalSlider.Minimum = 1.0;
            uxReportIntervalGrid.uxReportIntervalSlider.Maximum = 720;
            uxReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
            uxReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1;

            // Application 47 and all other applications get the same slider ranges, and both clamp
            // stored values above 65535 to 65535; they differ only in what shows for a stored
            // value below 1. For 47, a minimum of 0 with a maximum of 500 shows 500 in the minimum
            // box, and a maximum of 0 shows the application default; for the others, either box
            // shows 1.
            if (Sensor.BelvadorApplicationID == 47)
            {
                //Threshold Max Slider
                uxMinMaxThresholdGrid.uxMaxThresholdSlide.Minimum = 1;
                uxMinMaxThresholdGrid.uxMaxThresholdSlide.Maximum = 65535;
                uxMinMaxThresholdGrid.uxMaxThresholdSlide.IsSnapToTickEnabled = true;
                uxMinMaxThresholdGrid.uxMaxThresholdSlide.TickFrequency = 1;

                //Threshold Min slider
                uxMinMaxThresholdGrid.uxMinThresholdSlide.Minimum = 1;
                uxMinMaxThresholdGrid.uxMinThresholdSlide.Maximum = 65535;
                uxMinMaxThresholdGrid.uxMinThresholdSlide.IsSnapToTickEnabled = true;
                uxMinMaxThresholdGrid.uxMinThresholdSlide.TickFrequency = 1;

                //Set Start Threshold Min Values
                if (Sensor.MinimumThreshold < 1)
                    uxMinMaxThresholdGrid.uxMinThreshold.Text = Sensor.MaximumThreshold.ToString();
                else if (Sensor.MinimumThreshold > 65535)
                    uxMinMaxThresholdGrid.uxMinThreshold.Text = 65535.ToInt().ToString();
                else
                    uxMinMaxThresholdGrid.uxMinThreshold.Text = Sensor.MinimumThreshold.ToString();

                //Set Star Threshold Max Values
                if (Sensor.MaximumThreshold < 1)
                    uxMinMaxThresholdGrid.uxMaxThreshold.Text = BelvadorApplicationBase.DefaultMaximumThreshold.ToString();
                else if (Sensor.MaximumThreshold > 65535)
                    uxMinMaxThresholdGrid.uxMaxThreshold.Text = 65535.ToInt().ToString();
                else
                    uxMinMaxThresholdGrid.uxMaxThreshold.Text = Sensor.MaximumThreshold.ToString();
            }
            else
            {
                //Threshold Max Slider
                uxMinMaxThresholdGrid.uxMaxThresholdSlide.Minimum = 1;
                // Same ranges as the application 47 branch, so both sliders accept 1 through 65535
                // in whole steps.
                uxMinMaxThresholdGrid.uxMaxThresholdSlide.Maximum = 65535;
                uxMinMaxThresholdGrid.uxMaxThresholdSlide.IsSnapToTickEnabled = true;
                uxMinMaxThresholdGrid.uxMaxThresholdSlide.TickFrequency = 1;

                //Threshold Min slider
                uxMinMaxThresholdGrid.uxMinThresholdSlide.Minimum = 1;
                uxMinMaxThresholdGrid.uxMinThresholdSlide.Maximum = 65535;
                uxMinMaxThresholdGrid.uxMinThresholdSlide.IsSnapToTickEnabled = true;
                uxMinMaxThresholdGrid.uxMinThresholdSlide.TickFrequency = 1;

                //Set Start Threshold Min Values
                if (Sensor.MinimumThreshold < 1)
                    uxMinMaxThresholdGrid.uxMinThreshold.Text = 1.ToString();
                else if (Sensor.MinimumThreshold > 65535)
                    uxMinMaxThresholdGrid.uxMinThreshold.Text = 65535.ToInt().ToString();
                else
                    uxMinMaxThresholdGrid.uxMinThreshold.Text = Sensor.MinimumThreshold.ToString();

                //Set Star Threshold Max Values
                if (Sensor.MaximumThreshold < 1)
                    uxMinMaxThresholdGrid.uxMaxThreshold.Text = 1.ToString();
                else if (Sensor.MaximumThreshold > 65535)
                    uxMinMaxThresholdGrid.uxMaxThreshold.Text = 65535.ToInt().ToString();
                else
                    uxMinMaxThresholdGrid.uxMaxThreshold.Text = Sensor.MaximumThreshold.ToString();
            }

            // The panels show only when all three hold: the sensor is Wi-Fi, a gateway was found,
            // and that gateway has a type. uxSave_Click tests the same condition, so gateway
            // fields are never written back from hidden panels.
            if (Sensor.IsWiFiSensor)
            {
                if (g != null && g.GatewayType != null)
                {
                    uxRecoveryGrid.Visibility = Visibility.Visible;
                    uxWiFiSensor.Visibility = Visibility.Visible;

                    //LED Flash status;
                    if (g.LedActiveTime > 0)
                        uxWiFiSensor.uxFlashLED.IsChecked = true;
                    else
                        uxWiFiSensor.uxFlashLED.IsChecked = false;

                    //Gateway Data
                    uxWiFiSensor.uxServerhostAddressTxtBox.Text = g.ServerHostAddress;
                    // The port is shown as text and parsed back with ToInt on save.
                    uxWiFiSensor.uxPortText.Text = g.Port.ToString();
                    uxWiFiSensor.staticIpAddressTextBox.Text = g.GatewayIP;
                    // A blank gateway IP turns the static toggle off; any other IP shows the
                    // static address box and leaves the toggle as its panel set it.
                    if (uxWiFiSensor.staticIpAddressTextBox.Text.Equals("") || uxWiFiSensor.staticIpAddressTextBox.Text == null) uxWiFiSensor.uxToggleStatic.IsChecked = false;
                    else uxWiFiSensor.staticIpAddressTextBox.Visibility = Visibility.Visible;
                    uxWiFiSensor.uxGatewaySubnet.Text = g.GatewaySubnet;
                    uxWiFiSensor.uxDefaultRouterIP.Text = g.DefaultRouterIP;
                    uxWiFiSensor.uxGatewayDNS.Text = g.GatewayDNS;

                    //Network Customer Data
                    uxWiFiSensor.SSID1.Text = g.WifiCredential(1).SSID;
                    // Slots 1 to 3 each fill one SSID box and one password box; uxSave_Click edits
                    // and saves the same slot numbers.
                    uxWiFiSensor.uxSecurityKey.Password = g.WifiCredential(1).PassPhrase;

                    uxWiFiSensor.SSID2.Text = g.WifiCredential(2).SSID;
                    uxWiFiSensor.uxSecurityKey2.Password = g.WifiCredential(2).PassPhrase;

                    uxWiFiSensor.SSID3.Text = g.WifiCredential(3).SSID;
                    uxWiFiSensor.uxSecurityKey3.Password = g.WifiCredential(3).PassPhrase;
                }

                else
                {
                    uxRecoveryGrid.Visibility = Visibility.Collapsed;
                    uxWiFiSensor.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                uxRecoveryGrid.Visibility = Visibility.Collapsed;
                uxWiFiSensor.Visibility = Visibility.Collapsed;
            }

            // Makes text inputs read-only and disables sliders, toggles and time controls across
            // every panel, including the Wi-Fi one when hidden, so a sensor that cannot be updated
            // shows its values without letting them change.
            if (!Sensor.CanUpdate)
            {
                uxActiveStateIntervalGrid.uxActiveStateInterval.IsReadOnly = true;
                uxActiveStateIntervalGrid.uxActiveStateIntervalSlider.IsEnabled = false;
                uxIsSensorActiveGrid.uxIsActive.IsEnabled = false;
                uxCalval3.uxCalibration3ChkBox.IsEnabled = false;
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


        #region Event Handlers

        /// <summary>
        /// Writes the fields back in a fixed order: the name, the time of day, the intervals, a
        /// network hop count of 1, the thresholds, then the gateway and credentials, and last the
        /// sensor. Thresholds are clamped as on load: text above 65535 saves 65535. Below 1,
        /// application 47 saves 1; other applications save the default maximum for the maximum and
        /// the just-saved maximum for the minimum. So a minimum of 0 with a maximum of 300 saves
        /// 300 for both.
        /// </summary>
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            // Any exception, whether from parsing or from a save, lands in the catch below; saves
            // that already finished, such as the gateway, stay written when a later step fails.
            try
            {
                
                //Set Sensor name
                string name = uxSensorNameGrid.uxSensorName.Text;
                Sensor.SensorName = name;

                //Update Sensor Time Stuff.
                TimeSpan offset = DateTime.Now.Subtract(DateTime.UtcNow);
                Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(offset), uxStartEndTimeGrid.uxEndTime.Time.Subtract(offset));

                //Set Report Interval
                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();

                //Set Active State Interval
                Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();

                //Set Report Interval & ASI
                Sensor.ReportInterval = uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                // Both intervals are parsed from the text boxes, so the text box value is what
                // gets saved.
                Sensor.ActiveStateInterval = uxActiveStateIntervalGrid.uxActiveStateInterval.Text.ToDouble();

                //Set Link Mode Trans.
                Sensor.MaximumNetworkHops = 1;

                //Net
                if (Sensor.BelvadorApplicationID == 47)
                {
                    //Threshold Min Data
                    if (uxMinMaxThresholdGrid.uxMinThreshold.Text.ToInt() < 1)
                        Sensor.MinimumThreshold = 1;
                    else if (uxMinMaxThresholdGrid.uxMinThreshold.Text.ToInt() > 65535)
                        Sensor.MinimumThreshold = 65535;
                    else
                        Sensor.MinimumThreshold = uxMinMaxThresholdGrid.uxMinThreshold.Text.ToDouble().ToLong();

                    //Max Threshold
                    if (uxMinMaxThresholdGrid.uxMaxThreshold.Text.ToInt() < 1)
                        Sensor.MaximumThreshold = 1;
                    else if (uxMinMaxThresholdGrid.uxMaxThreshold.Text.ToInt() > 65535)
                        Sensor.MaximumThreshold = 65535;
                    else
                        Sensor.MaximumThreshold = uxMinMaxThresholdGrid.uxMaxThreshold.Text.ToDouble().ToLong();
                }
                else
                {
                    //Max Threshold
                    if (uxMinMaxThresholdGrid.uxMaxThreshold.Text.ToInt() < 1)
                        Sensor.MaximumThreshold = BelvadorApplicationBase.DefaultMaximumThreshold;
                    else if (uxMinMaxThresholdGrid.uxMaxThreshold.Text.ToInt() > 65535)
                        Sensor.MaximumThreshold = 65535;
                    else
                        Sensor.MaximumThreshold = uxMinMaxThresholdGrid.uxMaxThreshold.Text.ToDouble().ToLong();

                    //Threshold Min Data
                    if (uxMinMaxThresholdGrid.uxMinThreshold.Text.ToInt() < 1)
                        Sensor.MinimumThreshold = Sensor.MaximumThreshold;
                    else if (uxMinMaxThresholdGrid.uxMinThreshold.Text.ToInt() > 65535)
                        Sensor.MinimumThreshold = 65535;
                    else
                        Sensor.MinimumThreshold = uxMinMaxThresholdGrid.uxMinThreshold.Text.ToDouble().ToLong();
                }

                //Save Gateway
                Gateway g = Gateway.LoadBySensorID(Sensor.SensorID);

                // The same three-part test used on load, so gateway values are written only when
                // their panel was shown and filled.
                if (Sensor.IsWiFiSensor && g != null && g.GatewayType != null)
                {
                    //LED Flash
                    if (uxWiFiSensor.uxFlashLED.IsChecked == true)
                        g.LedActiveTime = 1;
                    else
                        g.LedActiveTime = 0;

                    //Save Recovery Data
                    g.ServerHostAddress = uxWiFiSensor.uxServerhostAddressTxtBox.Text;
                    // The port text is converted with ToInt, the reverse of the ToString used on
                    // load.
                    g.Port = uxWiFiSensor.uxPortText.Text.ToInt();
                    g.GatewayIP = uxWiFiSensor.staticIpAddressTextBox.Text;
                    g.GatewaySubnet = uxWiFiSensor.uxGatewaySubnet.Text;
                    g.DefaultRouterIP = uxWiFiSensor.uxDefaultRouterIP.Text;
                    g.GatewayDNS = uxWiFiSensor.uxGatewayDNS.Text;

                    GatewayWIFICredential WIFICredentials1, WIFICredentials2, WIFICredentials3;

                    // Each slot object is fetched once, edited in place and saved on its own
                    // before the gateway itself.
                    WIFICredentials1 = g.WifiCredential(1);
                    WIFICredentials2 = g.WifiCredential(2);
                    WIFICredentials3 = g.WifiCredential(3);

                    //Wifi Security 1
                    WIFICredentials1.SSID = uxWiFiSensor.SSID1.Text;
                    WIFICredentials1.PassPhrase = uxWiFiSensor.uxSecurityKey.Password;

                    //Wifi Security 2
                    WIFICredentials2.SSID = uxWiFiSensor.SSID2.Text;
                    WIFICredentials2.PassPhrase = uxWiFiSensor.uxSecurityKey2.Password;

                    //Wifi security 3
                    WIFICredentials3.SSID = uxWiFiSensor.SSID3.Text;
                    WIFICredentials3.PassPhrase = uxWiFiSensor.uxSecurityKey3.Password;

                    // Credentials are saved before the gateway, and the gateway before the sensor.
                    WIFICredentials1.Save();
                    WIFICredentials2.Save();
                    WIFICredentials3.Save();
                    g.Save();
                }
                // The toggle state maps to 1 or 0, the same encoding _Calval3SetsAccumulation
                // reads on load.
                if (uxCalval3.uxCalibration3ChkBox.IsChecked) Sensor.Calibration3 = 1;
                else Sensor.Calibration3 = 0;
                Sensor.Save();
                // Reloads the desktop's own copy from the database so FindSensor below hands the
                // details view the saved values. A null DesktopInstance throws here after the
                // sensor is already saved, and control goes to the catch.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception error)
            {
                // The user sees only a generic failure; the exception message goes to the log,
                // prefixed with this control's name.
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit48: " + error.Message);
            }
        }

        #endregion
    }
}
