/*
 * Maps a key and value table row, with lookups that fall back to the application settings. Find
 * scans all loaded rows for the first exact key match. When none exists, it builds a new row for
 * the key, takes its value from the same-named app setting, and saves it only when that setting is
 * non-empty. FindValue, SetValue and SetDefault all go through Find.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using EllaTix;

namespace GatewayService
{
    [DBClass("LocalConfiguration")]
    public class LocalConfiguration : BaseDBObject
    {
        #region Variables

        long _LocalConfigurationID = Int64.MinValue;
        [DBProp("LocalConfigurationID", IsPrimaryKey = true)]
        public long LocalConfigurationID
        {
            get { return _LocalConfigurationID; }
            set { _LocalConfigurationID = value; }
        }

        string _Key = string.Empty;
        [DBProp("Key", MaxLength = 255)]
        public String Key
        {
            get { return _Key; }
            // Null is stored as an empty string, so neither Key nor Value is ever null.
            set
            {
                if (value == null)
                    _Key = string.Empty;
                else
                    _Key = value;
            }
        }

        string _Value = string.Empty;
        [DBProp("Value", MaxLength = 255)]
        public String Value
        {
            get { return _Value; }
            set
            {
                if (value == null)
                    _Value = string.Empty;
                else
                    _Value = value;
            }
        }
        #endregion

        #region DB Calls
        static public LocalConfiguration Load(long ID)
        {
            return BaseDBObject.Load<LocalConfiguration>(ID);
        }

        public static LocalConfiguration Find(string key)
        {
            LocalConfiguration ret = LocalConfiguration.LoadAll().Where(cd => cd.Key == key).FirstOrDefault();
            if (ret == null)
            {
                ret = new LocalConfiguration();
                ret.Key = key;
                // With no matching app setting, the returned row is unsaved and its Value is
                // empty, so FindValue gives an empty string; a later Save, as in SetValue, inserts
                // it.
                string configValue = ConfigurationManager.AppSettings[key];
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
            return LocalConfiguration.Find(key).Value;
        }

        public static void SetValue(string key, string value)
        {
            LocalConfiguration c = LocalConfiguration.Find(key);
            c.Value = value;
            c.Save();
        }

        public static void SetDefault(string key)
        {
            LocalConfiguration c = LocalConfiguration.Find(key);
            // Deleting and then calling Find again replaces the stored value with the app setting,
            // or leaves no row when that setting is empty.
            c.Delete();
            LocalConfiguration.Find(key);
            
        }

        static private List<LocalConfiguration> LoadAll()
        {
            return BaseDBObject.LoadAll<LocalConfiguration>();
        }


        #endregion

    }
}
