/*
 * Maps the PowerSource table and serves every lookup from one cached list. Load searches the list
 * from LoadAll, which reads the whole table only when the TimedCache entry is missing or expired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// A sensor power supply with the voltages of an empty and a full battery (equal for line power).
    /// </summary>
    [DBClass("PowerSource")]
    public class PowerSource : BaseDBObject
    {
        #region Variables
        long _PowerSourceID = long.MinValue;
        [DBProp("PowerSourceID", IsPrimaryKey = true)]
        public long PowerSourceID { get { return _PowerSourceID; } set { _PowerSourceID = value; } }

        string _Name = string.Empty;
        [DBProp("Name", MaxLength = 255, AllowNull = true)]
        public string Name { get { return _Name; } set { _Name = value; } }

        double _VoltageForZeroPercent = 0;
        [DBProp("VoltageForZeroPercent")]
        public double VoltageForZeroPercent { get { return _VoltageForZeroPercent; } set { _VoltageForZeroPercent = value; } }

        double _VoltageForOneHundredPercent = 0;
        [DBProp("VoltageForOneHundredPercent")]
        public double VoltageForOneHundredPercent { get { return _VoltageForOneHundredPercent; } set { _VoltageForOneHundredPercent = value; } }
        #endregion

        #region DB Calls
        public static PowerSource Load(long id)
        {
            // Returns null when no row has the id. Because the list is cached, a new or changed
            // row can take up to an hour to show here.
            return LoadAll().FirstOrDefault(t => t.PowerSourceID == id);
        }

        /// <summary>All rows, kept an hour in the cache.</summary>
        public static List<PowerSource> LoadAll()
        {
            string key = "PowerSourceList";
            List<PowerSource> list = TimedCache.RetrieveObject<List<PowerSource>>(key);
            if (list == null)
            {
                // A null result is not cached, so the next call queries again.
                list = LoadAll<PowerSource>();
                if (list != null)
                    TimedCache.AddObjectToCach(key, list, new TimeSpan(1, 0, 0));
            }
            return list;
        }
        #endregion
    }
}
