/*
 * Shows the fourth calibration value of the Belvador.Sensor held in DataContext in a text box. On
 * load, uxCalValtxtBox gets the number only when Calibration4 lies strictly between 0 and
 * uint.MaxValue; otherwise it is left empty. The Sensor property wraps DataContext, which must
 * hold a sensor before load.
 */
using EllaTix;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _Calibration412.xaml
    /// </summary>
    public partial class _Calibration412 : UserControl, ISensor
    {
        public _Calibration412()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register
          (
            "Sensor",
            typeof(Belvador.Sensor),
            typeof(_Calibration412),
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
            // For example, 75 shows "75", while 0 and uint.MaxValue both show an empty box.
            if (Sensor.Calibration4 < uint.MaxValue && Sensor.Calibration4 > 0)
                uxCalValtxtBox.Text = Sensor.Calibration4.ToString();
            else
                uxCalValtxtBox.Text = "";
        }
    }
}
