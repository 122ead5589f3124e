/*
 * Maps sensor kinds with their name and OTA chunk size, and serves them from a list cached for an
 * hour so id lookups don't hit the table each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// A kind of sensor hardware (type 4 is a Wi-Fi sensor).
    /// </summary>
    [DBClass("SensorType")]
    public class SensorType : BaseDBObject
    {
        #region Variables
        long _SensorTypeID = long.MinValue;
        [DBProp("SensorTypeID", IsPrimaryKey = true)]
        public long SensorTypeID { get { return _SensorTypeID; } set { _SensorTypeID = value; } }

        string _Name = string.Empty;
        [DBProp("Name", MaxLength = 255, AllowNull = true)]
        public string Name { get { return _Name; } set { _Name = value; } }

        int _OTAChunkSize = 0;
        [DBProp("OTAChunkSize")]
        public int OTAChunkSize { get { return _OTAChunkSize; } set { _OTAChunkSize = value; } }
        #endregion

        #region DB Calls
        public static SensorType Load(long id)
        {
            // Scans the cached list and returns null for an id it doesn't contain.
            return LoadAll().FirstOrDefault(t => t.SensorTypeID == id);
        }

        /// <summary>All rows, kept an hour in the cache.</summary>
        public static List<SensorType> LoadAll()
        {
            string key = "SensorTypeList";
            List<SensorType> list = TimedCache.RetrieveObject<List<SensorType>>(key);
            if (list == null)
            {
                list = LoadAll<SensorType>();
                // A null load is not cached, so the next call queries again. A loaded list stays
                // under the fixed key for one hour, after which RetrieveObject misses and the
                // table is read anew.
                if (list != null)
                    TimedCache.AddObjectToCach(key, list, new TimeSpan(1, 0, 0));
            }
            return list;
        }
        #endregion
    }
}
