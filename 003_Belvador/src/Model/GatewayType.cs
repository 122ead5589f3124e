/*
 * Holds per-type defaults and capability flags for gateways, and hands them out through one cached
 * list. Load picks a row by ID from LoadAll, and LoadAll queries the table only when the cache has
 * no list under its key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// A kind of gateway: what its configuration screen shows and how it is updated.
    /// </summary>
    [DBClass("GatewayType")]
    public class GatewayType : BaseDBObject
    {
        #region Variables
        long _GatewayTypeID = long.MinValue;
        [DBProp("GatewayTypeID", IsPrimaryKey = true)]
        public long GatewayTypeID { get { return _GatewayTypeID; } set { _GatewayTypeID = value; } }

        string _Name = string.Empty;
        [DBProp("Name", MaxLength = 255, AllowNull = true)]
        public string Name { get { return _Name; } set { _Name = value; } }

        /// <summary>
        /// Gateway.ResetToDefault copies this into the gateway's TransmitPower.
        /// </summary>
        int _DefaultTransmitPower = 0;
        [DBProp("DefaultTransmitPower")]
        public int DefaultTransmitPower { get { return _DefaultTransmitPower; } set { _DefaultTransmitPower = value; } }

        int _OTAChunkSize = 0;
        [DBProp("OTAChunkSize")]
        public int OTAChunkSize { get { return _OTAChunkSize; } set { _OTAChunkSize = value; } }

        byte[] _StaticEncryptionKey = null;
        [DBProp("StaticEncryptionKey")]
        public byte[] StaticEncryptionKey { get { return _StaticEncryptionKey; } set { _StaticEncryptionKey = value; } }

        bool _SupportsGatewayIP = false;
        [DBProp("SupportsGatewayIP")]
        public bool SupportsGatewayIP { get { return _SupportsGatewayIP; } set { _SupportsGatewayIP = value; } }

        bool _SupportsSecondaryDNS = false;
        [DBProp("SupportsSecondaryDNS")]
        public bool SupportsSecondaryDNS { get { return _SupportsSecondaryDNS; } set { _SupportsSecondaryDNS = value; } }

        bool _SupportsHostAddress = false;
        [DBProp("SupportsHostAddress")]
        public bool SupportsHostAddress { get { return _SupportsHostAddress; } set { _SupportsHostAddress = value; } }

        bool _SupportsHostAddress2 = false;
        [DBProp("SupportsHostAddress2")]
        public bool SupportsHostAddress2 { get { return _SupportsHostAddress2; } set { _SupportsHostAddress2 = value; } }

        bool _SupportsHostPort = false;
        [DBProp("SupportsHostPort")]
        public bool SupportsHostPort { get { return _SupportsHostPort; } set { _SupportsHostPort = value; } }

        bool _SupportsHostPort2 = false;
        [DBProp("SupportsHostPort2")]
        public bool SupportsHostPort2 { get { return _SupportsHostPort2; } set { _SupportsHostPort2 = value; } }
        #endregion

        #region DB Calls
        public static GatewayType Load(long id)
        {
            // This is a linear scan of the cached list with no per-ID query, and it returns null
            // when no row has this ID.
            return LoadAll().FirstOrDefault(t => t.GatewayTypeID == id);
        }

        /// <summary>All rows, kept an hour in the cache.</summary>
        public static List<GatewayType> LoadAll()
        {
            // The whole list is cached under this single key, and every caller of LoadAll and Load
            // reads it.
            string key = "GatewayTypeList";
            List<GatewayType> list = TimedCache.RetrieveObject<List<GatewayType>>(key);
            if (list == null)
            {
                list = LoadAll<GatewayType>();
                // A null result is not cached, so the next call queries again. Any list, even an
                // empty one, is cached for one hour, and while it is returned no query runs.
                if (list != null)
                    TimedCache.AddObjectToCach(key, list, new TimeSpan(1, 0, 0));
            }
            return list;
        }
        #endregion
    }
}
