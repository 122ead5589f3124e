/*
 * Maps the SensorNotification table, whose rows pair a SensorID with a NotificationID, and loads
 * the sensors joined to one notification. LoadByNotificationID hands the id to the nested
 * LoadSensors method object, whose constructor stores the parameter and runs the SQLite query at
 * once, so Exec only has to build it and return Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// Links an alert to a sensor it watches.
    /// </summary>
    [DBClass("SensorNotification")]
    public class SensorNotification : BaseDBObject
    {
        #region Variables
        long _SensorNotificationID = long.MinValue;
        [DBProp("SensorNotificationID", IsPrimaryKey = true)]
        public long SensorNotificationID { get { return _SensorNotificationID; } set { _SensorNotificationID = value; } }

        long _SensorID = long.MinValue;
        [DBProp("SensorID")]
        public long SensorID { get { return _SensorID; } set { _SensorID = value; } }

        long _NotificationID = long.MinValue;
        [DBProp("NotificationID")]
        public long NotificationID { get { return _NotificationID; } set { _NotificationID = value; } }
        #endregion

        /// <summary>The sensors linked to the alert.</summary>
        public static List<Sensor> LoadByNotificationID(long notificationID)
        {
            return Data.SensorNotificationAccess.LoadSensors.Exec(notificationID);
        }
    }
}

namespace Belvador.Data
{
    internal class SensorNotificationAccess
    {
        [DBMethod("SensorNotification_LoadSensors")]
        [DBMethodBody(DBMS.SQLite, @"
SELECT s.* FROM Sensor s
INNER JOIN SensorNotification sn ON sn.SensorID = s.SensorID
WHERE sn.NotificationID = @NotificationID ORDER BY s.SensorID;")]
        internal class LoadSensors : BaseDBMethod
        {
            [DBMethodParam("NotificationID", typeof(long))]
            public long NotificationID { get; private set; }

            public List<Belvador.Sensor> Result { get; private set; }

            public LoadSensors(long notificationID)
            {
                NotificationID = notificationID;
                // NotificationID must be assigned before ToDataTable runs, since the query's
                // @NotificationID comes from that attributed property. Rows come back in SensorID
                // order, and a notification with no links matches no rows through the inner join.
                Result = BaseDBObject.Load<Belvador.Sensor>(ToDataTable());
            }

            public static List<Belvador.Sensor> Exec(long notificationID)
            {
                return new LoadSensors(notificationID).Result;
            }
        }
    }
}
