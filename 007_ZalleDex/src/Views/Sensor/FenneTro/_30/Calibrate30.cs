/*
 * Lets the user calibrate a sensor by entering its altitude. On load, Sensor.CanUpdate decides
 * whether the edit panel or the "cannot be calibrated" panel is shown. Save converts the altitude
 * to a pressure and stores it through HumidityGPP, saves the sensor, reloads the host's copy from
 * the database and returns to SensorDetails. Default restores the sensor defaults and takes the
 * same save-reload-navigate path. Both handlers need DesktopInstance to be assigned and the sensor
 * to be the DataContext before they run.
 */
using Belvador;
using EllaTix;

namespace ZalleDex.Views.Sensor.FenneTro._30
{
    /// <summary>
    /// Interaction logic for Calibrate30.xaml
    /// </summary>
    public partial class Calibrate30 : System.Windows.Controls.UserControl, ISensor, IDesktopInstance
    {
        public Calibrate30()
        {
            InitializeComponent();

        }
        /// <summary>
        /// Host assigned by the caller; both button handlers dereference it, so it must be set
        /// before either is clicked.
        /// </summary>
        Desktop BelvadorHost;
        public Desktop DesktopInstance { get { return BelvadorHost; } set { BelvadorHost = value; } }

        /// <summary>
        /// The sensor is kept as the DataContext so XAML bindings see the same object; the getter
        /// yields null if DataContext holds any other type.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        private void Page_Load(object sender, System.Windows.RoutedEventArgs e)
        {
            // The two grids overlap, so exactly one of them is made visible.
            if (this.Sensor.CanUpdate)
            {
                CanUpDate.Visibility = System.Windows.Visibility.Visible;
                CantUpDate.Visibility = System.Windows.Visibility.Hidden;

                // The altitude is read only when the sensor is editable; appending "" turns the
                // result into text.
                uxAltitude.Text = Belvador.HumidityGPP.GetAltitude(Sensor.SensorID) + "";
            }
            else
            {
                CanUpDate.Visibility = System.Windows.Visibility.Hidden;
                CantUpDate.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void uxDefault_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // This path leaves the pressure untouched and resets only the sensor's own settings.
            Sensor.SetDefaults();
            Sensor.Save();
            // Saving first means the reloaded host copy already holds the new values;
            // SensorDetails is built from FindSensor, not from this control's object.
            DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
        }

        private void uxSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The altitude text is parsed with ToInt and passed through CalcPressure, and only
                // the pressure is stored; the pressure is written before Sensor.Save.
                Belvador.HumidityGPP.SetPressure(Sensor.SensorID, Belvador.HumidityGPP.CalcPressure(uxAltitude.Text.ToInt()));
                Belvador.SensorAttribute.ResetAttributeList(Sensor.SensorID);
                Sensor.Save();
			
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (System.Exception ex)
            {
                // Any failure keeps this page open with the message; steps already completed, such
                // as SetPressure, are not undone.
                System.Windows.MessageBox.Show("error: " + ex.Message);
            }
        }
    }
}
