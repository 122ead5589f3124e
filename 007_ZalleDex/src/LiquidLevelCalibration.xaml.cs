/*
 * Records a reference level, in tenths of an inch, for either the empty or the full end of a
 * sensor's range, chosen from a step list. Each step zeroes its paired value, flags a pending
 * control command and clears both profile dirty flags before saving.
 */
using Belvador;
using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for LiquidLevelCalibration.xaml
    /// </summary>
    public partial class LiquidLevelCalibration : UserControl
    {
        private Sensor _Sensor = null;
        public Sensor Sensor
        {
            get { return _Sensor; }
            set { _Sensor = value; }
        }
        private RendaDex _APN = null;
        public RendaDex APN
        {
            get { return _APN; }
            set { _APN = value; }
        }
        public LiquidLevelCalibration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The level is scaled by 10 and rounded by Convert.ToInt16, so 12.5 inches becomes 125 and
        /// 12.34 becomes 123. Values beyond 3276.7 inches throw OverflowException.
        /// </summary>
        private void uxCalibrate_Click(object sender, RoutedEventArgs e)
        {
            switch (uxCalibrationStep.SelectedValue.ToString())
            {
                case "Empty":

                    Sensor.Calibration1 = 0;//res
                    Sensor.Calibration4 = Convert.ToInt16(uxInches.Text.ToDouble() * 10);//resinref
                    Sensor.PendingActionControlCommand = true;
                    Sensor.ProfileConfigDirty = false;
                    Sensor.ProfileConfig2Dirty = false;
                    break;

                case "Full":

                    Sensor.Calibration2 = 0;//offset
                    Sensor.Calibration3 = Convert.ToInt16(uxInches.Text.ToDouble() * 10);//offsetinref
                    Sensor.PendingActionControlCommand = true;
                    Sensor.ProfileConfigDirty = false;
                    Sensor.ProfileConfig2Dirty = false;
                    break;
            }

            // Save depends on the flag rather than on the step. A step that matches neither case
            // therefore saves only if an earlier action left the flag set.
            if (Sensor.PendingActionControlCommand)
                Sensor.Save();

            uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
            uxCalibrate.Visibility = System.Windows.Visibility.Hidden;
        }

        

        /// <summary>
        /// The button appears only when a Sensor is assigned and reports CanUpdate.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
            uxCalibrate.Visibility = System.Windows.Visibility.Hidden;
            if (Sensor != null && Sensor.CanUpdate)
            {
                uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Hidden;
                uxCalibrate.Visibility = System.Windows.Visibility.Visible;
            }
        }
    }
}
