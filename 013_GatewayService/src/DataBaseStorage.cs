/*
 * Keeps the local database schema in step with the running code. The schema version is stored in
 * the LocalConfiguration row keyed DBVersion. When that row is first read and the table or file is
 * missing, the getter creates the folder and tables and stamps them with the executing assembly's
 * version. UpdateDB then runs each registered script that is newer than the stored version and
 * records the code version. ResetToDefault and ClearMessages empty the configuration and message
 * tables, and ResetToDefault keeps DBVersion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using EllaTix;

namespace GatewayService
{
    public class DataBaseStorage
    {
        static List<DatabaseScript> _UpdateScripts;

        public static Version DataBaseVersion
        {
            get
            {
                //Try to get the DBVersion from the database.  If the database doesn't exist, it will be created.
                string value = string.Empty;
                // A missing database is recognised only by matching the lowercased exception text,
                // and any other exception is rethrown.
                try
                {
                    value = LocalConfiguration.FindValue("DBVersion");
                }
                catch (Exception ex)
                { 
                    ///Couldn't find the database or the database file.  Either way create a new one.
                    if (ex.Message.ToLower().Contains("no such table") ||
                        ex.Message.ToLower().Contains("unable to open the database file") ||
                        ex.Message.ToLower().Contains("unable to open database file")) //No such table.  Create DB
                    { 
                        DataBaseStorage.CreateDB();

                        Version newVersion = Assembly.GetExecutingAssembly().GetName().Version;
                        // Setting the property goes through Find, which inserts the DBVersion row,
                        // and SetValue then writes the same value again.
                        DataBaseStorage.DataBaseVersion = newVersion;

                        LocalConfiguration.SetValue("DBVersion", newVersion.ToString());
                        value = newVersion.ToString();
                    }
                    else
                        throw;
                }

                // An empty stored value gives version 0.0, which is below any real script version,
                // so UpdateDB would run them all; a malformed value makes the Version constructor
                // throw.
                if (string.IsNullOrEmpty(value))
                    return new Version();
                
                return new Version(value);
            }
            set 
            {
                LocalConfiguration lc = LocalConfiguration.Find("DBVersion");
                lc.Value = value.ToString();
                lc.Save();
            }
        }

        public static void UpdateDB(Version codeVersion)
        {
            //Apply the scripts that are needed.
            Version dbVersion = DataBaseVersion;

            //Apply all of the needed scripts
            foreach (DatabaseScript ds in UpdateScripts)
            {
                // The stored version is read once before the loop, so each script is compared with
                // it and not with earlier scripts. Example: stored 1.2 with scripts 1.1, 1.3 and
                // 2.0 runs only 1.3 and 2.0, in list order.
                if (dbVersion < new Version(ds.Version))
                {
                    try
                    {
                        // A failing script ends the method before the version is written, so the
                        // next call starts from the old version and reruns scripts that already
                        // succeeded.
                        Database.ExecuteNonQuery(ds.Script);
                    }
                    catch
                    { throw; }
                }
            }

            //Update the DBVersion
            DataBaseVersion = codeVersion;
        }

        public static void ResetToDefault()
        {
            //Clear local configuration
            try
            {
                // With these rows gone, later Find calls fall back to the application settings for
                // each key.
                Database.ExecuteNonQuery("DELETE FROM LocalConfiguration WHERE Key != 'DBVersion';");  //preserve the current version
            }
            catch
            { throw; }
        }

        public static void ClearMessages()
        {
            try
            {
                // Errors are caught and dropped, so the caller cannot tell whether messages were
                // deleted.
                Database.ExecuteNonQuery("DELETE FROM StoredMessage;");
            }
            catch
            { }
        }


        #region Tables and views

        static void CreateDB()
        {
            string handle = Database.DefaultProvider.ConnectionString;
            // The file path is everything after the first '=', so Data Source=C:\gw\store.db gives
            // C:\gw\store.db, and its folder is created before the tables.
            string connectionString = handle.Substring(handle.IndexOf('=') + 1);
            Directory.CreateDirectory(Path.GetDirectoryName(connectionString));
            Database.ExecuteNonQuery(CreateScript);
        }



        /// <summary>
        /// The list starts empty, so scripts run only if callers add them before UpdateDB, and they
        /// run in the order they were added.
        /// </summary>
        public static List<DatabaseScript> UpdateScripts
        {
            get
            {
                if (_UpdateScripts == null)
                {
                    _UpdateScripts = new List<DatabaseScript>();
                }
                return _UpdateScripts;
            }
        }

        public static string CreateScript
        {
            get
            {
                return @"
                        CREATE TABLE LocalConfiguration
                        (
                            LocalConfigurationID INTEGER PRIMARY KEY
                            ,Key VARCHAR
                            ,Value VARCHAR
                        );

                        CREATE TABLE StoredMessage
                        (
                            StoredMessageID INTEGER PRIMARY KEY
                            ,MessageDate DATETIME 
                            ,Message BLOB NULL
                            ,InsertDate DATETIME NULL
                            ,GatewayID INTEGER NULL
                            ,DeliveryAttempt BIT NULL
                        );

                        ";
            }
        }
        #endregion
    }
    #region DatabaseScript
    public class DatabaseScript
    {
        string _Version;
        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        string _Script;
        public string Script
        {
            get { return _Script; }
            set { _Script = value; }
        }


        public DatabaseScript(string version, string script)
        {
            Version = version;
            Script = script;
        }
    }
    #endregion

}
