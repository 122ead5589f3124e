/*
 * Lets the user pick one of two calibration values, 0 or 1, for a sensor, or reset the sensor to
 * its defaults. Page_Load preselects the stored choice, the Zero and One handlers update calVal1,
 * and uxSave_Click writes calVal1 to Calibration1. Both buttons save the sensor, refresh the
 * desktop's copy and open the details page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._27
{
    /// <summary>
    /// Interaction logic for Calibrate27.xaml
    /// </summary>
    public partial class Calibrate27 : UserControl, ISensor, IDesktopInstance
    {
        public Desktop DesktopInstance { get; set; }
        /// <summary>
        /// Pending calibration choice. If Calibration1 is stored as anything other than 0 or 1, it
        /// stays 0 and no item is preselected, so a save would write 0.
        /// </summary>
        private int calVal1;
        public Calibrate27()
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
            // Sensors that cannot be updated see only the CantUpdate panel.
            if (Sensor.CanUpdate)
            {
                CanUpdate.Visibility = Visibility.Visible;
                CantUpdate.Visibility = Visibility.Collapsed;

                if (Sensor.Calibration1 == 0)
                {
                    calVal1 = 0;
                    cmi1.IsSelected = true;
                }
                else if (Sensor.Calibration1 == 1)
                {
                    calVal1 = 1;
                    cmi2.IsSelected = true;
                }

            }
            else
            {
                CanUpdate.Visibility = Visibility.Collapsed;
                CantUpdate.Visibility = Visibility.Visible;
            }
        }

        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            // The defaults are saved at once, without applying the calVal1 choice.
            Sensor.SetDefaults();
            Sensor.Save();
            this.DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);

            SensorDetails detailsPage = new SensorDetails(this.DesktopInstance.FindSensor(this.Sensor.SensorID));
            this.DesktopInstance.SetMainContent(detailsPage);

        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Sensor.Calibration1 = calVal1;
                Sensor.Save();
                // The desktop's copy is refreshed before FindSensor so the details page shows the
                // new value.
                this.DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);

                SensorDetails detailsPage = new SensorDetails(this.DesktopInstance.FindSensor(this.Sensor.SensorID));
                this.DesktopInstance.SetMainContent(detailsPage);
            }
            catch (Exception ex)
            {
                MessageBox.Show("error: " + ex.Message);
            }
        }

        private void Zero(object sender, RoutedEventArgs e)
        {
            calVal1 = 0;
        }

        private void One(object sender , RoutedEventArgs e)
        {
            calVal1 = 1;
        }
    }
}
