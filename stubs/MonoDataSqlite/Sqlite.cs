// Stand-in for Mono.Data.Sqlite (the SQLite ADO.NET provider that ships with Unity): each class hands on
// to Microsoft.Data.Sqlite (NuGet). Mono's connection strings ("URI=file:path", "Data Source=path") are
// turned into Microsoft's, and a command made while a transaction is open joins it, as Mono's do.
using System;
using System.Data;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    public class SqliteException : Exception
    {
        public SqliteException(string message) : base(message) { }
        public SqliteException(string message, Exception inner) : base(message, inner) { }
    }

    public sealed class SqliteConnection : IDisposable
    {
        internal readonly Ms.SqliteConnection m_Inner;
        internal SqliteTransaction m_Transaction;

        public SqliteConnection(string connectionString) { m_Inner = new Ms.SqliteConnection(ToMicrosoft(connectionString)); }

        /// <summary>The version of the SQLite library in use.</summary>
        public static string SQLiteVersion
        {
            get { using (var c = new Ms.SqliteConnection("Data Source=:memory:")) { c.Open(); return c.ServerVersion; } }
        }

        public ConnectionState State { get { return m_Inner.State; } }
        public string DataSource { get { return m_Inner.DataSource; } }

        public void Open() { Wrap(() => m_Inner.Open()); }
        public void Close() { m_Transaction = null; m_Inner.Close(); }
        public void Dispose() { m_Transaction = null; m_Inner.Dispose(); }

        public SqliteCommand CreateCommand() { return new SqliteCommand(this); }

        public SqliteTransaction BeginTransaction()
        {
            m_Transaction = new SqliteTransaction(this, Wrap(() => m_Inner.BeginTransaction()));
            return m_Transaction;
        }

        static string ToMicrosoft(string mono)
        {
            // Mono's provider keeps no pool: a closed connection lets go of its file (a deleted database is new when reopened).
            var builder = new Ms.SqliteConnectionStringBuilder { Pooling = false };
            foreach (string part in (mono ?? string.Empty).Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0) continue;
                string key = part.Substring(0, eq).Trim().ToLowerInvariant(), value = part.Substring(eq + 1).Trim();
                if (key == "uri") builder.DataSource = value.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? value.Substring(5) : value;
                else if (key == "data source" || key == "datasource") builder.DataSource = value;
                else if (key == "read only" && value.Equals("true", StringComparison.OrdinalIgnoreCase)) builder.Mode = Ms.SqliteOpenMode.ReadOnly;
                else if (key == "password") builder.Password = value;
            }
            return builder.ToString();
        }

        internal static T Wrap<T>(Func<T> action)
        {
            try { return action(); }
            catch (Ms.SqliteException e) { throw new SqliteException(e.Message, e); }
        }
        internal static void Wrap(Action action) { Wrap(() => { action(); return 0; }); }
    }

    public sealed class SqliteTransaction : IDisposable
    {
        readonly SqliteConnection m_Connection;
        internal readonly Ms.SqliteTransaction m_Inner;
        bool m_Done;

        internal SqliteTransaction(SqliteConnection connection, Ms.SqliteTransaction inner) { m_Connection = connection; m_Inner = inner; }

        public SqliteConnection Connection { get { return m_Connection; } }
        public void Commit() { SqliteConnection.Wrap(() => m_Inner.Commit()); End(); }
        public void Rollback() { SqliteConnection.Wrap(() => m_Inner.Rollback()); End(); }
        public void Dispose() { m_Inner.Dispose(); End(); }

        void End()
        {
            m_Done = true;
            if (m_Connection.m_Transaction == this) m_Connection.m_Transaction = null;
        }

        internal bool IsOpen { get { return !m_Done; } }
    }

    public sealed class SqliteParameterCollection
    {
        readonly Ms.SqliteParameterCollection m_Inner;
        internal SqliteParameterCollection(Ms.SqliteParameterCollection inner) { m_Inner = inner; }

        public int Count { get { return m_Inner.Count; } }
        /// <summary>Adds a value for @name (the name may come with or without its prefix).</summary>
        public void AddWithValue(string parameterName, object value) { m_Inner.AddWithValue(parameterName, value ?? DBNull.Value); }
        public void Clear() { m_Inner.Clear(); }
    }

    public sealed class SqliteCommand : IDisposable
    {
        readonly SqliteConnection m_Connection;
        readonly Ms.SqliteCommand m_Inner;

        public SqliteCommand(SqliteConnection connection)
        {
            m_Connection = connection;
            m_Inner = connection.m_Inner.CreateCommand();
            Parameters = new SqliteParameterCollection(m_Inner.Parameters);
        }

        public SqliteCommand(string commandText, SqliteConnection connection) : this(connection) { CommandText = commandText; }

        public string CommandText { get { return m_Inner.CommandText; } set { m_Inner.CommandText = value; } }
        public CommandType CommandType { get { return m_Inner.CommandType; } set { m_Inner.CommandType = value; } }
        public int CommandTimeout { get { return m_Inner.CommandTimeout; } set { m_Inner.CommandTimeout = value; } }
        public SqliteParameterCollection Parameters { get; private set; }
        public SqliteConnection Connection { get { return m_Connection; } }
        public SqliteTransaction Transaction { get; set; }

        public int ExecuteNonQuery() { Join(); return SqliteConnection.Wrap(() => m_Inner.ExecuteNonQuery()); }
        public object ExecuteScalar() { Join(); return SqliteConnection.Wrap(() => m_Inner.ExecuteScalar()); }
        public SqliteDataReader ExecuteReader() { Join(); return new SqliteDataReader(SqliteConnection.Wrap(() => m_Inner.ExecuteReader())); }
        public void Dispose() { m_Inner.Dispose(); }

        void Join()
        {
            SqliteTransaction open = Transaction != null && Transaction.IsOpen ? Transaction : m_Connection.m_Transaction;
            m_Inner.Transaction = open != null && open.IsOpen ? open.m_Inner : null;
        }
    }

    public sealed class SqliteDataReader : IDisposable
    {
        readonly Ms.SqliteDataReader m_Inner;
        internal SqliteDataReader(Ms.SqliteDataReader inner) { m_Inner = inner; }

        public int FieldCount { get { return m_Inner.FieldCount; } }
        public object this[int ordinal] { get { return GetValue(ordinal); } }
        public object this[string name] { get { return GetValue(m_Inner.GetOrdinal(name)); } }

        public bool Read() { return SqliteConnection.Wrap(() => m_Inner.Read()); }
        public string GetName(int ordinal) { return m_Inner.GetName(ordinal); }
        /// <summary>The column's declared type (as Mono gives it), else the stored value's storage class.</summary>
        public string GetDataTypeName(int ordinal) { return m_Inner.GetDataTypeName(ordinal); }
        public object GetValue(int ordinal) { return m_Inner.GetValue(ordinal); }
        public int GetOrdinal(string name) { return m_Inner.GetOrdinal(name); }
        public string GetString(int ordinal) { return m_Inner.GetString(ordinal); }
        public double GetDouble(int ordinal) { return m_Inner.GetDouble(ordinal); }
        public void Close() { m_Inner.Close(); }
        public void Dispose() { m_Inner.Dispose(); }
    }
}
