/*
 * Takes the 4 mA value, 20 mA value and unit label from the embedded _LowHighLabel grid, checks
 * that none is empty, and passes them by key to SensorScale for the current sensor. On success it
 * reloads that sensor from the database, shows a confirmation and swaps the main content to a
 * SensorDetails view built from the reloaded sensor. The sensor lives in DataContext, and
 * DesktopInstance must be set before Save is clicked.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Markup;

namespace ZalleDex.Views.Sensor.FenneTro._22
{
    /// <summary>
    /// Interaction logic for Scale22.xaml
    /// </summary>
    public partial class Scale22 : UserControl, ISensor, IDesktopInstance
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(Scale22), new UIPropertyMetadata(null));

        public Desktop DesktopInstance
        {
            get { return _DesktopInstance; }
            set { _DesktopInstance = value; }
        }
        private Desktop _DesktopInstance;

        public Scale22() 
        {
            InitializeComponent();
        }
        /// <summary>
        /// Backed by DataContext, so this returns null whenever DataContext is unset or is not a
        /// Belvador.Sensor.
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
        public void Page_Load(object sender, RoutedEventArgs e)
        {
            
         }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All three keys are seeded first so each exists before the checks below overwrite
                // its value.
                NameValueCollection nvc = new NameValueCollection();

                nvc.Add("highValue", "");
                nvc.Add("lowValue", "");
                nvc.Add("label", ""); 

                if (!String.IsNullOrEmpty(uxLowHighLabelGrid.uxLowValue.Text))
                {
                    nvc["lowValue"] = uxLowHighLabelGrid.uxLowValue.Text;
                }
                else
                {
                    throw new Exception("4 mA Value must be numeric.");
                }

                if (!String.IsNullOrEmpty(uxLowHighLabelGrid.uxHighValue.Text))
                {
                    nvc["highValue"] = uxLowHighLabelGrid.uxHighValue.Text;
                }
                else
                {
                    throw new Exception("20 mA Value must be numeric.");
                }

                if (!String.IsNullOrEmpty(uxLowHighLabelGrid.uxLabel.Text))
                {
                    nvc["label"] = uxLowHighLabelGrid.uxLabel.Text;
                }
                else
                {
                    throw new Exception("the label value must contain at least one alphanumeric character.");
                }



                NameValueCollection outString;
                Belvador.BelvadorApplicationBase.SensorScale(Sensor, nvc, out outString);

                // The reload must come before FindSensor so the details view shows the saved
                // scale.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);

                MessageBox.Show("Success");

                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Case-insensitive match against the messages thrown above, for example "4 mA
                // Value must be numeric." lowers to contain "4 ma value". Any other failure gets
                // the generic text, and every failure is logged.
                if (ex.Message.ToLower().Contains("4 ma value") || ex.Message.ToLower().Contains("20 ma value") || ex.Message.ToLower().Contains("the label value"))
                    MessageBox.Show("ERROR: " + ex.Message);
                else MessageBox.Show("ERROR: save not successful!");

                Desktop.Log("Scale22: " + ex.Message);
            }
        }


    }
}
