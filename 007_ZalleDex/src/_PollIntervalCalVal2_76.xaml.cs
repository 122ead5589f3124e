/*
 * Fills a sensor's settings form from its calibration values: Calibration2 as a poll buffer in
 * minutes, Calibration3 as a Continuous RX or Poll switch, and Calibration4 as a three-way Off, On
 * or On after Poll choice.
 */
using Belvador;
using EllaTix;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace ZalleDex
{
    public partial class _PollIntervalCalVal2_76 : UserControl, ZalleDex.ISensor
    {
        public _PollIntervalCalVal2_76()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }

        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_PollIntervalCalVal2_76), new UIPropertyMetadata(null));

        public void Page_Load(object sender, RoutedEventArgs e)
        {
            // Calibration2 is held in seconds and shown in minutes with double division, so 900
            // shows "15" and 90 shows "1.5".
            uxAwareStateBuffer.Text = (Sensor.Calibration2 / 60D).ToString();  //Measured in minutes
            uxAwareStateBufferSlider.Minimum = .25;
            // The slider spans 0.25 to 60 minutes, that is 15 to 3600 seconds of Calibration2.
            uxAwareStateBufferSlider.Maximum = 60;


            CalVal3Chk.CheckedContent = "Continuous RX";
            CalVal3Chk.UncheckedContent = "Poll";
            // A true Calibration3 shows "Continuous RX"; false shows "Poll".
            CalVal3Chk.IsChecked = Sensor.Calibration3.ToBool();


            List<ComboboxPairs> list = new List<ComboboxPairs>();
            list.Add(new ComboboxPairs("Off", 0));
            list.Add(new ComboboxPairs("On", 1));
            list.Add(new ComboboxPairs("On after Poll", 2));

            CalVal4cmbx.DisplayMemberPath = "Display";
            CalVal4cmbx.SelectedValuePath = "Value";
            CalVal4cmbx.ItemsSource = list;
            // Calibration4 selects the list entry whose value matches: 0 Off, 1 On, 2 On after
            // Poll.
            CalVal4cmbx.SelectedValue = Sensor.Calibration4;
        }
    }
}
