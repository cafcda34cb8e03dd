// Stand-in for the Jet OLE DB provider (System.Data.OleDb), which exists only on Windows: Mono has
// no OleDb at all. Only the members that the program calls, and the abstract members that the
// System.Data.Common base classes require, are here. The work is handed to SQLite through
// Mono.Data.Sqlite, so a database file is an SQLite file. Compiled only off Windows.
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// Tables is a new random Guid on every run, unlike System.Data.OleDb, where it is a fixed
    /// GUID; GetOleDbSchemaTable here never compares it.
    /// </summary>
    public static class OleDbSchemaGuid
    {
        // The one schema this stand-in lists.
        public static readonly Guid Tables = Guid.NewGuid();
    }

    public sealed class OleDbConnection : DbConnection
    {
        internal readonly SqliteConnection Sqlite = new SqliteConnection();
        private string connectionString;

        public OleDbConnection(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return this.connectionString; }
            set { this.connectionString = value; }
        }

        public override string Database { get { return this.Sqlite.Database; } }
        public override string DataSource { get { return this.Sqlite.DataSource; } }
        public override string ServerVersion { get { return this.Sqlite.ServerVersion; } }
        public override ConnectionState State { get { return this.Sqlite.State; } }

        /// <summary>
        /// Opens the file named by Data Source. |DataDirectory| is the AppDomain's "DataDirectory",
        /// else the program's folder; a backslash is a folder separator. As with Jet, a missing
        /// file is an error and is not created. The other keys are ignored.
        /// </summary>
        public override void Open()
        {
            DbConnectionStringBuilder keys = new DbConnectionStringBuilder();
            keys.ConnectionString = this.connectionString;
            string dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
            string path = ((string)keys["Data Source"]).Replace("|DataDirectory|", dataDirectory + "\\").Replace('\\', Path.DirectorySeparatorChar);
            if (!File.Exists(path))
            {
                // A missing file throws FileNotFoundException here, whereas the real Jet provider
                // reports it as an OleDbException.
                throw new FileNotFoundException(string.Format("Could not find file '{0}'.", path), path);
            }
            DbConnectionStringBuilder sqliteKeys = new DbConnectionStringBuilder();
            sqliteKeys["Data Source"] = path;
            this.Sqlite.ConnectionString = sqliteKeys.ConnectionString;
            this.Sqlite.Open();
        }

        public override void Close()
        {
            this.Sqlite.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            this.Sqlite.ChangeDatabase(databaseName);
        }

        public new OleDbCommand CreateCommand()
        {
            return new OleDbCommand { Connection = this };
        }

        protected override DbCommand CreateDbCommand()
        {
            return this.CreateCommand();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return this.Sqlite.BeginTransaction(isolationLevel);
        }

        /// <summary>The database's own tables, in a column TABLE_NAME.</summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            // The schema and restrictions arguments are ignored and only TABLE_NAME is returned,
            // unlike the real provider, which also gives columns such as TABLE_TYPE and filters by
            // the restrictions.
            DataTable tables = new DataTable("Tables");
            using (SqliteCommand command = new SqliteCommand("SELECT name AS TABLE_NAME FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!'", this.Sqlite))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                tables.Load(reader);
            }
            return tables;
        }
    }

    public sealed class OleDbCommand : DbCommand
    {
        private readonly SqliteCommand sqlite = new SqliteCommand();
        private OleDbConnection connection;

        public override string CommandText
        {
            get { return this.sqlite.CommandText; }
            set { this.sqlite.CommandText = value; }
        }

        public override int CommandTimeout
        {
            get { return this.sqlite.CommandTimeout; }
            set { this.sqlite.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return this.sqlite.CommandType; }
            set { this.sqlite.CommandType = value; }
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return this.sqlite.UpdatedRowSource; }
            set { this.sqlite.UpdatedRowSource = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return this.connection; }
            set
            {
                this.connection = (OleDbConnection)value;
                this.sqlite.Connection = this.connection == null ? null : this.connection.Sqlite;
            }
        }

        protected override DbParameterCollection DbParameterCollection { get { return this.sqlite.Parameters; } }

        protected override DbTransaction DbTransaction
        {
            get { return this.sqlite.Transaction; }
            set { this.sqlite.Transaction = (SqliteTransaction)value; }
        }

        public override void Cancel()
        {
            this.sqlite.Cancel();
        }

        public override void Prepare()
        {
            this.sqlite.Prepare();
        }

        protected override DbParameter CreateDbParameter()
        {
            return this.sqlite.CreateParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return this.sqlite.ExecuteReader(behavior);
        }

        public override int ExecuteNonQuery()
        {
            return this.sqlite.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            return this.sqlite.ExecuteScalar();
        }
    }

    public sealed class OleDbDataAdapter : DbDataAdapter
    {
        public OleDbDataAdapter()
        {
        }

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            this.SelectCommand = selectCommand;
        }

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            this.SelectCommand = new OleDbCommand { CommandText = selectCommandText, Connection = selectConnection };
        }

        internal event EventHandler<RowUpdatingEventArgs> RowUpdating;

        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            EventHandler<RowUpdatingEventArgs> handler = this.RowUpdating;
            if (handler != null)
            {
                handler(this, value);
            }
        }
    }

    /// <summary>
    /// Builds INSERT, UPDATE and DELETE from the select's key information: on request, and when
    /// Update runs on its adapter without them.
    /// </summary>
    public sealed class OleDbCommandBuilder : DbCommandBuilder
    {
        public OleDbCommandBuilder(OleDbDataAdapter adapter)
        {
            this.DataAdapter = adapter;
        }

        /// <summary>
        /// Empty here: the real OleDbCommandBuilder sets each parameter's OleDbType, precision and
        /// scale from the schema row.
        /// </summary>
        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
        {
        }

        protected override string GetParameterName(int parameterOrdinal)
        {
            return "@p" + parameterOrdinal;
        }

        protected override string GetParameterName(string parameterName)
        {
            return "@" + parameterName;
        }

        protected override string GetParameterPlaceholder(int parameterOrdinal)
        {
            return this.GetParameterName(parameterOrdinal);
        }

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            OleDbDataAdapter oleDbAdapter = (OleDbDataAdapter)adapter;
            if (adapter == this.DataAdapter)
            {
                oleDbAdapter.RowUpdating -= this.OnRowUpdating;
            }
            else
            {
                oleDbAdapter.RowUpdating += this.OnRowUpdating;
            }
        }

        private void OnRowUpdating(object sender, RowUpdatingEventArgs e)
        {
            this.RowUpdatingHandler(e);
        }
    }
}
