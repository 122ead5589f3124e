using System;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// What the gateway server does with the answers devices send back: acknowledged sectors, sectors
    /// read from a sensor, completed commands, parent links and gateway check-ins.
    /// </summary>
    public static class DataProcessing
    {
        /// <summary>A network status report (response 2 with payload) answers the request for network info.</summary>
        public static void ProcessGatewayMessage(GatewayMessage message, Gateway gateway, InboundPacket packet)
        {
            if (gateway != null && gateway.RetreiveNetworkInfo && packet.Response == 2 && packet.Payload.Length > 0)
            {
                gateway.RetreiveNetworkInfo = false;
                gateway.Save();
            }
        }

        /// <summary>The sensor acknowledged a written sector (12: both general, 14: both profile sectors).</summary>
        public static void SensorHasBeenUpdated(Sensor sensor, int configSection)
        {
            if (sensor == null) return;
            ClearSector(sensor, configSection);
            sensor.Save();
        }

        /// <summary>A sector the sensor reported: its settings are taken over as they are on the sensor.</summary>
        public static void UploadConfigSection(Sensor sensor, int configSection, byte[] data)
        {
            if (sensor == null || data == null || data.Length < 16) return;
            sensor.ReadConfig(configSection, data);
            sensor.Save();
            ClearSector(sensor, configSection);
            sensor.Save();
        }

        static void ClearSector(Sensor sensor, int configSection)
        {
            switch (configSection)
            {
                case 12: sensor.GeneralConfigDirty = false; sensor.GeneralConfig2Dirty = false; break;
                case 14: sensor.ProfileConfigDirty = false; sensor.ProfileConfig2Dirty = false; break;
                case 24: sensor.GeneralConfigDirty = false; break;
                case 25: sensor.GeneralConfig2Dirty = false; break;
                case 26: sensor.SensorhoodConfigDirty = false; break;
                case 28: sensor.ProfileConfigDirty = false; break;
                case 29: sensor.ProfileConfig2Dirty = false; break;
            }
        }

        /// <summary>
        /// The sensor carried out a command: the oldest queued control command is delivered; with none left
        /// (or a calibration done) nothing waits for the sensor any more.
        /// </summary>
        public static void ActionControlComplete(Sensor sensor, int actionCommand, bool isSuccess, byte[] data)
        {
            if (sensor == null || !isSuccess) return;
            NotificationRecorded next = NotificationRecorded.LoadUndelivered(sensor.SensorID).FirstOrDefault();
            if (next != null && actionCommand == 2)
            {
                next.Delivered = true;
                next.Save();
            }
            if (NotificationRecorded.LoadUndelivered(sensor.SensorID).Count == 0)
            {
                sensor.PendingActionControlCommand = false;
                sensor.Save();
            }
        }

        /// <summary>The sensor linked to a parent (gateway or repeater): it is on the network.</summary>
        public static void ParentMessage(Sensor sensor, long parentID)
        {
            if (sensor == null || !sensor.IsNewToNetwork) return;
            sensor.IsNewToNetwork = false;
            sensor.Save();
        }
    }
}
