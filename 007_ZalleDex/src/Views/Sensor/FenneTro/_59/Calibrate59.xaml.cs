using Belvador;
using EllaTix;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._59
{
    public partial class Calibrate59 : UserControl, ISensor, IDesktopInstance
    {


        private Desktop _DesktopInstance;
        public Desktop DesktopInstance
        {
            get => _DesktopInstance;
            set => _DesktopInstance = value;
        }
        public Calibrate59()
        {
            InitializeComponent();
        }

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

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (Sensor.CanUpdate)
            {
                CanUpDate.Visibility = Visibility.Visible;
                CantUpDate.Visibility = Visibility.Collapsed;

                if (new Version(Sensor.FirmwareVersion) > new Version("2.0.0.0") || Sensor.SensorTypeID == 4)
                {
                    uxLastDataMessage.Visibility = Visibility.Visible;
                    // Both boxes start with the last reading's plot value to three decimals, or
                    // stay empty when there is no reading, so the user edits only the actual
                    // value.
                    uxLastDataMessage.Text = Sensor.LastDataMessage != null ? Extensions.ToDouble(Sensor.LastDataMessage.AppBase.PlotValue).ToString("0.000") : "";
                    uxLastDataMessage2.Visibility = Visibility.Visible;
                    uxLastDataMessage2.Text = Sensor.LastDataMessage != null ? Extensions.ToDouble(Sensor.LastDataMessage.AppBase.PlotValue).ToString("0.000") : "";
                    lab1.Visibility = Visibility.Visible;
                    lab2.Visibility = Visibility.Visible;
                }
                else
                {
                    uxLastDataMessage.Visibility = Visibility.Collapsed;
                    uxLastDataMessage2.Visibility = Visibility.Collapsed;
                    lab2.Visibility = Visibility.Collapsed;
                    lab1.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                CanUpDate.Visibility = Visibility.Collapsed;
                CantUpDate.Visibility = Visibility.Visible;
            }
        }

        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            // Restores the default calibration, then saves, refreshes and opens the details view.
            Sensor.SetDefaultCalibration();
            Sensor.Save();

            DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //New calibration is:
                // Current calibration * Actual / Current
                if (string.IsNullOrWhiteSpace(this.uxLastDataMessage2.Text))
                    throw new Exception("Actual input must have a data value to calibrate.");

                if (new Version(Sensor.FirmwareVersion) > new Version("2.0.0.0") || Sensor.SensorTypeID == 4)
                {

                    // Both readings are scaled by 1000 to whole numbers; 2.000 becomes 2000.
                    int current = Extensions.ToInt(Extensions.ToDouble(this.uxLastDataMessage.Text) * 1000);
                    int actual = Extensions.ToInt(Extensions.ToDouble(this.uxLastDataMessage2.Text) * 1000);
                    // If either reading is zero or negative, nothing changes and no message is
                    // shown.
                    if (current > 0 && actual > 0)
                    {
                        // Scales by actual over current: with current 2000, actual 2100 and
                        // Calibration1 10000, the result is 2100 * 10000 / 2000 = 10500.
                        Sensor.Calibration1 = Extensions.ToInt(actual * Sensor.Calibration1 / current);
                        Sensor.Save();

                        DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

                        DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors, including the empty-actual check above, are shown with their message.
                MessageBox.Show("error: " + ex.Message);
            }
        }
    }
}
