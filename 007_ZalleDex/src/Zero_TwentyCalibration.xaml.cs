using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex
{
    public partial class Zero_TwentyCalibration : UserControl
    {
        public Belvador.Sensor Sensor { get; set; } = null;

        public Belvador.RendaDex APN
        {
            get { return _APN; }

            set { _APN = value; }
        }
        private Belvador.RendaDex _APN = null;

        public Zero_TwentyCalibration()
        {
            InitializeComponent();
        }

        private void uxCalibrate_Click(object sender, RoutedEventArgs e)
        {
            if (new Version(Sensor.FirmwareVersion) > new Version("2.0.0.0"))
            {
                double obsVal = this.uxObserved.Text.ToDouble();
                double actVal = this.uxActual.Text.ToDouble();

                // obs*100*51/100 equals obs*51; readings of 10 and 12 give 510 and 612.
                int obsValOhm = (obsVal * 100 * 51 / 100).ToInt();
                int actValOhm = (actVal * 100 * 51 / 100).ToInt();

                // A zero or negative value in either reading leaves Calibration1 unchanged.
                if (obsValOhm > 0 && actValOhm > 0)
                {
                    // Continuing with Calibration1 20470: s1 = 510*20470/20470 = 510, and the new
                    // Calibration1 = 612*20470/510 = 24564, which is 20470 scaled by 12/10. The
                    // long arithmetic keeps the products from overflowing int.
                    int s1 = (int)((long)obsValOhm * 20470 / Sensor.Calibration1);
                    if (s1 > 0)
                        Sensor.Calibration1 = (int)((long)actValOhm * 20470 / s1);
                }
            }

            Sensor.Calibration3 = this.uxPowerOption.SelectedIndex;
            Sensor.Calibration4 = this.uxReadDelay.Text.ToInt();
            Sensor.Save();

            if(Sensor.IsDirty) APN.SendGenericAPI(Sensor.ProfileConfig(29));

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
                // The correction inputs appear only for the firmware range that the click handler
                // accepts.
                this.ux2010.Visibility = Visibility.Visible;
            }
        }
    }
}
