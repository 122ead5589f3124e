/*
 * Stores a power option and a trigger threshold in g for a sensor. The power option picks one of
 * two fixed values for Calibration1. The threshold is encoded into byte 1 of Calibration2, and the
 * other bytes read back from the stored value are kept. Loading decodes both back into the form.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex
{
    public partial class AccellerometerTriggeredCalibration : UserControl
    {
        public Belvador.Sensor Sensor { get; set; } = null;

        public Belvador.RendaDex APN
        {
            get { return _APN; }

            set { _APN = value; }
        }
        private Belvador.RendaDex _APN = null;
        public AccellerometerTriggeredCalibration()
        {
            InitializeComponent();
        }
        
        private void uxCalibrate_Click(object sender, RoutedEventArgs e)
        {
            // Only these two values are ever written; loading treats any value other than the
            // first as option 1.
            if(this.uxPowerOption.SelectedIndex == 0) Sensor.Calibration1 = Convert.ToInt64(1180417);
            else Sensor.Calibration1 = Convert.ToInt64(1180457);

            byte[] xCalibration = BitConverter.GetBytes(Sensor.Calibration2);
            double calValue = this.uxGForce.Text.ToDouble();
            // The clamp keeps the encoded byte in range: 0.063 encodes as 1+128=129 and 8 as
            // round(126.98)+128=255.
            if (calValue > 8) calValue = 8;
            if (calValue < 0.063) calValue = 0.063;
            // The threshold is counted in steps of 0.063 and offset by 128. For example, 1.0 g
            // gives round(15.87)=16, which is stored as 144.
            xCalibration[1] = Convert.ToByte(Math.Round(calValue / 0.063,0).ToInt() + 128);

            // Only the first four bytes of the array are reassembled into the stored value.
            Sensor.Calibration2 = BitConverter.ToUInt32(xCalibration, 0).ToLong();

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

            if (Sensor.Calibration1 == Convert.ToInt64(1180417)) this.uxPowerOption.SelectedIndex = 0;
            else this.uxPowerOption.SelectedIndex = 1;
            
            byte[] xCalibration = BitConverter.GetBytes(Sensor.Calibration2);
            // Reverses the encoding: byte 144 shows (144-128)*0.063 = 1.008, so an entered value
            // does not always come back exactly.
            this.uxGForce.Text = ((Convert.ToDouble(xCalibration[1]) - 128) * 0.063).ToString();
        }

    }
}
