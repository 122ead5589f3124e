/*
 * Shows calibration actions for the sensor held in DataContext, with DesktopInstance assigned
 * before the control loads. On load it shows either the CanUpDate panel or the CantUpDate panel,
 * depending on Sensor.CanUpdate. Save marks a pending control command, and Default resets the
 * sensor. Both buttons persist the sensor, reload it into the desktop and open its details view.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._8
{

    public partial class Calibrate8 : UserControl, ISensor, IDesktopInstance
    {
       private Desktop _DesktopInstance;
        public Desktop DesktopInstance
        {
            set { _DesktopInstance = value; }
            get { return _DesktopInstance; }
        }
        public Calibrate8()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads and writes DataContext, so a sensor must be assigned before Page_Load runs,
        /// because Page_Load reads Sensor.CanUpdate.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }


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
                // Setting the flag before Save means it is stored with the record that the desktop
                // reloads next.
                Sensor.PendingActionControlCommand = true;
                Sensor.Save();

                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));

            }
            catch (Exception ex)
            {
                MessageBox.Show("error: " + ex.Message);
            }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (Sensor.CanUpdate)
            {
                CanUpDate.Visibility = System.Windows.Visibility.Visible;
                CantUpDate.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                CanUpDate.Visibility = System.Windows.Visibility.Collapsed;
                CantUpDate.Visibility = System.Windows.Visibility.Visible;
            }

        }
    }
}
