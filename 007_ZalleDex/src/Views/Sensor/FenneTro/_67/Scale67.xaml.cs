/*
 * Lets the user pick the measurement unit for one sensor and store it. Page_Load fills the combo
 * box from the measurement scale list and preselects the sensor's current unit abbreviation.
 * uxSave_Click sends the chosen value to SensorScale, refreshes the desktop's sensor and opens
 * SensorDetails. The sensor lives in DataContext, and the host must set DesktopInstance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ZalleDex.Views.Sensor.FenneTro._67
{
    /// <summary>
    /// Interaction logic for Scale67.xaml
    /// </summary>
    public partial class Scale67 : UserControl, ISensor, IDesktopInstance
    {
        public Desktop DesktopInstance { get; set; }
        public Scale67()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sensor
        /// </summary>
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(Scale67), new UIPropertyMetadata(null));
        /// <summary>
        /// Stores the sensor as DataContext rather than in SensorProperty, and Page_Load needs it
        /// set in order to read SensorID.
        /// </summary>
        public Belvador.Sensor Sensor
        {
            get { return this.DataContext as Belvador.Sensor; }
            set { this.DataContext = value; }
        }

        public void Page_Load(object sender, RoutedEventArgs e)
        {
            Dictionary<string, string> mScale = new Dictionary<string, string>();
            mScale = Belvador.Ultrasonic.MeasurementScaleValue();
            List<ComboboxPairs> mSample = new List<ComboboxPairs>();

            foreach (KeyValuePair<string, string> pair in mScale)
            {
                mSample.Add(new ComboboxPairs(pair.Value, pair.Key));
            }

            // The current unit is looked up by sensor ID and abbreviated, and "yrd" is rewritten
            // to "yd" before it becomes the selected value. If no item's Values matches, the combo
            // box starts with nothing selected.
            string CurrentValue = Belvador.Ultrasonic.AbreviatedMesaurement(Belvador.Ultrasonic.GetUnits(this.Sensor.SensorID));
            if (CurrentValue == "yrd") CurrentValue = "yd";

            cmbMeasurementScale.DisplayMemberPath = "Display";
            cmbMeasurementScale.SelectedValuePath = "Values";
            cmbMeasurementScale.ItemsSource = mSample;
            cmbMeasurementScale.SelectedValue = CurrentValue;
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Collections.Specialized.NameValueCollection attributeName = new System.Collections.Specialized.NameValueCollection();

                //update the following dynamically
                attributeName.Add("MeasurementScale", "");

                // Throws if nothing is selected; the catch then shows the generic error and logs
                // the message.
                attributeName["MeasurementScale"] = cmbMeasurementScale.SelectedValue.ToString();

                System.Collections.Specialized.NameValueCollection messages;

                // The chosen scale is stored through SensorScale rather than Sensor.Save, and
                // messages is not examined. The desktop then reloads the sensor from the database.
                Belvador.BelvadorApplicationBase.SensorScale(this.Sensor, attributeName, out messages);

                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);

                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit2: " + ex.Message);
            }
        }

    }
}
