/*
 * Chooses the provider, either the thread's override or a default built lazily from configuration.
 * It builds commands through that provider, opens a new connection for each call and reads results
 * into DataTables. Every helper resolves DefaultProvider when it runs, so parameters, commands and
 * connections all come from the provider current on the calling thread. The DBProvider subclasses
 * supply the parts that differ by database: command creation, connection setup, the identity query
 * and name quoting.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using Microsoft.Data.Sqlite;

namespace EllaTix
{
    /// <summary>
    /// Runs SQL against the database in use. The default provider and its connection string come from the
    /// application's connectionStrings (its own last entry; providerName "System.Data.SqlClient"/"SqlServer" chooses
    /// SQL Server, anything else SQLite). UsingProvider switches the provider for the calls made inside its action.
    /// </summary>
    public static class Database
    {
        /// <summary>
        /// Guards the lazy creation of _Default.
        /// </summary>
        static readonly object _Lock = new object();
        static DBProvider _Default;

        /// <summary>
        /// Each thread has its own override, which is set only inside UsingProvider and does not
        /// flow to other threads.
        /// </summary>
        [ThreadStatic]
        static DBProvider _Current;

        public static DBProvider DefaultProvider
        {
            get
            {
                // The override is checked before taking the lock, so calls inside UsingProvider
                // never contend.
                if (_Current != null)
                    return _Current;

                lock (_Lock)
                {
                    // Configuration is read on first use, and the result is kept for the life of
                    // the process.
                    if (_Default == null)
                        _Default = FromConfiguration();
                    return _Default;
                }
            }
        }

        /// <summary>
        /// Runs the action with a provider of the given name ("SQLite" or "SqlServer") as DefaultProvider on this thread.
        /// The provider starts with the default's connection string when it is of the same kind.
        /// </summary>
        public static void UsingProvider(string providerName, Action action)
        {
            DBProvider previous = _Current;
            DBProvider provider = DBProvider.Create(providerName);
            // This resolves any enclosing override as well, so a nested call of the same kind
            // inherits the outer connection string. A provider of a different kind starts with an
            // empty one.
            DBProvider current = DefaultProvider;
            if (current.Name == provider.Name)
                provider.ConnectionString = current.ConnectionString;

            _Current = provider;
            try
            {
                action();
            }
            finally
            {
                // The previous provider is restored even when the action throws, so nested calls
                // unwind correctly.
                _Current = previous;
            }
        }

        public static int ExecuteNonQuery(string sql)
        {
            return ExecuteNonQuery(sql, CommandType.Text);
        }

        /// <summary>
        /// The command has no connection yet. ExecuteQuery, or the caller, supplies one.
        /// </summary>
        public static DbCommand GetDBCommand(string sql)
        {
            DbCommand cmd = DefaultProvider.CreateCommand();
            cmd.CommandText = sql;
            return cmd;
        }

        public static DbParameter GetParameter(string name, object value)
        {
            // A throwaway command of the current provider creates the parameter, so its type
            // matches the provider. "Id" becomes "@Id", and a null value becomes DBNull.
            DbParameter p = DefaultProvider.CreateCommand().CreateParameter();
            p.ParameterName = name.StartsWith("@") ? name : "@" + name;
            p.Value = value ?? DBNull.Value;
            return p;
        }

        public static DataSet ExecuteQuery(DbCommand cmd)
        {
            // Only a connection opened here is disposed here. A caller's connection is left open.
            bool ownConnection = cmd.Connection == null;
            if (ownConnection)
                cmd.Connection = DefaultProvider.OpenConnection();
            try
            {
                DataSet ds = new DataSet();
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    // Each result set becomes one table, including an empty first one.
                    do
                    {
                        ds.Tables.Add(ReadTable(reader));
                    }
                    while (reader.NextResult());
                }
                return ds;
            }
            finally
            {
                if (ownConnection)
                {
                    cmd.Connection.Dispose();
                    // Clearing the connection lets the same command run again.
                    cmd.Connection = null;
                }
            }
        }

        internal static int ExecuteNonQuery(string sql, CommandType type, params DbParameter[] parameters)
        {
            using (DbCommand cmd = GetDBCommand(sql, type, parameters))
            using (cmd.Connection = DefaultProvider.OpenConnection())
            {
                return cmd.ExecuteNonQuery();
            }
        }

        internal static object ExecuteScalar(string sql, params DbParameter[] parameters)
        {
            using (DbCommand cmd = GetDBCommand(sql, CommandType.Text, parameters))
            using (cmd.Connection = DefaultProvider.OpenConnection())
            {
                return cmd.ExecuteScalar();
            }
        }

        internal static DataTable ExecuteTable(string sql, CommandType type, params DbParameter[] parameters)
        {
            using (DbCommand cmd = GetDBCommand(sql, type, parameters))
            {
                DataSet ds = ExecuteQuery(cmd);
                // With no result set, an empty table is returned, and callers see zero rows.
                return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
            }
        }

        static DbCommand GetDBCommand(string sql, CommandType type, DbParameter[] parameters)
        {
            DbCommand cmd = GetDBCommand(sql);
            cmd.CommandType = type;
            foreach (DbParameter p in parameters)
                cmd.Parameters.Add(p);
            return cmd;
        }

        /// <summary>
        /// Reads one result set. A column takes the type of its values when they all share one, else object.
        /// </summary>
        static DataTable ReadTable(DbDataReader reader)
        {
            // Rows are buffered first, because the column types are decided from the values
            // themselves.
            DataTable dt = new DataTable();
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] values = new object[reader.FieldCount];
                reader.GetValues(values);
                rows.Add(values);
            }

            // For example, the values 1L, 2L and NULL give Int64, while 1L and "x" give object. A
            // column that is entirely NULL takes the reader's declared type.
            for (int i = 0; i < reader.FieldCount; i++)
            {
                Type type = null;
                foreach (object[] row in rows)
                {
                    if (row[i] == null || row[i] is DBNull)
                        continue;
                    if (type == null)
                        type = row[i].GetType();
                    else if (type != row[i].GetType())
                    {
                        type = typeof(object);
                        break;
                    }
                }
                if (type == null)
                {
                    // Any exception here falls back to object.
                    try { type = reader.GetFieldType(i); }
                    catch { type = typeof(object); }
                }

                string name = reader.GetName(i);
                // Blank and repeated names are renamed by position: a second "Id" at index 2
                // becomes "Column3".
                if (string.IsNullOrEmpty(name) || dt.Columns.Contains(name))
                    name = "Column" + (i + 1);
                dt.Columns.Add(name, type ?? typeof(object));
            }

            // LoadDataRow with true accepts each row, so loaded rows are Unchanged. BeginLoadData
            // and EndLoadData bracket the loop to suspend checks while it runs.
            dt.BeginLoadData();
            foreach (object[] row in rows)
                dt.LoadDataRow(row, true);
            dt.EndLoadData();
            return dt;
        }

        static DBProvider FromConfiguration()
        {
            ConnectionStringSettings chosen = null;
            // The loop keeps the last entry that did not come from machine.config.
            foreach (ConnectionStringSettings cs in ConfigurationManager.ConnectionStrings)
            {
                if (!IsMachineEntry(cs))
                    chosen = cs;
            }

            // With no entry, SQLite is used with an empty connection string.
            if (chosen == null)
                return DBProvider.Create("SQLite");

            string providerName = chosen.ProviderName ?? string.Empty;
            // The provider name is matched by substring: "System.Data.SqlClient" selects
            // SqlServer, and any other name selects SQLite.
            DBProvider provider = DBProvider.Create(providerName.IndexOf("SqlClient", StringComparison.OrdinalIgnoreCase) >= 0 ||
                providerName.IndexOf("SqlServer", StringComparison.OrdinalIgnoreCase) >= 0 ? "SqlServer" : "SQLite");
            provider.ConnectionString = chosen.ConnectionString;
            return provider;
        }

        static bool IsMachineEntry(ConnectionStringSettings cs)
        {
            // An entry is recognized by its source file when that is known, and otherwise by the
            // two names below.
            string source = cs.ElementInformation.Source;
            if (!string.IsNullOrEmpty(source))
                return Path.GetFileName(source).Equals("machine.config", StringComparison.OrdinalIgnoreCase);
            return cs.Name == "LocalSqlServer" || cs.Name == "LocalSqliteServer";
        }
    }

    /// <summary>
    /// A database provider: its kind and connection string.
    /// </summary>
    public abstract class DBProvider
    {
        /// <summary>
        /// Never null: the setter maps null to empty.
        /// </summary>
        string _ConnectionString = string.Empty;

        public string Name { get; private set; }

        public DBMS DBMS { get; private set; }

        public string ConnectionString
        {
            get { return _ConnectionString; }
            set { _ConnectionString = value ?? string.Empty; }
        }

        internal DBProvider(string name, DBMS dbms)
        {
            Name = name;
            DBMS = dbms;
        }

        /// <summary>
        /// Names are case-insensitive, and any other name throws.
        /// </summary>
        internal static DBProvider Create(string name)
        {
            if (string.Equals(name, "SQLite", StringComparison.OrdinalIgnoreCase))
                return new SQLiteProvider();
            if (string.Equals(name, "SqlServer", StringComparison.OrdinalIgnoreCase))
                return new SqlServerProvider();
            throw new ArgumentException("Unknown database provider: " + name);
        }

        internal abstract DbCommand CreateCommand();

        internal abstract DbConnection OpenConnection();

        /// <summary>The statement, run right after an insert in the same batch, that returns the new key.</summary>
        internal abstract string IdentitySelect { get; }

        internal abstract string QuoteName(string name);
    }

    internal class SQLiteProvider : DBProvider
    {
        /// <summary>
        /// The native SQLite library is initialized once per process, before the first connection
        /// opens.
        /// </summary>
        static readonly object _InitLock = new object();
        static bool _Initialized;

        /// <summary>
        /// Only these keywords are passed through to Microsoft.Data.Sqlite.
        /// </summary>
        static readonly string[] Keywords = { "Data Source", "DataSource", "Filename", "Mode", "Cache", "Password", "Foreign Keys",
            "Recursive Triggers", "Default Timeout", "Command Timeout", "Pooling", "Vfs" };

        internal SQLiteProvider() : base("SQLite", DBMS.SQLite) { }

        internal override DbCommand CreateCommand()
        {
            return new SqliteCommand();
        }

        internal override DbConnection OpenConnection()
        {
            lock (_InitLock)
            {
                if (!_Initialized)
                {
                    SQLitePCL.Batteries.Init();
                    _Initialized = true;
                }
            }

            SqliteConnection con = new SqliteConnection(Translate(ConnectionString));
            con.Open();
            return con;
        }

        /// <summary>
        /// Keeps the keywords Microsoft.Data.Sqlite knows (drops e.g. Version=3) and turns Windows path separators into this platform's.
        /// </summary>
        static string Translate(string connectionString)
        {
            DbConnectionStringBuilder source = new DbConnectionStringBuilder();
            source.ConnectionString = connectionString;
            SqliteConnectionStringBuilder target = new SqliteConnectionStringBuilder();
            foreach (string key in source.Keys)
            {
                // The list's spelling wins, so "data source=db\app.db;Version=3" keeps "Data
                // Source" with the value db/app.db on Linux and drops Version.
                string keyword = Array.Find(Keywords, k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
                if (keyword == null)
                    continue;
                string value = Convert.ToString(source[key]);
                if (keyword == "Data Source" || keyword == "DataSource" || keyword == "Filename")
                {
                    if (Path.DirectorySeparatorChar == '/')
                        value = value.Replace('\\', '/');
                }
                target[keyword] = value;
            }
            return target.ConnectionString;
        }

        internal override string IdentitySelect
        {
            get { return "SELECT last_insert_rowid();"; }
        }

        internal override string QuoteName(string name)
        {
            // Doubles embedded quotes, so my"t becomes "my""t".
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }

    internal class SqlServerProvider : DBProvider
    {
        /// <summary>
        /// Reports SQLServer2008, so BaseDBMethod looks for SQLServer2008 bodies first.
        /// </summary>
        internal SqlServerProvider() : base("SqlServer", DBMS.SQLServer2008) { }

        /// <summary>
        /// The client comes from DbProviderFactories: a client that a configuration registers as "EllaTix.SqlServer" wins
        /// over "System.Data.SqlClient" (Mono ignores a configuration's removal of the machine-wide entry).
        /// </summary>
        static DbProviderFactory Factory
        {
            get
            {
                // Every access queries the factories again, and each failure falls through to the
                // next choice.
                try { return DbProviderFactories.GetFactory("EllaTix.SqlServer"); } catch { }
                try
                {
                    return DbProviderFactories.GetFactory("System.Data.SqlClient");
                }
                catch
                {
                    // If no factory is registered, the built-in SqlClient factory is used.
                    return SqlClientFactory.Instance;
                }
            }
        }

        internal override DbCommand CreateCommand()
        {
            return Factory.CreateCommand();
        }

        internal override DbConnection OpenConnection()
        {
            // Every call creates and opens a new connection.
            DbConnection con = Factory.CreateConnection();
            con.ConnectionString = ConnectionString;
            con.Open();
            return con;
        }

        internal override string IdentitySelect
        {
            // SCOPE_IDENTITY returns a decimal, so the cast makes the scalar a long.
            get { return "SELECT CAST(SCOPE_IDENTITY() AS BIGINT);"; }
        }

        internal override string QuoteName(string name)
        {
            // Doubles closing brackets, so Order]x becomes [Order]]x].
            return "[" + name.Replace("]", "]]") + "]";
        }
    }
}
