/*
 * Fills the pulse settings panel from a sensor when it loads: the accumulate toggle, the pulse
 * edge choice and the stabilization delay. Only Page_Load does work. It reads Calibration1 to
 * Calibration3 into the controls and saves nothing back.
 */
namespace ZalleDex
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using EllaTix;

    public partial class _Calval3SetsAccumulation47 : UserControl, ISensor
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_Calval3SetsAccumulation47), new UIPropertyMetadata(null));

        public _Calval3SetsAccumulation47()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        void Page_Load(object sender, RoutedEventArgs e)
        {
            // The Version constructor throws if FirmwareVersion is null or has fewer than two
            // dotted parts, and nothing here catches it.
            Version fwVer = new Version(Sensor.FirmwareVersion);
            if (fwVer >= new Version("2.2.0.0"))
            {
                // Only a Calibration3 of exactly 1 turns the toggle on; every other value leaves
                // it off.
                if (Sensor.Calibration3 == 1) // Accumulation user control.
                {
                    uxCalibration3ChkBox.IsChecked = true;
                }
                else
                {
                    uxCalibration3ChkBox.IsChecked = false;
                }
                uxRow1.Height = new GridLength(25);
            }
            else
            {
                uxCalibration3ChkBox.Visibility = Visibility.Collapsed;
                uxHelpimgaccumulate.Visibility = Visibility.Collapsed;
                uxlabelaccumulate.Visibility = Visibility.Collapsed;
            }


            // The list order matches the stored codes (0 positive, 1 negative, 2 both), which lets
            // SelectedIndex be set directly from Calibration1.
            List<ComboboxPairs> ds = new List<ComboboxPairs>();
            ds.Add(new ComboboxPairs("Positive Edge", 0));
            ds.Add(new ComboboxPairs("Negative Edge", 1));
            ds.Add(new ComboboxPairs("Both Edge", 2));
            uxPulseEdge.DisplayMemberPath = "Display";
            uxPulseEdge.SelectedValuePath = "Value";
            uxPulseEdge.ItemsSource = ds;
            // An out-of-range Calibration1, such as 5 or -1, falls back to index 0, Positive Edge.
            uxPulseEdge.SelectedIndex = (Sensor.Calibration1 <= 2 && Sensor.Calibration1 >= 0) ? Sensor.Calibration1.ToInt() : 0;

            uxStabilizationDelaytxtbx.Text = Sensor.Calibration2.ToStringSafe();
        }        
    }
}
