/*
 * A user control for editing a sensor's settings, with the Sensor held as the DataContext. On load
 * it reloads the sensor by ID, sets the report-interval slider to whole steps from 1 to 720, and
 * locks the recovery, interval and active-time inputs when the sensor cannot be updated. Saving
 * copies those inputs into the sensor, saves it, refreshes the desktop's copy and then opens the
 * sensor's details view, so DesktopInstance must be set before Save is clicked.
 */
using Belvador;
using EllaTix;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ZalleDex.Views.Sensor.FenneTro._45
{
    /// <summary>
    /// Interaction logic for AdvancedEdit45.xaml
    /// </summary>
    public partial class AdvancedEdit45 : UserControl, ISensor, IDesktopInstance
    {
        public Desktop DesktopInstance { get; set; }

        public AdvancedEdit45()
        {
            InitializeComponent();
        }

        public Belvador.Sensor Sensor
        {
            // Returns null when the DataContext is not a Belvador.Sensor; setting it rebinds the
            // XAML to the new object.
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }

        private void Page_Load(object sender, RoutedEventArgs e)
        {

            //reload the sensor to get current values
            Sensor = Belvador.Sensor.Load(Sensor.SensorID);

            Belvador.Gateway gateway = Belvador.Gateway.LoadBySensorID(Sensor.SensorID);


            long lowThreshold;
            long highThreshold;
            BelvadorApplicationBase.DefaultThresholds(Sensor, out lowThreshold, out highThreshold);

            // The slider snaps to integer values from 1 to 720.
            uxReportIntervalGrid.uxReportIntervalSlider.Minimum = 1;
            uxReportIntervalGrid.uxReportIntervalSlider.Maximum = 720;
            uxReportIntervalGrid.uxReportIntervalSlider.IsSnapToTickEnabled = true;
            uxReportIntervalGrid.uxReportIntervalSlider.TickFrequency = 1;

            // Read-only sensors keep their values visible, but the inputs cannot change them.
            if (!Sensor.CanUpdate)
            {
                uxRecoveryGrid.uxLinkModeTransmission.IsReadOnly = true;
                uxRecoveryGrid.uxLinkModeTransmissionSlider.IsEnabled = false;

                uxReportIntervalGrid.uxReportInterval.IsReadOnly = true;
                uxReportIntervalGrid.uxReportIntervalSlider.IsEnabled = false;

                uxStartEndTimeGrid.uxEndTime.IsEnabled = false;
                uxStartEndTimeGrid.uxSensorOn.IsEnabled = false;
                uxStartEndTimeGrid.uxSensorTime.IsEnabled = false;
                uxStartEndTimeGrid.uxStartTime.IsEnabled = false;
            }
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Sensor.SensorName = this.uxSensorNameGrid.uxSensorName.Text;
                Sensor.ReportInterval = this.uxReportIntervalGrid.uxReportInterval.Text.ToDouble();
                // The active-state interval always mirrors the report interval just entered.
                Sensor.ActiveStateInterval = Sensor.ReportInterval;

                // diff is the local offset from UTC. At UTC+2 it is 2h, so a local start of 08:00
                // is passed on as 06:00.
                System.TimeSpan diff = System.DateTime.Now.Subtract(System.DateTime.UtcNow);
                Sensor.SetTimeOfDayActive(uxStartEndTimeGrid.uxStartTime.Time.Subtract(diff), uxStartEndTimeGrid.uxEndTime.Time.Subtract(diff));

                Sensor.Recovery = this.uxRecoveryGrid.uxLinkModeTransmission.Text.ToInt();
                Sensor.MaximumNetworkHops = 1;
                Sensor.MeasurementsPerTransmission = 1;

                // The sensor is saved before the desktop reloads it from the database, so the
                // details view built from FindSensor shows the saved values.
                Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                MessageBox.Show("Success");
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception exp)
            {
                // Any parse or save exception lands here, and fields assigned before the failure
                // stay changed on the in-memory Sensor.
                MessageBox.Show("ERROR: Edit Not successful!");
                Desktop.Log("AdvancedEdit45"+exp.Message);

            }
        }
    }
}
