using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;
using Belvador;


namespace ZalleDex.Views.Sensor.FenneTro._79
{
    /// <summary>
    /// Interaction logic for Calibrate79.xaml
    /// </summary>
    public partial class Calibrate79 : UserControl, ISensor, IDesktopInstance
    {
        public static readonly DependencyProperty SensorProperty =
                DependencyProperty.Register("Sensor",
                typeof(Belvador.Sensor), typeof(Calibrate79), new UIPropertyMetadata(null));

        // The DesktopInstance that this console controls
	    private Desktop mDesktopInstance;

        #region Constructors

        // Public build constructors
        public Calibrate79()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Properties

        public Desktop DesktopInstance
        {
            get { return mDesktopInstance; }
            set { mDesktopInstance = value; }
        }

        /// <summary>
        /// Gets or sets the Sensor for this configuration window
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }
        #endregion

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (this.Sensor.CanUpdate)
            {
                CanUpDate.Visibility = System.Windows.Visibility.Visible;
                CantUpDate.Visibility = System.Windows.Visibility.Collapsed;
                if (new Version(this.Sensor.FirmwareVersion) > new Version("2.0.0.0") || this.Sensor.SensorTypeID == 4)
                {
                    uxLastDataMessage.Visibility = System.Windows.Visibility.Visible;
                    // Both boxes start with the last reading at one decimal, so 21.46 shows as
                    // 21.5; with no last message they are left empty.
                    uxLastDataMessage.Text = this.Sensor.LastDataMessage != null ? this.Sensor.LastDataMessage.AppBase.PlotValue.ToDouble().ToString("0.0") : "";
                    uxLastDataMessage2.Visibility = System.Windows.Visibility.Visible;
                    uxLastDataMessage2.Text = this.Sensor.LastDataMessage != null ? this.Sensor.LastDataMessage.AppBase.PlotValue.ToDouble().ToString("0.0") : "";
                    lab1.Visibility = System.Windows.Visibility.Visible;
                    lab2.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    uxLastDataMessage.Visibility = System.Windows.Visibility.Collapsed;
                    uxLastDataMessage2.Visibility = System.Windows.Visibility.Collapsed;
                    lab2.Visibility = System.Windows.Visibility.Collapsed;
                    lab1.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else
            {
                CanUpDate.Visibility = System.Windows.Visibility.Collapsed;
                CantUpDate.Visibility = System.Windows.Visibility.Visible;
            }


        }
        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same save, refresh and navigation sequence as uxSave_Click, but with no
            // error handling.
            this.Sensor.SetDefaultCalibration();
            this.Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the second box feeds the calibration; blank or whitespace text is rejected
                // with a message.
                if (string.IsNullOrWhiteSpace(uxLastDataMessage2.Text))
                    throw new Exception("Actual input must have a data value to calibrate.");

                this.Sensor.Calibration1 = this.uxLastDataMessage2.Text.ToDouble().ToLong();
                // Both profile dirty flags are cleared and the pending control command is set
                // before Save, so the saved record carries that state.
                this.Sensor.ProfileConfigDirty = false;
                this.Sensor.ProfileConfig2Dirty = false;
                this.Sensor.PendingActionControlCommand = true;
                this.Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Errors are shown but, unlike in AdvancedEdit79, not logged.
                MessageBox.Show("error: " + ex.Message);
            }
        }

    }
}
