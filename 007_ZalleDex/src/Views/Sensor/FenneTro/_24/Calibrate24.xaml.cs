/*
 * Calibrates a bend sensor by storing its last reported reading as either the maximum or the
 * minimum bend. Page_Load shows the calibration panels only when the sensor can be updated, and it
 * displays the latest data message. The Three and Four handlers choose which limit to set through
 * calVal, and Save applies that choice. Both the save and reset-to-defaults paths save the sensor,
 * refresh the desktop's cached copy and navigate to the sensor details.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._24
{
    /// <summary>
    /// Interaction logic for Calibrate24.xaml
    /// </summary>
    public partial class Calibrate24 : UserControl, ISensor, IDesktopInstance
    {
        private Desktop _DesktopInstance;
        public Desktop DesktopInstance
        {
            get { return _DesktopInstance; }
            set { _DesktopInstance = value; }
        }

        public Calibrate24()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }
        
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (Sensor.CanUpdate)
            {
                canupdate1.Visibility = Visibility.Visible;
                CanUpdate.Visibility = Visibility.Visible;
                CantUpdate.Visibility = Visibility.Collapsed;

                Belvador.DataMessage last = Belvador.DataMessage.LoadLastBySensor(Sensor.SensorID);
                if(last != null)
                {
                    uxDisplay.Content = last.DisplayData;
                }
            }
            else
            {
                canupdate1.Visibility = Visibility.Collapsed;
                CanUpdate.Visibility = Visibility.Collapsed;
                CantUpdate.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Starts at 0. Four sets it to 3 and Three sets it to 4. Any value other than 3, including
        /// 0 when neither was chosen, takes the minimum-bend branch in uxSave_Click.
        /// </summary>
        int calVal;

        /// <summary>
        /// Defaults are saved at once, with no confirmation step.
        /// </summary>
        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            Sensor.SetDefaults();
            Sensor.Save();

            DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // When there is no last data message, nothing is saved and no message is shown.
                if (Sensor.LastDataMessage != null)
                {
                    // The message is reloaded by its ID so that its stored Data string is what
                    // gets calibrated against.
                    Belvador.DataMessage dm = Belvador.DataMessage.Load(Sensor.LastDataMessage.MessageID);

                    //Save calibrated value
                   if(calVal == 3)
                     Belvador.Flex.SetMaxBend(Sensor.SensorID,dm.Data.ToDouble());
                   else
                     Belvador.Flex.SetMinBend(Sensor.SensorID,dm.Data.ToDouble());

                    Sensor.Save();

                    DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

                    DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("error: " + ex.Message);
            }
        }

        private void Four(object sender, RoutedEventArgs e)
        {
            calVal = 3;
        }

        private void Three(object sender, RoutedEventArgs e)
        {
            calVal = 4;
        }
    }
}
