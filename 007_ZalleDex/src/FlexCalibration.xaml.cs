/*
 * Lets a user record the sensor's latest reading as its maximum or minimum bend. LoadSensorValues
 * fetches the last stored message for the assigned Sensor and shows the calibrate button only when
 * one exists. NewDataMessage repeats that load for messages from the same sensor, and the click
 * handler sends the cached reading's value.
 */
using Belvador;
using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for FlexCalibration.xaml
    /// </summary>
    public partial class FlexCalibration : UserControl, IUpdateOnDataMessage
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
        public FlexCalibration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The text in the reading box picks the limit. Any text other than these two exact strings
        /// stores nothing, yet the sensor's attribute list is still reset.
        /// </summary>
        private void uxCalibrate_Click(object sender, RoutedEventArgs e)
        {
            if (uxActualReading.Text == "Maximum Bend")
                Flex.SetMaxBend(Sensor.SensorID, LastDataMessage.Data.ToDouble());
            else if (uxActualReading.Text == "Minimum Bend")
                Flex.SetMinBend(Sensor.SensorID, LastDataMessage.Data.ToDouble());

            SensorAttribute.ResetAttributeList(Sensor.SensorID);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadSensorValues();
        }
        private void LoadSensorValues()
        {
            // BeginInvoke queues this work on the control's dispatcher thread and returns at once,
            // so LastDataMessage changes only after the queued work runs. The display starts from
            // the unavailable state, so a sensor with no stored message keeps calibration hidden.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                uxLastReading.Text = "";
                uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
                uxCalibrate.Visibility = System.Windows.Visibility.Hidden;
                if (Sensor != null)
                {
                    LastDataMessage = DataMessage.LoadLastBySensor(Sensor.SensorID);
                    if (LastDataMessage != null)
                    {
                        uxLastReading.Text = LastDataMessage.DisplayData;
                        uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Hidden;
                        uxCalibrate.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }));
        }

        public void NewDataMessage(DataMessage message)
        {
            // Messages for other sensors, and messages that arrive before Sensor is set, are
            // ignored.
            if (Sensor != null && message.SensorID == Sensor.SensorID)
            {
                LoadSensorValues();
            }
        }
    }
}
