/*
 * Lets the user mark a sensor as active all day or only between a start and an end time. On load
 * the toggle is set from the sensor: equal start and end times mean all day, and otherwise the
 * time row is shown with both pickers shifted to local time. The toggle's Checked and Unchecked
 * handlers then hide or show that row.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _StartEndTime.xaml
    /// </summary>
    public partial class _StartEndTime : UserControl, ISensor
    {

        public _StartEndTime()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_StartEndTime), new UIPropertyMetadata(null));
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
            uxSensorOn.CheckedContent = "All Day";
            uxSensorOn.UncheckedContent = "Between";

            // This is skipped in the designer, so the sensor's times are read only at run time,
            // when Sensor must already be set.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                uxSensorOn.IsChecked = Sensor.ActiveStartTime == Sensor.ActiveEndTime;
                if (uxSensorOn.IsChecked == false)
                {
                    uxSensorTime.Visibility = Visibility.Visible;

                    // The offset is local time minus UTC; at UTC-5 it is -5 hours, so a stored
                    // 14:00 start shows as 09:00.
                    System.TimeSpan offset = System.DateTime.Now.Subtract(System.DateTime.UtcNow);
                    uxStartTime.Time = Sensor.ActiveStartTime.Add(offset);
                    uxEndTime.Time = Sensor.ActiveEndTime.Add(offset);
                }
            }
        }
        private void PickTime(object sender, RoutedEventArgs e)
        {
            uxSensorTime.Visibility = Visibility.Visible;
        }
        private void AllDay(object sender, RoutedEventArgs e)
        {
            uxSensorTime.Visibility = Visibility.Collapsed;

            // Both pickers get 12:00 AM, the same time, which matches the equal-times rule that
            // Page_Load reads as all day.
            uxStartTime.uxHour.Text = "12";
            uxStartTime.uxMinute.Text = "00";
            uxStartTime.uxAMPM.Text = "AM";

            uxEndTime.uxHour.Text = "12";
            uxEndTime.uxMinute.Text = "00";
            uxEndTime.uxAMPM.Text = "AM";
        }
    }
}
