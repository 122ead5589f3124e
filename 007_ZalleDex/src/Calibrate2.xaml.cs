/*
 * Calibrates a temperature sensor against a reading the user types in, and can reset the sensor to
 * its defaults. Page_Load reloads the sensor and picks which panel to show. The save handler turns
 * the typed value into Calibration1, in tenths of a degree Celsius, and saves the sensor. Both
 * handlers then ask the desktop to reload the sensor from the database and switch the main content
 * to the sensor details. Sensor is the DataContext, so it must hold a sensor with its SensorID
 * before Loaded fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;

namespace ZalleDex
{
    public partial class Calibrate2 : ISensor, IDesktopInstance
    {
        public Calibrate2()
        {
            InitializeComponent();
        }


        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Sensor), typeof(Calibrate2), new UIPropertyMetadata(null));

        public Sensor Sensor
        {
            get => DataContext as Sensor;
            set => DataContext = value;
        }

        Desktop _DesktopInstance;
        public Desktop DesktopInstance { get => _DesktopInstance; set => _DesktopInstance = value; }

        public void Page_Load(object sender, RoutedEventArgs e)
        {
            // Replaces the bound sensor with a fresh copy loaded by ID, so later edits and saves
            // work on the stored state.
            var sensorID = Sensor.SensorID;
            Sensor = Sensor.Load(sensorID);

            // The input panel isNotDirty is shown only when the sensor can take an update;
            // otherwise the isDirty panel takes its place.
            if (Sensor != null && Sensor.CanUpdate)
            {
                isDirty.Visibility = Visibility.Collapsed;
                isNotDirty.Visibility = Visibility.Visible;
            }
            else
            {
                isDirty.Visibility = Visibility.Visible;
                isNotDirty.Visibility = Visibility.Collapsed;
            }

            uxIsFahrenheit.CheckedContent = "Fahrenheit";
            uxIsFahrenheit.UncheckedContent = "Celsius";
            uxIsFahrenheit.IsChecked = Temperature.IsFahrenheit(sensorID);
        }


        /// <summary>
        /// Celscius and Fahrenheit are wired to the toggle's Unchecked and Checked events and set
        /// IsChecked to the state that raised them.
        /// </summary>
        void Celscius(object sender, RoutedEventArgs e)
        {
            uxIsFahrenheit.IsChecked = false;
        }

        void Fahrenheit(object sender, RoutedEventArgs e)
        {
            uxIsFahrenheit.IsChecked = true;
        }

        /// <summary>
        /// Defaults are saved before the desktop refresh, so the details screen shows the reset
        /// values.
        /// </summary>
        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            Sensor.SetDefaults();
            Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
        }

        void uxSave_Calibrate(object sender, RoutedEventArgs e)
        {
            try
            {        
                // Non-Wi-Fi sensors store the actual reading itself, in tenths of a degree
                // Celsius. For example, 77 °F gives (77 - 32) × 5/9 = 25, and times 10 gives 250.
                if (!Sensor.IsWiFiSensor)
                {
                    if (uxIsFahrenheit.IsChecked)
                    {
                        Sensor.Calibration1 = ((uxActualDegree.Text.ToDouble() - 32) * 0.5555555555555556 * 10).ToLong();
                    }
                    else
                    {
                        Sensor.Calibration1 = (uxActualDegree.Text.ToDouble() * 10).ToLong();
                    }

                    Sensor.ProfileConfigDirty = false;
                    Sensor.ProfileConfig2Dirty = false;
                    Sensor.PendingActionControlCommand = true;
                }
                else
                {
                    // Wi-Fi sensors get an offset instead: the gap between the actual reading and
                    // the last reported value, in tenths, is added to the current calibration. For
                    // example, a last reading of 24.0, an actual reading of 25.0 and an old
                    // calibration of 5 give 10 + 5 = 15.
                    Double lastReading = Sensor.LastDataMessage.Data.ToDouble();
                    Double actualReading = 0;
                    if (uxIsFahrenheit.IsChecked)
                    {
                        actualReading = (uxActualDegree.Text.ToDouble() - 32) * 0.5555555555555556;
                    }
                    else
                    {
                        actualReading = uxActualDegree.Text.ToDouble();
                    }
                    Sensor.Calibration1 = ((actualReading - lastReading) * 10).ToLong() + Sensor.Calibration1;
                }

                Sensor.Save();

                // After a save the input panel stays hidden until the page loads again.
                isDirty.Visibility = Visibility.Visible;
                isNotDirty.Visibility = Visibility.Collapsed;

                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // An error raised after Save leaves the new calibration stored even though this
                // message appears.
                MessageBox.Show("error: " + ex.Message);
            }
        }
    }

}
