/*
 * Records and sends inactivity alerts once the scheduled task is ready. Each inactivity row is
 * checked against its notification window in the account's local time and recorded into a shared
 * PacketCache. All queued alerts are sent at the end, and each send is isolated so one failure
 * does not stop the rest.
 */
using System;
using System.Collections.Generic;
using EllaTix.Interfaces;
using EllaTix;

namespace Belvador.AutomatedTasks
{
    public class NotifyOfNonActivity
    {
        public void Run()
        {
            bool notReady = true;
            foreach (ScheduledTasks scheduledTask in ScheduledTasks.LoadAll())
            {
                if (scheduledTask.ClassName.EndsWith("NotifyOfNonActivity") && scheduledTask.Ready())
                {
                    notReady = false;
                    scheduledTask.MarkAsRan();
                    break;
                }
            }
            if (notReady) return;

            List<InactivityNotification> inactiveNotifications = InactivityNotification.LoadNonActivity();
            // Holds notification IDs already recorded in this run. For example, with two inactive
            // sensors on notification 7, only the first records an alert. If
            // ApplySnoozeByTriggerDevice is set, the ID is never added and both record.
            List<long> triggerdNots = new List<long>();
            PacketCache cache = new PacketCache();
            foreach (InactivityNotification inactivityNotification in inactiveNotifications)
            {
                DateTime theTime;
                try
                {
                    // A failed account or time-zone lookup is logged, and only that row is
                    // skipped.
                    theTime = TimeZone.GetLocalTimeById(DateTime.UtcNow, Account.Load(inactivityNotification.AccountID).TimeZoneID);
                }
                catch (Exception lookup)
                {
                    lookup.Log("NotifyOfNonActivity.Run NotificationID: " + inactivityNotification.NotificationID + " ");
                    continue;
                }

                if ((!triggerdNots.Contains(inactivityNotification.NotificationID)) &&
                    inactivityNotification.IsInNotificationWindow(theTime))
                {
                    // Passes the inactive sensor, loaded through the cache, and the inactive
                    // gateway, along with the sensor- and gateway-level notification IDs.
                    inactivityNotification.RecordNotification(cache, "Inactivity Alert.", DateTime.UtcNow, cache.LoadSensor(inactivityNotification.InactiveSensorID), Gateway.Load(inactivityNotification.InactiveGatewayID), null, false, inactivityNotification.SensorNotificationID, inactivityNotification.GatewayNotificationID);
                    if(!inactivityNotification.ApplySnoozeByTriggerDevice) triggerdNots.Add(inactivityNotification.NotificationID);
                }
            }

            foreach (NotificationRecorded notRec in cache.RecordedNotifications)
            {
                try
                {
                    Notification.SendNotification(notRec, cache);
                }
                catch (Exception ex)
                {
                    ex.Log("NotifyOfNonActivity.Run() SendSMTPNotification.NotificationRecordedID:" + notRec.NotificationRecordedID);
                }
            }
        }
    }
}
