/*
 * Stores an advanced alert rule in the AdvancedNotification table and tests it against a sensor's
 * recent readings. Evaluate loads up to 1000 of the sensor's stored messages and keeps those with
 * a MessageID at or below the given one. It then averages the plot values of the first
 * ReadingCount of them. The average and the notification's compare value both become the sensor's
 * application kind through LoadBelvadorApplication and are compared by BelvadorApplicationCompare
 * with the notification's compare type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// An advanced alert rule: the average of the sensor's last readings compared with the alert's value.
    /// </summary>
    [DBClass("AdvancedNotification")]
    public class AdvancedNotification : BaseDBObject
    {
        #region Variables
        long _AdvancedNotificationID = long.MinValue;
        [DBProp("AdvancedNotificationID", IsPrimaryKey = true)]
        public long AdvancedNotificationID { get { return _AdvancedNotificationID; } set { _AdvancedNotificationID = value; } }

        string _Name = string.Empty;
        [DBProp("Name", MaxLength = 255, AllowNull = true)]
        public string Name { get { return _Name; } set { _Name = value; } }

        /// <summary>
        /// Defaults to 1; Evaluate treats zero or a negative value as 1 through Math.Max.
        /// </summary>
        int _ReadingCount = 1;
        [DBProp("ReadingCount")]
        public int ReadingCount { get { return _ReadingCount; } set { _ReadingCount = value; } }
        #endregion

        public static AdvancedNotification Load(long id)
        {
            return BaseDBObject.Load<AdvancedNotification>(id);
        }

        /// <summary>
        /// Whether the average of the sensor's last ReadingCount readings (up to the given one) meets the
        /// alert's comparison; email receives the text of the result.
        /// </summary>
        public bool Evaluate(Notification notification, long sensorID, long messageID, ref string email)
        {
            Sensor sensor = Sensor.Load(sensorID);
            // An unknown sensor yields false and leaves email untouched.
            if (sensor == null) return false;
            // Only the 1000 loaded messages are considered; for example, with ReadingCount 3,
            // messages newer than messageID are dropped first and three of the rest are averaged.
            List<DataMessage> readings = DataMessage.LoadBySensorWithLimit(sensorID, 1000)
                .Where(m => m.MessageID <= messageID).Take(Math.Max(ReadingCount, 1)).ToList();
            if (readings.Count == 0) return false;
            // The average is passed as round-trip invariant text so that LoadBelvadorApplication
            // parses back the same double.
            double average = readings.Average(m => m.AppBase.PlotValue);
            BelvadorApplicationBase value = BelvadorApplicationBase.LoadBelvadorApplication(sensor.FirmwareVersion,
                average.ToString("R", System.Globalization.CultureInfo.InvariantCulture), sensor.BelvadorApplicationID, sensorID);
            BelvadorApplicationBase compareTo = BelvadorApplicationBase.LoadBelvadorApplication(notification.Version, notification.CompareValue, sensor.BelvadorApplicationID, sensorID);
            if (!value.BelvadorApplicationCompare(value, notification.CompareType, compareTo)) return false;
            // Email is set only on a match, and readings.Count may be smaller than ReadingCount.
            email = string.Format("{0}: average of the last {1} readings is {2}", Name, readings.Count, value.NotificationString);
            return true;
        }
    }
}
