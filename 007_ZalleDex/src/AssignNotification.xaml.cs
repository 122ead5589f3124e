/*
 * Picks which notification tabs to show and fills each with an editor, depending on whether a
 * notification was supplied. With none, it builds a fresh notification tied to the sensor's ID for
 * each kind that can be created. With one, it hides every tab and reveals only the tab matching
 * that notification's class, passing the existing notification to its editor. Sensor and
 * Notification must be assigned before the control loads, since all the work happens in the Loaded
 * handler.
 */
using System.Windows;
using System.Windows.Controls;
using Belvador;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualBasic.CompilerServices;

namespace ZalleDex
{
    public partial class AssignNotification : UserControl    
    {
        /// <summary>
        /// Read only when creating a new notification, for its ID and power source, so it must be
        /// non-null on that path.
        /// </summary>
        public Sensor Sensor { get; set; }
        /// <summary>
        /// Null means a new notification is being created; non-null means this notification is
        /// being edited.
        /// </summary>
        public Notification Notification { get; set; }

        public AssignNotification()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree, and each time the tabs
        /// get new editors, which drops any unsaved input.
        /// </summary>
        private void Page_Load(object sender, RoutedEventArgs e)
        {
            if (Notification == null)
            {
                bool findWarbler = false;
                // One sensor in this list with application ID 12 is enough to show the control
                // tab.
                List<Sensor> sensors = Sensor.LoadByCsNetID(1);
                foreach (Sensor s in sensors)
                {
                    if (s.BelvadorApplicationID == 12)
                        findWarbler = true;
                }

                if (findWarbler == true)
                {
                    uxTabControl.Visibility = Visibility.Visible;
                    // Each tab gets its own Notification instance, so input in one tab does not
                    // carry into another.
                    uxTabControl.Content = new ControlNotification(new Notification { SensorID = this.Sensor.SensorID });
                }
                else
                    uxTabControl.Visibility = Visibility.Hidden;

                var existingExist = false;
                if (existingExist == true)
                    uxTabExisting.Visibility = Visibility.Visible;
                else
                {
                    uxTabExisting.Visibility = Visibility.Collapsed;
                    uxTabCustom.IsSelected = true;
                }
                uxTabCustom.Content = new NotificationEdit(new Notification { SensorID = this.Sensor.SensorID });
                // For example, 2.0 V at zero percent and 3.0 V at one hundred percent passes, but
                // equal voltages leave the battery tab without an editor.
                if (Sensor.PowerSource.VoltageForZeroPercent < Sensor.PowerSource.VoltageForOneHundredPercent)
                {
                    uxTabBattery.Visibility = Visibility.Visible;
                    uxTabBattery.Content = new NotificationEdit(new Notification { SensorID = this.Sensor.SensorID, NotificationClass = eNotificationClass.BatteryWarning });
                }
                uxTabInactivity.Content = new NotificationEdit(new Notification { SensorID = this.Sensor.SensorID, NotificationClass = eNotificationClass.InactivityAlert });
                uxTabAdvanced.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Everything is hidden first so that only the tab chosen below stays visible.
                uxTabCustom.Visibility = Visibility.Collapsed;
                uxTabExisting.Visibility = Visibility.Collapsed;
                uxTabBattery.Visibility = Visibility.Collapsed;
                uxTabInactivity.Visibility = Visibility.Collapsed;
                uxTabAdvanced.Visibility = Visibility.Collapsed;
                uxTabControl.Visibility = Visibility.Collapsed;

                switch (Notification.NotificationClass)
                {
                    case eNotificationClass.InactivityAlert:
                        uxTabInactivity.Visibility = Visibility.Visible;
                        uxTabInactivity.Content = new NotificationEdit(this.Notification);
                        uxTabInactivity.IsSelected = true;
                    break;
                    case eNotificationClass.BatteryWarning:
                        uxTabBattery.Visibility = Visibility.Visible;
                        uxTabBattery.Content = new NotificationEdit(this.Notification);
                        uxTabBattery.IsSelected = true;
                    break;
                    case eNotificationClass.Advanced:
                        uxTabAdvanced.Visibility = Visibility.Visible;
                        uxTabAdvanced.Content = new NotificationEdit(this.Notification);
                        uxTabAdvanced.IsSelected = true;
                    break;
                    // Only the first recipient is checked: a device to notify sends the
                    // notification to the control editor, and no recipient or no device sends it
                    // to the custom editor.
                    default:
                    var recip = NotificationRecipient.LoadByNotificationID(Notification.NotificationID).FirstOrDefault();
                    if (recip == null || recip.DeviceToNotify == null)
                    {
                        uxTabCustom.Visibility = Visibility.Visible;
                        uxTabCustom.Content = new NotificationEdit(this.Notification);
                        uxTabCustom.IsSelected = true;
                    }
                    else
                    {
                        uxTabControl.Visibility = Visibility.Visible;
                        uxTabControl.Content = new ControlNotification(this.Notification);
                        uxTabControl.IsSelected = true;
                    }
                    break;
                }
            }
        }
    }
}
