/*
 * Produces a daily rice-latch summary for each rice-tilt sensor when its schedule is due. For up
 * to 5000 sensors of that application, it resolves the account's local time. At 2 am local time,
 * or whenever the RiceLatchDemo setting is on, it loads the sensor's messages, builds a
 * RiceLatchSummary and saves it. Errors are logged at three levels: the account lookup, the
 * summary for one sensor, and the whole run.
 */
using System;
using System.Collections.Generic;
using Belvador;
using EllaTix;
using AutomatedTasks.Data;

namespace AutomatedTasks
{
    public class RiceLatchProcessing
    {
        public void Run() 
        { 
            //run in hour of Account time
            bool taskReady = true;
            foreach (ScheduledTasks schedule in ScheduledTasks.LoadAll())
            {
                if (schedule.ClassName.EndsWith("RiceLatchProcessing") == true && schedule.Ready() == true)
                {
                    taskReady = false;
                    schedule.MarkAsRan();
                    break;
                }
            }

            if (taskReady) return;
            try
            {
                List<Belvador.Sensor> riceTiltSensors = Belvador.Sensor.LoadByApplicationID(Belvador.RiceTilt.BelvadorApplicationID, 5000);

                foreach (Belvador.Sensor sensor in riceTiltSensors)
                {
                    Belvador.Account sensorAccount;
                    DateTime localAccountTime;
                    // A failed account or time zone lookup skips only this sensor.
                    try
                    {
                        sensorAccount = Belvador.Account.Load(sensor.AccountID);
                        localAccountTime = Belvador.TimeZone.GetLocalTimeById(DateTime.UtcNow, sensorAccount.TimeZoneID);
                    }
                    catch (Exception lookup)
                    {
                        lookup.Log("RiceLatchProcessing.Run SensorID: " + sensor.SensorID + " ");
                        continue;
                    }

                    // A sensor is summarised in any task run that falls within its account's 2
                    // o'clock local hour.
                    if (localAccountTime.Hour == 2 /* run at 2am local time */
                        || ConfigData.AppSettings("RiceLatchDemo").ToBool()) //Or this is demo and run it now
                    {
                        try
                        {
                            // The window ends two hours ago, cut to the whole hour, and starts 24
                            // hours earlier; for example, at 09:37:20 UTC, datEndRange is
                            // 07:37:20, targetTimeBegin becomes 07:00:00 with its sub-second part
                            // kept, and datStartRange is the previous day's 07:00:00.
                            DateTime datEndRange = DateTime.UtcNow.AddHours(-2);

                            DateTime targetTimeBegin = datEndRange.AddMinutes(datEndRange.Minute * -1);
                            targetTimeBegin = targetTimeBegin.AddSeconds(targetTimeBegin.Second * -1);

                            DateTime datStartRange = targetTimeBegin.AddDays(-1); //Last 24 hours report of data
                            List<Belvador.DataMessage> dataMessages = new List<Belvador.DataMessage>();

                            if (ConfigData.AppSettings("RiceLatchDemo").ToBool())
                            {
                                // Demo mode ignores that window and loads up to 5000 messages,
                                // from RiceDemoExtraDay days before now to the same number of days
                                // after now.
                                dataMessages = Belvador.DataMessage.LoadBySensorAndDateRange(sensor.SensorID, DateTime.UtcNow.AddDays(ConfigData.AppSettings("RiceDemoExtraDay").ToInt() * -1), DateTime.UtcNow.AddDays(ConfigData.AppSettings("RiceDemoExtraDay").ToInt()), 5000);
                            }
                            else
                            {
                                dataMessages = Belvador.DataMessage.LoadBySensorAndDateRange(sensor.SensorID, datStartRange, targetTimeBegin, 10000);
                            }

                            Belvador.RiceLatchSummary rType = Belvador.RiceLatchSummary.PopulateRiceLatchData(sensorAccount, dataMessages, sensor, DateTime.UtcNow);
                            rType.Save();
                        }
                        catch (Exception inner)
                        {
                            inner.Log("RiceLatchProcessing.Run SensorID: " + sensor.SensorID + " ");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.Log("RiceLatchProcessing.Run Failed Message: " + e.Message);
            }
        }
    }

    
}
