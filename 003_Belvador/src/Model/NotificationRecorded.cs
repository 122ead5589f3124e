/*
 * Records a command that an alert produced for a device, numbers it in that device's queue and
 * reads back what is still owed. NextQueueID takes the largest QueueID stored for the device and
 * adds one. LoadUndelivered returns the rows not yet marked Delivered, in ascending QueueID.
 * Saving each row with the number from NextQueueID therefore keeps the device's commands in the
 * order they were raised. Both go through SQL classes in Belvador.Data that run their statement
 * when constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// An alert that went off for a device to command; it waits in the device's queue until the device acknowledges the command.
    /// </summary>
    [DBClass("NotificationRecorded")]
    public class NotificationRecorded : BaseDBObject
    {
        #region Variables
        long _NotificationRecordedID = long.MinValue;
        [DBProp("NotificationRecordedID", IsPrimaryKey = true)]
        public long NotificationRecordedID { get { return _NotificationRecordedID; } set { _NotificationRecordedID = value; } }

        long _NotificationID = long.MinValue;
        [DBProp("NotificationID")]
        public long NotificationID { get { return _NotificationID; } set { _NotificationID = value; } }

        long _SensorID = long.MinValue;
        [DBProp("SensorID")]
        public long SensorID { get { return _SensorID; } set { _SensorID = value; } }

        long _GatewayID = long.MinValue;
        [DBProp("GatewayID")]
        public long GatewayID { get { return _GatewayID; } set { _GatewayID = value; } }

        /// <summary>
        /// The device whose queue this row belongs to; both queries filter on this column, not on
        /// SensorID or GatewayID.
        /// </summary>
        long _SentToDeviceID = long.MinValue;
        [DBProp("SentToDeviceID")]
        public long SentToDeviceID { get { return _SentToDeviceID; } set { _SentToDeviceID = value; } }

        DateTime _NotificationDate = DateTime.MinValue;
        [DBProp("NotificationDate")]
        public DateTime NotificationDate { get { return _NotificationDate; } set { _NotificationDate = value; } }

        eNotificationType _NotificationType = eNotificationType.AutoControlSend;
        [DBProp("NotificationType")]
        public eNotificationType NotificationType { get { return _NotificationType; } set { _NotificationType = value; } }

        string _SerializedRecipientProperties = string.Empty;
        [DBProp("SerializedRecipientProperties", MaxLength = 255, AllowNull = true)]
        public string SerializedRecipientProperties { get { return _SerializedRecipientProperties; } set { _SerializedRecipientProperties = value; } }

        /// <summary>
        /// A row stays in LoadUndelivered's result until this is set and saved.
        /// </summary>
        bool _Delivered = false;
        [DBProp("Delivered")]
        public bool Delivered { get { return _Delivered; } set { _Delivered = value; } }

        /// <summary>
        /// Position in the device's queue; it orders rows only among those with the same
        /// SentToDeviceID.
        /// </summary>
        long _QueueID = 0;
        [DBProp("QueueID")]
        public long QueueID { get { return _QueueID; } set { _QueueID = value; } }
        #endregion

        /// <summary>The next queue number of the device.</summary>
        public static long NextQueueID(long deviceID)
        {
            // Example: a device with rows numbered 3 and 4 gets 5. The number is read, not
            // reserved, so two callers that ask before either saves receive the same value.
            return Data.NotificationRecordedAccess.MaxQueueID.Exec(deviceID) + 1;
        }

        /// <summary>Commands still to be delivered to the device, in queue order.</summary>
        internal static List<NotificationRecorded> LoadUndelivered(long deviceID)
        {
            // Delivered rows are skipped whatever their QueueID, so the result can start at any
            // number.
            return Data.NotificationRecordedAccess.LoadUndelivered.Exec(deviceID);
        }
    }
}

namespace Belvador.Data
{
    internal class NotificationRecordedAccess
    {
        /// <summary>
        /// MAX runs over all of the device's rows, delivered or not, so numbers keep rising after
        /// earlier commands are acknowledged.
        /// </summary>
        [DBMethod("NotificationRecorded_MaxQueueID")]
        [DBMethodBody(DBMS.SQLite, @"SELECT MAX(QueueID) FROM NotificationRecorded WHERE SentToDeviceID = @DeviceID;")]
        internal class MaxQueueID : BaseDBMethod
        {
            [DBMethodParam("DeviceID", typeof(long))]
            public long DeviceID { get; private set; }

            public long Result { get; private set; }

            public MaxQueueID(long deviceID)
            {
                DeviceID = deviceID;
                // ToScalarValue<long> converts the single value the statement returns.
                Result = ToScalarValue<long>();
            }

            public static long Exec(long deviceID)
            {
                return new MaxQueueID(deviceID).Result;
            }
        }

        [DBMethod("NotificationRecorded_LoadUndelivered")]
        [DBMethodBody(DBMS.SQLite, @"SELECT * FROM NotificationRecorded WHERE SentToDeviceID = @DeviceID AND Delivered = 0 ORDER BY QueueID;")]
        internal class LoadUndelivered : BaseDBMethod
        {
            [DBMethodParam("DeviceID", typeof(long))]
            public long DeviceID { get; private set; }

            public List<Belvador.NotificationRecorded> Result { get; private set; }

            public LoadUndelivered(long deviceID)
            {
                DeviceID = deviceID;
                Result = BaseDBObject.Load<Belvador.NotificationRecorded>(ToDataTable());
            }

            public static List<Belvador.NotificationRecorded> Exec(long deviceID)
            {
                return new LoadUndelivered(deviceID).Result;
            }
        }
    }
}
