/*
 * Keeps per-sensor name/value settings as database rows and gives typed access to them.
 * LoadBySensor fetches all rows of a sensor by its foreign key and caches that list for one hour.
 * Get returns the value of the first row whose name matches exactly, or the caller's default. Set
 * updates or creates the row, saves it, and then clears the cached list, so the next Get reloads
 * from the database and sees the change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// A named display setting of one sensor (temperature scale, labels, scaling values, relay names),
    /// read through the sensor kinds' static helpers; a sensor's list is cached for an hour.
    /// </summary>
    [DBClass("SensorAttribute")]
    public class SensorAttribute : BaseDBObject
    {
        #region Variables
        long _SensorAttributeID = long.MinValue;
        [DBProp("SensorAttributeID", IsPrimaryKey = true)]
        public long SensorAttributeID { get { return _SensorAttributeID; } set { _SensorAttributeID = value; } }

        long _SensorID = long.MinValue;
        [DBProp("SensorID")]
        [DBForeignKey("Sensor", "SensorID")]
        public long SensorID { get { return _SensorID; } set { _SensorID = value; } }

        string _Name = string.Empty;
        [DBProp("Name", MaxLength = 255)]
        public string Name { get { return _Name; } set { _Name = value; } }

        string _Value = string.Empty;
        [DBProp("Value", MaxLength = 255, AllowNull = true)]
        public string Value { get { return _Value; } set { _Value = value; } }
        #endregion

        static string CacheKey(long sensorID) { return "SensorAttributes" + sensorID; }

        static List<SensorAttribute> LoadBySensor(long sensorID)
        {
            // The cache key includes the sensor ID, so each sensor has its own cached list; sensor
            // 7 uses "SensorAttributes7".
            List<SensorAttribute> list = TimedCache.RetrieveObject<List<SensorAttribute>>(CacheKey(sensorID));
            if (list == null)
            {
                list = BaseDBObject.LoadByForeignKey<SensorAttribute>("SensorID", sensorID);
                TimedCache.AddObjectToCach(CacheKey(sensorID), list, new TimeSpan(1, 0, 0));
            }
            return list;
        }

        /// <summary>Drops the cached list so the next read comes from the database.</summary>
        public static void ResetAttributeList(long sensorID)
        {
            // Stores null with a zero lifetime under the key; LoadBySensor treats a null result as
            // a miss and queries again.
            TimedCache.AddObjectToCach(CacheKey(sensorID), null, TimeSpan.Zero);
        }

        internal static string Get(long sensorID, string name, string defaultValue)
        {
            // Names are compared case-sensitively, and if a sensor has two rows with the same
            // name, only the first one is used.
            SensorAttribute a = LoadBySensor(sensorID).FirstOrDefault(x => x.Name == name);
            return a == null ? defaultValue : a.Value;
        }

        internal static double Get(long sensorID, string name, double defaultValue)
        {
            double d;
            // Passing null as the default means a missing attribute gives TryParse a null string,
            // which fails, so a missing value and an unparsable value both return defaultValue.
            // The invariant culture reads "1.5" as one and a half on any machine locale.
            return double.TryParse(Get(sensorID, name, (string)null), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : defaultValue;
        }

        internal static void Set(long sensorID, string name, string value)
        {
            // Reuses the existing row when there is one; otherwise it builds a new row for this
            // sensor, which Save then writes.
            SensorAttribute a = LoadBySensor(sensorID).FirstOrDefault(x => x.Name == name)
                ?? new SensorAttribute() { SensorID = sensorID, Name = name };
            a.Value = value;
            a.Save();
            // The cache is cleared only after Save, so a new row appears on the next read.
            ResetAttributeList(sensorID);
        }

        internal static void Set(long sensorID, string name, double value)
        {
            // Round-trip "R" formatting with the invariant culture writes text that the double Get
            // parses back to the same value.
            Set(sensorID, name, value.ToString("R", CultureInfo.InvariantCulture));
        }
    }
}
