/*
 * Lets the user calibrate a sensor that is bound to this control through DataContext. On load, it
 * shows one of two panels depending on whether the sensor can update. Save stores the entered
 * reading as Calibration1 and flags a control command as pending. Default resets the sensor's
 * settings instead. Both buttons then save, reload the sensor from the database and replace the
 * main content with its details view. DesktopInstance must be assigned before either button is
 * clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Belvador;
using EllaTix;
using ZalleDex.Views.Sensor;

namespace ZalleDex.Views.Sensor.FenneTro._55
{
    /// <summary>
    /// Interaction logic for Calibrate55.xaml
    /// </summary>
    public partial class Calibrate55 : UserControl, ISensor, IDesktopInstance
    {

        Desktop _DesktopInstance;
        public Desktop DesktopInstance
        {
            get { return _DesktopInstance; }
            set { _DesktopInstance = value; }
        }
        #region Constructor
        public Calibrate55()
        {
            InitializeComponent();
        }
        #endregion

        #region Events

        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (Sensor.CanUpdate)
            {
                // The CanUpDate and CantUpDate panels are always toggled together, so exactly one
                // of them is visible.
                CanUpDate.Visibility = System.Windows.Visibility.Visible;
                CantUpDate.Visibility = System.Windows.Visibility.Collapsed;
                uxLastDataRecived.Text = Sensor.LastDataMessage != null ? Sensor.LastDataMessage.AppBase.NotificationString : "";
            }
            else
            {
                CanUpDate.Visibility = System.Windows.Visibility.Collapsed;
                CantUpDate.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void uxDefault_Click(object sender, RoutedEventArgs e)
        {
            Sensor.SetDefaults();
            Sensor.Save();
            // The sensor is reloaded and looked up again, so the details view shows the stored
            // copy rather than this bound object.
            DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
            DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
        }
        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The entry is scaled by ten before ToLong, so entering 2.5 stores 25.
                Sensor.Calibration1 = (uxActual.Text.ToDouble()*10).ToLong();
                Sensor.ProfileConfigDirty = false;
                Sensor.ProfileConfig2Dirty = false;
                Sensor.PendingActionControlCommand = true;
                Sensor.Save();
                DesktopInstance.UpdateSensorFromDatabase(Sensor.SensorID);
                DesktopInstance.SetMainContent(new SensorDetails(DesktopInstance.FindSensor(Sensor.SensorID)));
            }
            catch (Exception ex)
            {
                // Any failure in parsing, saving or navigating is shown as a message, and this
                // view stays open.
                MessageBox.Show("error: " + ex.Message);
            }
           
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Sensor object that contains base sensor data
        /// </summary>
        public Belvador.Sensor Sensor
        {
            // The getter yields null when DataContext holds anything other than a Sensor.
            get { return DataContext as Belvador.Sensor; }
            set { DataContext = value; }
        }
        #endregion
    }
}
