/*
 * Runs the automated-notification pass only when its scheduled task is ready. It walks every
 * automated notification row and evaluates each active notification's advanced rule inside the
 * account's notification window. A true result records an alert, and a false result clears the
 * trigger state. Recorded alerts collect in one shared PacketCache and are sent only after every
 * row is processed, with each send isolated so one failure does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EllaTix.Interfaces;
using EllaTix;

namespace AutomatedTasks
{
    public class AutomatedNotifications
    {
        public void Run()
        {
            // Captured once so every row saved in this pass gets the same LastProcessDate.
            DateTime processDate = DateTime.UtcNow;

            bool notReady = true;
            // Uses the first scheduled task whose class name ends with this class's name and that
            // reports Ready. The task is marked as run before any work starts, so the mark stands
            // even if processing below throws.
            foreach (Belvador.ScheduledTasks scheduledTask in Belvador.ScheduledTasks.LoadAll())
            {
                if (scheduledTask.ClassName.EndsWith("AutomatedNotifications") && scheduledTask.Ready())
                {
                    notReady = false;
                    scheduledTask.MarkAsRan();
                    break;
                }
            }
            if (notReady) return;

            DataTable autoNotsTable = Belvador.Notification.LoadAutomatedNotification();
            if (autoNotsTable != null)
            {
                // One cache is shared by every row, so RecordNotification only queues alerts; the
                // sends happen in the loop at the end.
                Belvador.PacketCache cache = new Belvador.PacketCache();
                foreach (DataRow autoNotsLoad in autoNotsTable.Rows)
                {
                    Belvador.Notification loadNots = new Belvador.Notification();
                    try
                    {
                        Belvador.AutomatedNotification autoNots = new Belvador.AutomatedNotification();
                        // The same DataRow feeds both objects. Inactive or deleted notifications
                        // are skipped without saving anything.
                        loadNots.Load(autoNotsLoad);
                        if (loadNots.IsActive && !loadNots.IsDeleted)
                        {
                            autoNots.Load(autoNotsLoad);
                            autoNots.LastProcessDate = processDate;

                            //See if still in notification window.
                            DateTime theTime = Belvador.TimeZone.GetLocalTimeById(DateTime.UtcNow, Belvador.Account.Load(loadNots.AccountID).TimeZoneID);

                            if (loadNots.IsInNotificationWindow(theTime))
                            {
                                // Int64.MinValue means the notification has no advanced rule; such
                                // rows only get their LastProcessDate saved.
                                if (loadNots.AdvancedNotificationID > Int64.MinValue)
                                {
                                    Belvador.AdvancedNotification newAdvNots = Belvador.AdvancedNotification.Load(loadNots.AdvancedNotificationID);
                                    string statusMessage = String.Empty;
                                    // Evaluate fills statusMessage, which becomes the recorded
                                    // alert text.
                                    if (newAdvNots.Evaluate(loadNots, 0, Guid.Empty, ref statusMessage))
                                    {
                                        try
                                        {
                                            if (loadNots.CheckJointSnooze())
                                            {
                                                // TriggerDate is set before recording, so if
                                                // RecordNotification throws, the inner catch logs it
                                                // and autoNots.Save below still stores the trigger
                                                // date.
                                                autoNots.TriggerDate = DateTime.UtcNow;
                                                loadNots.RecordNotification(cache, statusMessage, loadNots.LastSent, null, null, null, false, Int64.MinValue, Int64.MinValue);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            ex.Log("AutomatedNotifications.Run() RecordNotification NotificationID: " + loadNots.NotificationID);
                                        }
                                    }
                                    else
                                    {
                                        List<Belvador.NotificationTriggered> trigList = Belvador.NotificationTriggered.LoadActiveByNotificationID(loadNots.NotificationID);
                                        foreach (Belvador.NotificationTriggered notTrig in trigList)
                                        {
                                            // When the rule no longer holds, each active trigger
                                            // is system-acknowledged only if the notification
                                            // allows auto-acknowledge. resetTime is filled only
                                            // when still unset, so an earlier reset time is kept.
                                            if (loadNots.CanAutoAcknowledge)
                                            {
                                                notTrig.AcknowledgedBy = Int64.MinValue;
                                                notTrig.AcknowledgedTime = DateTime.UtcNow;
                                                notTrig.AcknowledgeMethod = "System_Auto";
                                            }
                                            if (notTrig.resetTime == DateTime.MinValue)
                                            {
                                                notTrig.resetTime = DateTime.UtcNow;
                                            }
                                            notTrig.Save();
                                        }
                                        autoNots.TriggerDate = DateTime.MinValue;
                                    }
                                }
                            }

                            // Runs for every active, non-deleted row, inside or outside the
                            // window.
                            autoNots.Save();
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Log("AutomatedNotifications.Run() NotificationID: " + loadNots.NotificationID);
                    }
                }

                // A failed send is logged with its NotificationRecordedID and the loop moves on.
                foreach (Belvador.NotificationRecorded notRec in cache.RecordedNotifications)
                {
                    try
                    {
                        Belvador.Notification.SendNotification(notRec, cache);
                    }
                    catch (Exception ex)
                    {
                        ex.Log("AutomatedNotifications.Run() SendSMTPNotification.NotificationRecordedID: " + notRec.NotificationRecordedID);
                    }
                }
            }
        }
    }
}
