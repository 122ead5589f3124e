/*
 * Stores one row per gateway check-in and turns a reported power word into a battery percent, a
 * calculation Gateway.Battery also uses. Reads and pruning go through nested SQLite statements in
 * Data.GatewayMessageAccess. Both statements order a gateway's messages newest first by
 * ReceivedDate and then GatewayMessageID, so LoadByGatewayWithLimit and TruncateOld agree on which
 * messages count as newest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// A check-in of a gateway: its power and the kind and count of what it sent.
    /// </summary>
    [DBClass("GatewayMessage")]
    public class GatewayMessage : BaseDBObject
    {
        #region Variables
        long _GatewayMessageID = long.MinValue;
        [DBProp("GatewayMessageID", IsPrimaryKey = true)]
        public long GatewayMessageID { get { return _GatewayMessageID; } set { _GatewayMessageID = value; } }

        long _GatewayID = long.MinValue;
        [DBProp("GatewayID")]
        public long GatewayID { get { return _GatewayID; } set { _GatewayID = value; } }

        DateTime _ReceivedDate = DateTime.MinValue;
        [DBProp("ReceivedDate")]
        public DateTime ReceivedDate { get { return _ReceivedDate; } set { _ReceivedDate = value; } }

        int _Power = 0;
        [DBProp("Power")]
        public int Power { get { return _Power; } set { _Power = value; } }

        int _MessageType = 0;
        [DBProp("MessageType")]
        public int MessageType { get { return _MessageType; } set { _MessageType = value; } }

        int _MessageCount = 0;
        [DBProp("MessageCount")]
        public int MessageCount { get { return _MessageCount; } set { _MessageCount = value; } }
        #endregion

        /// <summary>Battery percent of the reported power.</summary>
        public int Battery { get { return BatteryPercent(Power); } }

        /// <summary>Power 0 or 1 is line power (100); otherwise the low 15 bits are the battery millivolts (3300 empty, 4200 full), bit 15 charging.</summary>
        internal static int BatteryPercent(int power)
        {
            // 0 and 1 return before the voltage math, which would otherwise clamp them to 0.
            if (power == 0 || power == 1) return 100;
            // The mask keeps bits 0-14, so the charging bit never changes the percent, and any
            // power, even a negative one, becomes 0..32767.
            int millivolts = power & 0x7FFF;
            // This is linear over the 900 mV range, with integer division truncating. Charging at
            // 4000 mV (power 0x8000 | 4000) gives 700 * 100 / 900 = 77.
            int percent = (millivolts - 3300) * 100 / (4200 - 3300);
            // The result is clamped: power 5000 gives 188 and returns 100, and power 2 gives -366
            // and returns 0.
            return percent < 0 ? 0 : (percent > 100 ? 100 : percent);
        }

        #region DB Calls
        public static List<GatewayMessage> LoadByGatewayWithLimit(long gatewayID, int limit)
        {
            return Data.GatewayMessageAccess.LoadByGatewayWithLimit.Exec(gatewayID, limit);
        }

        public static GatewayMessage LoadLastByGateway(long gatewayID)
        {
            // This is Limit 1 on the newest-first query, so it returns null when the gateway has
            // no messages.
            return Data.GatewayMessageAccess.LoadByGatewayWithLimit.Exec(gatewayID, 1).FirstOrDefault();
        }

        /// <summary>Keeps only the newest messages of the gateway.</summary>
        public static void TruncateOld(long gatewayID, int keep)
        {
            Data.GatewayMessageAccess.TruncateOld.Exec(gatewayID, keep);
        }
        #endregion
    }
}

namespace Belvador.Data
{
    internal class GatewayMessageAccess
    {
        /// <summary>
        /// GatewayMessageID DESC breaks ties between equal ReceivedDate values, giving a stable
        /// newest-first order. SQLite treats a negative LIMIT as no limit.
        /// </summary>
        [DBMethod("GatewayMessage_LoadByGatewayWithLimit")]
        [DBMethodBody(DBMS.SQLite, @"SELECT * FROM GatewayMessage WHERE GatewayID = @GatewayID ORDER BY ReceivedDate DESC, GatewayMessageID DESC LIMIT @Limit;")]
        internal class LoadByGatewayWithLimit : BaseDBMethod
        {
            [DBMethodParam("GatewayID", typeof(long))]
            public long GatewayID { get; private set; }

            [DBMethodParam("Limit", typeof(int))]
            public int Limit { get; private set; }

            public List<Belvador.GatewayMessage> Result { get; private set; }

            public LoadByGatewayWithLimit(long gatewayID, int limit)
            {
                GatewayID = gatewayID;
                Limit = limit;
                Result = BaseDBObject.Load<Belvador.GatewayMessage>(ToDataTable());
            }

            public static List<Belvador.GatewayMessage> Exec(long gatewayID, int limit)
            {
                return new LoadByGatewayWithLimit(gatewayID, limit).Result;
            }
        }

        /// <summary>
        /// This deletes every message of the gateway outside the newest Keep rows, using the
        /// loader's order. With 10 messages and Keep 3, 7 are deleted. Keep 0 deletes them all, and
        /// a negative Keep deletes none because SQLite then applies no limit.
        /// </summary>
        [DBMethod("GatewayMessage_TruncateOld")]
        [DBMethodBody(DBMS.SQLite, @"
DELETE FROM GatewayMessage WHERE GatewayID = @GatewayID AND GatewayMessageID NOT IN
  (SELECT GatewayMessageID FROM GatewayMessage WHERE GatewayID = @GatewayID ORDER BY ReceivedDate DESC, GatewayMessageID DESC LIMIT @Keep);")]
        internal class TruncateOld : BaseDBMethod
        {
            [DBMethodParam("GatewayID", typeof(long))]
            public long GatewayID { get; private set; }

            [DBMethodParam("Keep", typeof(int))]
            public int Keep { get; private set; }

            public TruncateOld(long gatewayID, int keep)
            {
                GatewayID = gatewayID;
                Keep = keep;
                Execute();
            }

            public static void Exec(long gatewayID, int keep)
            {
                new TruncateOld(gatewayID, keep);
            }
        }
    }
}
