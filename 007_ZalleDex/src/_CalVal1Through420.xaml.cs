/*
 * Shows a sensor's calibration settings in a form. Page_Load works on the Belvador.Sensor held in
 * DataContext. It ticks the check box from Calibration1 and shows half of Calibration2 and all of
 * Calibration3 as text. It also sets the help tooltips and selects the mode combo item that
 * matches Calibration4.
 */
namespace ZalleDex
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using EllaTix;

    /// <summary>
    /// Interaction logic for _CalVal1Through420.xaml
    /// </summary>
    public partial class _CalVal1Through420 : UserControl, ISensor
    {
        /// <summary>
        /// Mode number to select in the combo box. Page_Load resets it to -1, meaning no match,
        /// before mapping Calibration4.
        /// </summary>
        private int comboVal = 0;
        public _CalVal1Through420()
        {
            this.InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            get
            {
                return DataContext as Belvador.Sensor;
            }
            set
            {
                DataContext = value;
            }
        }

        public static readonly DependencyProperty SensorProperty =
            DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(_CalVal1Through420), new UIPropertyMetadata(null));

        private void Page_Load(object sender, RoutedEventArgs e)
        {

            // Checked for any Calibration1 of 1 or more, such as 1 or 5. A value of 0 or a
            // negative value leaves the box unchecked.
            uxCalval1ChkBx.IsChecked = (Sensor.Calibration1 < 1) ? false : true;
            comboVal = -1;

            // Shown as half the stored value: for example, a stored 20 appears as 10.
            uxCalVal2txtbx.Text = (Sensor.Calibration2 / 2).ToString();
            uxCalVal3txtbx.Text = Sensor.Calibration3.ToString();

            uxinactivtyhelp.ToolTip = String.Format("Number of measurements to report if sensor sleep is allowed.");
            uxAccumulateHelp.ToolTip = String.Format("At every heartbeat it will take the number of measuresents per cyle then go to sleep if sleep is allowed. Otherwise, if sleep is not allowed the sensor will measure countiniously, reporting based on Measurement Time.");
            uxModeHelp.ToolTip = String.Format("Changes the mode of operation the sensor works on.");
            
            // Only the values 0 through 5 map to a mode, and each maps to the same number.
            if (Sensor.Calibration4 == 0)
            {
                comboVal = 0;
            }
            else if (Sensor.Calibration4 == 1)
            {
                comboVal = 1;
            }
            else if (Sensor.Calibration4 == 2)
            {
                comboVal = 2;
            }
            else if (Sensor.Calibration4 == 3)
            {
                comboVal = 3;
            }
            else if (Sensor.Calibration4 == 4)
            {
                comboVal = 4;
            }
            else if (Sensor.Calibration4 == 5)
            {
                comboVal = 5;
            }
            // Combo values are strings, so a Calibration4 of 3 selects "3". An unmatched value
            // such as 7 keeps comboVal at -1, and the selection is set to an empty string.
            cmbo.SelectedValue = (comboVal == -1) ? "" : comboVal.ToStringSafe();
            return;
        }

        private void uxCalVal2txtbx_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void Zero(object sender, RoutedEventArgs e)
        {

        }

        

    }
}
