/*
 * Queues a control command on a sensor and keeps the calibrate button in step with incoming data.
 * Through IUpdateOnDataMessage, each message for this sensor re-checks CanUpdate, so the button
 * can reappear after a click has hidden it. The click only flags the pending command and saves;
 * nothing is sent over APN here.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    public partial class AccellerometerCalibration : UserControl, IUpdateOnDataMessage
    {

        public Belvador.Sensor Sensor { get; set; } = null;
        public Belvador.DataMessage LastDataMessage { get; set; } = null;
        public Belvador.RendaDex APN
        {
            get { return _APN; }

            set { _APN = value; }
        }
        private Belvador.RendaDex _APN = null;
        public AccellerometerCalibration()
        {
            InitializeComponent();
        }
        
        private void uxCalibrate_Click(object sender, RoutedEventArgs e)
        {
            // Marks the command as pending on the saved sensor rather than sending anything
            // directly.
            Sensor.PendingActionControlCommand = true;
            Sensor.Save();
            this.uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
            this.uxCalibrate.Visibility = System.Windows.Visibility.Hidden;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadSensorValues();
        }

        private void LoadSensorValues()
        {

            // BeginInvoke queues the visibility changes on the control's dispatcher thread, so
            // NewDataMessage can call this from any thread.
            Dispatcher.BeginInvoke(new Action(delegate ()
            {
                this.uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Visible;
                this.uxCalibrate.Visibility = System.Windows.Visibility.Hidden;

                if (Sensor != null && Sensor.CanUpdate)
                {
                    this.uxCalibrationUnavailable.Visibility = System.Windows.Visibility.Hidden;
                    this.uxCalibrate.Visibility = System.Windows.Visibility.Visible;
                }
            }));
        }

        public void NewDataMessage(Belvador.DataMessage message)
        {
            // Messages for other sensors are ignored, as is every message while Sensor is unset.
            if (Sensor != null && message.SensorID == Sensor.SensorID)
            {
                LoadSensorValues();
            }
        }
    }
}
