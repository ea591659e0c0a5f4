/*
 * Stores device package manifests in a SQLite database file and reads them back, either as full
 * manifests or as installation records. Every public method takes a named lock on the database's
 * file name and opens its own connection for that call alone. The writers switch on foreign keys,
 * so deleting a manifest row cascades to its author, device, dictionary, file-item and
 * installation rows. The constructor builds the schema first, including a trigger that stamps an
 * installation time on each new manifest row, and then loads an XML table of manufacturer IDs
 * whose names replace device manufacturer names on insert and update. The single-manifest Insert
 * picks between InsertManifest and UpdateManifest by matching package names, and the readers fold
 * consecutive joined rows that share a ManifestId into one object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Xml;
using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;
using Velledex.Dragon.Utility;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageData
{
	/// <summary>
	/// Implements the reader, writer and installed-package reader interfaces over one database
	/// file. Between calls an instance keeps only the two file names and the manufacturer table
	/// loaded in the constructor, never an open connection.
	/// </summary>
	public class SqliteMetadataReaderWriter : IMetadataReader, IMetadataWriter, IInstalledDevicePackageMetadataReader
	{
		#region Fields

		/// <summary>
		/// Table names are spliced into the SQL with String.Format rather than bound as parameters,
		/// because SQLite cannot bind identifiers. Every child table refers back to tblManifests
		/// through its ManifestId column.
		/// </summary>
		private const string ManifestsTableName					= "tblManifests";
		private const string AuthorInfosTableName				= "tblAuthorInfos";
		private const string DeviceInfosTableName				= "tblDeviceInfos";
		private const string DictionaryInfosTableName			= "tblDictionaryInfos";
		private const string FileItemsTableName					= "tblFileItems";
		private const string InstallationInfoTableName			= "tblInstallationInfo";

		/// <summary>
		/// Path of the SQLite database. Only its file-name part is used as the lock name, so
		/// "C:\a\packages.db" and "D:\b\packages.db" both lock on "packages.db".
		/// </summary>
		private readonly string		_fileName;
		/// <summary>
		/// Path of the XML manufacturer table. It is read once by GetMasterManufacturerIds during
		/// construction.
		/// </summary>
		private readonly string		_masterManufacturerIdTableFilename;
		/// <summary>
		/// Maps a manufacturer ID to the name that is stored for device rows. It is set in the
		/// constructor and is never null afterwards, but it is empty when the XML file is missing
		/// or fails before its first Manufacturer element.
		/// </summary>
		private Dictionary<ulong, string> _masterManufacturerIdDictionary;

		#endregion

    	#region Session Methods

		/// <summary>
		/// Lists the stored package names that this manifest would match when it is inserted: its
		/// own exact name for a dictionary, or every name sharing the shortened prefix for a
		/// device. The result is a filled list, not a lazy query, so it can still be read after the
		/// connection has been disposed.
		/// </summary>
		public IEnumerable<string> GetOtherVersions(DevicePackageManifest manifest)
		{
			if (manifest == null)
			{
				throw new ArgumentNullException("manifest");
			}

			IEnumerable<string> retval;
			// The lock is held until the connection is disposed, so no other caller using the same
			// lock name can start a write between the BEGIN and the END below.
			using (NamedLock.Create(Path.GetFileName(_fileName)))
			{
				using (DbConnection conn = SqliteConnection.Create(_fileName))
				{
					conn.Open();
					// SQLite keeps foreign-key enforcement off by default and sets it per
					// connection, so each new connection has to turn it on before any ON DELETE
					// CASCADE takes effect.
					using (DbCommand fkcommand = SqliteConnection.Create("PRAGMA foreign_keys = ON", conn))
					{
						fkcommand.ExecuteNonQuery();
					}

					// BEGIN opens a transaction and END is SQLite's alias for COMMIT. If the query
					// between them throws, END is never reached.
					using (DbCommand transBeginCommmand = SqliteConnection.Create("BEGIN", conn))
					{
						transBeginCommmand.ExecuteNonQuery();
					}

					retval = GetOtherVersions(manifest, conn);

					using (DbCommand transEndCommmand = SqliteConnection.Create("END", conn))
					{
						transEndCommmand.ExecuteNonQuery();
					}
				}
			}

			return retval;
		}

		/// <summary>
		/// Runs the lookup on an already open connection and keeps the caller's transaction. It
		/// reads PackageName from every matching row, in the order SQLite returns them.
		/// </summary>
		private IEnumerable<string> GetOtherVersions(DevicePackageManifest manifest, DbConnection conn)
		{
			List<string> retval = new List<string>();

			string packageName;
			string commandText;
			// A dictionary matches only a stored row with the same full package name, so a
			// dictionary never matches another version of itself.
			if (manifest.DeviceInfo.IsDictionary)
			{
				packageName = manifest.PackageName;
				commandText = String.Format(
					@"SELECT PackageName FROM {0} WHERE PackageName = @PackageName", ManifestsTableName);
			}
			else
			{
				// For a device, the last three characters are cut off and a "%" wildcard is
				// appended. For example, "TempSensorA01" (13 characters) loses "01" and one more
				// character from index 10 and becomes "TempSensorA%", which matches
				// "TempSensorA01" and "TempSensorA02". A name shorter than three characters makes
				// Remove throw ArgumentOutOfRangeException. SQLite's LIKE also ignores ASCII case,
				// and any "_" in the name matches a single character.
				packageName = manifest.PackageName.Remove(
					(manifest.PackageName).Count() - 3, 3) + "%";
				commandText = String.Format(
					@"SELECT PackageName FROM {0} WHERE PackageName like @PackageName", ManifestsTableName);
			}

			using (DbCommand command = SqliteConnection.Create(commandText, conn))
			{
				command.Parameters.Add(SqliteConnection.Create("@PackageName", packageName));
				using (DbDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						// PackageName is declared NOT NULL, so the direct string cast never meets
						// a DBNull.
						retval.Add((string)reader["PackageName"]);
					}
				}
			}

			return retval;
		}

		/// <summary>
		/// Reports whether any stored manifest matches by the same name rule as GetOtherVersions.
		/// It runs inside the caller's transaction, so the answer still holds when Insert acts on
		/// it.
		/// </summary>
		private static bool ManifestExists(DevicePackageManifest manifest, DbConnection conn)
		{
			bool retval;
			string packageName;
			string commandText;
			if (manifest.DeviceInfo.IsDictionary)
			{
				packageName = manifest.PackageName;
				commandText = String.Format(
					@"SELECT COUNT(*) FROM {0} WHERE PackageName = @PackageName", ManifestsTableName);
			}
			else
			{
				// The prefix is cut three characters short and ends in the "%" wildcard, the same
				// way GetOtherVersions does it.
				packageName = manifest.PackageName.Remove(
					(manifest.PackageName).Count() - 3, 3) + "%";
				commandText = String.Format(
					@"SELECT COUNT(*) FROM {0} WHERE PackageName like @PackageName", ManifestsTableName);
			}
			using (DbCommand command = SqliteConnection.Create(commandText, conn))
			{
				command.Parameters.Add(SqliteConnection.Create("@PackageName", packageName));
				// SQLite returns COUNT(*) as a 64-bit integer, so the scalar is unboxed as long.
				long count = (long)command.ExecuteScalar();
				// Any count other than zero counts as existing. Several device versions that share
				// the prefix still make this true, and UpdateManifest then works on only the first
				// matching ManifestId.
				retval = count != 0;
			}

			return retval;
		}

		/// <summary>
		/// Writes a new manifest and its children in this order: the manifest row, the author row,
		/// one device or dictionary row, then one row per file item. The manifest row has to come
		/// first because every child row needs its ManifestId. This method does not check for an
		/// existing row, and PackageName is UNIQUE, so a repeated name makes the first INSERT
		/// throw.
		/// </summary>
		private static void InsertManifest(
			DevicePackageManifest manifest,
			DbConnection conn,
			Dictionary<ulong, string> masterManufacturerIdDictionary)
		{
			string commandText = String.Format(
				@"INSERT INTO {0} (
                ManifestVersion,
                PackageName,
                VersionInfo,
                CreationDateTime,
                HostMachineName,
                DdFileSourceRootPath,
                IsDictionary)
                VALUES (
                @ManifestVersion,
                @PackageName,
                @VersionInfo,
                @CreationDateTime,
                @HostMachineName,
                @DdFileSourceRootPath,
                @IsDictionary)", ManifestsTableName);
			using (DbCommand command = SqliteConnection.Create(commandText, conn))
			{
				command.Parameters.Add(SqliteConnection.Create("@ManifestVersion", manifest.ManifestVersion));
				command.Parameters.Add(SqliteConnection.Create("@PackageName", manifest.PackageName));
				command.Parameters.Add(SqliteConnection.Create("@VersionInfo", manifest.VersionInfo));
				command.Parameters.Add(SqliteConnection.Create("@CreationDateTime", manifest.CreationDateTime));
				command.Parameters.Add(SqliteConnection.Create("@HostMachineName", manifest.HostMachineName));
				command.Parameters.Add(SqliteConnection.Create("@DdFileSourceRootPath", manifest.DdFileSourceRootPath));
				// IsDictionary is stored as the integer 1 or 0. The readers treat only the value 1
				// as a dictionary.
				command.Parameters.Add(SqliteConnection.Create("@IsDictionary", manifest.DeviceInfo.IsDictionary ? 1 : 0));

				// This INSERT fires the AFTER INSERT trigger made in CreateTables, which adds the
				// matching installation row stamped with the current time.
				command.ExecuteNonQuery();
			}

			long manifestId;
			// ManifestId is declared INTEGER PRIMARY KEY, so it is SQLite's rowid.
			// last_insert_rowid() therefore finds the row just inserted. The trigger's own insert
			// into the installation table does not change this value once the trigger has
			// finished.
			string query = String.Format(
				@"SELECT ManifestId FROM {0} WHERE rowid = last_insert_rowid()", ManifestsTableName);
			using (DbCommand query_command = SqliteConnection.Create(query, conn))
			{
				manifestId = (long)query_command.ExecuteScalar();
			}

			string insertAuthor = String.Format(
				@"INSERT INTO {0} (
                ManifestId,
                Author,
                Company,
                Address1,
                Address2,
                City,
                State,
                Zip,
                Country,
                Telephone,
                Email)
                VALUES (
                @ManifestId,
                @Author,
                @Company,
                @Address1,
                @Address2,
                @City,
                @State,
                @Zip,
                @Country,
                @Telephone,
                @Email)", AuthorInfosTableName);
			using (DbCommand insert_author_command = SqliteConnection.Create(insertAuthor, conn))
			{
				insert_author_command.Parameters.Add(
					SqliteConnection.Create("@ManifestId", manifestId));
				insert_author_command.Parameters.Add(
					SqliteConnection.Create("@Author", manifest.DevicePackageAuthorInfo.Author));
				insert_author_command.Parameters.Add(
					SqliteConnection.Create("@Company", manifest.DevicePackageAuthorInfo.Company));
				insert_author_command.Parameters.Add(
					SqliteConnection.Create("@Address1", manifest.DevicePackageAuthorInfo.Address1));
				insert_author_command.Parameters.Add(
					SqliteConnection.Create("@Address2", manifest.DevicePackageAuthorInfo.Address2));
				insert_author_command.Parameters.Add(
					SqliteConnection.Create("@City", manifest.DevicePackageAuthorInfo.City));
				insert_author_command.Parameters.Add(
					SqliteConnection.Create("@State", manifest.DevicePackageAuthorInfo.State));
				insert_author_command.Parameters.Add(
					SqliteConnection.Create("@Zip", manifest.DevicePackageAuthorInfo.Zip));
				insert_author_command.Parameters.Add(
					SqliteConnection.Create("@Country", manifest.DevicePackageAuthorInfo.Country));
				insert_author_command.Parameters.Add(
					SqliteConnection.Create("@Telephone", manifest.DevicePackageAuthorInfo.Telephone));
				insert_author_command.Parameters.Add(
					SqliteConnection.Create("@Email", manifest.DevicePackageAuthorInfo.Email));

				insert_author_command.ExecuteNonQuery();
			}

			// The manifest writes exactly one detail row, chosen by its IsDictionary flag. The
			// readers use the same flag to decide which set of columns to read back.
			if (manifest.DeviceInfo.IsDictionary)
			{
				string insertDictionary = String.Format(
					@"INSERT INTO {0} (
                    ManifestId,
                    DictionaryProtocol,
                    DictionaryName,
                    DictionaryManufacturer,
                    DictionaryModel)
                    VALUES (
                    @ManifestId,
                    @DictionaryProtocol,
                    @DictionaryName,
                    @DictionaryManufacturer,
                    @DictionaryModel)", DictionaryInfosTableName);
				using (DbCommand insert_dictionary_command = SqliteConnection.Create(insertDictionary, conn))
				{
					insert_dictionary_command.Parameters.Add(
						SqliteConnection.Create("@ManifestId", manifestId));
					insert_dictionary_command.Parameters.Add(
						SqliteConnection.Create("@DictionaryProtocol", (long)manifest.DeviceInfo.Protocol));
					insert_dictionary_command.Parameters.Add(
						SqliteConnection.Create("@DictionaryName", manifest.DeviceInfo.DictionaryName));
					// Dictionary rows keep the manifest's own manufacturer name. Only device rows
					// have their name replaced from the master table.
					insert_dictionary_command.Parameters.Add(
						SqliteConnection.Create("@DictionaryManufacturer", manifest.DeviceInfo.ManufacturerName));
					insert_dictionary_command.Parameters.Add(
						SqliteConnection.Create("@DictionaryModel", manifest.DeviceInfo.DeviceName));

					insert_dictionary_command.ExecuteNonQuery();
				}
			}
			else
			{
			// Device rows store the name from the master table when it holds the ID. For example,
			// ID 26 with a table entry (26, "Name A") stores "Name A" whatever name the manifest
			// carries; an ID not in the table keeps the manifest's name.
			string masterManufacturerName = GetMasterManufacturerName(
					manifest.DeviceInfo.ManufacturerId,
					manifest.DeviceInfo.ManufacturerName,
					masterManufacturerIdDictionary);

			string insertDevice = String.Format(
				@"INSERT INTO {0} (
                    ManifestId,
                    DeviceProtocol,
                    ManufacturerId,
                    DeviceId,
                    DeviceRev,
                    DdRev,
                    ManufacturerName,
                    DeviceName)
                    VALUES (
                    @ManifestId,
                    @DeviceProtocol,
                    @ManufacturerId,
                    @DeviceId,
                    @DeviceRev,
                    @DdRev,
                    @ManufacturerName,
                    @DeviceName)", DeviceInfosTableName);
				using (DbCommand insert_device_command = SqliteConnection.Create(insertDevice, conn))
				{
					insert_device_command.Parameters.Add(
						SqliteConnection.Create("@ManifestId", manifestId));
					insert_device_command.Parameters.Add(
						SqliteConnection.Create("@DeviceProtocol", (long)manifest.DeviceInfo.Protocol));
					insert_device_command.Parameters.Add(
						SqliteConnection.Create("@ManufacturerId", manifest.DeviceInfo.ManufacturerId));
					insert_device_command.Parameters.Add(
						SqliteConnection.Create("@DeviceId", manifest.DeviceInfo.DeviceId));
					insert_device_command.Parameters.Add(
						SqliteConnection.Create("@DeviceRev", manifest.DeviceInfo.DeviceRev));
					insert_device_command.Parameters.Add(
						SqliteConnection.Create("@DdRev", manifest.DeviceInfo.DdRev));
					insert_device_command.Parameters.Add(
						SqliteConnection.Create("@ManufacturerName", masterManufacturerName));
					insert_device_command.Parameters.Add(
						SqliteConnection.Create("@DeviceName", manifest.DeviceInfo.DeviceName));

					insert_device_command.ExecuteNonQuery();
				}
			}

			// One INSERT per file item. An empty DeviceFileItems list adds no rows, and the
			// readers that INNER JOIN the file-item table then leave this manifest out.
			foreach (DevicePackageFileItem item in manifest.DeviceFileItems)
			{
				string insertFileItem = String.Format(
					@"INSERT INTO {0} (
                    ManifestId,
                    Filename,
                    FileItemSourcePath)
                    VALUES (
                    @ManifestId,
                    @Filename,
                    @FileItemSourcePath)", FileItemsTableName);
				using (DbCommand insert_fileitem_command = SqliteConnection.Create(insertFileItem, conn))
				{
					insert_fileitem_command.Parameters.Add(
						SqliteConnection.Create("@ManifestId", manifestId));
					insert_fileitem_command.Parameters.Add(
						SqliteConnection.Create("@Filename", item.Filename));
					insert_fileitem_command.Parameters.Add(
						SqliteConnection.Create("@FileItemSourcePath", item.FileItemSourcePath));

					insert_fileitem_command.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Returns the name from the master table for manufacturerId, or the given manufacturerName
		/// when the table has no entry for that ID. The lookup is by exact numeric ID.
		/// </summary>
		private static string GetMasterManufacturerName(
			ulong manufacturerId,
			string manufacturerName,
			Dictionary<ulong, string> masterManufacturerIdTable)
		{
			string retval = manufacturerName;
			if (masterManufacturerIdTable.ContainsKey(manufacturerId))
			{
				retval = masterManufacturerIdTable[manufacturerId];
			}
			return retval;
		}

		/// <summary>
		/// Overwrites a stored manifest in place, keeping its ManifestId. It must run after
		/// ManifestExists has returned true in the same transaction. In order, it finds the ID,
		/// updates the manifest row, refreshes the installation time, updates the author row and
		/// the device or dictionary row, and then replaces the file items.
		/// </summary>
		private static void UpdateManifest(
			DevicePackageManifest manifest,
			DbConnection conn,
			Dictionary<ulong, string> masterManufacturerIdDictionary)
		{
			string commandText = String.Format(
				@"UPDATE {0} SET
                ManifestVersion = @ManifestVersion,
                VersionInfo = @VersionInfo,
                CreationDateTime = @CreationDateTime,
                HostMachineName = @HostMachineName,
                DdFileSourceRootPath = @DdFileSourceRootPath,
                IsDictionary = @IsDictionary,
                PackageName = @PackageName
                WHERE ManifestId = @ManifestId", ManifestsTableName);
			string packageName;
			string query;
			if (manifest.DeviceInfo.IsDictionary)
			{
				query = String.Format(
					@"SELECT ManifestId FROM {0} WHERE PackageName = @PackageName", ManifestsTableName);
				packageName = manifest.PackageName;
			}
			else
			{
				query = String.Format(
					@"SELECT ManifestId FROM {0} WHERE PackageName like @PackageName", ManifestsTableName);
				// The same prefix rule as in ManifestExists. With "TempSensorA02" coming in and
				// "TempSensorA01" stored, "TempSensorA%" finds the stored row. The UPDATE below
				// then sets PackageName to the full new name, so that row now reads
				// "TempSensorA02" and the older version is no longer stored.
				packageName = manifest.PackageName.Remove((manifest.PackageName).Count() - 3, 3) + "%";
			}

			long manifestId;
			using (DbCommand query_command = SqliteConnection.Create(query, conn))
			{
				query_command.Parameters.Add(SqliteConnection.Create("@PackageName", packageName));
				// ExecuteScalar gives the first column of the first row returned. With no match it
				// gives null and the cast throws, which is why the existence check has to come
				// first.
				manifestId = (long)query_command.ExecuteScalar();
			}

			using (DbCommand command = SqliteConnection.Create(commandText, conn))
			{
				command.Parameters.Add(SqliteConnection.Create("@ManifestId", manifestId));
				command.Parameters.Add(SqliteConnection.Create("@ManifestVersion", manifest.ManifestVersion));
				// The full incoming name is written, not the prefix. For a device, this is how a
				// newer version's name replaces the stored one.
				command.Parameters.Add(SqliteConnection.Create("@PackageName", manifest.PackageName));
				command.Parameters.Add(SqliteConnection.Create("@VersionInfo", manifest.VersionInfo));
				command.Parameters.Add(SqliteConnection.Create("@CreationDateTime", manifest.CreationDateTime));
				command.Parameters.Add(SqliteConnection.Create("@HostMachineName", manifest.HostMachineName));
				command.Parameters.Add(SqliteConnection.Create("@DdFileSourceRootPath", manifest.DdFileSourceRootPath));
				command.Parameters.Add(SqliteConnection.Create("@IsDictionary", manifest.DeviceInfo.IsDictionary ? 1 : 0));

				command.ExecuteNonQuery();
			}

			// Update installation info manually because a trigger has already been defined for inserts
			string commandInstalltion = String.Format(
				@"UPDATE {0} SET               
                InstallationDateTime = DATETIME('now')
                WHERE ManifestId = @ManifestId", InstallationInfoTableName);
			// Stamps the installation row of this ManifestId with the current time. The trigger
			// handles only inserts, so without this step an updated package would keep its first
			// installation time.
			using (DbCommand commandInstalltionUpdate = SqliteConnection.Create(commandInstalltion, conn))
			{
				commandInstalltionUpdate.Parameters.Add(SqliteConnection.Create("@ManifestId", manifestId));
				commandInstalltionUpdate.ExecuteNonQuery();
			}

			string updateAuthor = String.Format(
				@"UPDATE {0} SET
                Author = @Author,
                Company = @Company,
                Address1 = @Address1,
                Address2 = @Address2,
                City = @City,
                State = @State,
                Zip = @Zip,
                Country = @Country,
                Telephone = @Telephone,
                Email = @Email
                WHERE ManifestId = @ManifestId", AuthorInfosTableName);
			// An UPDATE only changes rows that already exist. If no author row exists for this
			// ManifestId, nothing is written and no error is raised.
			using (DbCommand update_author_command = SqliteConnection.Create(updateAuthor, conn))
			{
				update_author_command.Parameters.Add(SqliteConnection.Create("@ManifestId", manifestId));
				update_author_command.Parameters.Add(
					SqliteConnection.Create("@Author", manifest.DevicePackageAuthorInfo.Author));
				update_author_command.Parameters.Add(
					SqliteConnection.Create("@Company", manifest.DevicePackageAuthorInfo.Company));
				update_author_command.Parameters.Add(
					SqliteConnection.Create("@Address1", manifest.DevicePackageAuthorInfo.Address1));
				update_author_command.Parameters.Add(
					SqliteConnection.Create("@Address2", manifest.DevicePackageAuthorInfo.Address2));
				update_author_command.Parameters.Add(
					SqliteConnection.Create("@City", manifest.DevicePackageAuthorInfo.City));
				update_author_command.Parameters.Add(
					SqliteConnection.Create("@State", manifest.DevicePackageAuthorInfo.State));
				update_author_command.Parameters.Add(
					SqliteConnection.Create("@Zip", manifest.DevicePackageAuthorInfo.Zip));
				update_author_command.Parameters.Add(
					SqliteConnection.Create("@Country", manifest.DevicePackageAuthorInfo.Country));
				update_author_command.Parameters.Add(
					SqliteConnection.Create("@Telephone", manifest.DevicePackageAuthorInfo.Telephone));
				update_author_command.Parameters.Add(
					SqliteConnection.Create("@Email", manifest.DevicePackageAuthorInfo.Email));

				update_author_command.ExecuteNonQuery();
			}

			// The branch follows the incoming IsDictionary flag and updates only the detail row of
			// that kind that already exists. It adds no row to either table.
			if (manifest.DeviceInfo.IsDictionary)
			{
				string updateDictionary = String.Format(
					@"UPDATE {0} SET
                    DictionaryProtocol = @DictionaryProtocol,
                    DictionaryName = @DictionaryName,
                    DictionaryManufacturer = @DictionaryManufacturer,
                    DictionaryModel = @DictionaryModel
                    WHERE ManifestId = @ManifestId", DictionaryInfosTableName);
				using (DbCommand update_dictionary_command = SqliteConnection.Create(updateDictionary, conn))
				{
					update_dictionary_command.Parameters.Add(SqliteConnection.Create("@ManifestId", manifestId));
					update_dictionary_command.Parameters.Add(
						SqliteConnection.Create("@DictionaryProtocol", (long)manifest.DeviceInfo.Protocol));
					update_dictionary_command.Parameters.Add(
						SqliteConnection.Create("@DictionaryName", manifest.DeviceInfo.DictionaryName));
					update_dictionary_command.Parameters.Add(
						SqliteConnection.Create("@DictionaryManufacturer", manifest.DeviceInfo.ManufacturerName));
					update_dictionary_command.Parameters.Add(
						SqliteConnection.Create("@DictionaryModel", manifest.DeviceInfo.DeviceName));

					update_dictionary_command.ExecuteNonQuery();
				}
			}
			else
			{
				// Device rows are updated with the master-table name, in the same way
				// InsertManifest writes them.
				string masterManufacturerName = GetMasterManufacturerName(
					manifest.DeviceInfo.ManufacturerId,
					manifest.DeviceInfo.ManufacturerName,
					masterManufacturerIdDictionary);

				string updateDevice = String.Format(
					@"UPDATE {0} SET
                    DeviceProtocol = @DeviceProtocol,
                    ManufacturerId = @ManufacturerId,
                    DeviceId = @DeviceId,
                    DeviceRev = @DeviceRev,
                    DdRev = @DdRev,
                    ManufacturerName = @ManufacturerName,
                    DeviceName = @DeviceName
                    WHERE ManifestId = @ManifestId", DeviceInfosTableName);
				using (DbCommand update_device_command = SqliteConnection.Create(updateDevice, conn))
				{
					update_device_command.Parameters.Add(SqliteConnection.Create("@ManifestId", manifestId));
					update_device_command.Parameters.Add(
						SqliteConnection.Create("@DeviceProtocol", (long)manifest.DeviceInfo.Protocol));
					update_device_command.Parameters.Add(
						SqliteConnection.Create("@ManufacturerId", manifest.DeviceInfo.ManufacturerId));
					update_device_command.Parameters.Add(
						SqliteConnection.Create("@DeviceId", manifest.DeviceInfo.DeviceId));
					update_device_command.Parameters.Add(
						SqliteConnection.Create("@DeviceRev", manifest.DeviceInfo.DeviceRev));
					update_device_command.Parameters.Add(
						SqliteConnection.Create("@DdRev", manifest.DeviceInfo.DdRev));
					update_device_command.Parameters.Add(
						SqliteConnection.Create("@ManufacturerName", masterManufacturerName));
					update_device_command.Parameters.Add(
						SqliteConnection.Create("@DeviceName", manifest.DeviceInfo.DeviceName));

					update_device_command.ExecuteNonQuery();
				}
			}

			// The file items are replaced rather than merged: all old rows for this ManifestId are
			// deleted and the incoming list is inserted again. An empty list leaves the manifest
			// with no file items.
			string deleteFileItem = String.Format(
				@"DELETE FROM {0} WHERE ManifestId = @ManifestId", FileItemsTableName);
			using (DbCommand delete_fileitem_command = SqliteConnection.Create(deleteFileItem, conn))
			{
				delete_fileitem_command.Parameters.Add(SqliteConnection.Create("@ManifestId", manifestId));
				delete_fileitem_command.ExecuteNonQuery();
			}

			foreach (DevicePackageFileItem item in manifest.DeviceFileItems)
			{
				string insertFileItem = String.Format(
					@"INSERT INTO {0} (
                    ManifestId,
                    Filename,
                    FileItemSourcePath)
                    VALUES (
                    @ManifestId,
                    @Filename,
                    @FileItemSourcePath)", FileItemsTableName);
				using (DbCommand insert_fileitem_command = SqliteConnection.Create(insertFileItem, conn))
				{
					insert_fileitem_command.Parameters.Add(
						SqliteConnection.Create("@ManifestId", manifestId));
					insert_fileitem_command.Parameters.Add(
						SqliteConnection.Create("@Filename", item.Filename));
					insert_fileitem_command.Parameters.Add(
						SqliteConnection.Create("@FileItemSourcePath", item.FileItemSourcePath));

					insert_fileitem_command.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Looks up each column's position once per query so the row loop can index by position.
		/// GetOrdinal throws IndexOutOfRangeException when a name is missing from the result set,
		/// so a query passed to ReadInternal must return every column listed here.
		/// </summary>
		private static Dictionary<string, int> CreateOrdinalsMap(IDataRecord record)
		{
			Dictionary<string, int> retval = new Dictionary<string, int>();
			retval.Add("ManifestId", record.GetOrdinal("ManifestId"));
			retval.Add("FileItemSourcePath", record.GetOrdinal("FileItemSourcePath"));
			retval.Add("Filename", record.GetOrdinal("Filename"));
			retval.Add("IsDictionary", record.GetOrdinal("IsDictionary"));
			retval.Add("DictionaryProtocol", record.GetOrdinal("DictionaryProtocol"));
			retval.Add("DictionaryName", record.GetOrdinal("DictionaryName"));
			retval.Add("DeviceProtocol", record.GetOrdinal("DeviceProtocol"));
			retval.Add("DdRev", record.GetOrdinal("DdRev"));
			retval.Add("DeviceId", record.GetOrdinal("DeviceId"));
			retval.Add("DeviceName", record.GetOrdinal("DeviceName"));
			retval.Add("DeviceRev", record.GetOrdinal("DeviceRev"));
			retval.Add("ManufacturerId", record.GetOrdinal("ManufacturerId"));
			retval.Add("ManufacturerName", record.GetOrdinal("ManufacturerName"));
			retval.Add("Address1", record.GetOrdinal("Address1"));
			retval.Add("Address2", record.GetOrdinal("Address2"));
			retval.Add("Author", record.GetOrdinal("Author"));
			retval.Add("City", record.GetOrdinal("City"));
			retval.Add("Company", record.GetOrdinal("Company"));
			retval.Add("Country", record.GetOrdinal("Country"));
			retval.Add("Email", record.GetOrdinal("Email"));
			retval.Add("State", record.GetOrdinal("State"));
			retval.Add("Telephone", record.GetOrdinal("Telephone"));
			retval.Add("Zip", record.GetOrdinal("Zip"));
			retval.Add("CreationDateTime", record.GetOrdinal("CreationDateTime"));
			retval.Add("DdFileSourceRootPath", record.GetOrdinal("DdFileSourceRootPath"));
			retval.Add("HostMachineName", record.GetOrdinal("HostMachineName"));
			retval.Add("ManifestVersion", record.GetOrdinal("ManifestVersion"));
			retval.Add("PackageName", record.GetOrdinal("PackageName"));
			retval.Add("VersionInfo", record.GetOrdinal("VersionInfo"));
			retval.Add("DictionaryManufacturer", record.GetOrdinal("DictionaryManufacturer"));
			retval.Add("DictionaryModel", record.GetOrdinal("DictionaryModel"));

			return retval;
		}

		/// <summary>
		/// The smaller set of columns that ReadMainParametersDeviceInstallationInfo needs.
		/// InstallationDateTime comes from the installation table and the rest from the manifest,
		/// device and dictionary tables.
		/// </summary>
		private static Dictionary<string, int> CreateOrdinalsMapDeviceInstallationInfo(IDataRecord record)
		{
			Dictionary<string, int> retval = new Dictionary<string, int>();
			retval.Add("ManifestId", record.GetOrdinal("ManifestId"));
			retval.Add("IsDictionary", record.GetOrdinal("IsDictionary"));
			retval.Add("DictionaryProtocol", record.GetOrdinal("DictionaryProtocol"));
			retval.Add("DictionaryName", record.GetOrdinal("DictionaryName"));
			retval.Add("PackageName", record.GetOrdinal("PackageName"));
			retval.Add("ManifestVersion", record.GetOrdinal("ManifestVersion"));
			retval.Add("DeviceId", record.GetOrdinal("DeviceId"));
			retval.Add("DeviceName", record.GetOrdinal("DeviceName"));
			retval.Add("DeviceProtocol", record.GetOrdinal("DeviceProtocol"));
			retval.Add("DdRev", record.GetOrdinal("DdRev"));
			retval.Add("DeviceRev", record.GetOrdinal("DeviceRev"));
			retval.Add("ManufacturerId", record.GetOrdinal("ManufacturerId"));
			retval.Add("ManufacturerName", record.GetOrdinal("ManufacturerName"));
			retval.Add("VersionInfo", record.GetOrdinal("VersionInfo"));
			retval.Add("InstallationDateTime", record.GetOrdinal("InstallationDateTime"));
			retval.Add("DictionaryManufacturer", record.GetOrdinal("DictionaryManufacturer"));
			retval.Add("DictionaryModel", record.GetOrdinal("DictionaryModel"));

			return retval;
		}

		/// <summary>
		/// Fills the device or dictionary info, the author and the header fields of a manifest from
		/// one joined row. Each "as string" turns DBNull into null. A (long) unboxing of a DBNull
		/// value throws, so the numeric columns of the chosen branch must be present in that row.
		/// </summary>
		private static void ReadMainParameters(
			IDataRecord record,
			DevicePackageManifest manifest,
			IDictionary<string, int> ordinals)
		{
			DeviceInfo device = new DeviceInfo();
			// IsDictionary is read as a long because SQLite returns INTEGER columns as 64-bit
			// values. A value other than 1 takes the device branch.
			if ((long)record.GetValue(ordinals["IsDictionary"]) == 1)
			{
				device.Protocol = (DdProtocol)(long)record.GetValue(ordinals["DictionaryProtocol"]);
				device.DictionaryName = record.GetValue(ordinals["DictionaryName"]) as string;
				device.IsDictionary = true;

				// DictionaryModel and DictionaryManufacturer go back into DeviceName and
				// ManufacturerName, the reverse of how InsertManifest stored them.
				device.DeviceName = record.GetValue(ordinals["DictionaryModel"]) as string;
				device.ManufacturerName = record.GetValue(ordinals["DictionaryManufacturer"]) as string;
			}
			else
			{
				device.Protocol = (DdProtocol)(long)record.GetValue(ordinals["DeviceProtocol"]);
				// The stored signed value is cast to ulong bit for bit. For example, a stored -1
				// reads back as 18446744073709551615.
				device.DdRev = (ulong)(long)record.GetValue(ordinals["DdRev"]);
				device.DeviceId = (ulong)(long)record.GetValue(ordinals["DeviceId"]);
				device.DeviceName = record.GetValue(ordinals["DeviceName"]) as string;
				device.DeviceRev = (ulong)(long)record.GetValue(ordinals["DeviceRev"]);
				device.ManufacturerId = (ulong)(long)record.GetValue(ordinals["ManufacturerId"]);
				device.ManufacturerName = record.GetValue(ordinals["ManufacturerName"]) as string;
			}

			DevicePackageAuthorInfo author = new DevicePackageAuthorInfo();
			author.Address1 = record.GetValue(ordinals["Address1"]) as string;
			author.Address2 = record.GetValue(ordinals["Address2"]) as string;
			author.Author = record.GetValue(ordinals["Author"]) as string;
			author.City = record.GetValue(ordinals["City"]) as string;
			author.Company = record.GetValue(ordinals["Company"]) as string;
			author.Country = record.GetValue(ordinals["Country"]) as string;
			author.Email = record.GetValue(ordinals["Email"]) as string;
			author.State = record.GetValue(ordinals["State"]) as string;
			author.Telephone = record.GetValue(ordinals["Telephone"]) as string;
			author.Zip = record.GetValue(ordinals["Zip"]) as string;

			// A new empty file list is set here. ReadInternal adds one file item to it for each
			// row of this manifest, so this call must come before the first item is added.
			manifest.DeviceFileItems = new DevicePackageFileItems(new List<DevicePackageFileItem>());
			manifest.DeviceInfo = device;
			manifest.DevicePackageAuthorInfo = author;

			manifest.CreationDateTime = record.GetValue(ordinals["CreationDateTime"]) as string;
			manifest.DdFileSourceRootPath = record.GetValue(ordinals["DdFileSourceRootPath"]) as string;
			manifest.HostMachineName = record.GetValue(ordinals["HostMachineName"]) as string;
			manifest.ManifestVersion = record.GetValue(ordinals["ManifestVersion"]) as string;
			manifest.PackageName = record.GetValue(ordinals["PackageName"]) as string;
			manifest.VersionInfo = record.GetValue(ordinals["VersionInfo"]) as string;
		}

		/// <summary>
		/// Fills an existing installation record from one joined row. The dictionary branch turns a
		/// NULL model or manufacturer into "". The device branch uses "as string", so a NULL there
		/// stays null.
		/// </summary>
		private static void ReadMainParametersDeviceInstallationInfo(
			IDataRecord record,
			DeviceInstallationInfo deviceInstallationInfo,
			IDictionary<string, int> ordinals)
		{
			if ((long) record.GetValue(ordinals["IsDictionary"]) == 1)
			{
				deviceInstallationInfo.Protocol = (DdProtocol) (long) record.GetValue(ordinals["DictionaryProtocol"]);
				deviceInstallationInfo.DictionaryName = record.GetValue(ordinals["DictionaryName"]) as string;
				deviceInstallationInfo.IsDictionary = true;
				// IsDBNull is checked explicitly because "as string" would give null, and this
				// branch reports a missing value as an empty string.
				if(record.IsDBNull(ordinals["DictionaryModel"]))
				{
					deviceInstallationInfo.DeviceName = "";
				}
				else
				{
					deviceInstallationInfo.DeviceName = record.GetValue(ordinals["DictionaryModel"]) as string;
				}

				if (record.IsDBNull(ordinals["DictionaryManufacturer"]))
				{
					deviceInstallationInfo.ManufacturerName = "";
				}
				else
				{
					deviceInstallationInfo.ManufacturerName = record.GetValue(ordinals["DictionaryManufacturer"]) as string;
				}

				deviceInstallationInfo.InstallationDateTime = record.GetValue(ordinals["InstallationDateTime"]) as string;
				deviceInstallationInfo.PackageName = record.GetValue(ordinals["PackageName"]) as string;
				deviceInstallationInfo.VersionInfo = record.GetValue(ordinals["VersionInfo"]) as string;
			}
			else
			{
				deviceInstallationInfo.Protocol = (DdProtocol) (long) record.GetValue(ordinals["DeviceProtocol"]);
				deviceInstallationInfo.DdRev = (ulong) (long) record.GetValue(ordinals["DdRev"]);
				deviceInstallationInfo.DeviceId = (ulong) (long) record.GetValue(ordinals["DeviceId"]);
				deviceInstallationInfo.DeviceName = record.GetValue(ordinals["DeviceName"]) as string;
				deviceInstallationInfo.DeviceRev = (ulong) (long) record.GetValue(ordinals["DeviceRev"]);
				deviceInstallationInfo.ManufacturerId = (ulong) (long) record.GetValue(ordinals["ManufacturerId"]);
				deviceInstallationInfo.ManufacturerName = record.GetValue(ordinals["ManufacturerName"]) as string;
				deviceInstallationInfo.InstallationDateTime = record.GetValue(ordinals["InstallationDateTime"]) as string;
				deviceInstallationInfo.PackageName = record.GetValue(ordinals["PackageName"]) as string;
				deviceInstallationInfo.VersionInfo = record.GetValue(ordinals["VersionInfo"]) as string;
			}
		}

		#endregion

        #region Constructors

		/// <summary>
		/// The master-table path is checked first and throws ArgumentNullException even when it is
		/// only empty. The database path is checked second and throws ArgumentException.
		/// Construction touches the database file, because the schema is created here.
		/// </summary>
		public SqliteMetadataReaderWriter(string fileName, string masterManufacturerIdTableFilename)
        {
			if (string.IsNullOrEmpty(masterManufacturerIdTableFilename))
			{
				throw new ArgumentNullException("masterManufacturerIdTableFilename");
			}

            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("The file name cannot be empty", "fileName");
            }

          	_fileName = fileName;
			_masterManufacturerIdTableFilename = masterManufacturerIdTableFilename;

            // The schema is created before the XML is read. A missing or unreadable manufacturer
            // file therefore still leaves a usable database, only with an empty name table.
            CreateTables();
            GetMasterManufacturerIds();
        }

		/// <summary>
		/// Reads each Manufacturer element's hex ID and Name attributes into a new dictionary. A
		/// missing file gives an empty dictionary. Any exception, such as a malformed ID or a
		/// repeated one, ends the read and keeps the entries added before it.
		/// </summary>
		private void GetMasterManufacturerIds()
		{
			_masterManufacturerIdDictionary = new Dictionary<ulong, string>();

			try
			{
				if (File.Exists(_masterManufacturerIdTableFilename))
				{
					XmlTextReader reader = new XmlTextReader(_masterManufacturerIdTableFilename);
					// With no resolver, the reader does not fetch external DTDs or entities that
					// the XML refers to.
					reader.XmlResolver = null;
					while (reader.Read())
					{
						switch (reader.NodeType)
						{
							case XmlNodeType.Element:
								if (reader.Name == "Manufacturer")
								{
									// The ID is parsed as base 16, so "1A" gives 26; a "0x" prefix
									// is also accepted in base 16. A missing ID attribute gives
									// null, which Convert turns into 0. A value written with a
									// leading minus sign comes back as a large ulong after the
									// cast.
									ulong id =
										(ulong) Convert.ToInt64(reader.GetAttribute("ID"), 16);
									string name = reader.GetAttribute("Name");
									// Dictionary.Add throws on a repeated ID, and the catch below
									// then stops the whole read. Elements after the repeated one
									// are not loaded.
									_masterManufacturerIdDictionary.Add(id, name);
								}
								break;
							// Only the Element case does any work; every other node type is
							// skipped.
							case XmlNodeType.Attribute:
								break;
							case XmlNodeType.Text:
								break;
							case XmlNodeType.EndElement:
								break;
							default:
								break;
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		#endregion

        #region IMetadataReader Members

		/// <summary>
		/// Lists the distinct protocols from the device table only. A protocol used only by
		/// dictionaries does not appear, and an empty device table gives an empty list.
		/// </summary>
		public IEnumerable<DdProtocol> GetProtocols()
		{
			List <DdProtocol> retval = new List<DdProtocol>();

			using (NamedLock.Create(Path.GetFileName(_fileName)))
			{
				using (DbConnection conn = SqliteConnection.Create(_fileName))
				{
					conn.Open();
					string commandText = String.Format(@"SELECT DISTINCT DeviceProtocol FROM {0}", DeviceInfosTableName);

					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						using (DbDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								retval.Add((DdProtocol)(long)reader["DeviceProtocol"]);
							}
						}
					}
				}
			}

			return retval;
		}

		/// <summary>
		/// Maps each manufacturer ID used under this protocol to a name. GROUP BY ManufacturerId
		/// returns each ID once, so Add does not meet a repeated key. When several rows share an
		/// ID, the name comes from one of them.
		/// </summary>
		public IDictionary<ulong, string> GetManufacturers(DdProtocol protocol)
		{
			Dictionary<ulong, string> retval = new Dictionary<ulong, string>();

			using (NamedLock.Create(Path.GetFileName(_fileName)))
			{
				using (DbConnection conn = SqliteConnection.Create(_fileName))
				{
					conn.Open();
					string commandText = String.Format(
						@"SELECT ManufacturerId, ManufacturerName FROM {0}
                        WHERE
                        DeviceProtocol = @DeviceProtocol
                        GROUP BY ManufacturerId", DeviceInfosTableName);

					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.Parameters.Add(SqliteConnection.Create("@DeviceProtocol", (long)protocol));
						using (DbDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								// The stored name is the master-table name when InsertManifest or
								// UpdateManifest found the ID, and the manifest's own name
								// otherwise.
								retval.Add((ulong)(long)reader["ManufacturerId"], (string)reader["ManufacturerName"]);
							}
						}
					}
				}
			}

			return retval;
		}

		/// <summary>
		/// Maps each device ID for this protocol and manufacturer to one device name. Grouping by
		/// DeviceId keeps the keys unique in the result.
		/// </summary>
		public IDictionary<ulong, string> GetDevices(
            DdProtocol protocol,
			ulong manufacturerId)
		{
			Dictionary<ulong, string> retval = new Dictionary<ulong, string>();

			using (NamedLock.Create(Path.GetFileName(_fileName)))
			{
				using (DbConnection conn = SqliteConnection.Create(_fileName))
				{
					conn.Open();
					string commandText = String.Format(
						@"SELECT DeviceId, DeviceName FROM {0}
                    WHERE
                    DeviceProtocol = @DeviceProtocol AND
                    ManufacturerId = @ManufacturerId
                    GROUP BY DeviceId", DeviceInfosTableName);

					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.Parameters.Add(SqliteConnection.Create("@DeviceProtocol", (long)protocol));
						command.Parameters.Add(SqliteConnection.Create("@ManufacturerId", manufacturerId));
						using (DbDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								retval.Add((ulong)(long)reader["DeviceId"], (string)reader["DeviceName"]);
							}
						}
					}
				}
			}

			return retval;
		}

		/// <summary>
		/// Lists the distinct device revisions for one device. It gives an empty list when the
		/// protocol, manufacturer or device has no rows.
		/// </summary>
		public IEnumerable<ulong> GetDeviceRevisions(
            DdProtocol protocol,
			ulong manufacturerId,
			ulong deviceId)
		{
			List<ulong> retval = new List<ulong>();

			using (NamedLock.Create(Path.GetFileName(_fileName)))
			{
				using (DbConnection conn = SqliteConnection.Create(_fileName))
				{
					conn.Open();
					string commandText = String.Format(
						@"SELECT DISTINCT DeviceRev FROM {0}
                    WHERE
                    DeviceProtocol = @DeviceProtocol AND
                    ManufacturerId = @ManufacturerId AND
                    DeviceId = @DeviceId", DeviceInfosTableName);

					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.Parameters.Add(SqliteConnection.Create("@DeviceProtocol", (long)protocol));
						command.Parameters.Add(SqliteConnection.Create("@ManufacturerId", manufacturerId));
						command.Parameters.Add(SqliteConnection.Create("@DeviceId", deviceId));
						using (DbDataReader reader = command.ExecuteReader())
						{
							while (reader.Read())
							{
								retval.Add((ulong)(long)reader["DeviceRev"]);
							}
						}
					}
				}
			}

			return retval;
		}

		/// <summary>
		/// Returns a single DdRev value for the exact device revision, or 0 when no row matches. If
		/// several distinct values exist, only the first row read is used, and the query sets no
		/// order.
		/// </summary>
		public ulong GetDdRevision(DdProtocol protocol,
			ulong manufacturerId,
			ulong deviceId,
			ulong deviceRevision)
		{
			ulong retval = 0;

			using (NamedLock.Create(Path.GetFileName(_fileName)))
			{
				using (DbConnection conn = SqliteConnection.Create(_fileName))
				{
					conn.Open();
					string commandText = String.Format(
						@"SELECT DISTINCT DdRev FROM {0}
                    WHERE
                    DeviceProtocol = @DeviceProtocol AND
                    ManufacturerId = @ManufacturerId AND
                    DeviceId = @DeviceId AND
                    DeviceRev = @DeviceRev", DeviceInfosTableName);

					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.Parameters.Add(SqliteConnection.Create("@DeviceProtocol", (long)protocol));
						command.Parameters.Add(SqliteConnection.Create("@ManufacturerId", manufacturerId));
						command.Parameters.Add(SqliteConnection.Create("@DeviceId", deviceId));
						command.Parameters.Add(SqliteConnection.Create("@DeviceRev", deviceRevision));
						using (DbDataReader reader = command.ExecuteReader())
						{
							if (reader.Read())
							{
								retval = (ulong)(long)reader["DdRev"];
							}
						}
					}
				}
			}

			return retval;
		}

		/// <summary>
		/// Returns every manifest that has an author row and at least one file item, because both
		/// joins are INNER. The LEFT joins bring in device or dictionary columns, whichever exists,
		/// and there is one result row per file item.
		/// </summary>
		public IEnumerable<DevicePackageManifest> Read()
		{
			string commandText = String.Format(
				@"SELECT m.*, a.*, f.*, dev.*, dic.*
                FROM {0} m
                INNER JOIN {1} a ON m.ManifestId = a.ManifestId
                INNER JOIN {2} f ON m.ManifestId = f.ManifestId
                LEFT OUTER JOIN {3} dev ON m.ManifestId = dev.ManifestId
                LEFT OUTER JOIN {4} dic ON m.ManifestId = dic.ManifestId",
				ManifestsTableName, AuthorInfosTableName,
				FileItemsTableName, DeviceInfosTableName, DictionaryInfosTableName);

			IEnumerable<DevicePackageManifest> retval =  ReadInternal(commandText);
			return retval;
		}

		/// <summary>
		/// Only manifests that have a dictionary row are returned, as one row per file item.
		/// </summary>
		public IEnumerable<DevicePackageManifest> ReadDictionaries()
		{
			string commandText = String.Format(
				@"SELECT m.*, a.*, dic.*, f.*
                FROM {0} m
                INNER JOIN {1} a ON m.ManifestId = a.ManifestId
                INNER JOIN {2} dic ON m.ManifestId = dic.ManifestId
                INNER JOIN {3} f ON m.ManifestId = f.ManifestId",
				ManifestsTableName, AuthorInfosTableName,
				DictionaryInfosTableName, FileItemsTableName);

			IEnumerable<DevicePackageManifest> retval = ReadInternal(commandText);
			return retval;
		}

		/// <summary>
		/// Same as the overload above, limited to dictionaries whose stored protocol equals the
		/// given one.
		/// </summary>
		public IEnumerable<DevicePackageManifest> ReadDictionaries(DdProtocol protocol)
		{
			string commandText = String.Format(
				@"SELECT m.*, a.*, dic.*, f.*
                FROM {0} m
                INNER JOIN {1} a ON m.ManifestId = a.ManifestId
                INNER JOIN {2} dic ON m.ManifestId = dic.ManifestId
                INNER JOIN {3} f ON m.ManifestId = f.ManifestId
                WHERE dic.DictionaryProtocol = @DictionaryProtocol",
				ManifestsTableName, AuthorInfosTableName,
				DictionaryInfosTableName, FileItemsTableName);

			IEnumerable<DevicePackageManifest> retval = ReadInternal(
				commandText,
				SqliteConnection.Create("@DictionaryProtocol", (long)protocol));

			return retval;
		}

		/// <summary>
		/// Only manifests that have a device row are returned, as one row per file item.
		/// </summary>
		public IEnumerable<DevicePackageManifest> ReadDevices()
		{
			string commandText = String.Format(
				@"SELECT m.*, a.*, dev.*, f.*
                FROM {0} m
                INNER JOIN {1} a ON m.ManifestId = a.ManifestId
                INNER JOIN {2} dev ON m.ManifestId = dev.ManifestId
                INNER JOIN {3} f ON m.ManifestId = f.ManifestId",
				ManifestsTableName, AuthorInfosTableName,
				DeviceInfosTableName, FileItemsTableName);

			IEnumerable<DevicePackageManifest> retval = ReadInternal(commandText);
			return retval;
		}

		/// <summary>
		/// Limits the device manifests to one protocol, matched against the stored DeviceProtocol
		/// integer.
		/// </summary>
		public IEnumerable<DevicePackageManifest> ReadDevices(DdProtocol protocol)
		{
			string commandText = String.Format(
				@"SELECT m.*, a.*, dev.*, f.*
                FROM {0} m
                INNER JOIN {1} a ON m.ManifestId = a.ManifestId
                INNER JOIN {2} dev ON m.ManifestId = dev.ManifestId
                INNER JOIN {3} f ON m.ManifestId = f.ManifestId
                WHERE
                dev.DeviceProtocol = @DeviceProtocol",
				ManifestsTableName, AuthorInfosTableName,
				DeviceInfosTableName, FileItemsTableName);

			IEnumerable<DevicePackageManifest> retval = ReadInternal(commandText,
				SqliteConnection.Create("@DeviceProtocol", (long)protocol));

			return retval;
		}

		/// <summary>
		/// The manufacturer name is compared exactly with the stored name, which for devices is the
		/// master-table name when one exists. A name taken from the manifest can therefore fail to
		/// match.
		/// </summary>
		public IEnumerable<DevicePackageManifest> ReadDevices(
            DdProtocol protocol,
			string manufacturerName)
		{
            if (string.IsNullOrEmpty(manufacturerName))
            {
                throw new ArgumentException("The manufacturer name cannot be empty",
											"manufacturerName");
            }

			string commandText = String.Format(
				@"SELECT m.*, a.*, dev.*, f.*
                FROM {0} m
                INNER JOIN {1} a ON m.ManifestId = a.ManifestId
                INNER JOIN {2} dev ON m.ManifestId = dev.ManifestId
                INNER JOIN {3} f ON m.ManifestId = f.ManifestId
                WHERE
                dev.DeviceProtocol = @DeviceProtocol AND
                dev.ManufacturerName = @ManufacturerName",
				ManifestsTableName, AuthorInfosTableName,
				DeviceInfosTableName, FileItemsTableName);

			IEnumerable<DevicePackageManifest> retval = ReadInternal(commandText,
				SqliteConnection.Create("@DeviceProtocol", (long)protocol),
				SqliteConnection.Create("@ManufacturerName", manufacturerName));

			return retval;
		}

		/// <summary>
		/// Adds an exact device-name match on top of the protocol and manufacturer filters. Empty
		/// names are rejected before any query runs.
		/// </summary>
		public IEnumerable<DevicePackageManifest> ReadDevices(
			DdProtocol protocol,
			string manufacturerName,
			string deviceName)
		{
            if (string.IsNullOrEmpty(manufacturerName))
            {
                throw new ArgumentException("The manufacturer name cannot be empty",
											"manufacturerName");
            }

			if (string.IsNullOrEmpty(deviceName))
			{
				throw new ArgumentException("The device name cannot be empty",
											"deviceName");
			}

			string commandText = String.Format(
				@"SELECT m.*, a.*, dev.*, f.*
                FROM {0} m
                INNER JOIN {1} a ON m.ManifestId = a.ManifestId
                INNER JOIN {2} dev ON m.ManifestId = dev.ManifestId
                INNER JOIN {3} f ON m.ManifestId = f.ManifestId
                WHERE
                dev.DeviceProtocol = @DeviceProtocol AND
                dev.ManufacturerName = @ManufacturerName AND
                dev.DeviceName = @DeviceName",
				ManifestsTableName, AuthorInfosTableName,
				DeviceInfosTableName, FileItemsTableName);

			IEnumerable<DevicePackageManifest> retval = ReadInternal(commandText,
				SqliteConnection.Create("@DeviceProtocol", (long)protocol),
				SqliteConnection.Create("@ManufacturerName", manufacturerName),
				SqliteConnection.Create("@DeviceName", deviceName));

			return retval;
		}

		/// <summary>
		/// Returns one record per manifest that has an installation row. No file items are joined,
		/// so a manifest normally gives a single row.
		/// </summary>
		public IEnumerable<DeviceInstallationInfo> ReadInstalledDevices()
		{
			string commandText = String.Format(
				@"SELECT m.*, dev.*, i.*, dic.*
                FROM {0} m
				INNER JOIN {1} i ON m.ManifestId = i.ManifestId
                LEFT OUTER JOIN {2} dev ON m.ManifestId = dev.ManifestId
				LEFT OUTER JOIN {3} dic ON m.ManifestId = dic.ManifestId",
				ManifestsTableName, InstallationInfoTableName,
				DeviceInfosTableName, DictionaryInfosTableName);


			IEnumerable<DeviceInstallationInfo> retval = ReadInternalDeviceInstallationInfos(commandText);
			return retval;
		}

		/// <summary>
		/// Matches the package name exactly, without the device prefix rule. A name not in the
		/// table gives an empty list.
		/// </summary>
		public IEnumerable<DeviceInstallationInfo> ReadInstalledDevices(string packageName)
		{
			if (string.IsNullOrEmpty(packageName))
			{
				throw new ArgumentException("The device name cannot be empty",
											"packageName");
			}

			string commandText = String.Format(
				@"SELECT 
				m.*, dev.*, i.*, dic.*
                FROM {0} m
				INNER JOIN {1} i ON m.ManifestId = i.ManifestId
                LEFT OUTER JOIN {2} dev ON m.ManifestId = dev.ManifestId
				LEFT OUTER JOIN {3} dic ON m.ManifestId = dic.ManifestId
				WHERE
				m.PackageName = @DevicePackageName",
				ManifestsTableName, InstallationInfoTableName,
				DeviceInfosTableName, DictionaryInfosTableName);

			IEnumerable<DeviceInstallationInfo> retval = ReadInternalDeviceInstallationInfos(commandText,
				SqliteConnection.Create("@DevicePackageName", packageName));

			return retval;
		}

		#endregion

        #region IMetadataWriter Members

		/// <summary>
		/// Adds or overwrites one manifest in a single transaction. The existence check and the
		/// write run inside the same BEGIN/END under the lock, so no other caller holding that lock
		/// can add the same name between them.
		/// </summary>
		public void Insert(DevicePackageManifest manifest)
		{
			if (manifest == null)
			{
				throw new ArgumentNullException("manifest");
			}

			using (NamedLock.Create(Path.GetFileName(_fileName)))
			{
				using (DbConnection conn = SqliteConnection.Create(_fileName))
				{
					conn.Open();
					using (DbCommand fkcommand = SqliteConnection.Create("PRAGMA foreign_keys = ON", conn))
					{
						fkcommand.ExecuteNonQuery();
					}

					using (DbCommand transBeginCommmand = SqliteConnection.Create("BEGIN", conn))
					{
						transBeginCommmand.ExecuteNonQuery();
					}

					// For a device, an existing row with the same name prefix is overwritten, even
					// when it holds an older version of the package.
					if (ManifestExists(manifest, conn))
					{
						UpdateManifest(manifest, conn, _masterManufacturerIdDictionary);
					}
					else
					{
						InsertManifest(manifest, conn, _masterManufacturerIdDictionary);
					}

					using (DbCommand transEndCommmand = SqliteConnection.Create("END", conn))
					{
						transEndCommmand.ExecuteNonQuery();
					}
				}
			}
        }

		/// <summary>
		/// Inserts all manifests in one transaction without checking for existing names. Any name
		/// already stored, or repeated in the list, makes InsertManifest throw. An empty sequence
		/// runs only BEGIN and END.
		/// </summary>
		public void Insert(IEnumerable<DevicePackageManifest> manifests)
		{
			if (manifests == null)
			{
				throw new ArgumentNullException("manifests");
			}

			using (NamedLock.Create(Path.GetFileName(_fileName)))
			{
				using (DbConnection conn = SqliteConnection.Create(_fileName))
				{
					conn.Open();
					using (DbCommand fkcommand = SqliteConnection.Create("PRAGMA foreign_keys = ON", conn))
					{
						fkcommand.ExecuteNonQuery();
					}
					using (DbCommand transCommand = SqliteConnection.Create("BEGIN", conn))
					{
						transCommand.ExecuteNonQuery();
					}

					foreach (DevicePackageManifest manifest in manifests)
					{
						InsertManifest(manifest, conn, _masterManufacturerIdDictionary);
					}

					using (DbCommand transCommand = SqliteConnection.Create("END", conn))
					{
						transCommand.ExecuteNonQuery();
					}
				}
			}
        }


		/// <summary>
		/// Deletes the manifest whose name matches exactly. Because foreign keys are on for this
		/// connection, its author, device, dictionary, file-item and installation rows are deleted
		/// with it. An unknown name deletes nothing.
		/// </summary>
		public void Delete(string packageName)
		{
            if (string.IsNullOrEmpty(packageName))
            {
                throw new ArgumentException("The package name cannot be empty",
											"packageName");
            }

			using (NamedLock.Create(Path.GetFileName(_fileName)))
			{
				using (DbConnection conn = SqliteConnection.Create(_fileName))
				{
					conn.Open();
					using (DbCommand fkcommand = SqliteConnection.Create("PRAGMA foreign_keys = ON", conn))
					{
						fkcommand.ExecuteNonQuery();
					}


					string commandText = String.Format(
						@"DELETE FROM {0} WHERE PackageName = @PackageName", ManifestsTableName);

					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.Parameters.Add(SqliteConnection.Create("@PackageName", packageName));
						command.ExecuteNonQuery();
					}
				}
			}
		}

		/// <summary>
		/// Deletes every manifest whose name starts with packageName. For example, "TempSensorA"
		/// becomes "TempSensorA%" and removes both "TempSensorA01" and "TempSensorA02". A "%" or
		/// "_" inside packageName acts as a wildcard, and ASCII case is ignored.
		/// </summary>
		public void DeleteUsingContain(string packageName)
		{
			if (string.IsNullOrEmpty(packageName))
			{
				throw new ArgumentException("The package name cannot be empty",
											"packageName");
			}

			using (NamedLock.Create(Path.GetFileName(_fileName)))
			{
				using (DbConnection conn = SqliteConnection.Create(_fileName))
				{
					conn.Open();
					using (DbCommand fkcommand = SqliteConnection.Create("PRAGMA foreign_keys = ON", conn))
					{
						fkcommand.ExecuteNonQuery();
					}

					string commandText = String.Format(
						@"DELETE FROM {0} WHERE PackageName like @PackageName", ManifestsTableName);

					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.Parameters.Add(SqliteConnection.Create("@PackageName", packageName + "%"));
						command.ExecuteNonQuery();
					}
				}
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Creates every table and index with IF NOT EXISTS, so running it again on an existing
		/// database changes nothing. Every child table refers to tblManifests(ManifestId) with ON
		/// DELETE CASCADE.
		/// </summary>
		private void CreateTables()
		{
			using (NamedLock.Create(Path.GetFileName(_fileName)))
			{
				using (DbConnection conn = SqliteConnection.Create(_fileName))
				{
					conn.Open();
					using (DbCommand fkcommand = SqliteConnection.Create("PRAGMA foreign_keys = ON", conn))
					{
						fkcommand.ExecuteNonQuery();
					}

					// PackageName is UNIQUE, so the database holds one row per exact name.
					// IsDictionary is NOT NULL and takes the values 1 and 0 written by the
					// writers.
					string commandText = String.Format(
						@"CREATE TABLE IF NOT EXISTS {0} (
                    ManifestId INTEGER PRIMARY KEY,
                    PackageName TEXT NOT NULL UNIQUE,
                    ManifestVersion TEXT,
                    VersionInfo TEXT,
                    CreationDateTime TEXT,
                    HostMachineName TEXT,
                    DdFileSourceRootPath TEXT,
                    IsDictionary INTEGER NOT NULL)", ManifestsTableName);
					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.ExecuteNonQuery();
					}

					#region Help for selects

					commandText = String.Format(
						@"CREATE INDEX IF NOT EXISTS idx{0}ManifestId ON {0} (ManifestId)", ManifestsTableName);
					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.ExecuteNonQuery();
					}

					#endregion

					// There is one author row per manifest as written by InsertManifest, and it is
					// removed when its manifest is deleted.
					commandText = String.Format(
						@"CREATE TABLE IF NOT EXISTS {0} (
                    AuthorInfoId INTEGER PRIMARY KEY,
                    ManifestId INTEGER REFERENCES {1}(ManifestId) ON DELETE CASCADE,
                    Author TEXT,
                    Company TEXT,
                    Address1 TEXT,
                    Address2 TEXT,
                    City TEXT,
                    State TEXT,
                    Zip TEXT,
                    Country TEXT,
                    Telephone TEXT,
                    Email TEXT)", AuthorInfosTableName, ManifestsTableName);
					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.ExecuteNonQuery();
					}

					#region Help for selects

					commandText = String.Format(
						@"CREATE INDEX IF NOT EXISTS idx{0}ManifestId ON {0} (ManifestId)", AuthorInfosTableName);
					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.ExecuteNonQuery();
					}

					#endregion

					// Every device column is NOT NULL, so inserting a device manifest with a null
					// name fails.
					commandText = String.Format(
						@"CREATE TABLE IF NOT EXISTS {0} (
                    DeviceInfoId INTEGER PRIMARY KEY,
                    ManifestId INTEGER REFERENCES {1}(ManifestId) ON DELETE CASCADE,
                    DeviceProtocol INTEGER NOT NULL,
                    ManufacturerId INTEGER NOT NULL,
                    DeviceId INTEGER NOT NULL,
                    DeviceRev INTEGER NOT NULL,
                    DdRev INTEGER NOT NULL,
                    ManufacturerName TEXT NOT NULL,
                    DeviceName TEXT NOT NULL)", DeviceInfosTableName, ManifestsTableName);
					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.ExecuteNonQuery();
					}

					#region Help for selects

					commandText = String.Format(
						@"CREATE INDEX IF NOT EXISTS idx{0}ManifestId ON {0} (ManifestId)", DeviceInfosTableName);
					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.ExecuteNonQuery();
					}

					commandText = String.Format(
						@"CREATE INDEX IF NOT EXISTS idx{0}DeviceProtocol ON {0} (DeviceProtocol)", DeviceInfosTableName);
					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.ExecuteNonQuery();
					}

					commandText = String.Format(
						@"CREATE INDEX IF NOT EXISTS idx{0}ManufacturerName ON {0} (ManufacturerName)", DeviceInfosTableName);
					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.ExecuteNonQuery();
					}

					commandText = String.Format(
						@"CREATE INDEX IF NOT EXISTS idx{0}DeviceName ON {0} (DeviceName)", DeviceInfosTableName);
					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.ExecuteNonQuery();
					}

					#endregion

					// Dictionary columns are NOT NULL as well, which makes the "" fallback in the
					// installation reader apply only to rows missing from the LEFT JOIN.
					commandText = String.Format(
						@"CREATE TABLE IF NOT EXISTS {0} (
                    DictionaryInfoId INTEGER PRIMARY KEY,
                    ManifestId INTEGER REFERENCES {1}(ManifestId) ON DELETE CASCADE,
                    DictionaryProtocol INTEGER NOT NULL,
                    DictionaryName TEXT NOT NULL,
                    DictionaryManufacturer TEXT NOT NULL,
                    DictionaryModel TEXT NOT NULL)", DictionaryInfosTableName, ManifestsTableName);
					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.ExecuteNonQuery();
					}

					#region Help for selects

					commandText = String.Format(
						@"CREATE INDEX IF NOT EXISTS idx{0}ManifestId ON {0} (ManifestId)", DictionaryInfosTableName);
					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.ExecuteNonQuery();
					}

					commandText = String.Format(
						@"CREATE INDEX IF NOT EXISTS idx{0}DictionaryProtocol ON {0} (DictionaryProtocol)", DictionaryInfosTableName);
					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.ExecuteNonQuery();
					}

					#endregion

					// One row per file item. The readers turn these rows into the manifest's
					// DeviceFileItems list, keeping the order of the rows read.
					commandText = String.Format(
						@"CREATE TABLE IF NOT EXISTS {0} (
                    FileItemId INTEGER PRIMARY KEY,
                    ManifestId INTEGER REFERENCES {1}(ManifestId) ON DELETE CASCADE,
                    Filename TEXT NOT NULL,
                    FileItemSourcePath TEXT NOT NULL)", FileItemsTableName, ManifestsTableName);
					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.ExecuteNonQuery();
					}

					#region Help for selects

					commandText = String.Format(
						@"CREATE INDEX IF NOT EXISTS idx{0}ManifestId ON {0} (ManifestId)", FileItemsTableName);
					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						command.ExecuteNonQuery();
					}

					#endregion

					// Counts the installation table in sqlite_master, which gives 0 or 1. The
					// table, its index, the trigger and the backfill below are built only when the
					// count is not 1, so they run once per database.
					commandText = String.Format(
						"SELECT COUNT(*) FROM sqlite_master WHERE name='{0}'", InstallationInfoTableName);
					using (DbCommand command = SqliteConnection.Create(commandText, conn))
					{
						object result = command.ExecuteScalar();
						if ((long)result != 1)
						{
							commandText = String.Format(
								@"CREATE TABLE IF NOT EXISTS {0} (
                            InstallationInfoId INTEGER PRIMARY KEY,
                            ManifestId INTEGER REFERENCES {1}(ManifestId) ON DELETE CASCADE,
                            InstallationDateTime TEXT NOT NULL)", 
							InstallationInfoTableName, ManifestsTableName);
							using (DbCommand commandCreate = SqliteConnection.Create(commandText, conn))
							{
								commandCreate.ExecuteNonQuery();
							}

							commandText = String.Format(
								@"CREATE INDEX IF NOT EXISTS idx{0}ManifestId ON {0} (ManifestId)", InstallationInfoTableName);
							using (DbCommand commandInstallationInfo = SqliteConnection.Create(commandText, conn))
							{
								commandInstallationInfo.ExecuteNonQuery();
							}

							// After this, every INSERT into tblManifests adds an installation row
							// holding DATETIME('now'), which SQLite gives as UTC text in
							// "YYYY-MM-DD HH:MM:SS" form.
							commandText = String.Format(
								@"CREATE TRIGGER IF NOT EXISTS trg{0}AfterInsert AFTER INSERT ON {0} 
                            BEGIN INSERT INTO {1}(ManifestId, InstallationDateTime)
                            VALUES(NEW.ManifestId, DATETIME('now')); END", ManifestsTableName, InstallationInfoTableName);
							using (DbCommand commandTrigger = SqliteConnection.Create(commandText, conn))
							{
								commandTrigger.ExecuteNonQuery();
							}

							// Manifests stored before the installation table existed each get one
							// installation row, stamped with the time this backfill runs.
							commandText = String.Format(
								@"INSERT INTO {0}(ManifestId, InstallationDateTime)
                            SELECT ManifestId, DATETIME('now') FROM {1}", InstallationInfoTableName, ManifestsTableName);
							using (DbCommand commandInit = SqliteConnection.Create(commandText, conn))
							{
								commandInit.ExecuteNonQuery();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs one joined query and groups its rows into manifests. The header, author and device
		/// data come from the first row of each ManifestId, and each row adds one file item. A new
		/// manifest starts whenever the ManifestId differs from the previous row's, so the rows of
		/// one manifest must come next to each other.
		/// </summary>
		private IEnumerable<DevicePackageManifest> ReadInternal(
			string selectCmdText, params DbParameter[] parameters)
		{
			List<DevicePackageManifest> retval = new List<DevicePackageManifest>();

			using (NamedLock.Create(Path.GetFileName(_fileName)))
			{
				using (DbConnection conn = SqliteConnection.Create(_fileName))
				{
					conn.Open();
					using (DbCommand command = SqliteConnection.Create(selectCmdText, conn))
					{
						command.Parameters.AddRange(parameters);
						using (DbDataReader reader = command.ExecuteReader())
						{
							// The first manifest is created and added before any row is read, so
							// the first row has somewhere to go. It is removed again below if no
							// row arrives.
							DevicePackageManifest manifest = new DevicePackageManifest();
							retval.Add(manifest);

							// -1 means no row has been read yet. ManifestId values assigned by
							// INTEGER PRIMARY KEY start at 1, so -1 never equals a real ID.
							long manifestId = -1;
							bool createMain = false;
							Dictionary<string, int> ordinals = CreateOrdinalsMap(reader);
							while (reader.Read())
							{
								long newManifestId = (long) reader.GetValue(ordinals["ManifestId"]);
								// For rows with IDs 5, 5, 7: the first row takes the ready-made
								// manifest and sets manifestId to 5; the second adds only a file
								// item; at 7 a new manifest is added and filled.
								if (newManifestId != manifestId)
								{
									if (manifestId != -1)
									{
										manifest = new DevicePackageManifest();
										retval.Add(manifest);
									}
									manifestId = newManifestId;
									createMain = false;
								}

								if (!createMain)
								{
									ReadMainParameters(reader, manifest, ordinals);
									createMain = true;
								}

								// Each joined row stands for one file item, so the item is added
								// for every row, including the row that filled the header.
								DevicePackageFileItem item = new DevicePackageFileItem();
								item.FileItemSourcePath = reader.GetValue(ordinals["FileItemSourcePath"]) as string;
								item.Filename = reader.GetValue(ordinals["Filename"]) as string;
								manifest.DeviceFileItems.Add(item);
							}
							// When the reader returned no rows, the empty placeholder manifest is
							// removed and an empty list is returned.
							if (manifestId == -1)
							{
								retval.Clear();
							}
						}
					}
				}
			}


			return retval;
		}

		/// <summary>
		/// Uses the same grouping as ReadInternal for installation records, but reads no per-row
		/// items. Any further rows with the same ManifestId are skipped after the first.
		/// </summary>
		private IEnumerable<DeviceInstallationInfo> ReadInternalDeviceInstallationInfos(
			string selectCmdText, params DbParameter[] parameters)
		{
			List<DeviceInstallationInfo> retval = new List<DeviceInstallationInfo>();

			using (NamedLock.Create(Path.GetFileName(_fileName)))
			{
				using (DbConnection conn = SqliteConnection.Create(_fileName))
				{
					conn.Open();
					using (DbCommand command = SqliteConnection.Create(selectCmdText, conn))
					{
						command.Parameters.AddRange(parameters);
						using (DbDataReader reader = command.ExecuteReader())
						{
							// As in ReadInternal, a placeholder record is added before reading and
							// is cleared below when no row arrives.
							DeviceInstallationInfo deviceInstallationInfo = new DeviceInstallationInfo();
							retval.Add(deviceInstallationInfo);

							long manifestId = -1;
							bool createMain = false;
							Dictionary<string, int> ordinals = CreateOrdinalsMapDeviceInstallationInfo(reader);
							while (reader.Read())
							{
								long newManifestId = (long) reader.GetValue(ordinals["ManifestId"]);
								if (newManifestId != manifestId)
								{
									if (manifestId != -1)
									{
										deviceInstallationInfo = new DeviceInstallationInfo();
										retval.Add(deviceInstallationInfo);
									}
									manifestId = newManifestId;
									createMain = false;
								}

								if (!createMain)
								{
									ReadMainParametersDeviceInstallationInfo(reader, deviceInstallationInfo, ordinals);
									createMain = true;
								}
							}
							if (manifestId == -1)
							{
								retval.Clear();
							}
						}
					}
				}
			}


			return retval;
		}

		#endregion
	}
}
