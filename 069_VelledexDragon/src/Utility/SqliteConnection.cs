/*
 * Creates SQLite connections, commands and parameters through reflection, so callers work only
 * with the System.Data.Common base types and need no direct reference to the SQLite provider. Each
 * Create overload checks its arguments, calls EnsureMembersLoaded, invokes a cached constructor
 * and casts the result to its base type. The constructors are resolved on first use from the
 * assembly returned by SqliteLoader and kept in static fields shared by every call.
 */
using System;
using System.Data.Common;
using System.Reflection;
namespace Velledex.Dragon.Utility
{
	public static class SqliteConnection
	{
		/// <summary>
		/// Stays null until EnsureMembersLoaded runs, and its null check stands for all three
		/// cached constructors.
		/// </summary>
		private static ConstructorInfo _connectionCtor;
		private static ConstructorInfo _commandCtor;
		private static ConstructorInfo _parameterCtor;
		public static DbConnection Create(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentException("The file name cannot be empty", "fileName");
			}
			SqliteConnection.EnsureMembersLoaded();
			// The file name goes into the connection string unchanged, so "data.db" gives "Data
			// Source=data.db; Version=3;".
			return (DbConnection)SqliteConnection._connectionCtor.Invoke(new object[]
			{
				string.Format("Data Source={0}; Version=3;", fileName)
			});
		}
		public static DbCommand Create(string commandText, DbConnection connection)
		{
			if (string.IsNullOrEmpty(commandText))
			{
				throw new ArgumentException("The command text cannot be empty", "commandText");
			}
			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}
			SqliteConnection.EnsureMembersLoaded();
			// This constructor was resolved with the provider's connection type as its second
			// parameter, so the connection must be an instance of that type for the invoke to
			// succeed.
			return (DbCommand)SqliteConnection._commandCtor.Invoke(new object[]
			{
				commandText,
				connection
			});
		}
		public static DbParameter Create(string name, object value)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("The name cannot be empty", "name");
			}
			SqliteConnection.EnsureMembersLoaded();
			return (DbParameter)SqliteConnection._parameterCtor.Invoke(new object[]
			{
				name,
				value
			});
		}
		private static void EnsureMembersLoaded()
		{
			// Only the connection constructor is tested, so the three fields are expected to be
			// set together.
			if (SqliteConnection._connectionCtor == null)
			{
				Assembly assembly = SqliteLoader.LoadSqliteAssembly();
				Type connectionType = assembly.GetType("System.Data.SQLite.SQLiteConnection");
				SqliteConnection._connectionCtor = connectionType.GetConstructor(new Type[]
				{
					typeof(string)
				});
				Type commandType = assembly.GetType("System.Data.SQLite.SQLiteCommand");
				SqliteConnection._commandCtor = commandType.GetConstructor(new Type[]
				{
					typeof(string),
					connectionType
				});
				Type parameterType = assembly.GetType("System.Data.SQLite.SQLiteParameter");
				SqliteConnection._parameterCtor = parameterType.GetConstructor(new Type[]
				{
					typeof(string),
					typeof(object)
				});
			}
		}
	}
}
