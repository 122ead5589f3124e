/*
 * Edits the display label and transform value of a pulse-counter sensor. Page_Load fills both
 * boxes from FilteredPulseCounter by sensor ID. uxSave_Click sends the values through
 * BelvadorApplicationBase.SensorScale, then refreshes the desktop's copy of the sensor and opens
 * its details view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using System.Collections.Specialized;

namespace ZalleDex.Views.Sensor.FenneTro._73
{
    public partial class Scale73 : UserControl, ISensor, IDesktopInstance
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(Scale73), new UIPropertyMetadata(null));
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

        Desktop desk;
        public Desktop DesktopInstance { get => desk; set => desk = value; }

        public Scale73()
        {
            InitializeComponent();
        }

        public void Page_Load(object sender, RoutedEventArgs e)
        {
            // Sensor must already be in DataContext, or reading its ID fails.
            uxLabelTxt.Text = FilteredPulseCounter.GetLabel(Sensor.SensorID);
            uxTransformTxt.Text = FilteredPulseCounter.GetTransform(Sensor.SensorID).ToString();

        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                NameValueCollection ProfileSettings = new NameValueCollection();

                ProfileSettings.Add("label", "");
                ProfileSettings.Add("transformValue", "");

                ProfileSettings["label"] = uxLabelTxt.Text;

                double num;
                // Parsing uses the current culture. A number below 1 is stored as 1, so 0.5
                // becomes "1" while 2.5 stays "2.5"; text that is not a number throws, and the
                // catch below shows only the generic error.
                if (double.TryParse(uxTransformTxt.Text, out num))
                {
                    if (num >= 1)
                        ProfileSettings["transformValue"] = num.ToString();
                    else
                        ProfileSettings["transformValue"] = "1";
                }
                else
                    throw new Exception("Transform Value must be numeric and greater then or equal to 1.");


                NameValueCollection RetVals;
                BelvadorApplicationBase.SensorScale(Sensor, ProfileSettings, out RetVals);

				// Refreshes the desktop's copy of the sensor before the details view is built from
				// it.
				DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new ZalleDex.SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch(Exception ex)
            {
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit2: " + ex.Message);
            }

        }

    }
}
