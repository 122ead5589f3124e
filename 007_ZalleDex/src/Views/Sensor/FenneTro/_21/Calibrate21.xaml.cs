/*
 * Shows a calibration form for the bound sensor when it can be updated, or a notice panel when it
 * cannot, and writes the entered values back. Page_Load fills the fields from the sensor held in
 * DataContext. The save and default handlers change that sensor, save it, reload the desktop's
 * copy from the database and replace the main content with a details view of the reloaded sensor.
 * DesktopInstance is dereferenced by both handlers, so it must be set before either button is
 * clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using EllaTix;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._21
{
    /// <summary>
    /// Interaction logic for Calibrate21.xaml
    /// </summary>
    public partial class Calibrate21 : UserControl, ISensor, IDesktopInstance
    {
        public Desktop DesktopInstance { get; set; }

        public Calibrate21()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Backed by DataContext, so bindings in the XAML see the same object; returns null when
        /// DataContext holds anything other than a Belvador.Sensor.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get
            {
                return DataContext as Belvador.Sensor;
            }
            set
            {
                DataContext = value;
            }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (Sensor.CanUpdate)
            {
                CanUpDate.Visibility = Visibility.Visible;
                CantUpDate.Visibility = Visibility.Hidden;

                // The actual-lux box starts from the latest reading, not from Calibration1, yet
                // saving stores whatever it then holds as Calibration1.
                if (Sensor.LastDataMessage != null)
                    uxActualLux.Text = Sensor.LastDataMessage.PlotValueString;
                uxFilterLux.Text = Sensor.Calibration2.ToString();

                uxIsFahrenheit.IsChecked = Belvador.Temperature.IsFahrenheit(Sensor.SensorID);
                uxIsFahrenheit.CheckedContent = "Fahrenheit";
                uxIsFahrenheit.UncheckedContent = "Celsius";
            }
            else
            {
                CanUpDate.Visibility = Visibility.Hidden;
                CantUpDate.Visibility = Visibility.Visible;
            }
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
                Sensor.Calibration1 = uxActualLux.Text.ToInt();
                Sensor.Calibration2 = uxFilterLux.Text.ToInt();
                // Stored as Celsius times ten: 212°F gives (212-32)*5/9*10 = 1000, 100°F gives
                // 377.8, rounded to 378, and 25°C gives 250.
                Sensor.Calibration3 = uxIsFahrenheit.IsChecked == true ? Convert.ToInt32((uxTemp.Text.ToInt() - 32) * (5.0 / 9.0) * 10) : uxTemp.Text.ToInt() * 10;

                if (uxIsFahrenheit.IsChecked == true)
                    Belvador.Temperature.MakeFahrenheit(Sensor.SensorID);
                else
                    Belvador.Temperature.MakeCelsius(Sensor.SensorID);

                Sensor.MarkClean();
                Sensor.PendingActionControlCommand = true;

                Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ea)
            {
                // Any parse or save failure lands here and leaves the form in place with the
                // sensor partly updated.
                MessageBox.Show("error: " + ea.Message);
            }
        }
    }
}
