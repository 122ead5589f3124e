/*
 * Hosts the form that creates or edits one alert rule. The constructor picks a threshold editor
 * from the rule's class or the sensor's application ID. Page_Loaded copies the rule into the form
 * and that editor. uxSave_Click copies the form back and saves. A rule with no ID is new, so it
 * also gets seven all-day schedules, a generated name and a sensor link. Save, cancel and unload
 * all close the host only when it is a NotificationWindow.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using EllaTix;
using Belvador;
using System.Reflection;

namespace ZalleDex
{
    public partial class NotificationEdit : UserControl
    {
        /// <summary>
        /// Chosen once in the constructor and used twice: Page_Loaded pushes the rule's compare
        /// type and value into it, and uxSave_Click reads them back.
        /// </summary>
        private IApplicationControlBase AppControl;

        public Notification Notification
        {
            get
            {
                return this.DataContext as Notification;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public NotificationEdit(Notification notification)
        {
            InitializeComponent();
            Notification = notification;


            Sensor sensor = null;
            Sensor currentSensor = Sensor.Load(notification.SensorID);
            if (notification.SensorsThatNotify.Count > 0)
                sensor = notification.SensorsThatNotify[0];
            else
                sensor = Sensor.Load(notification.SensorID);

            // Setting the default before the switch sends a rule with no class down the default
            // branch, to the editor for the sensor's application.
            if (Notification.NotificationClass == Belvador.eNotificationClass.NotSet)
                Notification.NotificationClass = Belvador.eNotificationClass.SensorTriggered;

            switch (Notification.NotificationClass)
            {
                case Belvador.eNotificationClass.Inactivity:
                    AppControl = new InactivityNotification();
                    break;

                case Belvador.eNotificationClass.BatteryLow:
                    AppControl = new LowBatteryNotification();
                    break;

                default:
                    // The type name joins "Notification" and the application ID, so an ID of 2
                    // looks for a type named Notification2.
                    AppControl = setNotification(String.Format("Notification{0}", currentSensor.BelvadorApplicationID));
                    break;
            }
        }

        /// <summary>
        /// Searches the types of every loaded assembly by simple name, ignoring namespace, and
        /// takes the first match. Activator.CreateInstance needs a public parameterless
        /// constructor. Only a type that implements IApplicationControlBase is taken.
        /// </summary>
        public IApplicationControlBase setNotification(string className)
        {

            Type uxType = (from assembly in AppDomain.CurrentDomain.GetAssemblies()
                           from type in assembly.GetTypes()
                           where type.Name == className && typeof(IApplicationControlBase).IsAssignableFrom(type)
                           select type).FirstOrDefault();

            // An unmatched name falls back to SimpleNotification, so every class still gets an
            // editor.
            if (uxType == null) uxType = typeof(SimpleNotification);
            return Activator.CreateInstance(uxType) as IApplicationControlBase;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            uxNotificationTitle.Text = Notification.Name;
            uxNotificationText.Text = Notification.NotificationText;
            // A negative snooze duration shows as 60 in the box.
            uxSnoozeDuration.Text = (Notification.SnoozeDuration < 0 ? 60 : Notification.SnoozeDuration).ToString();
            uxIsActive.IsChecked = Notification.IsActive;

            uxCompareLabel.Content = AppControl.CompareLabel;
            // The editor is filled before it is placed in the content area, so it appears with the
            // rule's values already set.
            AppControl.CompareType = Notification.CompareType;
            AppControl.CompareValue = Notification.CompareValue;

            uxCompareValue.Content = AppControl;
        }

        /// <summary>
        /// Every day gets midnight as both its first and second time and is marked AllDay, then
        /// saved on its own. uxSave_Click reads each schedule's NotificationScheduleID only after
        /// this method has run.
        /// </summary>
        private void setNotificationSchedule(Notification notification)
        {
            notification.MondaySchedule.FirstTime = new TimeSpan(0, 0, 0);
            notification.MondaySchedule.SecondTime = notification.MondaySchedule.FirstTime;
            notification.MondaySchedule.DayofWeek = DayOfWeek.Monday;
            notification.MondaySchedule.NotificationDaySchedule = eNotificationDaySchedule.AllDay;
            notification.MondaySchedule.Save();

            notification.TuesdaySchedule.FirstTime = new TimeSpan(0, 0, 0);
            // From Tuesday on, the second time is read through the Notification property, not the
            // parameter. The two are the same object only because uxSave_Click passes
            // Notification.
            notification.TuesdaySchedule.SecondTime = Notification.TuesdaySchedule.FirstTime;
            notification.TuesdaySchedule.DayofWeek = DayOfWeek.Tuesday;
            notification.TuesdaySchedule.NotificationDaySchedule = eNotificationDaySchedule.AllDay;
            notification.TuesdaySchedule.Save();

            notification.WednesdaySchedule.FirstTime = new TimeSpan(0, 0, 0);
            notification.WednesdaySchedule.SecondTime = Notification.WednesdaySchedule.FirstTime;
            notification.WednesdaySchedule.DayofWeek = DayOfWeek.Wednesday;
            notification.WednesdaySchedule.NotificationDaySchedule = eNotificationDaySchedule.AllDay;
            notification.WednesdaySchedule.Save();

            notification.ThursdaySchedule.FirstTime = new TimeSpan(0, 0, 0);
            notification.ThursdaySchedule.SecondTime = Notification.ThursdaySchedule.FirstTime;
            notification.ThursdaySchedule.DayofWeek = DayOfWeek.Thursday;
            notification.ThursdaySchedule.NotificationDaySchedule = eNotificationDaySchedule.AllDay;
            notification.ThursdaySchedule.Save();

            notification.FridaySchedule.FirstTime = new TimeSpan(0, 0, 0);
            notification.FridaySchedule.SecondTime = Notification.FridaySchedule.FirstTime;
            notification.FridaySchedule.DayofWeek = DayOfWeek.Friday;
            notification.FridaySchedule.NotificationDaySchedule = eNotificationDaySchedule.AllDay;
            notification.FridaySchedule.Save();

            notification.SaturdaySchedule.FirstTime = new TimeSpan(0, 0, 0);
            notification.SaturdaySchedule.SecondTime = Notification.SaturdaySchedule.FirstTime;
            notification.SaturdaySchedule.DayofWeek = DayOfWeek.Saturday;
            notification.SaturdaySchedule.NotificationDaySchedule = eNotificationDaySchedule.AllDay;
            notification.SaturdaySchedule.Save();

            notification.SundaySchedule.FirstTime = new TimeSpan(0, 0, 0);
            notification.SundaySchedule.SecondTime = Notification.SundaySchedule.FirstTime;
            notification.SundaySchedule.DayofWeek = DayOfWeek.Sunday;
            notification.SundaySchedule.NotificationDaySchedule = eNotificationDaySchedule.AllDay;
            notification.SundaySchedule.Save();
        }

        private void uxSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Int64.MinValue marks a rule never saved, which takes the creation path.
                if (Notification.NotificationID == Int64.MinValue)
                {
                    Notification.NotificationText = uxNotificationText.Text;

                    // The schedules are saved here, before the snooze text is checked. A
                    // non-numeric snooze therefore aborts the save after the schedule rows are
                    // written.
                    setNotificationSchedule(Notification);

                    Notification.MondayScheduleID = Notification.MondaySchedule.NotificationScheduleID;
                    Notification.TuesdayScheduleID = Notification.TuesdaySchedule.NotificationScheduleID;
                    Notification.WednesdayScheduleID = Notification.WednesdaySchedule.NotificationScheduleID;
                    Notification.ThursdayScheduleID = Notification.ThursdaySchedule.NotificationScheduleID;
                    Notification.FridayScheduleID = Notification.FridaySchedule.NotificationScheduleID;
                    Notification.SaturdayScheduleID = Notification.SaturdaySchedule.NotificationScheduleID;
                    Notification.SundayScheduleID = Notification.SundaySchedule.NotificationScheduleID;

                    int snooze = uxSnoozeDuration.Text.ToInt();
                    // int.MinValue from ToInt is treated as non-numeric. The message goes only to
                    // the log, because the catch below shows a fixed text.
                    if (snooze == int.MinValue)
                    {
                        throw new System.Exception("Don't notify again for xx minutes. xx must be numeric.");
                    }
                    Notification.SnoozeDuration = snooze;
                    Notification.IsActive = uxIsActive.IsChecked.ToBool();

                    // The values come from AppControl, which for temperature turns the typed
                    // number into its stored Celsius form.
                    Notification.CompareType = AppControl.CompareType;
                    Notification.CompareValue = AppControl.CompareValue;

                    if (Notification.NotificationClass == Belvador.eNotificationClass.NotSet)
                        Notification.NotificationClass = Belvador.eNotificationClass.SensorTriggered;

                    // Only new rules get a generated name. A SensorTriggered rule above 21 is
                    // named "SensorTriggered GreaterThenHard 21".
                    Notification.Name = String.Format("{0} {1} {2}", Notification.NotificationClass, Notification.CompareType, Notification.CompareValue);
                    Notification.Save();

                    // The link is built after Notification.Save, so it takes whatever
                    // NotificationID the rule has after saving.
                    new SensorNotification()
                    {
                        SensorID = Notification.SensorID,
                        NotificationID = Notification.NotificationID
                    }.Save();

                    Window containingWindow = Window.GetWindow(this);
                    // Outside a NotificationWindow, the form stays in place after saving.
                    if (containingWindow != null && containingWindow is NotificationWindow)
                        containingWindow.Close();


                }
                else
                {
                    // Editing keeps the existing name, schedules and sensor link, and only updates
                    // text, snooze, the on/off switch and the comparison.
                    Notification.NotificationText = uxNotificationText.Text;

                    int snooze = uxSnoozeDuration.Text.ToInt();
                    if (snooze == int.MinValue)
                    {
                        throw new System.Exception("Don't notify again for xx minutes. xx must be numeric.");
                    }
                    Notification.SnoozeDuration = snooze;
                    Notification.IsActive = uxIsActive.IsChecked.ToBool();

                    Notification.CompareType = AppControl.CompareType;
                    Notification.CompareValue = AppControl.CompareValue;

                    if (Notification.NotificationClass == Belvador.eNotificationClass.NotSet)
                        Notification.NotificationClass = Belvador.eNotificationClass.SensorTriggered;

                    Notification.Save();

                    Window containingWindow = Window.GetWindow(this);
                    if (containingWindow != null && containingWindow is NotificationWindow)
                        containingWindow.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the snooze check, shows the same message. The window
                // stays open so the form can be corrected.
                MessageBox.Show("Error Saving Notification");
                Desktop.Log(ex.Message);
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // The host window closes whenever the control is unloaded, whichever way that happens.
            Window containingWindow = Window.GetWindow(this);
            if (containingWindow != null && containingWindow is NotificationWindow)
                containingWindow.Close();
        }

        private void uxCancel_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is copied from the form back to Notification here, so cancelling drops the
            // form's changes.
            Window containingWindow = Window.GetWindow(this);
            if (containingWindow != null && containingWindow is NotificationWindow)
                containingWindow.Close();
        }
    }
}
