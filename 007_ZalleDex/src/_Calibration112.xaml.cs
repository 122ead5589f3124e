/*
 * Shows the first calibration setting of the Belvador.Sensor held in DataContext as a checkbox. On
 * load, CalVal1Chk is checked when Calibration1 is 1 or more and cleared when it is below 1. The
 * Sensor property wraps DataContext, which must hold a sensor before Page_Load runs.
 */
using EllaTix;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _Calibration112.xaml
    /// </summary>
    public partial class _Calibration112 : UserControl, ISensor
    {
        public _Calibration112()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register
          (
            "Sensor",
            typeof(Belvador.Sensor),
            typeof(_Calibration112),
            new UIPropertyMetadata(null)
          );

        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set
            {
                this.DataContext = value;
            }
        }

        private void Page_Load(Object sender, RoutedEventArgs e)
        {
            // For example, Calibration1 of 0 clears the box, while 1 or 5 checks it.
            if (Sensor.Calibration1 < 1)
                CalVal1Chk.IsChecked = false;
            else
                CalVal1Chk.IsChecked = true;
        }
    }
}
