/*
 * Shows a sensor's name next to a picture, and assigning Sensor stores it and rebuilds both at
 * once. The image path comes from the theme dictionary's PathForSensors format string, filled with
 * the sensor's BelvadorApplicationID and then made into a pack URI in the Express assembly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for SensorLabel.xaml
    /// </summary>
    public partial class SensorLabel : UserControl
    {
        private Belvador.Sensor _Sensor;
        public Belvador.Sensor Sensor
        {
            get { return _Sensor; }
            set { _Sensor = value; SetUI(); }
        }
        public SensorLabel()
        {
            InitializeComponent();
        }
        private void SetUI()
        {
            try
            {
                uxName.Text = Sensor.SensorName;

                // SensorTypeID not necessarily = belvador_app_id!!!
                string path = "pack://application:,,,/Express;component" + string.Format(Desktop.themeDict["PathForSensors"], Sensor.BelvadorApplicationID);
                BitmapImage source = new BitmapImage(new Uri(path, UriKind.Absolute));
                uxSensorImage.Source = source;

            }
            catch (Exception ex)
            {
                // A null sensor, a missing theme key or a bad path ends up here, which shows a
                // generic message and logs the exception text.
                MessageBox.Show("Error");
                Desktop.Log(ex.Message);
            }
        }
    }
}
