/*
 * Maps the RapidMessageType lookup table, whose Rank orders packs in RapidMessage.LoadAvailable.
 * All rows are kept in TimedCache under one key for two hours. Load reads from that cached list
 * before falling back to a single-row database load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseApplication;
using EllaTix;

namespace Belvador
{
    [DBClass("RapidMessageType")]
    public class RapidMessageType : BaseDBObject
    {
        #region Private Fields

        private long _RapidMessageTypeID = long.MinValue;
        private string _Name = string.Empty;
        private string _Description = string.Empty;
        private int _Rank = int.MinValue;

        #endregion

        #region Public Properties

        [DBProp("RapidMessageTypeID", IsPrimaryKey = true)]
        public long RapidMessageTypeID
        {
            get { return _RapidMessageTypeID; }
            set { _RapidMessageTypeID = value; }
        }

        [DBProp("Name", MaxLength = 255, AllowNull = true)]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        [DBProp("Description", MaxLength = 2000, AllowNull = true)]
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        [DBProp("Rank")]
        public int Rank
        {
            get { return _Rank; }
            set { _Rank = value; }
        }

        #endregion

        #region Constructors

        public RapidMessageType() { }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Loads an RapidMessageType from the database. If no RapidMessageType with the specified ID exists then it returns null.
        /// </summary>
        /// <param name="id">RapidMessageTypeID of the RapidMessageType.</param>
        /// <returns>An RapidMessageType</returns>
        public static RapidMessageType Load(long id)
        {
            // An ID missing from the list, such as a type added after the cache was filled, is
            // loaded directly and appended to the list LoadAll returns.
            var retVal = LoadAll().FirstOrDefault(t => t.RapidMessageTypeID == id);

            if (retVal == null)
            {
                retVal = Load<RapidMessageType>(id);

                // A null result, for an ID with no row, is not appended, so the next call for that
                // ID queries the database again.
                if (retVal != null) LoadAll().Add(retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Load all 
        /// </summary>
        /// <returns>A list of all RapidMessageType</returns>
        public static List<RapidMessageType> LoadAll()
        {
            string key = "RapidMessageTypeList";

            // On a cache miss or expiry the whole table is reloaded and stored again for another
            // two hours, and a null load is not cached.
            List<RapidMessageType> list = TimedCache.RetrieveObject<List<RapidMessageType>>(key);
            if (list == null)
            {
                list = LoadAll<RapidMessageType>();
                if (list != null)
                    TimedCache.AddObjectToCach(key, list, new TimeSpan(2, 0, 0));
            }
            return list;
        }

        #endregion
    }
}
