/*
 * Fills a sensor settings panel with serial and radio options. For each of baud rate, data bits,
 * parity and stop bits, it turns a name/value dictionary into a combo box list and preselects the
 * entry that matches a value read from the sensor's Calibration1 field. Packet size is read from
 * Calibration3 and shown as text, and its slider is limited to whole values. Every value comes
 * from the Sensor held in DataContext, so that must be set before Page_Load runs.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for _CalVal1Through4_44.xaml
    /// </summary>
    public partial class _CalVal1Through4_44 : UserControl, ISensor
    {

        // This is the properties of a sensor used by WPF to bind values to columns
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_CalVal1Through4_44), new UIPropertyMetadata(null));
        /// <summary>
        /// The sensor is stored as the DataContext rather than in SensorProperty, so bindings under
        /// this control resolve against it. Reading this property gives null when the DataContext
        /// holds anything other than a Belvador.Sensor.
        /// </summary>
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

        public _CalVal1Through4_44()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Sensor must already be a Belvador.Sensor here; if it is null, the first read of
        /// Sensor.Calibration1 throws before any combo box is filled.
        /// </summary>
        public void Page_Load(object sender, RoutedEventArgs e)
        {
            List<ComboboxPairs> cbpBaud = new List<ComboboxPairs>();
            Dictionary<string, string> response = Belvador.GenericData.BaudRateValues();
            
            // Cal1 through Cal4 each pick a different value out of the same Calibration1 field,
            // and those values go to the baud, data bits, parity and stop bits boxes in that
            // order.
            int intCurrentValue = Belvador.GenericData.GetCalibrationByteValue(Sensor.Calibration1, Belvador.GenericData.SignificanceIndex.Cal1);

            foreach (KeyValuePair<string, string> item in response)
            {
                // The dictionary value is passed first and the key second; the box then shows the
                // Display property and matches its selection against the Values property.
                ComboboxPairs temp = new ComboboxPairs(item.Value, item.Key);
                cbpBaud.Add(temp);
            }
            cmbBaudRate.DisplayMemberPath = "Display";
            cmbBaudRate.SelectedValuePath = "Values";
            cmbBaudRate.ItemsSource = cbpBaud;
            // This is assigned after ItemsSource so that there are items to match against; when no
            // item's Values equals this number, the box is left with no selection.
            cmbBaudRate.SelectedValue = intCurrentValue;

            Dictionary<string, string> temp1 = Belvador.GenericData.DataBitValues();

            List<ComboboxPairs> cbpData = new List<ComboboxPairs>();
            int intCurrentValue1 = Belvador.GenericData.GetCalibrationByteValue(Sensor.Calibration1, Belvador.GenericData.SignificanceIndex.Cal2);

            foreach (KeyValuePair<string, string> item in temp1)
            {
                ComboboxPairs temp = new ComboboxPairs(item.Value, item.Key);
                cbpData.Add(temp);
            }
            cmbDataBits.DisplayMemberPath = "Display";
            cmbDataBits.SelectedValuePath = "Values";
            cmbDataBits.ItemsSource = cbpData;
            cmbDataBits.SelectedValue = intCurrentValue1;

            Dictionary<string, string> parityValues = Belvador.GenericData.PariityValues();
            List<ComboboxPairs> cbpParity = new List<ComboboxPairs>();
            int intCurrentValue2 = Belvador.GenericData.GetCalibrationByteValue(Sensor.Calibration1, Belvador.GenericData.SignificanceIndex.Cal3);

            foreach (KeyValuePair<string, string> item in parityValues)
            {
                ComboboxPairs temp = new ComboboxPairs(item.Value, item.Key);
                cbpParity.Add(temp);
            }
            cmbParity.DisplayMemberPath = "Display";
            cmbParity.SelectedValuePath = "Values";
            cmbParity.ItemsSource = cbpParity;
            cmbParity.SelectedValue = intCurrentValue2;


            Dictionary<string, string> event2 = Belvador.GenericData.StopBitsValues();
            List<ComboboxPairs> cbpEvent2 = new List<ComboboxPairs>();
            int intCurrentValue3 = Belvador.GenericData.GetCalibrationByteValue(Sensor.Calibration1, Belvador.GenericData.SignificanceIndex.Cal4);

            foreach (KeyValuePair<string, string> item in event2)
            {
                ComboboxPairs temp = new ComboboxPairs(item.Value, item.Key);
                cbpEvent2.Add(temp);
            }
            cmbStopBits.DisplayMemberPath = "Display";
            cmbStopBits.SelectedValuePath = "Values";
            cmbStopBits.ItemsSource = cbpEvent2;
            cmbStopBits.SelectedValue = intCurrentValue3;


            // Packet size is read from Calibration3 with index Cal1 and written into the text box
            // as a plain decimal number.
            txtPacketSize.Text = Belvador.GenericData.GetCalibrationByteValue(Sensor.Calibration3, Belvador.GenericData.SignificanceIndex.Cal1).ToString();
            uxPacketSizeSlide.Minimum = 8;
            uxPacketSizeSlide.Maximum = 24;
            // With snapping on and a tick every 1, the slider only stops on whole values from 8
            // through 24, which gives seventeen positions in all.
            uxPacketSizeSlide.IsSnapToTickEnabled = true;
            uxPacketSizeSlide.TickFrequency = 1;


            Dictionary<string, string> event3 = Belvador.GenericData.GroupValues();
            List<ComboboxPairs> cbpEvent3 = new List<ComboboxPairs>();
            int intCurrentValue4 = Belvador.GenericData.GetCalibrationByteValue(Sensor.Calibration3, Belvador.GenericData.SignificanceIndex.Cal2);

            foreach (KeyValuePair<string, string> item in event3)
            {
                ComboboxPairs temp = new ComboboxPairs(item.Value, item.Key);
                cbpEvent3.Add(temp);
            }

            uxBaudrateHelp.ToolTip = "Baudrate of serial interface.";
            uxDataBitsHelp.ToolTip = "Number of data bits.";
            uxParityHelp.ToolTip = "Sets pairty to odd or even bits or allows you to turn parity off.";
            uxStopBitsHelp.ToolTip = "Delay between powering the transducer on and taking the measurement.";
            uxPacketSizeHelp.ToolTip = "Number of bytes in a radio transmission packet.";
        }
    }
}
