/*
 * Maps the BelvadorApplication table and serves its rows from one TimedCache entry that lasts an
 * hour and is shared by every caller. LoadAll fills the cache on a miss, and Load searches that
 * cached list, so a lookup by id runs no query while the list is cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// A sensor application (what the sensor measures); its id selects the sensor kind and its setting screens.
    /// </summary>
    [DBClass("BelvadorApplication")]
    public class BelvadorApplication : BaseDBObject
    {
        #region Variables
        long _BelvadorApplicationID = long.MinValue;
        [DBProp("BelvadorApplicationID", IsPrimaryKey = true)]
        public long BelvadorApplicationID { get { return _BelvadorApplicationID; } set { _BelvadorApplicationID = value; } }

        string _ApplicationName = string.Empty;
        [DBProp("ApplicationName", MaxLength = 255, AllowNull = true)]
        public string ApplicationName { get { return _ApplicationName; } set { _ApplicationName = value; } }

        /// <summary>
        /// New objects default to the Interval profile type.
        /// </summary>
        eApplicationProfileType _IsTriggerProfile = eApplicationProfileType.Interval;
        [DBProp("IsTriggerProfile")]
        public eApplicationProfileType IsTriggerProfile { get { return _IsTriggerProfile; } set { _IsTriggerProfile = value; } }
        #endregion

        #region DB Calls
        public static BelvadorApplication Load(long id)
        {
            // Returns null for an unknown id; the row it finds may be up to an hour old.
            return LoadAll().FirstOrDefault(t => t.BelvadorApplicationID == id);
        }

        /// <summary>All rows, kept an hour in the cache.</summary>
        public static List<BelvadorApplication> LoadAll()
        {
            string key = "BelvadorApplicationList";
            List<BelvadorApplication> list = TimedCache.RetrieveObject<List<BelvadorApplication>>(key);
            if (list == null)
            {
                list = LoadAll<BelvadorApplication>();
                // A null result is not cached, so the next call queries the table again.
                if (list != null)
                    TimedCache.AddObjectToCach(key, list, new TimeSpan(1, 0, 0));
            }
            return list;
        }
        #endregion
    }
}
