using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Controls.Primitives;

using EllaTix;

namespace ZalleDex
{
    public partial class _Calval3SetsAccumulation73 : UserControl, ISensor
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_Calval3SetsAccumulation73), new UIPropertyMetadata(null));

        /// <summary>
        /// The sensor lives in DataContext, so this returns null whenever DataContext holds
        /// anything other than a Belvador.Sensor.
        /// </summary>
        public Belvador.Sensor Sensor { get { return DataContext as Belvador.Sensor; } set { DataContext = value; } }

        public _Calval3SetsAccumulation73()
        {
            InitializeComponent();
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            #region Cal3

            if (new Version(Sensor.FirmwareVersion) >= new Version("2.2.0.0"))
            {
                // Only a stored value of exactly 1 turns the toggle on; any other value shows it
                // off.
                if (Sensor.Calibration3 == 1)
                {
                    uxCalibration3ChkBox.IsChecked = true;
                }
                else
                {
                    uxCalibration3ChkBox.IsChecked = false;
                }
            }
            else
            {
                // Older firmware hides the toggle along with its label and help image, so no part
                // of that row is left on screen.
                uxCalibration3ChkBox.Visibility = System.Windows.Visibility.Collapsed;
                uxHelpimgaccumulate.Visibility = System.Windows.Visibility.Collapsed;
                uxlabelaccumulate.Visibility = System.Windows.Visibility.Collapsed;
            }

            #endregion

            #region Pulse Edge
            // Each item's Value is the stored Calibration1 code, so the selection maps straight to
            // it. A code outside 0–2, such as 5, falls back to 0, Positive Edge.
            List<ComboboxPairs> pulseEdgeStrings = new List<ComboboxPairs>();
            pulseEdgeStrings.Add(new ComboboxPairs("Positive Edge", 0));
            pulseEdgeStrings.Add(new ComboboxPairs("Negative Edge", 1));
            pulseEdgeStrings.Add(new ComboboxPairs("Both Edge", 2));
            uxPulseEdge.DisplayMemberPath = "Display";
            uxPulseEdge.SelectedValuePath = "Value";
            uxPulseEdge.ItemsSource = pulseEdgeStrings;

            //Sanity check
            uxPulseEdge.SelectedValue = ((Sensor.Calibration1 <= 2 && Sensor.Calibration1 >= 0) ? Sensor.Calibration1.ToInt() : 0);

            #endregion

            #region Filter
            // These codes run in reverse of the display order: 2 is No Filter and 0 is the 4 Hz
            // filter. A Calibration4 at or above int.MaxValue selects 2.
            List<ComboboxPairs> filtersStrings = new List<ComboboxPairs>();
            filtersStrings.Add(new ComboboxPairs("No Filter", 2));
            filtersStrings.Add(new ComboboxPairs("40 Hz Filter", 1));
            filtersStrings.Add(new ComboboxPairs("4 Hz Filter", 0));
            uxFilter.DisplayMemberPath = "Display";
            uxFilter.SelectedValuePath = "Value";
            uxFilter.ItemsSource = filtersStrings;

            //Sanity check
            uxFilter.SelectedValue = (Sensor.Calibration4 >= int.MaxValue ? 2 : Sensor.Calibration4.ToInt());

            #endregion

        }
    }
}
