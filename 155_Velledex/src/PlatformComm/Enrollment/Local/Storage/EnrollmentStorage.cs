/*
 * Keeps platform enrollment records in a SQLite file. Each platform has one row in a platforms
 * table holding its state and time stamp, and any number of key/value rows in a data table.
 * Construction makes sure the folder and both tables exist; the default constructor takes the file
 * path from a registry value. Every read or write of the file takes a named lock built from the
 * file's name and opens its own connection, releasing both at the end of the call. Reads join the
 * two tables and fold the rows into records; writes go through SetEnrollmentRecord, which the add,
 * lock and unlock methods also use.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;
using Velledex.PlatformComm.Enrollment.Shared;
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.PlatformComm.Enrollment.Local.Storage
{
    using static SqliteConnection;
    using static EnvironmentExtensions;

    /// <summary>
    /// Implementation of the enrollment store
    /// </summary>
    public class EnrollmentStorage : IEnrollmentStorage, IEnrollmentManagement
    {
        /// <summary>
        /// Table names are built into the SQL text with string.Format; only these constants go
        /// there, and all row values are passed as parameters.
        /// </summary>
        private const string PlatformsTableName = "tblPlatforms";
        private const string DataTableName = "tblData";
        /// <summary>
        /// Full path of the database file; it is also the source of the lock name, through
        /// Path.GetFileName.
        /// </summary>
        private readonly string _fileName;
        private readonly ILog _log;

        /// <summary>
        /// The registry is read again on every access, so a changed registry value takes effect the
        /// next time the default constructor runs.
        /// </summary>
        public static string EnrollmentStorageDbFile
        {
            get
            {
                string filename;
                using (var registry = new RegistrySettings(RegistrySettings.RootPath, false))
                {
                    filename = registry.ReadValue<string>(
                        "008C00D4-DE71-0777-8D91-D92B8D6E4C4A",
                        "EnrollmentStorageDbFile");
                }
                // The stored value goes through ExpandEnvironmentVariables before use; a null read
                // from the registry reaches this call unchecked.
                return filename.ExpandEnvironmentVariables();
            }
        }

        /// <summary>
        /// Takes the path from EnrollmentStorageDbFile, so building this instance reads the
        /// registry and then touches the file system.
        /// </summary>
        public EnrollmentStorage()
            : 
            this(EnrollmentStorageDbFile)
        {
        }

        /// <summary>
        /// Creates a new instance of an Enrollment Store
        /// </summary>
        /// <param name="fileName">Name of the file to be used as the underlying DB.</param>
        internal EnrollmentStorage(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException(nameof(fileName));
            // Past the null check, only the empty string reaches this test; it throws
            // ArgumentException with the parameter name as its message.
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentException(nameof(fileName));

            _log = LogManager.Logger;
            _fileName = fileName;

            // Runs at the end of construction, so every instance finds its tables present before
            // any other method uses the file.
            CreateTables();
        }

        /// <summary>
        /// Gets all the enrollment records available in the storage file.
        /// If the platform does not have any data in the Data Table, then it is filled-up using the
        /// field <see cref="EnrollmentData"/>.
        /// </summary>
        /// <returns>An array of enrollment records, otherwise an empty array.</returns>
        public EnrollmentRecord[] GetEnrollmentRecords()
        {
            // With SqliteConnection statically imported, Create is overloaded: a file name gives a
            // connection, SQL text plus a connection gives a command, and a name plus a value
            // gives a parameter.
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            using (var connection = Create(_fileName))
            {
                connection.Open();

                // The LEFT JOIN gives one row per data entry, or one row with NULL key and value
                // for a platform that has no data, so every platform appears in the result.
                var sql = string.Format(@"SELECT p.PlatformId, State, TimeStamp, DataKey, DataValue
                        FROM {0} p
                        LEFT JOIN {1} d ON p.PlatformId = d.PlatformId;",
                    PlatformsTableName,
                    DataTableName);

                using (var command = Create(sql, connection))
                using (var reader = command.ExecuteReader())
                {
                    // The reader is consumed inside the lock and connection scopes; the finished
                    // array is returned only after both are released.
                    return CreateRecords(reader);
                }
            }
        }

        /// <summary>
        /// Gets all the enrollment records available in the storage file, filtering the data for
        /// the given parameter key and value.
        /// If the platform does not have any data in the Data Table, then it is filled-up using the
        /// field <see cref="EnrollmentData"/>.
        /// </summary>
        /// <returns>An array of enrollment records, otherwise an empty array.</returns>
        public EnrollmentRecord[] GetEnrollmentRecords(string filterKey, string filterValue)
        {
            if (filterKey == null)
                throw new ArgumentNullException(nameof(filterKey));
            if (filterValue == null)
                throw new ArgumentNullException(nameof(filterValue));

            // Empty strings are rejected here too, but with ArgumentNullException rather than
            // ArgumentException.
            if (string.IsNullOrEmpty(filterKey))
                throw new ArgumentNullException(nameof(filterKey));
            if (string.IsNullOrEmpty(filterValue))
                throw new ArgumentNullException(nameof(filterValue));

            using (NamedLock.Create(Path.GetFileName(_fileName)))
            using (var connection = Create(_fileName))
            {
                connection.Open();

                // The subquery picks the platforms owning a data row that matches both key and
                // value, and the outer query then returns all data rows of those platforms, not
                // just the matching one.
                var sql = string.Format(@"SELECT p.PlatformId, State, TimeStamp, DataKey, DataValue
                        FROM {0} p
                        LEFT JOIN {1} d ON p.PlatformId = d.PlatformId
                        WHERE p.PlatformId IN (SELECT PlatformId FROM {1} WHERE DataKey = @DataKey AND DataValue = @DataValue);",
                    PlatformsTableName,
                    DataTableName);

                using (var command = Create(sql, connection))
                {
                    command.Parameters.Add(Create("@DataKey", filterKey));
                    command.Parameters.Add(Create("@DataValue", filterValue));

                    using (var reader = command.ExecuteReader())
                    {
                        return CreateRecords(reader);
                    }
                }
            }
        }

        /// <summary>
        /// Updates/adds the Enrollment Record to the local enrollment data storage.
        /// Updates the Data field, if there's any Platform's data stored (using the field
        /// <see cref="EnrollmentData"/> in the data table of the DB.
        /// </summary>
        /// <param name="record">The enrollment record to be set.</param>
        public void SetEnrollmentRecord(EnrollmentRecord record)
        {
            // Copied into a working dictionary so keys can be removed as they are written;
            // whatever is left at the end gets inserted as new rows.
            var data = record.Data.Values.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            using (NamedLock.Create(Path.GetFileName(_fileName)))
            using (var connection = Create(_fileName))
            {
                connection.Open();
                string sql;
                bool platformExists;

                sql = string.Format("SELECT COUNT(*) FROM {0} WHERE PlatformId = @PlatformId;", PlatformsTableName);
                using (var command = Create(sql, connection))
                {
                    command.Parameters.Add(Create("@PlatformId", record.PlatformId.Id));
                    // SQLite returns COUNT(*) as a 64-bit integer, hence the cast to long.
                    platformExists = (long)command.ExecuteScalar() > 0;
                }

                if (platformExists)
                {
                    // Check to see if it's the same information... we update if TimeStamp is more
                    // recent than what we currently have.
                    var currentRecords = GetEnrollmentRecords("PLATFORM_ID", record.PlatformId.Id);
                    // Reads the stored copy of this platform through its PLATFORM_ID data entry; a
                    // platform row without that entry gives null here.
                    var currentRecord = currentRecords.FirstOrDefault();

                    _log.Trace("Enrollment Storage. Updating existing Platform {0}", record.PlatformId.Id);

                    // State and time stamp change only for a strictly newer time stamp, or when no
                    // stored copy was found; an equal or older record leaves them untouched.
                    if (currentRecord == null || record.TimeStamp > currentRecord.TimeStamp)
                    {
                        sql = string.Format("UPDATE {0} SET State = @State, TimeStamp = @TimeStamp WHERE PlatformId = @PlatformId;",
                            PlatformsTableName);
                        using (var command = Create(sql, connection))
                        {
                            command.Parameters.Add(Create("@PlatformId", record.PlatformId.Id));
                            command.Parameters.Add(Create("@State", record.State));
                            command.Parameters.Add(Create("@TimeStamp", record.TimeStamp));
                            command.ExecuteNonQuery();
                        }
                    }

                    // Are there data for this Platform?
                    if (currentRecord != null)
                    {
                        // Data values are updated whatever the time stamps say; only keys present
                        // both in storage and in the new record are changed here.
                        sql = string.Format("UPDATE {0} SET DataValue = @DataValue WHERE PlatformId = @PlatformId AND DataKey = @DataKey;",
                            DataTableName);
                        using (var command = Create(sql, connection))
                        {
                            command.Parameters.Add(Create("@PlatformId", record.PlatformId.Id));
                            command.Parameters.Add(Create("@DataKey", string.Empty));
                            // Placeholder values let one prepared command be reused; each loop
                            // pass overwrites key and value before executing.
                            command.Parameters.Add(Create("@DataValue", string.Empty));

                            foreach (var kvp in currentRecord.Data.Values)
                            {
                                string value;

                                if (data.TryGetValue(kvp.Key, out value))
                                {
                                    command.Parameters["@DataKey"].Value = kvp.Key;
                                    command.Parameters["@DataValue"].Value = value;
                                    command.ExecuteNonQuery();

                                    // For example, stored {A:1, B:2} with new {B:3, C:4} updates B
                                    // to 3 and removes it here; C stays for the insert below, and
                                    // A is left as stored.
                                    data.Remove(kvp.Key);
                                }
                            }
                        }
                    }
                }
                else
                {
                    _log.Trace("Enrollment Storage. Adding new Platform {0}", record.PlatformId.Id);
                    // Create the platform
                    sql = string.Format("INSERT INTO {0} (PlatformId, State, TimeStamp) VALUES (@PlatformId, @State, @TimeStamp);",
                        PlatformsTableName);

                    using (var command = Create(sql, connection))
                    {
                        command.Parameters.Add(Create("@PlatformId", record.PlatformId.Id));
                        command.Parameters.Add(Create("@State", record.State));
                        command.Parameters.Add(Create("@TimeStamp", record.TimeStamp));
                        command.ExecuteNonQuery();
                    }
                }

                // For a new platform this is all of the record's data; for an existing one it is
                // only the keys that had no stored row.
                if (data.Any())
                {
                    _log.Trace("Enrollment Storage. Inserting data for platform {0}", record.PlatformId.Id);
                    // Now we add the missing keys, if there are any
                    sql = string.Format("INSERT INTO {0} (PlatformId, DataKey, DataValue) VALUES (@PlatformId, @DataKey, @DataValue);",
                        DataTableName);

                    using (var command = Create(sql, connection))
                    {
                        command.Parameters.Add(Create("@PlatformId", record.PlatformId.Id));
                        command.Parameters.Add(Create("@DataKey", string.Empty));
                        command.Parameters.Add(Create("@DataValue", string.Empty));

                        foreach (var kvp in data)
                        {
                            command.Parameters["@DataKey"].Value = kvp.Key;
                            command.Parameters["@DataValue"].Value = kvp.Value;
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The data set is empty, so for an existing platform no data row changes and the state
        /// changes only under the time stamp rule in SetEnrollmentRecord.
        /// </summary>
        public void AddPlatform(PlatformId platformId)
        {
            SetEnrollmentRecord(new EnrollmentRecord()
            {
                PlatformId = platformId,
                State = EnrollmentState.Unpaired,
                TimeStamp = SystemTimeProvider.GetSystemTime(),
                Data = new EnrollmentData()
            });
        }

        public void RemovePlatform(PlatformId platformId)
        {
            // Data rows are deleted before the platform row, both matched on the platform id
            // string.
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            using (var connection = Create(_fileName))
            {
                connection.Open();
                _log.Trace("Enrollment Storage. Removing existing Platform {0}", platformId.Id);

                var sql = string.Format("DELETE FROM {0} WHERE {0}.PlatformId = @PlatformId;", DataTableName);
                using (var command = Create(sql, connection))
                {
                    command.Parameters.Add(Create("@PlatformId", platformId.Id));
                    command.ExecuteNonQuery();
                }

                sql = string.Format("DELETE FROM {0} WHERE {0}.PlatformId = @PlatformId;", PlatformsTableName);
                using (var command = Create(sql, connection))
                {
                    command.Parameters.Add(Create("@PlatformId", platformId.Id));
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Same path as AddPlatform but with the Locked state; an existing platform is locked only
        /// if the current system time is newer than its stored time stamp.
        /// </summary>
        public void LockPlatform(PlatformId platformId)
        {
            SetEnrollmentRecord(new EnrollmentRecord()
            {
                PlatformId = platformId,
                State = EnrollmentState.Locked,
                TimeStamp = SystemTimeProvider.GetSystemTime(),
                Data = new EnrollmentData()
            });
        }

        /// <summary>
        /// Builds the same record as AddPlatform, so the platform ends up Unpaired under the same
        /// time stamp rule.
        /// </summary>
        public void UnlockPlatform(PlatformId platformId)
        {
            SetEnrollmentRecord(new EnrollmentRecord()
            {
                PlatformId = platformId,
                State = EnrollmentState.Unpaired,
                TimeStamp = SystemTimeProvider.GetSystemTime(),
                Data = new EnrollmentData()
            });
        }

        /// <summary>
        /// Creates the tables if they don't already exist in the DB.
        /// </summary>
        private void CreateTables()
        {
            _log.Trace("Enrollment Storage. Creating tables");
            // Create folder if it does not exist...
            var folder = Path.GetDirectoryName(_fileName);
            // The directory is made before the connection opens, so opening a file in a new folder
            // does not fail.
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            using (NamedLock.Create(Path.GetFileName(_fileName)))
            {
                using (var connection = Create(_fileName))
                {
                    connection.Open();

                    // Turns on SQLite foreign key enforcement for this connection, so the
                    // cascading delete declared below applies to statements run on it.
                    using (var command = Create("PRAGMA foreign_keys = ON", connection))
                        command.ExecuteNonQuery();

                    // PlatformId is UNIQUE, which matches the count-then-insert-or-update steps in
                    // SetEnrollmentRecord; the integer Id is the row key.
                    var sql = string.Format(@"CREATE TABLE IF NOT EXISTS {0} (
                    Id INTEGER PRIMARY KEY,
                    PlatformId NVARCHAR(50) NOT NULL UNIQUE,
                    State INT NOT NULL,
                    TimeStamp DATETIME NOT NULL);", PlatformsTableName);
                    using (var command = Create(sql, connection))
                        command.ExecuteNonQuery();

                    sql = string.Format(@"CREATE TABLE IF NOT EXISTS {0} (
                    Id INTEGER PRIMARY KEY,
                    PlatformId INTEGER NOT NULL REFERENCES {1} (Id) ON DELETE CASCADE,
                    DataKey NVARCHAR(50) NOT NULL,
                    DataValue NVARCHAR(200));", DataTableName, PlatformsTableName);
                    using (var command = Create(sql, connection))
                        command.ExecuteNonQuery();

                    // Indexes the data table's PlatformId column, which the joins, the filter
                    // subquery and the deletes all match on.
                    sql = string.Format(@"CREATE INDEX IF NOT EXISTS idx{0}PlatformId ON {0} (PlatformId)", DataTableName);
                    using (var command = Create(sql, connection))
                        command.ExecuteNonQuery();
                }
            }
            // IF NOT EXISTS on each statement lets this run against an existing file without
            // touching its data.
            _log.Trace("Enrollment Storage. Tables created");
        }

        /// <summary>
        /// Reads all rows of the EnrollmentRecord table joins by the Data table and creates
        /// a valid array of records.
        /// </summary>
        private static EnrollmentRecord[] CreateRecords(DbDataReader reader)
        {
            // Keyed by the platform id text, so the several joined rows of one platform fold into
            // a single record.
            var dict = new Dictionary<string, EnrollmentRecord>();

            while (reader.Read())
            {
                string platformId = reader.GetString(0);

                if (!dict.ContainsKey(platformId))
                {
                    // State and time stamp come from the first row seen for a platform; later rows
                    // for it repeat them and are used only for their data columns.
                    var state = (EnrollmentState)reader.GetInt32(1);
                    DateTime timestamp = reader.GetDateTime(2);
                    dict.Add(platformId, new EnrollmentRecord()
                    {
                        PlatformId = new PlatformId(platformId),
                        State = state,
                        TimeStamp = timestamp,
                        Data = new EnrollmentData()
                    });
                }

                var key = reader.GetValue(3);
                // A NULL key marks a platform with no data rows from the LEFT JOIN; its record
                // keeps an empty data set.
                if (!(key is DBNull))
                {
                    string value = reader.GetString(4);
                    dict[platformId].Data.Values.Add((string)key, value);
                }
            }

            // The result has one entry per distinct platform, or is empty when the reader has no
            // rows.
            var result = new EnrollmentRecord[dict.Count];
            dict.Values.CopyTo(result, 0);

            return result;
        }
    }
}
