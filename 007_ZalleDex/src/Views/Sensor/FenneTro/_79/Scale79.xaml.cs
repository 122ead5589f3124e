/*
 * Code-behind for a user control that sets a pressure sensor's measurement scale and transducer
 * maximum. On load, users with update rights get a combo box of scale options and the saved
 * maximum, and other users get only the read-only panel. Saving sends both values to SensorScale
 * as a name/value store. It then reloads the sensor into the desktop and returns to the sensor
 * details view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Specialized;


namespace ZalleDex.Views.Sensor.FenneTro._79
{
    /// <summary>
    /// Interaction logic for Scale79.xaml
    /// </summary>
    public partial class Scale79 : UserControl, ISensor, IDesktopInstance
    {
        private Desktop _desktop = null;
        /// <summary>
        /// Host desktop, which uxSave_Click uses to refresh the sensor and navigate, so it has to
        /// be set before saving.
        /// </summary>
        public Desktop DesktopInstance { get => _desktop; set => _desktop = value; }
        public Scale79()
        {
            InitializeComponent();
        }
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(Scale79), new UIPropertyMetadata(null));
        public Belvador.Sensor Sensor
        {
            get
            {
                return (this.DataContext as Belvador.Sensor);
            }

            set
            {
                this.DataContext = value; ;
            }
        }

        public void Page_Load(object sender, RoutedEventArgs e)
        {
            if (Sensor.CanUpdate)
            {

                CantUpDate.Visibility = Visibility.Collapsed;
                // Scale options come from PressureNPSI, while the saved label and value below come
                // from Pressure50PSI; each dictionary entry becomes one combo box pair.
                var Proplist = Belvador.PressureNPSI.MeasurementScaleValue();
                List<ComboboxPairs> propValues = new List<ComboboxPairs>();
                var savedscaledvalue = Belvador.Pressure50PSI.GetLabel(Sensor.SensorID);
                var savedprofilevalue = Belvador.Pressure50PSI.GetSavedValue(Sensor.SensorID);
                uxMeasurementScaleHelp.ToolTip = "Scale the maximum capicity of the transducer and it's measurement.<br/> This value will be based on the value of the transducer that is being used.";
                foreach (var dict in Proplist)
                {
                    propValues.Add(new ComboboxPairs(dict.Value, dict.Key));
                }
                uxTransducerMaxtxt.Text = savedprofilevalue.ToString();
                cmbMeasurementScale.DisplayMemberPath = "Display";
                cmbMeasurementScale.SelectedValuePath = "Values";
                // Selecting by the saved label matches it against each pair's Values member,
                // through SelectedValuePath.
                cmbMeasurementScale.ItemsSource = propValues;
                cmbMeasurementScale.SelectedValue = savedscaledvalue;
            }
            else
            {
                CanUpDate.Visibility = Visibility.Collapsed;
                CantUpDate.Visibility = Visibility.Visible;
            }

        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NameValueCollection Store = new NameValueCollection();
                // Keys are added empty and then overwritten by the indexer, which replaces the
                // value of an existing key instead of appending another.
                Store.Add("MaxCapcity", "");
                Store.Add("label", "");
                // With no scale selected, SelectedValue is null and this line throws, which ends
                // in the catch below with the error message.
                Store["label"] = cmbMeasurementScale.SelectedValue.ToString();
                Store["MaxCapcity"] = uxTransducerMaxtxt.Text.ToString();
                NameValueCollection errors;
                Belvador.BelvadorApplicationBase.SensorScale(Sensor, Store, out errors);
                // Refreshes the desktop's copy of the sensor from the database before navigating,
                // so SensorDetails is built from the saved state.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("Scale79: " + ex.Message);
            }
           
           
        }
    }
}
