/*
 * Shows a calibration panel or a cannot-update message, chosen on load from Sensor.CanUpdate. Save
 * marks a pending control command on the sensor and stores it. Default resets the sensor to its
 * defaults and stores it. Both then refresh the desktop's copy and open the details screen.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;
using System.ServiceProcess;
using EllaTix;
using System;

namespace ZalleDex.Views.Sensor.FenneTro._15
{
    
    public partial class Calibrate15 : UserControl, ISensor, IDesktopInstance
    {
        public Desktop DesktopInstance { get; set; }
        public Calibrate15()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }

        /// <summary>
        /// The visibility of both grids is set on every load, so a sensor whose CanUpdate changes
        /// gets the right panel the next time this screen opens.
        /// </summary>
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (this.Sensor.CanUpdate)
            {
                CanUpdate.Visibility = Visibility.Visible;
                CantUpdate.Visibility = Visibility.Collapsed;
            }
            else
            {
                CanUpdate.Visibility = Visibility.Collapsed;
                CantUpdate.Visibility = Visibility.Visible;
            }
        }
        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            this.Sensor.SetDefaults();
            this.Sensor.Save();
            this.DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
            this.DesktopInstance.SetMainContent(new SensorDetails(this.DesktopInstance.FindSensor(this.Sensor.SensorID)));
        }
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The calibration request is made only by setting this flag and saving; this
                // handler makes no other call toward the sensor.
                Sensor.PendingActionControlCommand = true;
                this.Sensor.Save();
                this.DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
                this.DesktopInstance.SetMainContent(new SensorDetails(this.DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch(Exception ex)
            {
                 // The error is shown with its message but not logged.
                 MessageBox.Show("error: " + ex.Message); 
            }
           
        }

    }
}
