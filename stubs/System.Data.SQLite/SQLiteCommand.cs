// Stand-in for System.Data.SQLite.SQLiteCommand: a SQL statement on a SQLiteConnection, handed on
// to Mono.Data.Sqlite.SqliteCommand.
using System.Data.Common;

namespace System.Data.SQLite
{
    public class SQLiteCommand : DbCommand
    {
        private readonly DbCommand _inner;
        private readonly SQLiteParameterCollection _parameters;
        private SQLiteConnection _connection;

        public SQLiteCommand(string commandText, SQLiteConnection connection)
        {
            _inner = MonoSqlite.Create<DbCommand>("SqliteCommand");
            _inner.CommandText = commandText;
            _parameters = new SQLiteParameterCollection(_inner.Parameters);
            DbConnection = connection;
        }

        public override string CommandText
        {
            get { return _inner.CommandText; }
            set { _inner.CommandText = value; }
        }

        public override int CommandTimeout
        {
            get { return _inner.CommandTimeout; }
            set { _inner.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return _inner.CommandType; }
            set { _inner.CommandType = value; }
        }

        public override bool DesignTimeVisible
        {
            get { return _inner.DesignTimeVisible; }
            set { _inner.DesignTimeVisible = value; }
        }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return _inner.UpdatedRowSource; }
            set { _inner.UpdatedRowSource = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set
            {
                _connection = (SQLiteConnection)value;
                _inner.Connection = _connection != null ? _connection.Inner : null;
            }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return _parameters; }
        }

        /// <summary>
        /// Takes the transaction that the connection's BeginTransaction returned.
        /// </summary>
        protected override DbTransaction DbTransaction
        {
            get { return _inner.Transaction; }
            set { _inner.Transaction = value; }
        }

        public override void Cancel()
        {
            _inner.Cancel();
        }

        public override void Prepare()
        {
            _inner.Prepare();
        }

        public override int ExecuteNonQuery()
        {
            return _inner.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            return _inner.ExecuteScalar();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return _inner.ExecuteReader(behavior);
        }

        protected override DbParameter CreateDbParameter()
        {
            return new SQLiteParameter(null, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _inner.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
