using System;
using System.Collections.Generic;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// A sensor network: the gateways and sensors that belong together (the desktop program uses network 1).
    /// </summary>
    [DBClass("CSNet")]
    public class CSNet : BaseDBObject
    {
        #region Variables
        long _CSNetID = long.MinValue;
        [DBProp("CSNetID", IsPrimaryKey = true)]
        public long CSNetID { get { return _CSNetID; } set { _CSNetID = value; } }

        string _Name = string.Empty;
        [DBProp("Name", MaxLength = 255, AllowNull = true)]
        public string Name { get { return _Name; } set { _Name = value; } }

        bool _HoldingOnlyNetwork = false;
        [DBProp("HoldingOnlyNetwork")]
        public bool HoldingOnlyNetwork { get { return _HoldingOnlyNetwork; } set { _HoldingOnlyNetwork = value; } }
        #endregion

        /// <summary>The sensors of the network.</summary>
        public List<Sensor> Sensors { get { return Sensor.LoadByCsNetID(CSNetID); } }

        #region DB Calls
        public static CSNet Load(long id)
        {
            return BaseDBObject.Load<CSNet>(id);
        }
        #endregion
    }
}
