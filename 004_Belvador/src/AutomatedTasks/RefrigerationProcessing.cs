/*
 * Builds a daily refrigeration dashboard snapshot for each equipment profile of the Refrigeration
 * type once its schedule is due. For every profile it sets a window from the account's local
 * midnight, expressed in UTC, to now. It then loads up to 1500 messages for each of four zone
 * sensors picked by application ID and passes them to
 * DashboardRefrigeration.PopulateRefrigerationData, saving the result. Failures are logged per
 * profile, so one bad profile does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvador;
using AutomatedTasks.Data;

namespace AutomatedTasks
{
    public class RefrigerationProcessing
    {
        public void Run()
        {
            DateTime runTime = DateTime.UtcNow;
            bool taskReady = true;
            foreach (ScheduledTasks schedule in ScheduledTasks.LoadAll())
            {
                if (schedule.ClassName.EndsWith("RefrigerationProcessing") == true && schedule.Ready() == true)
                {
                    taskReady = false;
                    schedule.MarkAsRan();
                    break;
                }
            }
            // Nothing runs unless a matching schedule was due and has just been marked as ran.
            if (taskReady) return;

            EquipmentType equip = EquipmentType.LoadByName("Refrigeration");
            List<EquipmentProfile> equipmenProfiles = EquipmentProfile.LoadByEquipmentType(equip.EquipmentTypeID);
            
            
            foreach (EquipmentProfile equipProfile in equipmenProfiles)
            {
                try
                {
                    // Taking Date of the account-local time gives today's local midnight; for
                    // example, 14:30 local becomes 00:00 of the same day.
                    DateTime localAccountTime = Belvador.TimeZone.GetLocalTimeById(DateTime.UtcNow, equipProfile.Account.TimeZoneID).Date;

                    DateTime startTime = DateTime.UtcNow;

                    // Converting that midnight back to UTC makes the query window start at the
                    // account's day start, so the snapshot covers the local day so far.
                    DateTime runTimeUTC = Belvador.TimeZone.GetUTCFromLocalById(localAccountTime, equipProfile.Account.TimeZoneID);
                    // LastRunDate is saved before any data is loaded, so it is updated even when a
                    // later step throws.
                    equipProfile.LastRunDate = DateTime.UtcNow;
                    equipProfile.Save();

                    List<EquipmentSensor> es = EquipmentSensor.LoadByEquipmentProfile(equipProfile.EquipmentProfileID);
                    List<DataMessage> zoneAMessages = null;
                    // Each zone uses the first linked sensor with the given application ID; a zone
                    // with no such sensor keeps null messages and a null sensor.
                    EquipmentSensor esZoneA = es.Find(x => x.Sensor.BelvadorApplicationID == 2);
                    List<DataMessage> zoneBMessages = null;
                    EquipmentSensor esZoneB = es.Find(x => x.Sensor.BelvadorApplicationID == 94);
                    List<DataMessage> zoneCMessages = null;
                    EquipmentSensor esZoneC = es.Find(x => x.Sensor.BelvadorApplicationID == 9);
                    List<DataMessage> zoneDMessages = null;
                    EquipmentSensor esZoneD = es.Find(x => x.Sensor.BelvadorApplicationID == 84);

                    Sensor sZoneA = null;
                    Sensor sZoneB = null;
                    Sensor sZoneC = null;
                    Sensor sZoneD = null;

                    if (esZoneA != null)
                    {
                        zoneAMessages = DataMessage.LoadBySensorAndDateRange(esZoneA.SensorID, runTimeUTC, startTime, 1500);
                        sZoneA = esZoneA.Sensor;
                    }
                    if (esZoneB != null)
                    {
                        // Only zone B is sorted by MessageDate and then reversed, giving newest
                        // first; the other zones keep the loader's order.
                        zoneBMessages = (from x in DataMessage.LoadBySensorAndDateRange(esZoneB.SensorID, runTimeUTC, startTime, 1500) orderby x.MessageDate select x).Reverse().ToList();
                        sZoneB = esZoneB.Sensor;
                    }
                    if (esZoneC != null)
                    {
                        zoneCMessages = DataMessage.LoadBySensorAndDateRange(esZoneC.SensorID, runTimeUTC, startTime, 1500);
                        sZoneC = esZoneC.Sensor;
                    }
                    if (esZoneD != null)
                    {
                        zoneDMessages = DataMessage.LoadBySensorAndDateRange(esZoneD.SensorID, runTimeUTC, startTime, 1500);
                        sZoneD = esZoneD.Sensor;
                    }

                    //Populate refrigeration profile
                    DashboardRefrigeration refrigerationProfile = DashboardRefrigeration.PopulateRefrigerationData(equipProfile.Account, equipProfile.EquipmentProfileID,
                        zoneAMessages, sZoneA,
                        zoneCMessages, sZoneC,
                        zoneDMessages, sZoneD,
                        zoneBMessages, sZoneB,
                        DateTime.UtcNow);

                    refrigerationProfile.Save();

                }
                catch (Exception err)
                {
                    err.Log("RefrigerationProcessing.Run EquipmentProfileID: " + equipProfile.EquipmentProfileID + " ");
                }
            }
        }

    }
}
