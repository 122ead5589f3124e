/*
 * Maps a NotificationRecipient row and lists the recipients of one alert in id order.
 * DeviceToNotify translates between the stored device id and a Sensor object. The nested access
 * class runs the lookup query when it is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// Who an alert goes to: for a control alert the control sensor to command, with "relay1|relay2|minutes1|minutes2".
    /// </summary>
    [DBClass("NotificationRecipient")]
    public class NotificationRecipient : BaseDBObject
    {
        #region Variables
        long _NotificationRecipientID = long.MinValue;
        [DBProp("NotificationRecipientID", IsPrimaryKey = true)]
        public long NotificationRecipientID { get { return _NotificationRecipientID; } set { _NotificationRecipientID = value; } }

        long _NotificationID = long.MinValue;
        [DBProp("NotificationID")]
        public long NotificationID { get { return _NotificationID; } set { _NotificationID = value; } }

        /// <summary>
        /// long.MinValue means no device; DeviceToNotify maps it to and from null.
        /// </summary>
        long _DeviceToNotifyID = long.MinValue;
        [DBProp("DeviceToNotifyID")]
        public long DeviceToNotifyID { get { return _DeviceToNotifyID; } set { _DeviceToNotifyID = value; } }

        eNotificationType _NotificationType = eNotificationType.AutoControlSend;
        [DBProp("NotificationType")]
        public eNotificationType NotificationType { get { return _NotificationType; } set { _NotificationType = value; } }

        /// <summary>
        /// Stored as one pipe-separated string; nothing in this class splits or checks it.
        /// </summary>
        string _SerializedRecipientProperties = string.Empty;
        [DBProp("SerializedRecipientProperties", MaxLength = 255, AllowNull = true)]
        public string SerializedRecipientProperties { get { return _SerializedRecipientProperties; } set { _SerializedRecipientProperties = value; } }
        #endregion

        /// <summary>The control sensor the alert commands.</summary>
        public Sensor DeviceToNotify
        {
            // Each read runs Sensor.Load again and nothing is cached, so keep the result in a
            // local when it is used more than once.
            get { return DeviceToNotifyID == long.MinValue ? null : Sensor.Load(DeviceToNotifyID); }
            // Assigning null sets the id back to long.MinValue; a sensor is stored only through
            // its SensorID.
            set { DeviceToNotifyID = value == null ? long.MinValue : value.SensorID; }
        }

        public static List<NotificationRecipient> LoadByNotificationID(long notificationID)
        {
            // Returns the recipients in ascending NotificationRecipientID.
            return Data.NotificationRecipientAccess.LoadByNotificationID.Exec(notificationID);
        }
    }
}

namespace Belvador.Data
{
    internal class NotificationRecipientAccess
    {
        [DBMethod("NotificationRecipient_LoadByNotificationID")]
        [DBMethodBody(DBMS.SQLite, @"SELECT * FROM NotificationRecipient WHERE NotificationID = @NotificationID ORDER BY NotificationRecipientID;")]
        internal class LoadByNotificationID : BaseDBMethod
        {
            [DBMethodParam("NotificationID", typeof(long))]
            public long NotificationID { get; private set; }

            public List<Belvador.NotificationRecipient> Result { get; private set; }

            /// <summary>
            /// Sets the id, then runs the query during construction; Exec returns its Result.
            /// </summary>
            public LoadByNotificationID(long notificationID)
            {
                NotificationID = notificationID;
                Result = BaseDBObject.Load<Belvador.NotificationRecipient>(ToDataTable());
            }

            public static List<Belvador.NotificationRecipient> Exec(long notificationID)
            {
                return new LoadByNotificationID(notificationID).Result;
            }
        }
    }
}
