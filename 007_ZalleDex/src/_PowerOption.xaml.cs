/*
 * Fills the advanced power-option panel from the sensor bound in DataContext, or hides the panel
 * when the AdvancedShowPowerOptions setting is not exactly "True".
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Belvador;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _PowerOption.xaml
    /// </summary>
    public partial class _PowerOption : UserControl, ISensor
    {
        public static readonly DependencyProperty SensorProperty =
            DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_PowerOption), new UIPropertyMetadata(null));

        public _PowerOption()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (ConfigData.FindValue("AdvancedShowPowerOptions") == "True")
            {
                uxDelaySlider.Minimum = 0;
                uxDelaySlider.Maximum = 30;
                uxDelaySlider.TickFrequency = 1;
                uxDelaySlider.IsSnapToTickEnabled = true;

                List<ComboboxPairs> listPair = new List<ComboboxPairs>();
                // Sensor type 4 is offered three choices; every other type also gets a fourth
                // choice, with value 3.
                if (Sensor.SensorTypeID == 4)
                {
                    listPair.Add(new ComboboxPairs("None", 0));
                    listPair.Add(new ComboboxPairs("Digital High", 1));
                    listPair.Add(new ComboboxPairs("Digital Low", 2));
                }
                else
                {
                    listPair.Add(new ComboboxPairs("None", 0));
                    listPair.Add(new ComboboxPairs("Digital High", 1));
                    listPair.Add(new ComboboxPairs("Digital Low", 2));
                    listPair.Add(new ComboboxPairs("Amplifier SP9 Active Low", 3));
                }

                uxPowerOptions.DisplayMemberPath = "Display";
                uxPowerOptions.SelectedValuePath = "Value";
                uxPowerOptions.ItemsSource = listPair;
                // The index doubles as the option value because values are listed in order from 0.
                // An unset Calibration3 (long.MinValue) gives -1, meaning no selection, and a
                // stored 3 on a type-4 sensor has no matching item.
                uxPowerOptions.SelectedIndex = (Sensor.Calibration3 == long.MinValue ? -1 : (int)Sensor.Calibration3);

                // Calibration4 is divided by 1000 with integer division, so 5500 shows as 5; an
                // unset value shows 0.
                uxDelay.Text = (Sensor.Calibration4 == long.MinValue ? "0" : (Sensor.Calibration4 / 1000).ToString());
            }
            else
            {
                uxAdvancedPowerOptions.Visibility = Visibility.Collapsed;
            }
        }
    }
}
