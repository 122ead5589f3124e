/*
 * Edits the measurement mode, output mode and a numeric calibration value. On load it maps
 * Calibration2 and Calibration3 onto two combo boxes and Calibration4 into a text box, provided
 * Sensor.CanUpdate is true. Save maps the selected item texts back to codes 0 to 3, parses the
 * value, saves, reloads the host's copy and shows SensorDetails. Default restores defaults through
 * the same save-reload-navigate path. DesktopInstance and the DataContext sensor must be set
 * before either button is clicked.
 */
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._32
{
    /// <summary>
    /// Interaction logic for Calibrate32.xaml
    /// </summary>
    public partial class Calibrate32 : System.Windows.Controls.UserControl, ISensor, IDesktopInstance
    {
        public Calibrate32()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Host assigned by the caller; dereferenced by both handlers.
        /// </summary>
        Desktop BelvadorHost;
        public Desktop DesktopInstance { get { return BelvadorHost; } set { BelvadorHost = value; } }

        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        private void Page_Load(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.Sensor.CanUpdate)
            {
                // Only one of the two overlapping grids is visible.
                CanUpdate.Visibility = System.Windows.Visibility.Visible;
                CantUpdate.Visibility = System.Windows.Visibility.Hidden;

                // Codes 0 to 3 select the item with the same index in cmbo, so 2 selects "Volt DC
                // US(60 Hz Sample)"; any other code leaves the combo box as it is.
                if (Sensor.Calibration2 == 0)
                    cmbo.SelectedIndex = 0;
                else if (Sensor.Calibration2 == 1)
                    cmbo.SelectedIndex = 1;
                else if (Sensor.Calibration2 == 2)
                    cmbo.SelectedIndex = 2;
                else if (Sensor.Calibration2 == 3)
                    cmbo.SelectedIndex = 3;
                // Same mapping for the output mode: 1 selects "Digital high SP2", and codes
                // outside 0 to 3 leave cmbo1 as it is.
                if (Sensor.Calibration3 == 0)
                    cmbo1.SelectedIndex = 0;
                else if (Sensor.Calibration3 == 1)
                    cmbo1.SelectedIndex = 1;
                else if (Sensor.Calibration3 == 2)
                    cmbo1.SelectedIndex = 2;
                else if (Sensor.Calibration3 == 3)
                    cmbo1.SelectedIndex = 3;

                // Appending "" converts the long to text for the box.
                uxCalVal4.Text = Sensor.Calibration4 + "";
            }
            else
            {
                CanUpdate.Visibility = System.Windows.Visibility.Hidden;
                CantUpdate.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void uxDefault_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Defaults are saved before the reload, so the host copy and the details page reflect
            // them.
            Sensor.SetDefaults();
            Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
        }

        private void uxSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
			    // Matching is by displayed text, so these strings must equal the ComboBoxItem
			    // Content values in the XAML exactly; if a selection matches none of them,
			    // Calibration2 keeps its loaded value.
			    if (cmbo.SelectionBoxItem.Equals("Volt AC RMS"))
                    Sensor.Calibration2 = 0;
                else if (cmbo.SelectionBoxItem.Equals("Volt AC Peak to Peak"))
                    Sensor.Calibration2 = 1;
                else if (cmbo.SelectionBoxItem.Equals("Volt DC US(60 Hz Sample)"))
                    Sensor.Calibration2 = 2;
                else if (cmbo.SelectionBoxItem.Equals("Volt DC Europe(50 Hz Sample)"))
                    Sensor.Calibration2 = 3;

                // Same text-based mapping for the output mode: "Digital low SP2" stores 2.
                if (cmbo1.SelectionBoxItem.Equals("None"))
                    Sensor.Calibration3 = 0;
                else if (cmbo1.SelectionBoxItem.Equals("Digital high SP2"))
                    Sensor.Calibration3 = 1;
                else if (cmbo1.SelectionBoxItem.Equals("Digital low SP2"))
                    Sensor.Calibration3 = 2;
                else if (cmbo1.SelectionBoxItem.Equals("Amplifier SP9 Active Low"))
                    Sensor.Calibration3 = 3;

			    // The calibration value is parsed with ToLong from whatever was typed.
			    Sensor.Calibration4 = uxCalVal4.Text.ToLong();

			    // Save must come before UpdateSensorFromDatabase, or the reloaded copy would hold
			    // the old values.
			    Sensor.Save();
			    DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (System.Exception ex)
            {
                // On any failure the page stays open; the sensor's in-memory fields may already
                // hold the new values.
                System.Windows.MessageBox.Show("error: " + ex.Message);
            }
        }
    }
}
