/*
 * Reads and stores the desktop program's settings by key in the local database, falling back to
 * App.config. Find looks the key up through ConfigDataAccess.LoadByKey. When no row exists, it
 * builds a new object from the App.config entry and saves it, so later lookups are served from the
 * database and App.config is no longer consulted for that key. FindValue returns just the value,
 * and AppSettings reads App.config directly, never touching the database. LoadByKey carries SQL
 * for both SQLite and SQL Server 2008.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using EllaTix;

namespace Belvador
{
    /// <summary>
    /// A setting of the desktop program kept in the local database; a key not stored yet takes its
    /// value from the program's App.config (and is stored when App.config has one).
    /// </summary>
    [DBClass("ConfigData")]
    public class ConfigData : BaseDBObject
    {
        #region Variables

        /// <summary>
        /// Find returns an object whose ID is still Int64.MinValue when the key is neither stored
        /// nor present in App.config.
        /// </summary>
        long _ConfigDataID = Int64.MinValue;
        [DBProp("ConfigDataID", IsPrimaryKey = true)]
        public long ConfigDataID
        {
            get { return _ConfigDataID; }
            set { _ConfigDataID = value; }
        }

        string _Key = string.Empty;
        [DBProp("Key", MaxLength = 255)]
        public string Key
        {
            get { return _Key; }
            // A null assignment becomes an empty string, so Key, and Value below, never return
            // null.
            set { _Key = value ?? string.Empty; }
        }

        string _Value = string.Empty;
        [DBProp("Value", MaxLength = 2000, AllowNull = true)]
        public string Value
        {
            get { return _Value; }
            set { _Value = value ?? string.Empty; }
        }
        #endregion

        #region DB Calls
        public static ConfigData Find(string key)
        {
            // Duplicate rows for one key are ordered by ConfigDataID, so FirstOrDefault picks the
            // lowest ID.
            ConfigData ret = Data.ConfigDataAccess.LoadByKey.Exec(key).FirstOrDefault();
            if (ret == null)
            {
                ret = new ConfigData();
                ret.Key = key;
                string configValue = ConfigurationManager.AppSettings[key];
                // A missing or empty App.config entry is not saved, so the caller gets an unsaved
                // object with an empty Value, and the next call checks App.config again.
                if (string.IsNullOrEmpty(configValue) == false)
                {
                    ret.Value = configValue;
                    ret.Save();
                }
            }
            return ret;
        }

        public static string FindValue(string key)
        {
            // Never null: Find always returns an object, and the Value setter turns null into an
            // empty string.
            return ConfigData.Find(key).Value;
        }

        /// <summary>A setting read from App.config only, with the default when it is missing.</summary>
        public static string AppSettings(string key, string defaultValue)
        {
            string configValue = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(configValue) ? defaultValue : configValue;
        }
        #endregion
    }
}

namespace Belvador.Data
{
    internal class ConfigDataAccess
    {
        [DBMethod("ConfigData_LoadByKey")]
        [DBMethodBody(DBMS.SQLite, @"SELECT * FROM ConfigData WHERE [Key] = @Key ORDER BY ConfigDataID;")]
        [DBMethodBody(DBMS.SQLServer2008, @"SELECT * FROM [ConfigData] WHERE [Key] = @Key ORDER BY [ConfigDataID];")]
        internal class LoadByKey : BaseDBMethod
        {
            [DBMethodParam("Key", typeof(string))]
            public string Key { get; private set; }

            public List<Belvador.ConfigData> Result { get; private set; }

            public LoadByKey(string key)
            {
                Key = key;
                // Key is assigned before ToDataTable so the @Key parameter has its value when the
                // query runs.
                Result = BaseDBObject.Load<Belvador.ConfigData>(ToDataTable());
            }

            public static List<Belvador.ConfigData> Exec(string key)
            {
                return new LoadByKey(key).Result;
            }
        }
    }
}
