/*
 * Calibrates a sensor by a distance and its unit, both read and written through VehicleSpeed by
 * sensor ID. On load, CanUpdate decides whether the editable panel with the current distance is
 * shown or a notice is shown in its place. Save sets the unit from the toggle, then the distance,
 * saves the sensor, refreshes the desktop's copy and opens the details page. The defaults button
 * follows the same refresh-and-navigate steps after resetting and saving the sensor.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using EllaTix;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._40
{
    /// <summary>
    /// Interaction logic for Calibrate40.xaml
    /// </summary>
    public partial class Calibrate40 : UserControl, ISensor, IDesktopInstance
    {
        Desktop _desktopInstance;
        public Desktop DesktopInstance
        {
            get { return _desktopInstance; }
            set { _desktopInstance = value; }
        }

        public Calibrate40()
        {
            InitializeComponent();
        }

        #region ISensor Members

        public Belvador.Sensor Sensor
        {
            get
            {
                return this.DataContext as Belvador.Sensor;
            }
            set
            {
                this.DataContext = value;

            }
        }

        #endregion

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            // The toggle labels are set in code: checked reads Feet and unchecked reads Meters,
            // the same mapping save uses to choose MakeFeet or MakeMeters.
            if (this.Sensor.CanUpdate)
            {
                canupdate.Visibility = Visibility.Visible;
                CantUpDate.Visibility = Visibility.Collapsed;
                ((ToggleSwitch.ToggleSwitchBase)uxDistanceType).UncheckedContent = "Meters";
                ((ToggleSwitch.ToggleSwitchBase)uxDistanceType).CheckedContent = "Feet";
                uxDistance.Text = VehicleSpeed.GetDistance(this.Sensor.SensorID).ToString();
            }
            else
            {
                canupdate.Visibility = Visibility.Collapsed;
                CantUpDate.Visibility = Visibility.Visible;
            }

        }

        


        /// <summary>
        /// Resets and saves the sensor at once, with no confirmation step, then returns to the
        /// details page.
        /// </summary>
        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            this.Sensor.SetDefaults();
            this.Sensor.Save();

            DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
        }

        private void uxSave_Calibrate(object sender, RoutedEventArgs e)
        {
            try
            {
                // The unit call runs before SetDistance, so the distance is stored after the unit
                // has been switched.
                if (((ToggleSwitch.ToggleSwitchBase)uxDistanceType).IsChecked)
                {
                    VehicleSpeed.MakeFeet(this.Sensor.SensorID);
                }
                else
                {
                    VehicleSpeed.MakeMeters(this.Sensor.SensorID);
                }
                VehicleSpeed.SetDistance(this.Sensor.SensorID, uxDistance.Text.ToDouble());


                this.Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // The error shows the exception message and the screen stays open for another try.
                MessageBox.Show("error: " + ex.Message);
            }
        }

    }
}
