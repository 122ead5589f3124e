/*
 * Shows one sensor's details: on load it reloads the sensor by ID, fills the alert list and shows
 * the last reading's battery, signal and value. It also picks edit, calibrate and control panels
 * by building a type name from the sensor's application ID and finding a matching class by
 * reflection. Incoming data messages go to the history view; the status widgets and calibration
 * panel get them only when they belong to this sensor. Export writes the history to a CSV file on
 * a background worker, and removal hands control back to the desktop.
 */
using Belvador;
using ZalleDex.Views.Sensor;
using EllaTix;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalleDex
{
    /// <summary>
    /// Interaction logic for SensorDetails.xaml
    /// </summary>
    public partial class SensorDetails : UserControl, IMainNavigation
    {
        public Desktop DesktopInstance { get; set; }

        private System.Collections.ObjectModel.ObservableCollection<Belvador.Notification> _notificationList = new System.Collections.ObjectModel.ObservableCollection<Belvador.Notification>();
        public System.Collections.ObjectModel.ObservableCollection<Belvador.Notification> NotificationList
        {
            get
            {
                return _notificationList;
            }
        }

        /// <summary>
        /// Clearing and refilling is queued on the UI thread through the dispatcher, so the bound
        /// collection changes after this method returns and callers on any thread can use it.
        /// </summary>
        private void LoadNotificationList(List<Belvador.Notification> notifications)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                _notificationList.Clear();

                foreach (Belvador.Notification n in notifications)
                {
                    _notificationList.Add(n);
                }
            }));
        }

        /// <summary>
        /// The setter also makes the sensor the DataContext, so the XAML bindings switch to
        /// whichever object was assigned last.
        /// </summary>
        private Belvador.Sensor _sensor;
        public Belvador.Sensor Sensor
        {
            get { return _sensor; }
            private set
            {
                _sensor = value;
                this.DataContext = _sensor;
            }
        }

        public SensorDetails()
        {
            InitializeComponent();
        }

        public SensorDetails(Belvador.Sensor sensor)
        {
            InitializeComponent();
            Sensor = sensor;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Replaces the passed-in sensor with a fresh copy loaded by its ID; this needs Sensor
            // to have been set through the one-argument constructor before the page loads.
            Sensor = Belvador.Sensor.Load(Sensor.SensorID);

            // Database loads and the reflection lookups run only at runtime, not in the XAML
            // designer.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                this.LoadNotifications();

                uxAppLabel.Sensor = Sensor;
                Belvador.DataMessage message = Belvador.DataMessage.LoadLastBySensor(Sensor.SensorID);
                SetCurrentStatus(message);

                // A program level above 1 selects the advanced edit panel and its fallback.
                bool isPremium = (Desktop.ProgramLevel().ToInt() > 1); 

                // The format puts the prefix first: application ID 2 gives "AdvancedEdit2" at a
                // premium level and "SimpleEdit2" otherwise.
                svSensorEdits.Content = setSensorEdit(string.Format("{1}Edit{0}", Sensor.BelvadorApplicationID, isPremium ? "Advanced" : "Simple"), isPremium);
                uxCalibrate.Content = setCalibration(string.Format("Calibrate{0}", Sensor.BelvadorApplicationID));
                svSensorControl.Content = setControl(string.Format("Control{0}", Sensor.BelvadorApplicationID));
            }
        }

        public void LoadNotifications()
        {
            LoadNotificationList(Belvador.Notification.LoadBySensorID(Sensor.SensorID));
            uxNotificationList.DataContext = NotificationList;
        }

        /// <summary>
        /// Scans every loaded assembly for the first type whose simple name equals className and
        /// falls back to AdvancedEdit or SimpleEdit when none matches. It then hands the sensor and
        /// desktop to the control when it implements the matching interfaces. Unlike the other two
        /// lookups, errors from the scan or construction reach the caller.
        /// </summary>
        public UserControl setSensorEdit(string className, bool isPremium)
        {
            var controlType = (
                from assembly in AppDomain.CurrentDomain.GetAssemblies()
                from type in assembly.GetTypes()
                where type.Name == className
                select new { assembly, type }).Select(e => e.type).FirstOrDefault();

            if (controlType == null)
                controlType = (isPremium) ? typeof(AdvancedEdit) : typeof(SimpleEdit);

            var uc = Activator.CreateInstance(controlType) as UserControl;

            if (uc is ISensor)
                (uc as ISensor).Sensor = this.Sensor;

            if (uc is IDesktopInstance)
                (uc as IDesktopInstance).DesktopInstance = this.DesktopInstance;

            return uc;
        }

        /// <summary>
        /// Uses the same name lookup with no fallback. When a type matches, it shows the calibrate
        /// tab and returns the control with the sensor and desktop set. It returns null when
        /// nothing matches or any step throws, including a matched type that is not an ISensor.
        /// </summary>
        public UserControl setCalibration(string className)
        {
            try
            {
                var controlType = (
                    from assembly in AppDomain.CurrentDomain.GetAssemblies()
                    from type in assembly.GetTypes()
                    where type.Name == className
                    select new { assembly, type }).Select(e => e.type).FirstOrDefault();

                if (controlType != null)
                {
                    tabCalibrate.Visibility = Visibility.Visible;

                    var uc = Activator.CreateInstance(controlType) as UserControl;
                    (uc as ISensor).Sensor = this.Sensor;

                    if (uc is IDesktopInstance)
                        (uc as IDesktopInstance).DesktopInstance = this.DesktopInstance;

                    return uc;
                }

                return null;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Works like setCalibration, but a match reveals the tab control instead of the calibrate
        /// tab. Null comes back when nothing matches or a step throws.
        /// </summary>
        public UserControl setControl(string className)
        {
            try
            {
                var controlType = (
                  from assembly in AppDomain.CurrentDomain.GetAssemblies()
                  from type in assembly.GetTypes()
                  where type.Name == className 
                  select new { assembly, type }).Select(e => e.type).FirstOrDefault();

                if (controlType != null)
                {
                    uxTabControl.Visibility = Visibility.Visible;

                    var uc = Activator.CreateInstance(controlType) as UserControl;
                    (uc as ISensor).Sensor = this.Sensor;

                    if (uc is IDesktopInstance)
                        (uc as IDesktopInstance).DesktopInstance = this.DesktopInstance;

                    return uc;
                }

                return null;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A null message, as for a sensor with no readings yet, leaves the widgets as they were.
        /// The current-reading widget gets its sensor from the desktop's lookup, not from this
        /// page's Sensor.
        /// </summary>
        private void SetCurrentStatus(Belvador.DataMessage dataMessage)
        {
            if (dataMessage != null)
            {
                uxBatteryLevel.DataMessage = dataMessage;
                uxSignalStrength.DataMessage = dataMessage;
                uxCurrentReading.DataMessage = dataMessage;

                uxCurrentReading.Sensor = DesktopInstance.FindSensor(dataMessage.SensorID);
            }
        }

        /// <summary>
        /// The history view receives every message on the caller's thread, whatever sensor sent it.
        /// The status update is queued on the UI thread and filtered to this page's sensor.
        /// </summary>
        public void DataMessageRecieved(object sender, DataMessageDBEventArgs e)
        {
            uxViewHistory.NewDataMessage(e.Message);

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (e.Message.SensorID == Sensor.SensorID)
                {
                    SetCurrentStatus(e.Message);
                    // The calibration panel gets live readings only when it implements
                    // IUpdateOnDataMessage.
                    if (this.tabCalibrate.Content != null && this.tabCalibrate.Content is IUpdateOnDataMessage)
                        (this.tabCalibrate.Content as IUpdateOnDataMessage).NewDataMessage(e.Message);
                }
            }));
        }

        private void NotificationEdit_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The clicked image sits in a list row, so its DataContext is that row's notification.
            Belvador.Notification notification = (e.Source as Image).DataContext as Belvador.Notification;

            NotificationWindow w = new NotificationWindow();
            // The window gets this page as DetailInstance so the editor can reach back to it.
            w.DetailInstance = this;
            w.SetUserControl(new AssignNotification() { Sensor = this.Sensor, Notification = notification });
            w.ShowDialog();
        }

        private void NotificationDelete_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Belvador.Notification notification = (e.Source as Image).DataContext as Belvador.Notification;
            MessageBoxResult dr = MessageBox.Show("Are you sure you want to delete this Alert?", "Delete", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
            if (dr == MessageBoxResult.OK)
            {
                // Every sensor linked to the alert is detached before the alert itself is deleted.
                foreach (Belvador.Sensor s in Belvador.SensorNotification.LoadByNotificationID(notification.NotificationID))
                    notification.RemoveSensor(s);

                notification.Delete();

                // Removing it from the bound collection updates the list without reloading from
                // the database.
                NotificationList.Remove(notification);

            }



        }

        private void NotificationAdd_Click(object sender, RoutedEventArgs e)
        {

            NotificationWindow w = new NotificationWindow();
            w.DetailInstance = this;
            w.SetUserControl(new AssignNotification() { Sensor = this.Sensor });
            w.ShowDialog();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Disposes the chart and clears its host when the page leaves the visual tree.
            uxChart.Dispose();
            uxChartContent.Content = null;
        }

        private void Export_Click(object sender, RoutedEventArgs eClick)
        {
            Export(false);
        }

        private void ExportAll_Click(object sender, RoutedEventArgs e)
        {
            Export(true);
        }

        /// <summary>
        /// Nothing happens if the save dialog is cancelled. On OK, the file is written on a
        /// background worker. The busy indicator is shown right after the worker starts and hidden
        /// in the completion handler, which also reports and logs any error thrown while writing.
        /// </summary>
        private void Export(bool all)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.FileName = "SensorHistory";
            dialog.DefaultExt = ".csv";
            dialog.Filter = "CSV files (.csv)|*.csv|All files (*.*)|*.*";

            Nullable<bool> result = dialog.ShowDialog();

            if (result == true)
            {
                string filename = dialog.FileName;


                BackgroundWorker w = new BackgroundWorker();
                w.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs e)
                {

                    this.uxExportWorking.Visibility = Visibility.Hidden; ;
                    if (e.Error != null)
                    {
                        MessageBox.Show("Error exporting sensor history.");
                        Desktop.Log(e.Error.Message);
                    }
                };
                w.DoWork += delegate(object s, DoWorkEventArgs e)
                {
                    Belvador.Sensor sensor = (Belvador.Sensor)e.Argument;

                    // Any existing file at the chosen path is deleted before a new one is created.
                    if (File.Exists(filename))
                        File.Delete(filename);

                    using (StreamWriter sw = File.CreateText(filename))
                    {
                        // The range runs from this fixed start date up to DateTime.MaxValue, so
                        // every reading after that start is included.
                        DateTime start = new DateTime(2010, 1, 1);
                        DateTime end = DateTime.MaxValue;

                        string str = string.Empty;

                        // Every column is switched on, so the CSV carries all the listed fields.
                        Dictionary<string, string> options = new Dictionary<string, string>();

                        options.Add("MessageID", "true");
                        options.Add("SensorID", "true");
                        options.Add("Sensor_Name", "true");
                        options.Add("Date", "true");
                        options.Add("Value", "true");
                        options.Add("Formatted_Value", "true");
                        options.Add("Battery", "true");
                        options.Add("Raw_Data", "true");
                        options.Add("Sensor_State", "true");
                        options.Add("GatewayID", "true");
                        options.Add("Alert_Sent", "true");
                        options.Add("Signal_Strength", "true");
                        options.Add("Voltage", "true");
                        options.Add("Special", "true");

                        // The "all" export covers the sensor's whole network by CSNetID. The other
                        // branch exports only this sensor, and both pass the same limit and local
                        // time zone.
                        if (all)
                        {
                            string temp = Belvador.DataMessage.ToCSVFileNetwork(sensor.CSNetID, start, end, TimeZoneInfo.Local, 5000, options);
                            str = temp;
                        }
                        else
                        {
                            string temp = Belvador.DataMessage.ToCSVFileSensor(sensor.SensorID, start, end, TimeZoneInfo.Local, 5000, options);
                            str = temp;
                        }


                        sw.Write(str);
                    }
                };

                // The sensor is passed as the worker argument, so the background code reads it
                // from e.Argument rather than from the page property.
                w.RunWorkerAsync(Sensor);

                this.uxExportWorking.Visibility = Visibility.Visible;
            }


        }

        private void RemoveSensor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The sensor comes from the button's DataContext, not from this page's Sensor
                // property. After removal the desktop switches to the Welcome page, and any
                // failure is shown and logged.
                var sensor = (e.Source as Button).DataContext as Belvador.Sensor;
                DesktopInstance.RemoveSensor(sensor.SensorID);
                DesktopInstance.SetMainContent(new Welcome(this.DesktopInstance));
            }
            catch(Exception eX)
            {
                MessageBox.Show("Error removing sensor.");
                Desktop.Log(eX.Message);
            }
        }
    }
}
