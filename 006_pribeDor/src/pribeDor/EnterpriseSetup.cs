using System;
using System.Collections.Generic;
using System.Linq;
using EllaTix;

namespace pribeDor
{
    /// <summary>
    /// A setting of the wizard kept in its local SQLite database (table EnterpriseSetup of DataBaseScript.CreateScript):
    /// the steps done and the values entered.
    /// </summary>
    [DBClass("EnterpriseSetup")]
    public class EnterpriseSetup : BaseDBObject
    {
        long _EnterpriseSetupID = Int64.MinValue;
        [DBProp("EnterpriseSetupID", IsPrimaryKey = true)]
        public long EnterpriseSetupID
        {
            get { return _EnterpriseSetupID; }
            set { _EnterpriseSetupID = value; }
        }

        string _KeyName = string.Empty;
        [DBProp("KeyName", AllowNull = true)]
        public string KeyName
        {
            get { return _KeyName; }
            set { _KeyName = value ?? string.Empty; }
        }

        string _Value = string.Empty;
        [DBProp("Value", AllowNull = true)]
        public string Value
        {
            get { return _Value; }
            set { _Value = value ?? string.Empty; }
        }

        /// <summary>The setting of that name; a new one (saved on Save) when there is none yet.</summary>
        public static EnterpriseSetup Find(string keyName)
        {
            EnterpriseSetup ret = LoadAll().FirstOrDefault(s => s.KeyName == keyName);
            if (ret == null)
                ret = new EnterpriseSetup { KeyName = keyName };
            return ret;
        }

        public static List<EnterpriseSetup> LoadAll()
        {
            return BaseDBObject.LoadAll<EnterpriseSetup>();
        }
    }
}
