/*
 * Retries notification sends as a scheduled task. Once its schedule is claimed, it takes the list
 * NotificationRecorded.LoadEmailRetries returns and passes each entry to
 * Notification.SendNotification, all sharing one PacketCache. A failed send is logged with its
 * NotificationRecordedID and the loop moves on to the next one.
 */
using System.Collections.Generic;
using System;
using System.Net.Mail;
using Belvador;


namespace Belvador.AutomatedTasks
{
    public class PostProccessingNotification
    {
        public void Run()
        {
            bool taskReady = true;
            foreach (ScheduledTasks schedule in ScheduledTasks.LoadAll())
            {
                if (schedule.ClassName.EndsWith("PostProccessingNotification") == true && schedule.Ready() == true)
                {
                    taskReady = false;
                    schedule.MarkAsRan();
                    break;
                }
            }
            if (taskReady) return;

            List<NotificationRecorded> notifications = NotificationRecorded.LoadEmailRetries();

            //Get hydrated once
            PacketCache packetCache = new PacketCache();

            foreach (NotificationRecorded recorded in notifications)
            {
                try
                {
                    Notification.SendNotification(recorded, packetCache);
                }
                catch (Exception e)
                {
                    e.Log("PostProccessingNotification.Run() SendSMTPNotification.NotificationRecordedID:" + recorded.NotificationRecordedID);
                }
            }
        }

    }
}
