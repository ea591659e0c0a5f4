// Part of the stand-in for System.Data.SQLite: finds Mono's own SQLite provider,
// Mono.Data.Sqlite (over the system's libsqlite3), to which every SQLite* class here hands on.
using System;
using System.Reflection;

namespace System.Data.SQLite
{
    internal static class MonoSqlite
    {
        private static readonly Assembly Provider =
            Assembly.Load("Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");

        internal static T Create<T>(string typeName, params object[] args)
        {
            return (T)Activator.CreateInstance(Provider.GetType("Mono.Data.Sqlite." + typeName, true), args);
        }
    }
}
