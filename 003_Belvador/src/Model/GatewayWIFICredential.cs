/*
 * Maps rows of the GatewayWIFICredential table to objects and reads back every slot of one
 * gateway. LoadByGateway forwards to the nested SQL method class in Belvador.Data. That class's
 * constructor binds the gateway id, runs the query at once and turns the rows into objects through
 * BaseDBObject.Load, so a caller gets a filled list from a single call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// One of the three Wi-Fi access slots of a Wi-Fi gateway (the pass phrase is stored encrypted).
    /// </summary>
    [DBClass("GatewayWIFICredential")]
    public class GatewayWIFICredential : BaseDBObject
    {
        #region Variables
        /// <summary>
        /// long.MinValue marks a row not yet stored; GatewayID starts at the same marker until a
        /// gateway is assigned.
        /// </summary>
        long _GatewayWIFICredentialID = long.MinValue;
        [DBProp("GatewayWIFICredentialID", IsPrimaryKey = true)]
        public long GatewayWIFICredentialID { get { return _GatewayWIFICredentialID; } set { _GatewayWIFICredentialID = value; } }

        long _GatewayID = long.MinValue;
        [DBProp("GatewayID")]
        public long GatewayID { get { return _GatewayID; } set { _GatewayID = value; } }

        /// <summary>
        /// Orders the credentials: LoadByGateway returns them sorted ascending by this number.
        /// </summary>
        int _Slot = 0;
        [DBProp("Slot")]
        public int Slot { get { return _Slot; } set { _Slot = value; } }

        string _SSID = string.Empty;
        [DBProp("SSID", MaxLength = 255, AllowNull = true)]
        public string SSID { get { return _SSID; } set { _SSID = value; } }

        string _PassPhrase = string.Empty;
        [DBProp("PassPhrase", MaxLength = 255, AllowNull = true)]
        public string PassPhrase { get { return _PassPhrase; } set { _PassPhrase = value; } }

        eWIFI_SecurityMode _WIFISecurityMode = eWIFI_SecurityMode.Open;
        [DBProp("WIFISecurityMode")]
        public eWIFI_SecurityMode WIFISecurityMode { get { return _WIFISecurityMode; } set { _WIFISecurityMode = value; } }
        #endregion

        #region DB Calls
        /// <summary>
        /// Returns the gateway's credentials in ascending Slot order, with one entry per stored row
        /// for that gateway id.
        /// </summary>
        public static List<GatewayWIFICredential> LoadByGateway(long gatewayID)
        {
            return Data.GatewayWIFICredentialAccess.LoadByGateway.Exec(gatewayID);
        }
        #endregion
    }
}

namespace Belvador.Data
{
    internal class GatewayWIFICredentialAccess
    {
        [DBMethod("GatewayWIFICredential_LoadByGateway")]
        [DBMethodBody(DBMS.SQLite, @"SELECT * FROM GatewayWIFICredential WHERE GatewayID = @GatewayID ORDER BY Slot;")]
        internal class LoadByGateway : BaseDBMethod
        {
            [DBMethodParam("GatewayID", typeof(long))]
            public long GatewayID { get; private set; }

            public List<Belvador.GatewayWIFICredential> Result { get; private set; }

            public LoadByGateway(long gatewayID)
            {
                GatewayID = gatewayID;
                Result = BaseDBObject.Load<Belvador.GatewayWIFICredential>(ToDataTable());
            }

            public static List<Belvador.GatewayWIFICredential> Exec(long gatewayID)
            {
                return new LoadByGateway(gatewayID).Result;
            }
        }
    }
}
