/*
 * Sends time-of-day notifications and reschedules them. Once its schedule is claimed, it loads the
 * timed notifications due at the current UTC time. Each one that is less than an hour overdue and
 * inside its account's notification window is recorded into a shared PacketCache with the selected
 * sensor's latest reading. Every loaded notification, recorded or not, then gets a new
 * NextEvaluationDate, and the recorded notifications are sent at the end.
 */
using System.Collections.Generic;
using System;
using System.Net.Mail;
using Belvador;

namespace Belvador.AutomatedTasks
{
    public class NotifyOfTimedNotifications
    {
        public void Run()
        {
            bool taskReady = true;
            foreach (ScheduledTasks schedule in ScheduledTasks.LoadAll())
            {
                if (schedule.ClassName.EndsWith("NotifyOfTimedNotifications") == true && schedule.Ready() == true)
                {
                    taskReady = false;
                    schedule.MarkAsRan();
                    break;
                }
            }
            if (taskReady) return;

            List<NotificationByTimeResult> notifications = NotificationByTimeResult.LoadTimedNotification(DateTime.UtcNow);
            List<long> updatedNotifications = new List<long>();
            
            PacketCache packets = new PacketCache(); //this is a single customer set of data, dictionaries should not be huge

            foreach (NotificationByTimeResult notification in notifications)
            {
                // A notification whose evaluation time is more than an hour in the past is not
                // recorded, only rescheduled.
                if (notification.NextEvaluationDate > DateTime.UtcNow.AddHours(-1)) //don't notify out of scheduled date, 1 hour is enough to know if we are out
                {
                    DateTime accountTime = TimeZone.GetLocalTimeById(DateTime.UtcNow, notification.TimeZoneID);
                    if (notification.IsInNotificationWindow(accountTime) == true)
                    {
                        try
                        {
                            string readingString = string.Empty;

                            // With no selected sensor, the reading stays an empty string.
                            if (notification.SelectedSensorID > 0)
                            {
                                readingString = Sensor.Load(notification.SelectedSensorID).LastDataMessage.DisplayData;
                            }

                            notification.RecordNotification(packets, readingString, accountTime, packets.LoadSensor(notification.SelectedSensorID), null, null, false, notification.SensorNotificationID, long.MinValue);
                        }
                        catch (Exception e)
                        {
                            e.Log("NotifyOfTimedNotifications.Run() RecordNotification failed NotificationByTimeID:" + notification.NotificationByTimeID);
                        }
                    }
                }

                // The next date starts at the next UTC hour plus ScheduledMinute; for example, at
                // 10:42:15 with minute 30 it goes 11:42:15, 11:42:00, 11:00:00 and then 11:30:00,
                // keeping any fraction of a second.
                DateTime newNextEvaluationDate = DateTime.UtcNow.AddHours(1);
                newNextEvaluationDate = newNextEvaluationDate.AddSeconds(newNextEvaluationDate.Second * -1);
                newNextEvaluationDate = newNextEvaluationDate.AddMinutes(newNextEvaluationDate.Minute * -1);
                newNextEvaluationDate = newNextEvaluationDate.AddMinutes(notification.ScheduledMinute);

                // It then steps one hour at a time until the account's local hour equals
                // ScheduledHour; if no hour within 26 hours matches, it stops at the first
                // candidate at or past that limit.
                for (DateTime endTime = DateTime.UtcNow.AddHours(26); newNextEvaluationDate < endTime; newNextEvaluationDate = newNextEvaluationDate.AddHours(1))
                {
                    DateTime accountTime = TimeZone.GetLocalTimeById(newNextEvaluationDate, notification.TimeZoneID);
                    if (accountTime.Hour == notification.ScheduledHour) break;
                    //not best time soon, just set day after
                }

                notification.NextEvaluationDate = newNextEvaluationDate;

                // A failed update is logged and does not stop the other notifications.
                try
                {
                    notification.NotificationByTime.UpdateNextEvaluationDate(notification.NotificationByTimeID, newNextEvaluationDate);
                }
                catch (Exception e)
                {
                    e.Log("NotifyOfTimedNotifications.Run() update NextEvalutationDate failed NotificationByTimeID:" + notification.NotificationByTimeID);
                }
            }

            // Sending runs only after every notification has been recorded and rescheduled.
            foreach (NotificationRecorded recorded in packets.RecordedNotifications)
            {
                try
                {
                    Notification.SendNotification(recorded, packets);
                }
                catch (Exception e)
                {
                    e.Log("NotifyOfTimedNotifications.Run() SendSMTPNotification.NotificationRecordedID:" + recorded.NotificationRecordedID);
                }
            }
        }
    }
}
