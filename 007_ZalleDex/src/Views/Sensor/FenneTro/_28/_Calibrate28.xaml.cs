/*
 * Offers compass calibration toward north or east, or a reset to default calibration, and shows
 * those buttons only when the sensor can be updated. North and East share one click handler that
 * picks a calibration code from the clicked button's name and passes it to CalibrateSensor. Both
 * paths then refresh the desktop's copy of the sensor and open its details view.
 */
using EllaTix;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Specialized;

namespace ZalleDex.Views.Sensor.FenneTro._28
{
    /// <summary>
    /// Interaction logic for Calibrate28.xaml
    /// </summary>
    public partial class Calibrate28 : UserControl, ISensor, IDesktopInstance
    {
        private int calVal1;
        public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor",
                               typeof(Belvador.Sensor), typeof(Calibrate28),
                               new UIPropertyMetadata(null));

        public Desktop DesktopInstance { get; set; }

        public Calibrate28()
        {
            InitializeComponent();
        }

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

        void Page_Load(object sender, RoutedEventArgs e)
        {
            // Only swaps which of the two grids is visible, so DataContext must already hold a
            // sensor when Loaded fires.
            if(this.Sensor.CanUpdate)
            {
                CanUpdate.Visibility = Visibility.Visible;
                CantUpdate.Visibility = Visibility.Collapsed;
            }
            else
            {
                CanUpdate.Visibility = Visibility.Collapsed;
                CantUpdate.Visibility = Visibility.Visible;
            }
        }

        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            // Defaults are saved straight away; unlike the calibration handler, exceptions here
            // are not caught.
            this.Sensor.SetDefaultCalibration();
            this.Sensor.Save();
            DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                NameValueCollection post = new NameValueCollection();
                post.Add("ACC", ""); //Add user input---it is necessary that all keys in all dictionaries are included as a key in each
                // Any button whose name contains "north" in any letter case sends 4, and every
                // other button sends 3. A Source that is not a Button would throw here and be
                // reported by the catch below.
                if ((e.Source as Button).Name.ToLower().Contains("north"))
                    post["ACC"] = "4";
                else
                    post["ACC"] = "3";

                // This handler makes no Sensor.Save call of its own before refreshing the desktop.
                Belvador.BelvadorApplicationBase.CalibrateSensor(post, this.Sensor);
                DesktopInstance.UpdateSensorFromDatabase(this.Sensor.SensorID);
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(this.Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                MessageBox.Show("error: " + ex.Message);
            }
        }

        private void Zero(object sender, RoutedEventArgs e)
        {
            this.calVal1 = 0;
        }

        private void One(object sender, RoutedEventArgs e)
        {
            this.calVal1 = 1;
        }
    }
}
