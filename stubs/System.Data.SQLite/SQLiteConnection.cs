// Stand-in for System.Data.SQLite.SQLiteConnection: a connection to a SQLite database file,
// handed on to Mono.Data.Sqlite.SqliteConnection.
using System.Data.Common;

namespace System.Data.SQLite
{
    public class SQLiteConnection : DbConnection
    {
        internal readonly DbConnection Inner;

        /// <param name="connectionString">Such as "Data Source=app.db; Version=3;".</param>
        public SQLiteConnection(string connectionString)
        {
            Inner = MonoSqlite.Create<DbConnection>("SqliteConnection", connectionString);
        }

        public override string ConnectionString
        {
            get { return Inner.ConnectionString; }
            set { Inner.ConnectionString = value; }
        }

        public override string Database
        {
            get { return Inner.Database; }
        }

        public override string DataSource
        {
            get { return Inner.DataSource; }
        }

        public override string ServerVersion
        {
            get { return Inner.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return Inner.State; }
        }

        public override void ChangeDatabase(string databaseName)
        {
            Inner.ChangeDatabase(databaseName);
        }

        public override void Open()
        {
            Inner.Open();
        }

        public override void Close()
        {
            Inner.Close();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return Inner.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SQLiteCommand(string.Empty, this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
