// Stand-in for SQL Server, which cannot run here: a DbProviderFactory that hands the work of the "System.Data.SqlClient"
// provider to a MariaDB server through MySqlConnector. A program's App.config registers it under the invariant name
// "System.Data.SqlClient" (system.data/DbProviderFactories), where EllaTix's "SqlServer" provider takes its client from.
// Each connection runs in MariaDB's MSSQL mode ([name] quoting); each command's text has the few T-SQL forms that
// MariaDB lacks turned into MariaDB's: SCOPE_IDENTITY(), IDENTITY(1,1), NVARCHAR(MAX), BIT.
// The connection string is the SQL Server one (Server=...;Database=...;Uid=...;Pwd=...), which MySqlConnector reads as is.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace SqlServerOnMariaDb
{
    public sealed class MariaDbFactory : DbProviderFactory
    {
        public static readonly MariaDbFactory Instance = new MariaDbFactory();

        public override DbConnection CreateConnection() { return new MariaDbConnection(); }

        public override DbCommand CreateCommand() { return new MariaDbCommand(); }

        /// <summary>
        /// Gives a MySqlParameter, not the SqlParameter that SqlClientFactory gives, so a cast to
        /// SqlParameter throws here.
        /// </summary>
        public override DbParameter CreateParameter() { return new MySqlParameter(); }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new MySqlConnectionStringBuilder(); }

        static readonly Regex[] Patterns =
        {
            new Regex(@"CAST\s*\(\s*SCOPE_IDENTITY\s*\(\s*\)\s+AS\s+BIGINT\s*\)|SCOPE_IDENTITY\s*\(\s*\)", RegexOptions.IgnoreCase),
            new Regex(@"\bIDENTITY\s*\(\s*1\s*,\s*1\s*\)", RegexOptions.IgnoreCase),
            new Regex(@"\bNVARCHAR\s*\(\s*MAX\s*\)", RegexOptions.IgnoreCase),
            new Regex(@"\bBIT\b", RegexOptions.IgnoreCase),
        };

        static readonly string[] Replacements = { "LAST_INSERT_ID()", "AUTO_INCREMENT", "LONGTEXT", "BOOLEAN" };

        /// <summary>Turns the T-SQL forms MariaDB lacks into MariaDB's.</summary>
        public static string Translate(string sql)
        {
            if (string.IsNullOrEmpty(sql))
                return sql;
            for (int i = 0; i < Patterns.Length; i++)
                sql = Patterns[i].Replace(sql, Replacements[i]);
            return sql;
        }
    }

    public sealed class MariaDbConnection : DbConnection
    {
        internal readonly MySqlConnection Inner = new MySqlConnection();

        public override string ConnectionString
        {
            get { return Inner.ConnectionString; }
            set { Inner.ConnectionString = value; }
        }

        public override string Database { get { return Inner.Database; } }

        public override string DataSource { get { return Inner.DataSource; } }

        public override string ServerVersion { get { return Inner.ServerVersion; } }

        public override ConnectionState State { get { return Inner.State; } }

        public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }

        public override void Close() { Inner.Close(); }

        public override void Open()
        {
            Inner.Open();
            // Unlike SqlConnection.Open, this also runs a statement after connecting, which adds
            // MSSQL to the session's sql_mode.
            using (MySqlCommand mode = new MySqlCommand("SET SESSION sql_mode = CONCAT(@@SESSION.sql_mode, ',MSSQL');", Inner))
                mode.ExecuteNonQuery();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return Inner.BeginTransaction(isolationLevel); }

        protected override DbCommand CreateDbCommand() { return new MariaDbCommand { Connection = this }; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class MariaDbCommand : DbCommand
    {
        readonly MySqlCommand _Inner = new MySqlCommand();
        MariaDbConnection _Connection;

        /// <summary>
        /// Kept apart from the inner command. Each Execute method passes it through Translate
        /// first, so the caller still reads its own T-SQL here. SqlCommand would send the text
        /// unchanged.
        /// </summary>
        public override string CommandText { get; set; }

        public override int CommandTimeout
        {
            get { return _Inner.CommandTimeout; }
            set { _Inner.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return _Inner.CommandType; }
            set { _Inner.CommandType = value; }
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return _Inner.UpdatedRowSource; }
            set { _Inner.UpdatedRowSource = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return _Connection; }
            set
            {
                _Connection = (MariaDbConnection)value;
                _Inner.Connection = _Connection == null ? null : _Connection.Inner;
            }
        }

        protected override DbParameterCollection DbParameterCollection { get { return _Inner.Parameters; } }

        protected override DbTransaction DbTransaction
        {
            get { return _Inner.Transaction; }
            set { _Inner.Transaction = (MySqlTransaction)value; }
        }

        public override void Cancel() { _Inner.Cancel(); }

        /// <summary>
        /// Does nothing in this stub. SqlCommand.Prepare creates a prepared version of the command
        /// on the server.
        /// </summary>
        public override void Prepare() { }

        protected override DbParameter CreateDbParameter() { return _Inner.CreateParameter(); }

        public override int ExecuteNonQuery()
        {
            _Inner.CommandText = MariaDbFactory.Translate(CommandText);
            return _Inner.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            _Inner.CommandText = MariaDbFactory.Translate(CommandText);
            return _Inner.ExecuteScalar();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            _Inner.CommandText = MariaDbFactory.Translate(CommandText);
            return _Inner.ExecuteReader(behavior);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
