using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex
{
    public partial class AnalogCalibration : UserControl
    {
        public Belvador.Sensor Sensor { get; set; } = null;

        public Belvador.RendaDex APN
        {
            get { return _APN; }

            set { _APN = value; }
        }
        private Belvador.RendaDex _APN = null;

        public AnalogCalibration()
        {
            InitializeComponent();
        }

        private void uxCalibrate_Click(object sender, RoutedEventArgs e)
        {
            if (new Version(Sensor.FirmwareVersion) > new Version("2.0.0.0"))
            {
                // Readings are kept to three decimals as integers; a zero or negative value in
                // either one skips the correction.
                int obsVal = (this.uxObserved.Text.ToDouble() * 1000).ToInt();
                int actVal = (this.uxActual.Text.ToDouble() * 1000).ToInt();
                if (obsVal > 0 && actVal > 0)
                {
                    // The products are computed in long so they cannot overflow int before the
                    // division. Example with Calibration1 20470, observed 1.000 and actual 1.050:
                    // s1 = 1000*20470/20470 = 1000, and the new Calibration1 = 1050*20470/1000 =
                    // 21493.
                    int s1 = (int)((long)obsVal * 20470 / Sensor.Calibration1);
                    // Guards the division below, since s1 truncates to zero when the observed
                    // value is small relative to Calibration1.
                    if (s1 > 0)
                        Sensor.Calibration1 = (int)((long)actVal * 20470 / s1);
                }
            }

            Sensor.Calibration3 = this.uxPowerOption.SelectedIndex;
            Sensor.Calibration4 = this.uxReadDelay.Text.ToInt();
            Sensor.Save();

            if (Sensor.IsDirty) APN.SendGenericAPI(Sensor.ProfileConfig(29));

            this.uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
            this.uxCalibrate.Visibility = System.Windows.Visibility.Hidden;
        }
        
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {            
            this.uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
            this.uxCalibrate.Visibility = System.Windows.Visibility.Hidden;

            if (Sensor != null && Sensor.CanUpdate)
            {
                this.uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Hidden;
                this.uxCalibrate.Visibility = System.Windows.Visibility.Visible;
            }

            this.uxPowerOption.SelectedIndex = Sensor.Calibration3.ToInt();
            this.uxReadDelay.Text = Sensor.Calibration4.ToString();

            if (new Version(Sensor.FirmwareVersion) > new Version("2.0.0.0"))
            {
                this.ux2010.Visibility = Visibility.Visible;

                var lastMessage = Sensor.LastDataMessage;

                if (lastMessage != null)
                {
                    // Both fields start out equal, so clicking without edits leaves Calibration1
                    // unchanged apart from integer truncation.
                    this.uxObserved.Text = lastMessage.PlotValueString;
                    this.uxActual.Text = lastMessage.PlotValueString;
                }
            }
        }
    }
}
