namespace ZalleDex.Views.Sensor.FenneTro._70 {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using EllaTix;
    
    
    /// <summary>
    /// Calibrate70
    /// </summary>
    public partial class Calibrate70 : UserControl, ISensor, IDesktopInstance {
        
        public Calibrate70() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Host Desktop used by both buttons to reload the sensor and navigate, so it must be set
        /// first.
        /// </summary>
        Desktop desktopInstance;
        public Desktop DesktopInstance { get { return this.desktopInstance; } set { this.desktopInstance = value; } }
        
        public Belvador.Sensor Sensor {
            get {
                return ((Belvador.Sensor)(this.DataContext));
            }
            set {
                this.DataContext = value;
            }
        }
        
        private void Page_Load(object sender, RoutedEventArgs e) {
            if (this.Sensor.CanUpdate){
                this.CanUpDate.Visibility = Visibility.Visible;
                this.CantUpDate.Visibility = Visibility.Collapsed;
                if (new Version(this.Sensor.FirmwareVersion) > new Version("2.0.0.0") || this.Sensor.SensorTypeID == 4){
                    this.uxLastDataMessage.Visibility = Visibility.Visible;
                    // Both boxes start with the same plot value formatted as "0.0", or empty when
                    // there is no last data message.
                    this.uxLastDataMessage.Text = (this.Sensor.LastDataMessage != null ? this.Sensor.LastDataMessage.AppBase.PlotValue.ToDouble().ToString("0.0") : "");
                    this.uxLastDataMessage2.Visibility = Visibility.Visible;
                    this.uxLastDataMessage2.Text = (this.Sensor.LastDataMessage != null ? this.Sensor.LastDataMessage.AppBase.PlotValue.ToDouble().ToString("0.0") : "");
                    this.lab1.Visibility = Visibility.Visible;
                    this.lab2.Visibility = Visibility.Visible;
                }
                else{
                    this.uxLastDataMessage.Visibility = Visibility.Collapsed;
                    this.uxLastDataMessage2.Visibility = Visibility.Collapsed;
                    this.lab2.Visibility = Visibility.Collapsed;
                    this.lab1.Visibility = Visibility.Collapsed;
                }
            }
                else {
                    this.CanUpDate.Visibility = Visibility.Collapsed;
                    this.CantUpDate.Visibility = Visibility.Visible;
                }
            }
        
        private void uxDefault_Click(object sender, RoutedEventArgs e) {
            // Resets the sensor's settings, then saves, refreshes and leaves the page without any
            // confirmation.
            Sensor.SetDefaults();
            Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
        }

        private void uxSave_Click(object sender, RoutedEventArgs e) {
            // Only the second reading box feeds the calibration, converted to a double and then to
            // long. Both profile dirty flags are cleared and the pending control-command flag is
            // set before saving.
            Sensor.Calibration1 = this.uxLastDataMessage2.Text.ToDouble().ToLong();
            Sensor.ProfileConfigDirty = false;
            Sensor.ProfileConfig2Dirty = false;
            Sensor.PendingActionControlCommand = true;
            Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
        }
    }
}
