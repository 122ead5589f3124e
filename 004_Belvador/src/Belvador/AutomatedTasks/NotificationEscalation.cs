/*
 * Re-sends notifications that are ready for escalation. After claiming its schedule, it loads one
 * DataSet in which table 0 lists the rows to process. Tables 1 to 8 carry the related
 * notifications, triggers, recipients, sensor notifications, gateway notifications, sensors,
 * gateways and CSNet records, and each is turned into a dictionary keyed by its ID. Every table-0
 * row is joined to those dictionaries and recorded into one shared PacketCache, and then each
 * notification the cache holds as recorded is sent. Failures are logged per loaded row, per joined
 * row and per send, so the rest still run.
 */
using System;
using System.Collections.Generic;
using Belvador;
using EllaTix;
using System.Data;

namespace Belvador.AutomatedTasks
{
    public class NotificationEscalation
    {
        public void Run()
        {
            DateTime runTime = DateTime.UtcNow;
            bool taskReady = true;
            foreach (ScheduledTasks schedule in ScheduledTasks.LoadAll())
            {
                if (schedule.ClassName.EndsWith("NotificationEscalation") == true && schedule.Ready() == true)
                {
                    taskReady = false;
                    schedule.MarkAsRan();
                    break;
                }
            }
            if (taskReady) return;

            DataSet notifications = NotificationTriggered.LoadReady();

            // A null DataSet means nothing is ready and the task stops; the table indexes below
            // rely on the fixed table order the loader returns.
            if (notifications != null)
            {
                // This one cache is shared by every row: sensors are added to it while loading,
                // its Gateway is set per row, and its RecordedNotifications are sent at the end.
                PacketCache packets = new PacketCache();

                Dictionary<long, Notification> notificationDic= new Dictionary<long,Notification>();
                // Each lookup loop loads one object per row; Dictionary.Add throws on a repeated
                // ID, so a duplicate row is logged and skipped while the first one stays.
                foreach (DataRow row in notifications.Tables[1].Rows)
                {
                    Notification notification = new Notification();
                    try
                    {
                        // If Load throws, the logged ID is whatever the new object held before
                        // loading.
                        notification.Load(row);
                        notificationDic.Add(notification.NotificationID, notification);
                    }
                    catch (Exception e)
                    {
                        e.Log("NotificationEscalation-NotificationDic NotificationID : " + notification.NotificationID);
                    }
                }
                Dictionary<long, NotificationTriggered> notificationTriggeredDic = new Dictionary<long, NotificationTriggered>();
                // Triggers are keyed by NotificationTriggeredID; their Reading and ReadingDate
                // feed the recording step.
                foreach (DataRow row in notifications.Tables[2].Rows)
                {
                    NotificationTriggered notificationTriggered = new NotificationTriggered();

                    try
                    {
                        notificationTriggered.Load(row);
                        notificationTriggeredDic.Add(notificationTriggered.NotificationTriggeredID, notificationTriggered);
                    }
                    catch (Exception e)
                    {
                        e.Log("NotificationEscalation-NotificationTriggeredDic NotificationTriggeredID : " + notificationTriggered.NotificationTriggeredID);
                    }
                }
                Dictionary<long, NotificationRecipient> notificationRecipientDic = new Dictionary<long, NotificationRecipient>();
                foreach (DataRow row in notifications.Tables[3].Rows)
                {
                    NotificationRecipient notificationRecipient = new NotificationRecipient();
                    try
                    {
                        notificationRecipient.Load(row);
                        notificationRecipientDic.Add(notificationRecipient.NotificationRecipientID, notificationRecipient);
                    }
                    catch (Exception e)
                    {
                        e.Log("NotificationEscalation-NotificationRecipientDic NotificationRecipientID : " + notificationRecipient.NotificationRecipientID);
                    }
                }
                Dictionary<long, SensorNotification> sensorNotificationDic = new Dictionary<long, SensorNotification>();
                foreach (DataRow row in notifications.Tables[4].Rows)
                {
                    SensorNotification sensorNotification = new SensorNotification();
                    try
                    {
                        sensorNotification.Load(row);
                        sensorNotificationDic.Add(sensorNotification.SensorNotificationID, sensorNotification);
                    }
                    catch (Exception e)
                    {
                        e.Log("NotificationEscalation-SensorNotificationDic SensorNotificationID : " + sensorNotification.SensorNotificationID);
                    }
                }
                Dictionary<long, GatewayNotification> gatewayNotificationDic = new Dictionary<long, GatewayNotification>();
                foreach (DataRow row in notifications.Tables[5].Rows)
                {
                    GatewayNotification gatewayNotification = new GatewayNotification();
                    try
                    {
                        gatewayNotification.Load(row);
                        gatewayNotificationDic.Add(gatewayNotification.GatewayNotificationID, gatewayNotification);
                    }
                    catch (Exception e)
                    {
                        e.Log("NotificationEscalation-GatewayNotificationDic GatewayNotificationID : " + gatewayNotification.GatewayNotificationID);
                    }
                }
                Dictionary<long, Sensor> sensorDic = new Dictionary<long, Sensor>();
                foreach (DataRow row in notifications.Tables[6].Rows)
                {
                    Sensor sensor = new Sensor();
                    try
                    {
                        sensor.Load(row);
                        sensorDic.Add(sensor.SensorID, sensor);
                        // Each loaded sensor is added to the packet cache as well as to the
                        // dictionary.
                        packets.AddSensor(sensor);
                    }
                    catch (Exception e)
                    {
                        e.Log("NotificationEscalation-SensorDic SensorID : " + sensor.SensorID);
                    }
                }
                Dictionary<long, Gateway> gatewayDic = new Dictionary<long, Gateway>();
                // Gateways are used only for rows with a positive GatewayNotificationID.
                foreach (DataRow row in notifications.Tables[7].Rows)
                {
                    Gateway gateway = new Gateway();
                    try
                    {
                        gateway.Load(row);
                        gatewayDic.Add(gateway.GatewayID, gateway);
                    }
                    catch (Exception e)
                    {
                        e.Log("NotificationEscalation-GatewayDic GatewayID : " + gateway.GatewayID);
                    }
                }
                Dictionary<long, CSNet> csnetDic = new Dictionary<long, CSNet>();
                foreach (DataRow row in notifications.Tables[8].Rows)
                {
                    CSNet csnet = new CSNet();
                    try
                    {
                        csnet.Load(row);
                        csnetDic.Add(csnet.CSNetID, csnet);
                    }
                    catch (Exception e)
                    {
                        e.Log("NotificationEscalation-CSNetDic CSNetID : " + csnet.CSNetID);
                    }
                }
                // Table 0 drives the work, and each row names the IDs to join; a missing key makes
                // the indexer throw KeyNotFoundException, which is logged and skips only that row.
                foreach (DataRow row in notifications.Tables[0].Rows)
                {
                    try
                    {
                        Notification notification = notificationDic[row["NotificationID"].ToLong()] as Notification;
                        NotificationTriggered notificationTriggered = notificationTriggeredDic[row["NotificationTriggeredID"].ToLong()] as NotificationTriggered;
                        NotificationRecipient notificationRecipient = notificationRecipientDic[row["NotificationRecipientID"].ToLong()] as NotificationRecipient;

                        // long.MinValue stands for no sensor notification; a row gets a sensor
                        // only when its SensorNotificationID is positive, so gateway rows pass a
                        // null sensor.
                        long sensorNotificationID = long.MinValue;
                        Sensor sensor = null;
                        if (row["SensorNotificationID"].ToLong() > 0)
                        {
                            sensorNotificationID = row["SensorNotificationID"].ToLong();
                            sensor = sensorDic[row["SensorID"].ToLong()] as Sensor;
                        }

                        Gateway gateway = null;
                        // packets.Gateway is reset on every row, to the row's gateway or to null,
                        // so a gateway from an earlier row never carries over into a sensor row.
                        if (row["GatewayNotificationID"].ToLong() > 0)
                        {
                            gateway = gatewayDic[row["GatewayID"].ToLong()] as Gateway;
                            packets.Gateway = gateway;
                        }
                        else
                            packets.Gateway = null;

                        // Every row needs its CSNet present in table 8; otherwise the catch skips
                        // the row.
                        CSNet csnet = csnetDic[row["CSNetID"].ToLong()] as CSNet;


                        // The reading and its date come from the stored trigger, not from current
                        // sensor data.
                        notification.RecordNotification(packets, notificationTriggered.Reading, notificationTriggered.ReadingDate, sensor, gateway, false, sensorNotificationID, csnet, notificationTriggered, notificationRecipient);
                    }
                    catch (Exception e)
                    {
                        e.Log("NotificationEscalation.Run() NotificationID : " + row["NotificationID"]);
                    }
                }
                
                // Sending starts only after all rows are recorded; a failed send is logged by its
                // trigger ID and the loop continues.
                foreach (NotificationRecorded recorded in packets.RecordedNotifications)
                {
                    try
                    {
                        Notification.SendNotification(recorded, packets);
                    }
                    catch (Exception e)
                    {
                        e.Log("NotificationEscalation NotificationTriggeredID: " + recorded.NotificationTriggeredID);
                    }
                }
            }

        }
    }
}
