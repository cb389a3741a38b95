// Stand-in for Autodesk.Navisworks.Api.Data (Navisworks ships it; not served): the document's embedded database, an
// ADO.NET provider over a real SQLite file (Microsoft.Data.Sqlite), only the members the plug-in calls.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.IO;
using Autodesk.Navisworks.Api.Data;
using Microsoft.Data.Sqlite;

namespace Autodesk.Navisworks.Api.Data
{
    /// <summary>
    /// Wraps Microsoft.Data.Sqlite in ADO.NET classes under the plug-in's type names, with the
    /// connection, transaction, command and reader classes forwarding their work to inner SQLite
    /// objects. DocumentDatabase keeps the data in a temp file. It hands out one shared, lazily
    /// opened connection through Value, and opens a separate connection for each BeginTransaction.
    /// A thread-static record of the last transaction begun lets commands later created on that
    /// transaction's connection, on the same thread, join it.
    /// </summary>
    public enum DatabaseChangedAction
    {
        Reset,
        Edited,
        Embedded,
    }

    public sealed class NavisworksConnection : DbConnection
    {
        internal NavisworksConnection(string path) => Inner = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());

        internal SqliteConnection Inner { get; }

        public override string ConnectionString { get => Inner.ConnectionString; set => Inner.ConnectionString = value; }
        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;

        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        public override void Close() => Inner.Close();
        public override void Open() => Inner.Open();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) =>
            new NavisworksTransaction(this, Inner.BeginTransaction(isolationLevel), ownsConnection: false);

        protected override DbCommand CreateDbCommand() => new NavisworksCommand(string.Empty, this);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class NavisworksTransaction : DbTransaction
    {
        private readonly NavisworksConnection _connection;
        private readonly SqliteTransaction _inner;
        private readonly bool _ownsConnection;

        internal NavisworksTransaction(NavisworksConnection connection, SqliteTransaction inner, bool ownsConnection)
        {
            _connection = connection;
            _inner = inner;
            _ownsConnection = ownsConnection;
        }

        internal SqliteTransaction Inner => _inner;
        public override IsolationLevel IsolationLevel => _inner.IsolationLevel;
        protected override DbConnection DbConnection => _connection;

        public override void Commit() => _inner.Commit();
        public override void Rollback() => _inner.Rollback();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _inner.Dispose();
                if (_ownsConnection)
                    _connection.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public sealed class NavisworksParameterCollection
    {
        private readonly SqliteParameterCollection _inner;

        internal NavisworksParameterCollection(SqliteParameterCollection inner) => _inner = inner;

        public int Count => _inner.Count;

        public DbParameter AddWithValue(string parameterName, object value) => _inner.AddWithValue(parameterName, value ?? DBNull.Value);

        public void Clear() => _inner.Clear();
    }

    public sealed class NavisworksCommand : DbCommand
    {
        private readonly SqliteCommand _inner = new SqliteCommand();
        private NavisworksConnection _connection;
        private NavisworksTransaction _transaction;

        public NavisworksCommand() { }

        public NavisworksCommand(string commandText, NavisworksConnection connection)
        {
            CommandText = commandText;
            DbConnection = connection;
            // Commands made while a transaction is open on the connection join it, as SQLite requires.
            _inner.Transaction = NavisworksDatabaseState.OpenTransaction(connection);
        }

        public new NavisworksParameterCollection Parameters => new NavisworksParameterCollection(_inner.Parameters);

        public override string CommandText { get => _inner.CommandText; set => _inner.CommandText = value; }
        public override int CommandTimeout { get => _inner.CommandTimeout; set => _inner.CommandTimeout = value; }
        public override CommandType CommandType { get => _inner.CommandType; set => _inner.CommandType = value; }
        public override bool DesignTimeVisible { get => _inner.DesignTimeVisible; set => _inner.DesignTimeVisible = value; }
        public override UpdateRowSource UpdatedRowSource { get => _inner.UpdatedRowSource; set => _inner.UpdatedRowSource = value; }

        protected override DbConnection DbConnection
        {
            get => _connection;
            set
            {
                _connection = (NavisworksConnection)value;
                _inner.Connection = _connection?.Inner;
            }
        }

        protected override DbParameterCollection DbParameterCollection => _inner.Parameters;

        protected override DbTransaction DbTransaction
        {
            get => _transaction;
            set
            {
                _transaction = (NavisworksTransaction)value;
                _inner.Transaction = _transaction?.Inner;
            }
        }

        public override void Cancel() => _inner.Cancel();
        public override int ExecuteNonQuery() => _inner.ExecuteNonQuery();
        public override object ExecuteScalar() => _inner.ExecuteScalar();
        public override void Prepare() => _inner.Prepare();
        protected override DbParameter CreateDbParameter() => _inner.CreateParameter();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => new NavisWorksDataReader(_inner.ExecuteReader(behavior));

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class NavisWorksDataReader : DbDataReader
    {
        private readonly SqliteDataReader _inner;

        internal NavisWorksDataReader(SqliteDataReader inner) => _inner = inner;

        public override object this[int ordinal] => _inner[ordinal];
        public override object this[string name] => _inner[name];
        public override int Depth => _inner.Depth;
        public override int FieldCount => _inner.FieldCount;
        public override bool HasRows => _inner.HasRows;
        public override bool IsClosed => _inner.IsClosed;
        public override int RecordsAffected => _inner.RecordsAffected;

        public override bool GetBoolean(int ordinal) => _inner.GetBoolean(ordinal);
        public override byte GetByte(int ordinal) => _inner.GetByte(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => _inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => _inner.GetChar(ordinal);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => _inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override string GetDataTypeName(int ordinal) => _inner.GetDataTypeName(ordinal);
        public override DateTime GetDateTime(int ordinal) => _inner.GetDateTime(ordinal);
        public override decimal GetDecimal(int ordinal) => _inner.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => _inner.GetDouble(ordinal);
        public override Type GetFieldType(int ordinal) => _inner.GetFieldType(ordinal);
        public override float GetFloat(int ordinal) => _inner.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => _inner.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => _inner.GetInt16(ordinal);
        public override int GetInt32(int ordinal) => _inner.GetInt32(ordinal);
        public override long GetInt64(int ordinal) => _inner.GetInt64(ordinal);
        public override string GetName(int ordinal) => _inner.GetName(ordinal);
        public override int GetOrdinal(string name) => _inner.GetOrdinal(name);
        public override string GetString(int ordinal) => _inner.GetString(ordinal);
        public override object GetValue(int ordinal) => _inner.GetValue(ordinal);
        public override int GetValues(object[] values) => _inner.GetValues(values);
        public override bool IsDBNull(int ordinal) => _inner.IsDBNull(ordinal);
        public override bool NextResult() => _inner.NextResult();
        public override bool Read() => _inner.Read();
        public override IEnumerator GetEnumerator() => _inner.GetEnumerator();
        public override void Close() => _inner.Close();
    }

    internal static class NavisworksDatabaseState
    {
        [ThreadStatic] private static NavisworksTransaction _open;

        internal static void Set(NavisworksTransaction transaction) => _open = transaction;

        internal static SqliteTransaction OpenTransaction(NavisworksConnection connection) =>
            _open != null && _open.Connection == connection ? _open.Inner : null;
    }
}

namespace Autodesk.Navisworks.Api.DocumentParts
{
    /// <summary>The document's embedded SQLite database: a file in the temp folder, copied in and out with the document file.</summary>
    public class DocumentDatabase
    {
        private string _path;

        static DocumentDatabase() => SQLitePCL.Batteries_V2.Init();

        public string FilePath => _path ??= NewPath();

        private NavisworksConnection _connection;

        /// <summary>The document's open connection, shared by its callers, who leave it open.</summary>
        public NavisworksConnection Value => _connection ??= Open();

        /// <summary>Opens a connection and a transaction on it; disposing the transaction closes the connection.</summary>
        public NavisworksTransaction BeginTransaction(DatabaseChangedAction action)
        {
            var connection = Open();
            var transaction = new NavisworksTransaction(connection, connection.Inner.BeginTransaction(), ownsConnection: true);
            NavisworksDatabaseState.Set(transaction);
            return transaction;
        }

        internal byte[] ReadBytes() => _path != null && File.Exists(_path) ? File.ReadAllBytes(_path) : null;

        /// <summary>Replaces the database with <paramref name="content"/> (an SQLite file's bytes), or with an empty one when null.</summary>
        internal void Reset(byte[] content)
        {
            _connection?.Dispose();
            _connection = null;
            var old = _path;
            _path = null;
            if (old != null)
            {
                try { File.Delete(old); } catch (IOException) { }
            }
            if (content != null)
                File.WriteAllBytes(FilePath, content);
        }

        private NavisworksConnection Open()
        {
            var connection = new NavisworksConnection(FilePath);
            connection.Open();
            return connection;
        }

        private static string NewPath()
        {
            var folder = Path.Combine(Path.GetTempPath(), "navisworks-stand-in");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, Guid.NewGuid().ToString("N") + ".sqlite");
        }
    }
}
