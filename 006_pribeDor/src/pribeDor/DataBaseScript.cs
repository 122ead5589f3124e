/*
 * Holds SQL text for a local database. Each instance pairs a version string with an upgrade script
 * for the shared UpdateScripts list, and static properties return fixed scripts for creating,
 * clearing and trimming.
 */
namespace pribeDor
{
    using System.Collections.Generic;

    public class DataBaseScript
    {
        /// <summary>
        /// Backing field for UpdateScripts; it stays null until the property is first read.
        /// </summary>
        private static List<DataBaseScript> _UpdateScripts;

        private string _version;
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        private string _script;
        public string Script
        {
            get { return _script; }
            set { _script = value; }
        }

        public DataBaseScript(string version, string script)
        {
            Version = version;
            Script = script;
        }

        /// <summary>
        /// Creates the list on first access and returns that same instance on every later get; the
        /// list starts empty, and callers add the versioned scripts.
        /// </summary>
        public static List<DataBaseScript> UpdateScripts
        {
            get
            {
                if (_UpdateScripts == null)
                {
                    _UpdateScripts = new List<DataBaseScript>();
                }
                return _UpdateScripts;
            }

        }

        /// <summary>
        /// Creates one key/value settings table, EnterpriseSetup, keyed by an integer ID, with both
        /// columns allowing null.
        /// </summary>
        public static string CreateScript
        {
            get
            {
                return @" 
                                CREATE TABLE EnterpriseSetup (
	                                EnterpriseSetupID INTEGER PRIMARY KEY  ,
	                                KeyName VARCHAR NULL,
                                    Value VARCHAR NULL
                                );
                              
                               ";
            }
        }

        /// <summary>
        /// Removes every row from UpdateConfigData but leaves the table itself in place.
        /// </summary>
        public static string ClearScript
        {
            get
            {
                return @"
                        DELETE FROM UpdateConfigData;
                       
                        ";
            }
        }

        /// <summary>
        /// Contains only whitespace, so running it executes no statement.
        /// </summary>
        public static string TrimScript
        {
            get
            {
                return @"
                        
                        
                        ";
            }
        }




    }
}
