/*
 * Sets a sensor's measurement mode, power option and read delay, and rescales its gain constant
 * Calibration1 from a value the user reads off a reference meter. On load, the stored mode, power
 * option and read delay fill the form. On click, the form writes them back, rescales Calibration1
 * against the sensor's last data message, saves, and sends the profile over APN when the save left
 * the sensor changed. Sensor and APN must both be assigned before the control loads or the button
 * is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex
{
    public partial class AC_DC_500VCalibration : UserControl
    {
        public Belvador.Sensor Sensor { get; set; } = null;

        /// <summary>
        /// Used only to send the updated profile after a save.
        /// </summary>
        public Belvador.RendaDex APN
        {
            get { return _APN; }

            set { _APN = value; }
        }
        private Belvador.RendaDex _APN = null;

        public AC_DC_500VCalibration()
        {
            InitializeComponent();
        }
        
        private void uxCalibrate_Click(object sender, RoutedEventArgs e)
        {
            
            // List positions map to stored mode codes 0, 1, 3 and 4, and code 2 has no position;
            // an unselected list (index -1) leaves the stored mode as it was.
            switch (this.uxMode.SelectedIndex)
            {
                case 0:
                    Sensor.Calibration2 = 0;
                    break;
                case 1:
                    Sensor.Calibration2 = 1;
                    break;
                case 2:
                    Sensor.Calibration2 = 3;
                    break;
                case 3:
                    Sensor.Calibration2 = 4;
                    break;
            }
            
            var lastMessage = Sensor.LastDataMessage;
            if(lastMessage != null)
            {
                double current = lastMessage.Data.ToDouble();
                // A zero reading skips the rescale, so the ratio below never divides by it, and
                // Calibration1 keeps its current value.
                if(current != 0)
                {
                    double observedValue = uxValue.Text.ToDouble();

                    // Reads the mode stored just above. Both values get the same factor, so their
                    // ratio does not change; the factor only shifts the magnitude at which c1 is
                    // truncated to an integer.
                    switch(Sensor.Calibration2)
                    {
                        case 0:
                            observedValue *= Math.Sqrt(2);
                            current *= Math.Sqrt(2);
                            break;
                        case 1:
                            observedValue /= 2;
                            current /= 2;
                            break;
                        case 3:
                            break;
                        case 4:
                            break;
                    }
                    observedValue *= 10;
                    current *= 10;

                    // c1 is the reading with the current gain divided out, and the new gain is
                    // observed over c1, so Calibration1 is in effect multiplied by
                    // observed/current. Example in mode 3 with Calibration1 22000, reading 100 and
                    // observed 110: the values become 1000 and 1100, c1 is about 4545, and the new
                    // Calibration1 is about 24202.
                    int c1 = (current * 100000 / Sensor.Calibration1).ToInt();
                    Sensor.Calibration1 = (observedValue * 100000 / c1).ToLong();
                }
            }
            else
            {
                // With no reading to compare against, the gain is reset to 22000 instead of being
                // rescaled.
                Sensor.Calibration1 = 22000;
            }

            Sensor.Calibration3 = this.uxPowerOption.SelectedIndex;
            Sensor.Calibration4 = this.uxReadDelay.Text.ToInt();
            Sensor.Save();

            // The profile goes to the device only when the save left the sensor marked dirty.
            if (Sensor.IsDirty) APN.SendGenericAPI(Sensor.ProfileConfig(29));

            // Hides the button after one calibration until the control is loaded again.
            this.uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
            this.uxCalibrate.Visibility = System.Windows.Visibility.Hidden;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // Reverses the mapping in the click handler; a stored mode outside 0, 1, 3 and 4
            // leaves the list selection as it is.
            switch (Sensor.Calibration2)
            {
                case 0:
                    this.uxMode.SelectedIndex = 0;
                    break;
                case 1:
                    this.uxMode.SelectedIndex = 1;
                    break;
                case 3:
                    this.uxMode.SelectedIndex = 2;
                    break;
                case 4:
                    this.uxMode.SelectedIndex = 3;
                    break;
            }
            
            this.uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
            this.uxCalibrate.Visibility = System.Windows.Visibility.Hidden;

            if (Sensor != null && Sensor.CanUpdate)
            {
                this.uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Hidden;
                this.uxCalibrate.Visibility = System.Windows.Visibility.Visible;
            }
            this.uxPowerOption.SelectedIndex = Sensor.Calibration3.ToInt();
            this.uxReadDelay.Text = Sensor.Calibration4.ToString();
        }
    }
}
