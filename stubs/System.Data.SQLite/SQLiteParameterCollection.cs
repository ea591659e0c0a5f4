// Stand-in for System.Data.SQLite.SQLiteParameterCollection: the parameters of a SQLiteCommand,
// kept in the Mono.Data.Sqlite command's own collection (each SQLiteParameter as the provider's
// parameter it holds).
using System.Collections;
using System.Data.Common;

namespace System.Data.SQLite
{
    public class SQLiteParameterCollection : DbParameterCollection
    {
        private readonly DbParameterCollection _inner;

        internal SQLiteParameterCollection(DbParameterCollection inner)
        {
            _inner = inner;
        }

        private static object Unwrap(object value)
        {
            var parameter = value as SQLiteParameter;
            return parameter != null ? parameter.Inner : value;
        }

        public override int Count
        {
            get { return _inner.Count; }
        }

        public override object SyncRoot
        {
            get { return _inner.SyncRoot; }
        }

        public override int Add(object value)
        {
            return _inner.Add(Unwrap(value));
        }

        public override void AddRange(Array values)
        {
            foreach (var value in values)
            {
                Add(value);
            }
        }

        public override void Clear()
        {
            _inner.Clear();
        }

        public override bool Contains(object value)
        {
            return _inner.Contains(Unwrap(value));
        }

        public override bool Contains(string value)
        {
            return _inner.Contains(value);
        }

        public override void CopyTo(Array array, int index)
        {
            _inner.CopyTo(array, index);
        }

        public override IEnumerator GetEnumerator()
        {
            return _inner.GetEnumerator();
        }

        public override int IndexOf(object value)
        {
            return _inner.IndexOf(Unwrap(value));
        }

        public override int IndexOf(string parameterName)
        {
            return _inner.IndexOf(parameterName);
        }

        public override void Insert(int index, object value)
        {
            _inner.Insert(index, Unwrap(value));
        }

        public override void Remove(object value)
        {
            _inner.Remove(Unwrap(value));
        }

        public override void RemoveAt(int index)
        {
            _inner.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            _inner.RemoveAt(parameterName);
        }

        protected override DbParameter GetParameter(int index)
        {
            return _inner[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            return _inner[parameterName];
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            _inner[index] = (DbParameter)Unwrap(value);
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            _inner[parameterName] = (DbParameter)Unwrap(value);
        }
    }
}
