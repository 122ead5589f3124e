/*
 * Holds a Sensor and a RendaDex for a calibration view. Its calibrate and load handlers have empty
 * bodies, so neither clicking nor loading changes the sensor or the display.
 */
using Belvador;
using System.Windows;
using System.Windows.Controls;
using EllaTix;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for Gas_COCalibration.xaml
    /// </summary>
    public partial class Gas_COCalibration : UserControl
    {
        private Sensor _Sensor = null;
        public Sensor Sensor
        {
            get { return _Sensor; }
            set { _Sensor = value; }
        }
        private RendaDex _APN = null;
        public RendaDex APN
        {
            get { return _APN; }
            set { _APN = value; }
        }
        public Gas_COCalibration()
        {
            InitializeComponent();
        }

        private void uxCalibrate_Click(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
