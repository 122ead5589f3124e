/*
 * Adds a user-entered amount to the sensor's fourth calibration value and queues a control
 * command. Availability is rechecked through the dispatcher on load and on every DataMessage, and
 * the button is shown only for a Sensor that reports CanUpdate.
 */
using Belvador;
using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for LuxCalibration.xaml
    /// </summary>
    public partial class LuxCalibration : UserControl, IUpdateOnDataMessage
    {
        private Sensor _Sensor = null;
        public Sensor Sensor
        {
            get { return _Sensor; }
            set { _Sensor = value; }
        }
        private DataMessage _LastDataMessage = null;
        public DataMessage LastDataMessage
        {
            get { return _LastDataMessage; }
            set { _LastDataMessage = value; }
        }
        private RendaDex _APN = null;
        public RendaDex APN
        {
            get { return _APN; }
            set { _APN = value; }
        }
        public LuxCalibration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The entry is added, not assigned, so repeated clicks build up: a stored 20 with 5
        /// entered becomes 25, and another 5 makes 30. Only ProfileConfigDirty is cleared here, and
        /// ProfileConfig2Dirty keeps its value.
        /// </summary>
        private void uxCalibrate_Click(object sender, RoutedEventArgs e)
        {
            Sensor.Calibration4 += uxActualReading.Text.ToInt(); // final lux value, offset value
            Sensor.ProfileConfigDirty = false;
            Sensor.PendingActionControlCommand = true;
            Sensor.Save();
            uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
            uxCalibrate.Visibility = System.Windows.Visibility.Hidden;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadSensorValues();
        }
        private void LoadSensorValues()
        {
            // Both controls go to the unavailable state first, so the button reappears only when
            // the CanUpdate check passes.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
                uxCalibrate.Visibility = System.Windows.Visibility.Hidden;
                if (Sensor != null && Sensor.CanUpdate)
                {
                    uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Hidden;
                    uxCalibrate.Visibility = System.Windows.Visibility.Visible;
                }
            }));
        }

        /// <summary>
        /// Any incoming message triggers the refresh, and its sensor ID is not compared.
        /// </summary>
        public void NewDataMessage(DataMessage message)
        {
            LoadSensorValues();
        }
    }
}
