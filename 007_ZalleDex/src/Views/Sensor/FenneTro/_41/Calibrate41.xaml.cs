using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._41
{
    /// <summary>
    /// Interaction logic for Calibrate41.xaml
    /// </summary>
    public partial class Calibrate41 : UserControl, ISensor, IDesktopInstance
    {
        Desktop _desktopInstance;
        public Desktop DesktopInstance
        {
            get { return _desktopInstance; }
            set { _desktopInstance = value; }
        }

        public Calibrate41()
        {
            InitializeComponent();
        }

        #region ISensor Members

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

        #endregion

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (this.Sensor.CanUpdate)
            {
                CanUPDate.Visibility = Visibility.Visible;
                CantUpdate.Visibility = Visibility.Collapsed;

                // System.Version requires a dotted numeric string, so an empty or malformed
                // FirmwareVersion throws here before either panel is set up.
                if (new System.Version(this.Sensor.FirmwareVersion) < new System.Version("2.2.0.0"))
                {
                    uxCurrentFirmware.Visibility = Visibility.Visible;
                    uxNotCurrentFirmware.Visibility = Visibility.Collapsed;
                    // The stored value is divided by 10 for display, the inverse of the ×10 on
                    // save; for example, 1500 shows as 150.
                    uxMaxPresure.Text = (this.Sensor.Calibration4 / 10).ToString();
                }
                else
                {
                    uxCurrentFirmware.Visibility = Visibility.Collapsed;
                    uxNotCurrentFirmware.Visibility = Visibility.Visible;
                    uxCal_Which.CheckedContent = "Low";
                    uxCal_Which.UncheckedContent = "High";

                   // The toggle is on when Calibration3 is 3, which is the value uxSavePSI_Click
                   // writes when the toggle is checked.
                   uxCal_Which.IsChecked = this.Sensor.Calibration3 == 3;
                    uxCalPresure.Text = (this.Sensor.Calibration4 / 10).ToString();

                }

            }
            else
            {
                CanUPDate.Visibility = Visibility.Collapsed;
                CantUpdate.Visibility = Visibility.Visible;
            }
          
        }

        /// <summary>
        /// Resets and saves the sensor, then refreshes and returns to the details page, as the
        /// other save paths do.
        /// </summary>
        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            this.Sensor.SetDefaults();
            this.Sensor.Save();

            DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The entered value is multiplied by ten, so 250 becomes 2500, then clamped to at
                // least Calibration3 and at most 50000.
                this.Sensor.Calibration4 = uxMaxPresure.Text.ToInt() * 10;
                if (this.Sensor.Calibration4 < this.Sensor.Calibration3) this.Sensor.Calibration4 = this.Sensor.Calibration3;
                if (this.Sensor.Calibration4 > 50000) this.Sensor.Calibration4 = 50000;


                this.Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                MessageBox.Show("error: " + ex.Message);
            }
        }


        /// <summary>
        /// The entered pressure is multiplied by ten and clamped to 0..50000, so 6000 becomes
        /// 50000. MarkClean runs before PendingActionControlCommand is set and the sensor is saved.
        /// Afterwards the page stays open, because no navigation follows.
        /// </summary>
        private void uxSavePSI_Click(object sender, RoutedEventArgs e)
        {
            bool isHigh = uxCal_Which.IsChecked;
            int psi = uxCalPresure.Text.ToInt() * 10;
            if (psi < 0) psi = 0;
            if (psi > 50000) psi = 50000;

            if (isHigh) this.Sensor.Calibration3 = 3;
            else this.Sensor.Calibration3 = 4;
            this.Sensor.Calibration4 = psi;
            this.Sensor.MarkClean();
            this.Sensor.PendingActionControlCommand = true;
            this.Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
        }

    }
}
