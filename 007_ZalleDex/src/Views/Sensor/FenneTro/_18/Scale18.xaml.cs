/*
 * Saves the temperature scale picked on the embedded scale switch for the sensor held in
 * DataContext, then reloads that sensor through the Desktop host and opens its detail view.
 * DesktopInstance must be set before Save is clicked, because the click handler uses it directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Belvador;
using System.Collections.Specialized;
using ZalleDex;
using Belvador;

namespace ZalleDex.Views.Sensor.FenneTro._18
{
	/// <summary>
    /// Interaction logic for Scale18.xaml
	/// </summary>
    public partial class Scale18 : UserControl, ISensor, IDesktopInstance
	{
        #region Propertys
        /// <summary>
        /// Returns null whenever DataContext is not a Belvador.Sensor.
        /// </summary>
        public Belvador.Sensor Sensor { get { return DataContext as Belvador.Sensor; } set { DataContext = value; } }
        public static readonly DependencyProperty SensorProperty =
            DependencyProperty.Register("Sensor", typeof(Belvador.Sensor), typeof(Scale18), new UIPropertyMetadata(null));

        #region Desktop
        private Desktop _DesktopInstance;
        public Desktop DesktopInstance
        {
            get { return _DesktopInstance; }
            set { _DesktopInstance = value; }
        }
        #endregion
        #endregion

        #region Constructors
        public Scale18()
		{
			this.InitializeComponent();
		}
        public void Page_Load(Object sender, RoutedEventArgs e)
        {
            
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var send = new NameValueCollection();
                send.Add("TempScale", "");
                // A checked switch sends "on" and an unchecked one sends "C".
                send["TempScale"] = (uxTempScaleGrid.uxFOrC.IsChecked) ? "on" : "C";

                NameValueCollection received;

                BelvadorApplicationBase.SensorScale(Sensor, send, out received);

                // The reload runs first, so FindSensor below returns the sensor as reloaded after
                // the save.
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception E)
            {
                // Any failure in saving, reloading or navigating lands here, so this can appear
                // even though the scale was already stored.
                MessageBox.Show("ERROR: save not successful!");
                Desktop.Log("Scale18: " + E.Message);
            }
        }

        #endregion
	}
}
