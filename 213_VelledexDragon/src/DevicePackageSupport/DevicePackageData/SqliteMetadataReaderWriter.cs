/*
 * Persists device package manifests in a SQLite database file and answers catalogue queries over
 * it. Each manifest becomes one row in a manifests table plus child rows for author details, file
 * items, an installation timestamp, and either device or dictionary details, all linked by
 * ManifestId and declared with cascading deletes. Every public operation takes a lock named after
 * the database file name, opens a fresh connection, does its work and disposes the connection, so
 * no connection is shared between calls. The constructor builds the schema and loads an XML table
 * of manufacturer IDs, which writes use to replace device manufacturer names. Read methods rebuild
 * objects by grouping consecutive result rows that share a ManifestId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;
using Velledex.Dragon.Utility;

namespace Velledex.Dragon.DevicePackageSupport.DevicePackageData
{
    /// <summary>
    /// Implements reading, writing and installed-package queries over one database file; an
    /// instance holds only the two file paths and the manufacturer name table, so each call opens,
    /// uses and closes its own connection.
    /// </summary>
    public class SqliteMetadataReaderWriter
        : IMetadataReader, IMetadataWriter, IInstalledDevicePackageMetadataReader
    {
        /// <summary>
        /// Table names are spliced into the SQL text with string.Format rather than bound as
        /// parameters, because SQLite parameters can only stand for values, never for identifiers.
        /// </summary>
        private const string ManifestsTableName = "tblManifests";
        private const string AuthorInfosTableName = "tblAuthorInfos";
        private const string DeviceInfosTableName = "tblDeviceInfos";
        private const string DictionaryInfosTableName = "tblDictionaryInfos";
        private const string FileItemsTableName = "tblFileItems";
        /// <summary>
        /// Holds one row per manifest with its installation time; CreateTables creates it,
        /// back-fills it and adds the insert trigger that feeds it only when the table is missing.
        /// </summary>
        private const string InstallationInfoTableName = "tblInstallationInfo";

        /// <summary>
        /// Full path of the SQLite file; its file name part, taken with Path.GetFileName, also
        /// names the lock every operation takes, so two paths ending in the same file name produce
        /// the same lock name.
        /// </summary>
        private readonly string _fileName;
        /// <summary>
        /// Path of the XML file read once by GetMasterManufacturerIds; if the file does not exist
        /// the name table stays empty.
        /// </summary>
        private readonly string _masterManufacturerIdTableFilename;
        /// <summary>
        /// Maps a manufacturer ID to the name written into device rows on insert and update; it is
        /// filled during construction and never reloaded, so later edits to the XML file are not
        /// seen by this instance.
        /// </summary>
        private Dictionary<ulong, string> _masterManufacturerIdDictionary;

        /// <summary>
        /// Retrieves a list of the PackageNames for the passed in manifest.
        /// </summary>
        /// <param name="manifest">The manifest object that you want to find other
        /// versions for.</param>
        /// <returns></returns>
        public IEnumerable<string> GetOtherVersions(DevicePackageManifest manifest)
        {
            // Only the manifest reference is checked here; DeviceInfo and PackageName must also be
            // set, because the private overload dereferences both.
            if (manifest == null)
            {
                throw new ArgumentNullException("manifest");
            }
            IEnumerable<string> otherVersions;
            // The lock is held until the connection and all its commands are disposed, keeping
            // this read from interleaving with other operations that take the same lock name.
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            {
                using (DbConnection conn = SqliteConnection.Create(_fileName))
                {
                    conn.Open();
                    // SQLite keeps foreign key enforcement off by default and sets it per
                    // connection, so it has to be switched on for every new connection.
                    using (DbCommand sqliteCommand = SqliteConnection.Create("PRAGMA foreign_keys = ON", conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    // BEGIN opens an explicit transaction around the query and END, which SQLite
                    // treats as COMMIT, closes it; if the query throws, END is never reached and
                    // nothing is committed by this method.
                    using (DbCommand sqliteCommand = SqliteConnection.Create("BEGIN", conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    // The private overload returns a List that is already filled, so the result
                    // stays valid after the connection is disposed.
                    otherVersions = GetOtherVersions(manifest, conn);
                    using (DbCommand sqliteCommand = SqliteConnection.Create("END", conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                }
            }
            return otherVersions;
        }

        /// <summary>
        /// Retrieves a list of the PackageNames for the passed in manifest.
        /// </summary>
        /// <param name="manifest">The manifest object that you want to find other
        /// versions for.</param>
        /// <param name="conn">The db connection object.</param>
        /// <returns></returns>
        private IEnumerable<string> GetOtherVersions(DevicePackageManifest manifest, DbConnection conn)
        {
            // Collects every stored PackageName that matches the manifest: dictionaries by exact
            // name, device packages by their name with the last three characters replaced by a
            // wildcard, so stored names that differ only in those characters are returned,
            // including the manifest's own entry if it is stored.
            List<string> otherVersions = new List<string>();

            // See if a manifest entry exists
            string packageName;
            string cmdText;
            // Dictionary manifests match only their exact PackageName with =, while device
            // manifests go through LIKE with a trailing wildcard.
            if (manifest.DeviceInfo.IsDictionary)
            {
                // Full match
                packageName = manifest.PackageName;
                cmdText = string.Format(CultureInfo.InvariantCulture,
                    "SELECT PackageName FROM {0} WHERE PackageName = @PackageName", ManifestsTableName);
            }
            else
            {
                // Don't add version to device package
                packageName = manifest.PackageName.Remove(manifest.PackageName.Count() - 3, 3) + "%";
                // The pattern built just above drops the last three characters and appends %, e.g.
                // DEVICE0102 (ten characters) becomes DEVICE0% and matches any stored name
                // starting with DEVICE0; a name shorter than three characters makes Remove throw
                // ArgumentOutOfRangeException. Under SQLite LIKE, an underscore in the pattern
                // also matches any single character and ASCII letters match regardless of case.
                cmdText = string.Format(CultureInfo.InvariantCulture,
                    "SELECT PackageName FROM {0} WHERE PackageName like @PackageName", ManifestsTableName);
            }

            using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
            {
                // Binding the value as a parameter keeps quotes in the name from altering the SQL
                // text; wildcard characters inside it still take effect under LIKE.
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@PackageName", packageName));
                using (DbDataReader sqliteDataReader = sqliteCommand.ExecuteReader())
                {
                    while (sqliteDataReader.Read())
                    {
                        // PackageName is declared NOT NULL UNIQUE, so the direct cast to String
                        // never meets DBNull and each name appears at most once.
                        otherVersions.Add((String)sqliteDataReader["PackageName"]);
                    }
                }
            }

            return otherVersions;
        }

        /// <summary>
        /// Uses the same exact-or-wildcard rule as GetOtherVersions but only counts matches; any
        /// count above zero, not just one, counts as existing, which sends Insert down the update
        /// path.
        /// </summary>
        private static bool ManifestExists(DevicePackageManifest manifest, DbConnection conn)
        {
            bool recordExists;

            // See if a manifest entry exists
            string packageName;
            string cmdText;
            if (manifest.DeviceInfo.IsDictionary)
            {
                // Full match
                packageName = manifest.PackageName;
                cmdText = string.Format(CultureInfo.InvariantCulture,
                    "SELECT COUNT(*) FROM {0} WHERE PackageName = @PackageName", ManifestsTableName);
            }
            else
            {
                // Don't add version to device package
                packageName = manifest.PackageName.Remove(manifest.PackageName.Count() - 3, 3) + "%";
                cmdText = string.Format(CultureInfo.InvariantCulture,
                    "SELECT COUNT(*) FROM {0} WHERE PackageName like @PackageName", ManifestsTableName);
            }

            using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
            {
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@PackageName", packageName));
                // COUNT(*) comes back from SQLite as a 64-bit integer, which is why the scalar is
                // unboxed as long and not int.
                long count = (long)sqliteCommand.ExecuteScalar();
                recordExists = (count == 0L) ? false : true;
            }

            return recordExists;
        }

        /// <summary>
        /// Writes a new manifest as a group of rows: the manifest itself, one author row, either a
        /// dictionary row or a device row, and one row per file item. It must run on the caller's
        /// connection inside the caller's transaction, because the child rows depend on reading
        /// back the new ManifestId from that same connection. A PackageName that is already stored
        /// violates the UNIQUE constraint and throws before any child row is written.
        /// </summary>
        private static void InsertManifest(DevicePackageManifest manifest, DbConnection conn,
            Dictionary<ulong, string> masterManufacturerIdDictionary)
        {
            const string insertManifestCmd = @"INSERT INTO {0} (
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
                @IsDictionary)";
            String cmdTextInsertManifest = String.Format(CultureInfo.InvariantCulture, insertManifestCmd, ManifestsTableName);
            using (DbCommand sqliteCommand = SqliteConnection.Create(cmdTextInsertManifest, conn))
            {
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManifestVersion", manifest.ManifestVersion));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@PackageName", manifest.PackageName));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@VersionInfo", manifest.VersionInfo));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@CreationDateTime", manifest.CreationDateTime));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@HostMachineName", manifest.HostMachineName));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@DdFileSourceRootPath",
                    manifest.DdFileSourceRootPath));
                // SQLite has no boolean type, so the flag is stored as 1 or 0; the readers treat
                // only 1 as a dictionary.
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@IsDictionary",
                    manifest.DeviceInfo.IsDictionary ? 1 : 0));
                sqliteCommand.ExecuteNonQuery();
            }
            long manifestId;
            // ManifestId is an INTEGER PRIMARY KEY and so is the rowid itself. last_insert_rowid()
            // is kept per connection and reverts once the insert trigger on the manifests table
            // has finished, so it still refers to the manifest row and not to the installation row
            // the trigger added.
            const string lastInsertIdCmd = "SELECT ManifestId FROM {0} WHERE rowid = last_insert_rowid()";
            string cmdTextLastInsert = String.Format(CultureInfo.InvariantCulture, lastInsertIdCmd, ManifestsTableName);
            using (DbCommand sqliteCommand = SqliteConnection.Create(cmdTextLastInsert, conn))
            {
                // This id links every child row written below; they all use the same connection,
                // which is what last_insert_rowid() was measured on.
                manifestId = (long)sqliteCommand.ExecuteScalar();
            }
            // Exactly one author row is written per manifest; UpdateManifest later changes it in
            // place by ManifestId instead of adding another.
            const string insertAuthorInfoCmd = @"INSERT INTO {0} (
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
                @Email)";
            String cmdTextInsertAuthorInfo = String.Format(CultureInfo.InvariantCulture, insertAuthorInfoCmd, AuthorInfosTableName);
            using (DbCommand sqliteCommand = SqliteConnection.Create(cmdTextInsertAuthorInfo, conn))
            {
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManifestId", manifestId));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@Author", manifest.DevicePackageAuthorInfo.Author));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@Company", manifest.DevicePackageAuthorInfo.Company));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@Address1", manifest.DevicePackageAuthorInfo.Address1));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@Address2", manifest.DevicePackageAuthorInfo.Address2));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@City", manifest.DevicePackageAuthorInfo.City));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@State", manifest.DevicePackageAuthorInfo.State));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@Zip", manifest.DevicePackageAuthorInfo.Zip));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@Country", manifest.DevicePackageAuthorInfo.Country));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@Telephone", manifest.DevicePackageAuthorInfo.Telephone));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@Email", manifest.DevicePackageAuthorInfo.Email));
                sqliteCommand.ExecuteNonQuery();
            }
            // The IsDictionary flag decides which detail table receives a row, and the readers use
            // the same stored flag to decide which columns to read back.
            if (manifest.DeviceInfo.IsDictionary)
            {
                // Dictionary rows keep the manufacturer name exactly as the manifest gives it;
                // only device rows go through the master name lookup.
                const string insertDictionaryInfoCmd = @"INSERT INTO {0} (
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
                    @DictionaryModel)";
                String cmdTextInsertDictionaryInfo = String.Format(CultureInfo.InvariantCulture, insertDictionaryInfoCmd, DictionaryInfosTableName);
                using (DbCommand sqliteCommand = SqliteConnection.Create(cmdTextInsertDictionaryInfo, conn))
                {
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManifestId", manifestId));
                    // The protocol enum is stored as its integer value; readers turn it back with
                    // (DdProtocol)(long).
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DictionaryProtocol",
                        (long)manifest.DeviceInfo.Protocol));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DictionaryName",
                        manifest.DeviceInfo.DictionaryName));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DictionaryManufacturer",
                        manifest.DeviceInfo.ManufacturerName));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DictionaryModel",
                        manifest.DeviceInfo.DeviceName));
                    sqliteCommand.ExecuteNonQuery();
                }
            }
            else
            {
                // Replaces the package's manufacturer name with the master table's name when its
                // ManufacturerId is listed there; an unlisted ID keeps the package's own name.
                // Queries that filter by manufacturer name therefore have to use the stored,
                // possibly replaced, name.
                string translatedManufacturerName = GetMasterManufacturerName(manifest.DeviceInfo.ManufacturerId,
                    manifest.DeviceInfo.ManufacturerName, masterManufacturerIdDictionary);
                const string insertDeviceInfoCmd = @"INSERT INTO {0} (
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
                    @DeviceName)";
                String cmdTextInsertDeviceInfo = String.Format(CultureInfo.InvariantCulture, insertDeviceInfoCmd, DeviceInfosTableName);
                using (DbCommand sqliteCommand = SqliteConnection.Create(cmdTextInsertDeviceInfo, conn))
                {
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManifestId", manifestId));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DeviceProtocol",
                        (long)manifest.DeviceInfo.Protocol));
                    // ManufacturerId, DeviceId, DeviceRev and DdRev are ulong on the manifest,
                    // while SQLite stores integers as signed 64-bit values; the readers convert
                    // them back with a (ulong)(long) cast.
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManufacturerId", manifest.DeviceInfo.ManufacturerId));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DeviceId", manifest.DeviceInfo.DeviceId));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DeviceRev", manifest.DeviceInfo.DeviceRev));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DdRev", manifest.DeviceInfo.DdRev));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManufacturerName", translatedManufacturerName));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DeviceName", manifest.DeviceInfo.DeviceName));
                    sqliteCommand.ExecuteNonQuery();
                }
            }
            // Each file item gets its own row under the same ManifestId. A manifest with no file
            // items gets no rows here, and the manifest read queries, which join the file table
            // with INNER JOIN, will then not return it.
            foreach (DevicePackageFileItem di in manifest.DeviceFileItems)
            {
                const string insertFileItemsCmd = @"INSERT INTO {0} (
                    ManifestId,
                    Filename,
                    FileItemSourcePath)
                    VALUES (
                    @ManifestId,
                    @Filename,
                    @FileItemSourcePath)";
                String cmdTextInsertFileItems = String.Format(CultureInfo.InvariantCulture, insertFileItemsCmd, FileItemsTableName);
                using (DbCommand sqliteCommand = SqliteConnection.Create(cmdTextInsertFileItems, conn))
                {
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManifestId", manifestId));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@Filename", di.Filename));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@FileItemSourcePath", di.FileItemSourcePath));
                    sqliteCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the master table's name when the table holds the ID, otherwise the name passed
        /// in; with an empty table, as when the XML file was missing or failed before its first
        /// entry, the name passes through unchanged.
        /// </summary>
        private static string GetMasterManufacturerName(ulong manufacturerId, string manufacturerName,
            Dictionary<ulong, string> masterManufacturerIdTable)
        {
            string masterManufacturerName = manufacturerName;
            // Look up name in master manufacturer name file to ensure name is not in Japanese char set
            if (masterManufacturerIdTable.ContainsKey(manufacturerId))
            {
                // We found a match, get the name in English
                masterManufacturerName = masterManufacturerIdTable[manufacturerId];
            }
            return masterManufacturerName;
        }

        /// <summary>
        /// Rewrites an existing manifest in place: finds its ManifestId with the same matching rule
        /// as ManifestExists, updates the manifest, author and detail rows, refreshes the
        /// installation time and replaces the file item rows wholesale. It expects a match to exist
        /// on this connection; with none, ExecuteScalar returns null and unboxing it to long
        /// throws.
        /// </summary>
        private static void UpdateManifest(DevicePackageManifest manifest, DbConnection conn,
            Dictionary<ulong, string> masterManufacturerIdDictionary)
        {
            const string updateManifestCmd = @"UPDATE {0} SET
                ManifestVersion = @ManifestVersion,
                VersionInfo = @VersionInfo,
                CreationDateTime = @CreationDateTime,
                HostMachineName = @HostMachineName,
                DdFileSourceRootPath = @DdFileSourceRootPath,
                IsDictionary = @IsDictionary,
                PackageName = @PackageName
                WHERE ManifestId = @ManifestId";
            String cmdTextUpdateManifest = String.Format(CultureInfo.InvariantCulture, updateManifestCmd, ManifestsTableName);
            // The default lookup uses LIKE for device packages; the dictionary branch below swaps
            // in an exact-match query.
            const string selectManifestIdCmd = @"SELECT ManifestId FROM {0} WHERE PackageName like @PackageName";
            String cmdTextSelectManifestId = String.Format(CultureInfo.InvariantCulture, selectManifestIdCmd, ManifestsTableName);

            string packageName;
            if (manifest.DeviceInfo.IsDictionary)
            {
                cmdTextSelectManifestId = String.Format(CultureInfo.InvariantCulture, "SELECT ManifestId FROM {0} WHERE PackageName = @PackageName", ManifestsTableName);
                packageName = manifest.PackageName;
            }
            else
            {
                // Same trimming as ManifestExists, so an incoming DEVICE0102 finds a stored
                // DEVICE0101 through the pattern DEVICE0%.
                packageName = manifest.PackageName.Remove(manifest.PackageName.Count() - 3, 3) + "%";
            }

            // Select the manifest id.

            long manifestId;
            using (DbCommand sqliteCommand = SqliteConnection.Create(cmdTextSelectManifestId, conn))
            {
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@PackageName", packageName));
                // When the pattern matches several manifests, ExecuteScalar returns only the first
                // row's ManifestId, so just that one manifest is updated.
                manifestId = (long)sqliteCommand.ExecuteScalar();
            }
            using (DbCommand sqliteCommand = SqliteConnection.Create(cmdTextUpdateManifest, conn))
            {
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManifestId", manifestId));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManifestVersion", manifest.ManifestVersion));
                // PackageName is part of the update, so the stored row takes the incoming name;
                // for a device package this overwrites the stored name that the wildcard matched.
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@PackageName", manifest.PackageName));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@VersionInfo", manifest.VersionInfo));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@CreationDateTime", manifest.CreationDateTime));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@HostMachineName", manifest.HostMachineName));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@DdFileSourceRootPath",
                    manifest.DdFileSourceRootPath));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@IsDictionary",
                    manifest.DeviceInfo.IsDictionary ? 1 : 0));
                sqliteCommand.ExecuteNonQuery();
            }
            // An update also refreshes the installation time to the current UTC time from SQLite's
            // DATETIME('now'). A manifest that has no installation row is left without one, since
            // this statement only updates.
            const string updateInstallationInfoCmd = @"UPDATE {0} SET               
                InstallationDateTime = DATETIME('now')
                WHERE ManifestId = @ManifestId";
            String cmdTextUpdateInstallationInfo = String.Format(CultureInfo.InvariantCulture, updateInstallationInfoCmd, InstallationInfoTableName);
            using (DbCommand sqliteCommand = SqliteConnection.Create(cmdTextUpdateInstallationInfo, conn))
            {
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManifestId", manifestId));
                sqliteCommand.ExecuteNonQuery();
            }

            const string updateAuthorInfoCmd = @"UPDATE {0} SET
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
                WHERE ManifestId = @ManifestId";
            String cmdTextUpdateAuthorInfo = String.Format(CultureInfo.InvariantCulture, updateAuthorInfoCmd, AuthorInfosTableName);
            // The author row written by InsertManifest is overwritten field by field; every column
            // is set, so a null property in the manifest clears the stored value.
            using (DbCommand sqliteCommand = SqliteConnection.Create(cmdTextUpdateAuthorInfo, conn))
            {
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManifestId", manifestId));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@Author", manifest.DevicePackageAuthorInfo.Author));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@Company", manifest.DevicePackageAuthorInfo.Company));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@Address1", manifest.DevicePackageAuthorInfo.Address1));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@Address2", manifest.DevicePackageAuthorInfo.Address2));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@City", manifest.DevicePackageAuthorInfo.City));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@State", manifest.DevicePackageAuthorInfo.State));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@Zip", manifest.DevicePackageAuthorInfo.Zip));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@Country", manifest.DevicePackageAuthorInfo.Country));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@Telephone", manifest.DevicePackageAuthorInfo.Telephone));
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@Email", manifest.DevicePackageAuthorInfo.Email));
                sqliteCommand.ExecuteNonQuery();
            }
            // As in InsertManifest, the incoming manifest's IsDictionary flag picks the detail
            // table, and device rows again receive the manufacturer name from the master table
            // when the ID is listed.
            if (manifest.DeviceInfo.IsDictionary)
            {
                const string updateDictionaryInfoCmd = @"UPDATE {0} SET
                    DictionaryProtocol = @DictionaryProtocol,
                    DictionaryName = @DictionaryName,
                    DictionaryManufacturer = @DictionaryManufacturer,
                    DictionaryModel = @DictionaryModel
                    WHERE ManifestId = @ManifestId";
                String cmdTextUpdateDictionaryInfo = String.Format(CultureInfo.InvariantCulture, updateDictionaryInfoCmd, DictionaryInfosTableName);
                using (DbCommand sqliteCommand = SqliteConnection.Create(cmdTextUpdateDictionaryInfo, conn))
                {
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManifestId", manifestId));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DictionaryProtocol",
                        (long)manifest.DeviceInfo.Protocol));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DictionaryName",
                        manifest.DeviceInfo.DictionaryName));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DictionaryManufacturer",
                        manifest.DeviceInfo.ManufacturerName));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DictionaryModel",
                        manifest.DeviceInfo.DeviceName));
                    sqliteCommand.ExecuteNonQuery();
                }
            }
            else
            {
                string translatedManufacturerName = GetMasterManufacturerName(manifest.DeviceInfo.ManufacturerId,
                    manifest.DeviceInfo.ManufacturerName, masterManufacturerIdDictionary);
                const string updateDeviceInfoCmd = @"UPDATE {0} SET
                    DeviceProtocol = @DeviceProtocol,
                    ManufacturerId = @ManufacturerId,
                    DeviceId = @DeviceId,
                    DeviceRev = @DeviceRev,
                    DdRev = @DdRev,
                    ManufacturerName = @ManufacturerName,
                    DeviceName = @DeviceName
                    WHERE ManifestId = @ManifestId";
                String cmdTextUpdateDeviceInfo = String.Format(CultureInfo.InvariantCulture, updateDeviceInfoCmd, DeviceInfosTableName);
                using (DbCommand sqliteCommand = SqliteConnection.Create(cmdTextUpdateDeviceInfo, conn))
                {
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManifestId", manifestId));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DeviceProtocol",
                        (long)manifest.DeviceInfo.Protocol));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManufacturerId", manifest.DeviceInfo.ManufacturerId));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DeviceId", manifest.DeviceInfo.DeviceId));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DeviceRev", manifest.DeviceInfo.DeviceRev));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DdRev", manifest.DeviceInfo.DdRev));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManufacturerName", translatedManufacturerName));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@DeviceName", manifest.DeviceInfo.DeviceName));
                    sqliteCommand.ExecuteNonQuery();
                }
            }
            // File items are deleted and inserted afresh rather than compared, so the stored list
            // ends up exactly like the incoming one, including when the incoming list is empty.
            const string deleteFileItemsCmd = @"DELETE FROM {0} WHERE ManifestId = @ManifestId";
            String cmdTextDeleteFileItems = String.Format(CultureInfo.InvariantCulture, deleteFileItemsCmd, FileItemsTableName);
            using (DbCommand sqliteCommand = SqliteConnection.Create(cmdTextDeleteFileItems, conn))
            {
                sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManifestId", manifestId));
                sqliteCommand.ExecuteNonQuery();
            }
            foreach (DevicePackageFileItem di in manifest.DeviceFileItems)
            {
                const string insertFileItemsCmd = @"INSERT INTO {0} (
                    ManifestId,
                    Filename,
                    FileItemSourcePath)
                    VALUES (
                    @ManifestId,
                    @Filename,
                    @FileItemSourcePath)";
                String cmdTextInsertFileItems = String.Format(CultureInfo.InvariantCulture, insertFileItemsCmd, FileItemsTableName);
                using (DbCommand sqliteCommand = SqliteConnection.Create(cmdTextInsertFileItems, conn))
                {
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManifestId", manifestId));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@Filename", di.Filename));
                    sqliteCommand.Parameters.Add(SqliteConnection.Create("@FileItemSourcePath", di.FileItemSourcePath));
                    sqliteCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Looks up each column's position once per result set so that the per-row reads in
        /// ReadMainParameters and ReadInternal index by number instead of searching by name on
        /// every row. The map covers columns from the manifest, author, file, device and dictionary
        /// tables.
        /// </summary>
        private static Dictionary<string, int> CreateOrdinalsMap(IDataRecord record)
        {
            // Maps ordinals
            Dictionary<string, int> ordinals = new Dictionary<string, int>();
            ordinals.Add("ManifestId", record.GetOrdinal("ManifestId"));
            ordinals.Add("FileItemSourcePath", record.GetOrdinal("FileItemSourcePath"));
            ordinals.Add("Filename", record.GetOrdinal("Filename"));
            ordinals.Add("IsDictionary", record.GetOrdinal("IsDictionary"));
            ordinals.Add("DictionaryProtocol", record.GetOrdinal("DictionaryProtocol"));
            ordinals.Add("DictionaryName", record.GetOrdinal("DictionaryName"));
            ordinals.Add("DeviceProtocol", record.GetOrdinal("DeviceProtocol"));
            ordinals.Add("DdRev", record.GetOrdinal("DdRev"));
            ordinals.Add("DeviceId", record.GetOrdinal("DeviceId"));
            ordinals.Add("DeviceName", record.GetOrdinal("DeviceName"));
            ordinals.Add("DeviceRev", record.GetOrdinal("DeviceRev"));
            ordinals.Add("ManufacturerId", record.GetOrdinal("ManufacturerId"));
            ordinals.Add("ManufacturerName", record.GetOrdinal("ManufacturerName"));
            ordinals.Add("Address1", record.GetOrdinal("Address1"));
            ordinals.Add("Address2", record.GetOrdinal("Address2"));
            ordinals.Add("Author", record.GetOrdinal("Author"));
            ordinals.Add("City", record.GetOrdinal("City"));
            ordinals.Add("Company", record.GetOrdinal("Company"));
            ordinals.Add("Country", record.GetOrdinal("Country"));
            ordinals.Add("Email", record.GetOrdinal("Email"));
            ordinals.Add("State", record.GetOrdinal("State"));
            ordinals.Add("Telephone", record.GetOrdinal("Telephone"));
            ordinals.Add("Zip", record.GetOrdinal("Zip"));
            ordinals.Add("CreationDateTime", record.GetOrdinal("CreationDateTime"));
            ordinals.Add("DdFileSourceRootPath", record.GetOrdinal("DdFileSourceRootPath"));
            ordinals.Add("HostMachineName", record.GetOrdinal("HostMachineName"));
            ordinals.Add("ManifestVersion", record.GetOrdinal("ManifestVersion"));
            ordinals.Add("PackageName", record.GetOrdinal("PackageName"));
            ordinals.Add("VersionInfo", record.GetOrdinal("VersionInfo"));
            ordinals.Add("DictionaryManufacturer", record.GetOrdinal("DictionaryManufacturer"));
            ordinals.Add("DictionaryModel", record.GetOrdinal("DictionaryModel"));
            return ordinals;
        }

        /// <summary>
        /// Same idea for the installed-package queries, which select manifest, device, installation
        /// and dictionary columns but no author or file columns.
        /// </summary>
        private static Dictionary<string, int> CreateOrdinalsMapDeviceInstallationInfo(IDataRecord record)
        {
            // Maps ordinals
            Dictionary<string, int> ordinals = new Dictionary<string, int>();
            ordinals.Add("ManifestId", record.GetOrdinal("ManifestId"));
            ordinals.Add("IsDictionary", record.GetOrdinal("IsDictionary"));
            ordinals.Add("DictionaryProtocol", record.GetOrdinal("DictionaryProtocol"));
            ordinals.Add("DictionaryName", record.GetOrdinal("DictionaryName"));
            ordinals.Add("PackageName", record.GetOrdinal("PackageName"));
            ordinals.Add("ManifestVersion", record.GetOrdinal("ManifestVersion"));
            ordinals.Add("DeviceId", record.GetOrdinal("DeviceId"));
            ordinals.Add("DeviceName", record.GetOrdinal("DeviceName"));
            ordinals.Add("DeviceProtocol", record.GetOrdinal("DeviceProtocol"));
            ordinals.Add("DdRev", record.GetOrdinal("DdRev"));
            ordinals.Add("DeviceRev", record.GetOrdinal("DeviceRev"));
            ordinals.Add("ManufacturerId", record.GetOrdinal("ManufacturerId"));
            ordinals.Add("ManufacturerName", record.GetOrdinal("ManufacturerName"));
            ordinals.Add("VersionInfo", record.GetOrdinal("VersionInfo"));
            ordinals.Add("InstallationDateTime", record.GetOrdinal("InstallationDateTime"));
            ordinals.Add("DictionaryManufacturer", record.GetOrdinal("DictionaryManufacturer"));
            ordinals.Add("DictionaryModel", record.GetOrdinal("DictionaryModel"));
            return ordinals;
        }

        /// <summary>
        /// Fills the manifest's own fields, its author details and its device or dictionary details
        /// from one joined row. It also replaces DeviceFileItems with a new empty list, so
        /// ReadInternal must call it before adding the first file item of each manifest group,
        /// never after.
        /// </summary>
        private static void ReadMainParameters(IDataRecord record, DevicePackageManifest manifest,
            IDictionary<string, int> ordinals)
        {
            DeviceInfo deviceInfo = new DeviceInfo();
            // IsDictionary is unboxed as a 64-bit integer and only 1 selects the dictionary
            // branch; any other value takes the device branch, whose integer columns must be
            // non-null because they are unboxed straight to long.
            if ((long)record.GetValue(ordinals["IsDictionary"]) == 1L)
            {
                deviceInfo.Protocol = (DdProtocol)(long)record.GetValue(ordinals["DictionaryProtocol"]);
                deviceInfo.DictionaryName = record.GetValue(ordinals["DictionaryName"]) as string;
                deviceInfo.IsDictionary = true;

                // These are dictionary versions of device versions of these fields.
                deviceInfo.DeviceName = record.GetValue(ordinals["DictionaryModel"]) as string;
                deviceInfo.ManufacturerName = record.GetValue(ordinals["DictionaryManufacturer"]) as string;
            }
            else
            {
                deviceInfo.Protocol = (DdProtocol)(long)record.GetValue(ordinals["DeviceProtocol"]);
                // The double cast first unboxes the stored signed 64-bit value and then
                // reinterprets its bits as unsigned, e.g. a stored -1 comes back as
                // 18446744073709551615.
                deviceInfo.DdRev = (ulong)(long)record.GetValue(ordinals["DdRev"]);
                deviceInfo.DeviceId = (ulong)(long)record.GetValue(ordinals["DeviceId"]);
                deviceInfo.DeviceName = record.GetValue(ordinals["DeviceName"]) as string;
                deviceInfo.DeviceRev = (ulong)(long)record.GetValue(ordinals["DeviceRev"]);
                deviceInfo.ManufacturerId = (ulong)(long)record.GetValue(ordinals["ManufacturerId"]);
                deviceInfo.ManufacturerName = record.GetValue(ordinals["ManufacturerName"]) as string;
            }
            // Author columns are text; the as string conversion turns a database NULL into a null
            // property instead of throwing.
            DevicePackageAuthorInfo devicePackageAuthorInfo = new DevicePackageAuthorInfo();
            devicePackageAuthorInfo.Address1 = record.GetValue(ordinals["Address1"]) as string;
            devicePackageAuthorInfo.Address2 = record.GetValue(ordinals["Address2"]) as string;
            devicePackageAuthorInfo.Author = record.GetValue(ordinals["Author"]) as string;
            devicePackageAuthorInfo.City = record.GetValue(ordinals["City"]) as string;
            devicePackageAuthorInfo.Company = record.GetValue(ordinals["Company"]) as string;
            devicePackageAuthorInfo.Country = record.GetValue(ordinals["Country"]) as string;
            devicePackageAuthorInfo.Email = record.GetValue(ordinals["Email"]) as string;
            devicePackageAuthorInfo.State = record.GetValue(ordinals["State"]) as string;
            devicePackageAuthorInfo.Telephone = record.GetValue(ordinals["Telephone"]) as string;
            devicePackageAuthorInfo.Zip = record.GetValue(ordinals["Zip"]) as string;
            // Starting with a fresh list means the file items that ReadInternal adds afterwards
            // are the only ones this manifest holds.
            manifest.DeviceFileItems = new DevicePackageFileItems(new List<DevicePackageFileItem>());
            manifest.DeviceInfo = deviceInfo;
            manifest.DevicePackageAuthorInfo = devicePackageAuthorInfo;
            // CreationDateTime was stored as the manifest's text and is read back as text; no date
            // parsing happens here.
            manifest.CreationDateTime = record.GetValue(ordinals["CreationDateTime"]) as string;
            manifest.DdFileSourceRootPath = record.GetValue(ordinals["DdFileSourceRootPath"]) as string;
            manifest.HostMachineName = record.GetValue(ordinals["HostMachineName"]) as string;
            manifest.ManifestVersion = record.GetValue(ordinals["ManifestVersion"]) as string;
            manifest.PackageName = record.GetValue(ordinals["PackageName"]) as string;
            manifest.VersionInfo = record.GetValue(ordinals["VersionInfo"]) as string;
        }

        /// <summary>
        /// Fills an installation summary from one joined row: the device or dictionary identity
        /// plus the package name, version text and installation time. Unlike ReadMainParameters it
        /// reads no author or file columns.
        /// </summary>
        private static void ReadMainParametersDeviceInstallationInfo(IDataRecord record,
            DeviceInstallationInfo deviceInstallationInfo, IDictionary<string, int> ordinals)
        {
            if ((long)record.GetValue(ordinals["IsDictionary"]) == 1L)
            {
                deviceInstallationInfo.Protocol = (DdProtocol)(long)record.GetValue(ordinals["DictionaryProtocol"]);
                deviceInstallationInfo.DictionaryName = record.GetValue(ordinals["DictionaryName"]) as string;
                deviceInstallationInfo.IsDictionary = true;

                // These are dictionary versions of device versions of these fields.
                if (record.IsDBNull(ordinals["DictionaryModel"]))
                {
                    // A NULL dictionary model becomes an empty string here, while the device
                    // branch below leaves NULL text columns as null.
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
                // Both installed-package queries join the installation table with INNER JOIN and
                // its time column is NOT NULL, so every row reaching here carries a time in
                // SQLite's text date format.
                deviceInstallationInfo.InstallationDateTime = record.GetValue(ordinals["InstallationDateTime"]) as string;
                deviceInstallationInfo.PackageName = record.GetValue(ordinals["PackageName"]) as string;
                deviceInstallationInfo.VersionInfo = record.GetValue(ordinals["VersionInfo"]) as string;
            }
            else
            {
                // Device rows carry the numeric IDs and revisions, converted back from signed
                // 64-bit storage as in ReadMainParameters.
                deviceInstallationInfo.Protocol = (DdProtocol)(long)record.GetValue(ordinals["DeviceProtocol"]);
                deviceInstallationInfo.DdRev = (ulong)(long)record.GetValue(ordinals["DdRev"]);
                deviceInstallationInfo.DeviceId = (ulong)(long)record.GetValue(ordinals["DeviceId"]);
                deviceInstallationInfo.DeviceName = record.GetValue(ordinals["DeviceName"]) as string;
                deviceInstallationInfo.DeviceRev = (ulong)(long)record.GetValue(ordinals["DeviceRev"]);
                deviceInstallationInfo.ManufacturerId = (ulong)(long)record.GetValue(ordinals["ManufacturerId"]);
                deviceInstallationInfo.ManufacturerName = record.GetValue(ordinals["ManufacturerName"]) as string;
                deviceInstallationInfo.InstallationDateTime = record.GetValue(ordinals["InstallationDateTime"]) as string;
                deviceInstallationInfo.PackageName = record.GetValue(ordinals["PackageName"]) as string;
                deviceInstallationInfo.VersionInfo = record.GetValue(ordinals["VersionInfo"]) as string;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fileName">The file path and name of the metadata file.</param>
        /// <param name="masterManufacturerIdTableFilename">The file path and name of the master ID
        /// file.</param>
        public SqliteMetadataReaderWriter(string fileName, string masterManufacturerIdTableFilename)
        {
            // The master table path is checked first and rejects an empty string as well as null,
            // both with ArgumentNullException; the database path is checked next and fails with
            // ArgumentException.
            if (string.IsNullOrEmpty(masterManufacturerIdTableFilename)) { throw new ArgumentNullException("masterManufacturerIdTableFilename"); }
            if (string.IsNullOrEmpty(fileName)) { throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The file name cannot be empty"), "fileName"); }
            _fileName = fileName;
            _masterManufacturerIdTableFilename = masterManufacturerIdTableFilename;
            // CreateTables runs on every construction, creating any missing tables and indexes
            // and, when it is absent, the installation table, so the schema is in place before any
            // other method is called.
            CreateTables();
            // Name loading comes last and swallows file and parse errors, so a bad or missing XML
            // file does not stop construction.
            GetMasterManufacturerIds();
        }

        /// <summary>
        /// Gets the master manufacturer IDs from the master manufacturer ID file.
        /// </summary>
        private void GetMasterManufacturerIds()
        {
            // A new dictionary is assigned before reading, so the field is never null even when
            // loading fails part way.
            _masterManufacturerIdDictionary = new Dictionary<ulong, string>();
            try
            {
                // Load master manufacturer IDs Loading xml data from .xml file
                if (File.Exists(_masterManufacturerIdTableFilename))
                {
                    // A missing file leaves the table empty. Only elements named Manufacturer are
                    // used; each is expected to carry an ID attribute in hexadecimal and a Name
                    // attribute, e.g. ID="1A" is stored under the key 26.
                    XmlTextReader manfidReader = new XmlTextReader(_masterManufacturerIdTableFilename);
                    // With no resolver the reader does not fetch external entities or DTDs that
                    // the file refers to.
                    manfidReader.XmlResolver = null;
                    while (manfidReader.Read())
                    {
                        switch (manfidReader.NodeType)
                        {
                            case XmlNodeType.Element: // The node is an element.
                                if (manfidReader.Name == "Manufacturer")
                                {
                                    // Convert.ToInt64 with base 16 parses the text as a signed
                                    // 64-bit value and the cast reinterprets it as ulong; a
                                    // missing ID attribute passes null, which Convert.ToInt64
                                    // turns into 0.
                                    ulong manufacturerId = (ulong)Convert.ToInt64(manfidReader.GetAttribute("ID"), 16);
                                    string manufacturerName = manfidReader.GetAttribute("Name");
                                    // Dictionary.Add throws on a repeated ID; the catch below then
                                    // ends loading, and the entries added before the repeat stay
                                    // in the table because it is filled in place.
                                    _masterManufacturerIdDictionary.Add(manufacturerId, manufacturerName);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // If there is trouble decoding the master ID file, simply don't bother trying to
                // read in the dictionary.  We just won't be able to translate the manufacturer
                // names to English.  This is a graceful fallback case.
            }
        }

        /// <summary>
        /// Returns a distinct list of protocol values from the contents of the archive. 
        /// </summary>
        /// <returns></returns>
        public IEnumerable<DdProtocol> GetProtocols()
        {
            // Reads distinct protocols from device rows only, so a protocol used only by
            // dictionary packages is not returned; the list follows whatever order SQLite
            // produces, as the query has no ORDER BY.
            List<DdProtocol> protocols = new List<DdProtocol>();
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            {
                using (DbConnection conn = SqliteConnection.Create(_fileName))
                {
                    conn.Open();
                    string cmdText = string.Format(CultureInfo.InvariantCulture, @"SELECT DISTINCT DeviceProtocol FROM {0}", DeviceInfosTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    {
                        using (DbDataReader sqliteDataReader = sqliteCommand.ExecuteReader())
                        {
                            while (sqliteDataReader.Read())
                            {
                                // DeviceProtocol is NOT NULL in the schema, so every value unboxes
                                // to long before becoming the enum.
                                protocols.Add((DdProtocol)(long)sqliteDataReader["DeviceProtocol"]);
                            }
                        }
                    }
                }
            }
            return protocols;
        }

        /// <summary>
        /// Returns a dictionary containing manufacturer IDs and manufacturer names.
        /// </summary>
        /// <param name="protocol">The protocol for which the manufacturers are required.</param>
        /// <returns>A dictionary containing manufacturer IDs and manufacturer names.</returns>
        public IDictionary<ulong, string> GetManufacturers(DdProtocol protocol)
        {
            // Returns one entry per ManufacturerId among devices of the given protocol; the names
            // are the stored device names, which writes may already have replaced from the master
            // table. An empty dictionary means no device uses that protocol.
            IDictionary<ulong, string> manufacturers = new Dictionary<ulong, string>();
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            {
                using (DbConnection conn = SqliteConnection.Create(_fileName))
                {
                    conn.Open();
                    // GROUP BY ManufacturerId makes each key unique, so Dictionary.Add never sees
                    // a duplicate; when one ID has rows with different names, SQLite takes
                    // ManufacturerName from one row of the group without fixing which.
                    string cmdText = string.Format(CultureInfo.InvariantCulture,
                        @"SELECT ManufacturerId, ManufacturerName FROM {0}
                        WHERE
                        DeviceProtocol = @DeviceProtocol
                        GROUP BY ManufacturerId", DeviceInfosTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    {
                        sqliteCommand.Parameters.Add(SqliteConnection.Create("@DeviceProtocol", (long)protocol));
                        using (DbDataReader sqliteDataReader = sqliteCommand.ExecuteReader())
                        {
                            while (sqliteDataReader.Read())
                            {
                                manufacturers.Add((ulong)(long)sqliteDataReader["ManufacturerId"],
                                    (string)sqliteDataReader["ManufacturerName"]);
                            }
                        }
                    }
                }
            }
            return manufacturers;
        }

        /// <summary>
        /// Returns a dictionary of devices and device names.
        /// </summary>
        /// <param name="protocol">The protocol of the devices.</param>
        /// <param name="manufacturerId">The manufacturer id of the devices.</param>
        /// <returns>A dictionary containing device IDs and device names.</returns>
        public IDictionary<ulong, string> GetDevices(DdProtocol protocol, ulong manufacturerId)
        {
            // Keys are device IDs within one protocol and manufacturer; GROUP BY DeviceId keeps
            // Add from meeting a duplicate, and the name comes from one of the grouped rows.
            IDictionary<ulong, string> devices = new Dictionary<ulong, string>();
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            {
                using (DbConnection conn = SqliteConnection.Create(_fileName))
                {
                    conn.Open();
                    string cmdText = string.Format(CultureInfo.InvariantCulture,
                        @"SELECT DeviceId, DeviceName FROM {0}
                        WHERE
                        DeviceProtocol = @DeviceProtocol AND
                        ManufacturerId = @ManufacturerId
                        GROUP BY DeviceId", DeviceInfosTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    {
                        sqliteCommand.Parameters.Add(SqliteConnection.Create("@DeviceProtocol", (long)protocol));
                        sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManufacturerId", manufacturerId));
                        using (DbDataReader sqliteDataReader = sqliteCommand.ExecuteReader())
                        {
                            while (sqliteDataReader.Read())
                            {
                                devices.Add((ulong)(long)sqliteDataReader["DeviceId"],
                                    (string)sqliteDataReader["DeviceName"]);
                            }
                        }
                    }
                }
            }
            return devices;
        }

        /// <summary>
        /// Returns a list of available device revisions for the given protocol, manufacturer id
        /// and device id.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <param name="manufacturerId">The manufacturer id of the device.</param>
        /// <param name="deviceId">The device id of the device.</param>
        /// <returns>A list of all device revisions available for the given protocol, manufacturer id
        /// and device id.</returns>
        public IEnumerable<ulong> GetDeviceRevisions(DdProtocol protocol, ulong manufacturerId, ulong deviceId)
        {
            // Collects each distinct DeviceRev stored for the exact protocol, manufacturer and
            // device combination; an empty list means no match.
            List<ulong> deviceRevisions = new List<ulong>();
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            {
                using (DbConnection conn = SqliteConnection.Create(_fileName))
                {
                    conn.Open();
                    string cmdText = string.Format(CultureInfo.InvariantCulture,
                        @"SELECT DISTINCT DeviceRev FROM {0}
                        WHERE
                        DeviceProtocol = @DeviceProtocol AND
                        ManufacturerId = @ManufacturerId AND
                        DeviceId = @DeviceId", DeviceInfosTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    {
                        sqliteCommand.Parameters.Add(SqliteConnection.Create("@DeviceProtocol", (long)protocol));
                        sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManufacturerId", manufacturerId));
                        sqliteCommand.Parameters.Add(SqliteConnection.Create("@DeviceId", deviceId));
                        using (DbDataReader sqliteDataReader = sqliteCommand.ExecuteReader())
                        {
                            while (sqliteDataReader.Read())
                            {
                                deviceRevisions.Add((ulong)(long)sqliteDataReader["DeviceRev"]);
                            }
                        }
                    }
                }
            }
            return deviceRevisions;
        }

        /// <summary>
        /// Returns the DD revision for the given protocol, manufacturer, device and device
        /// revision.
        /// </summary>
        /// <param name="protocol">The protocol of the device.</param>
        /// <param name="manufacturerId">The manufacturer of the device.</param>
        /// <param name="deviceId">The device id.</param>
        /// <param name="deviceRevision">The device revision.</param>
        /// <returns>The DD revision for the given protocol, manufacturer, device id and device
        /// revision.</returns>
        public ulong GetDdRevision(DdProtocol protocol, ulong manufacturerId, ulong deviceId, ulong deviceRevision)
        {
            // Stays 0 when nothing matches, which is the same value a stored DdRev of 0 returns.
            ulong ddRevision = 0;
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            {
                using (DbConnection conn = SqliteConnection.Create(_fileName))
                {
                    conn.Open();
                    string cmdText = string.Format(CultureInfo.InvariantCulture,
                        @"SELECT DISTINCT DdRev FROM {0}
                        WHERE
                        DeviceProtocol = @DeviceProtocol AND
                        ManufacturerId = @ManufacturerId AND
                        DeviceId = @DeviceId AND
                        DeviceRev = @DeviceRev", DeviceInfosTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    {
                        sqliteCommand.Parameters.Add(SqliteConnection.Create("@DeviceProtocol", (long)protocol));
                        sqliteCommand.Parameters.Add(SqliteConnection.Create("@ManufacturerId", manufacturerId));
                        sqliteCommand.Parameters.Add(SqliteConnection.Create("@DeviceId", deviceId));
                        sqliteCommand.Parameters.Add(SqliteConnection.Create("@DeviceRev", deviceRevision));
                        using (DbDataReader sqliteDataReader = sqliteCommand.ExecuteReader())
                        {
                            // Only the first row is read; if several device rows share this
                            // revision with different DdRev values, the others are not returned.
                            if (sqliteDataReader.Read())
                            {
                                ddRevision = (ulong)(long)sqliteDataReader["DdRev"];
                            }
                        }
                    }
                }
            }
            return ddRevision;
        }

        /// <summary>
        /// Returns every manifest with its file items. The INNER JOINs on the author and file
        /// tables drop manifests lacking either, while the LEFT OUTER JOINs keep manifests whether
        /// they have device or dictionary details. Each manifest yields one row per file item,
        /// which ReadInternal folds back into one object.
        /// </summary>
        public IEnumerable<DevicePackageManifest> Read()
        {
            const string cmdTextTemplate = @"SELECT m.*, a.*, f.*, dev.*, dic.*
                FROM {0} m
                INNER JOIN {1} a ON m.ManifestId = a.ManifestId
                INNER JOIN {2} f ON m.ManifestId = f.ManifestId
                LEFT OUTER JOIN {3} dev ON m.ManifestId = dev.ManifestId
                LEFT OUTER JOIN {4} dic ON m.ManifestId = dic.ManifestId";
            string cmdText = string.Format(CultureInfo.InvariantCulture, cmdTextTemplate, ManifestsTableName,
                AuthorInfosTableName, FileItemsTableName, DeviceInfosTableName, DictionaryInfosTableName);
            return ReadInternal(cmdText);
        }

        /// <summary>
        /// Only manifests that have a dictionary row, an author row and at least one file row are
        /// returned, because all three are joined with INNER JOIN.
        /// </summary>
        public IEnumerable<DevicePackageManifest> ReadDictionaries()
        {
            const string cmdTextTemplate = @"SELECT m.*, a.*, dic.*, f.*
                FROM {0} m
                INNER JOIN {1} a ON m.ManifestId = a.ManifestId
                INNER JOIN {2} dic ON m.ManifestId = dic.ManifestId
                INNER JOIN {3} f ON m.ManifestId = f.ManifestId";
            string cmdText = string.Format(CultureInfo.InvariantCulture, cmdTextTemplate, ManifestsTableName,
                AuthorInfosTableName, DictionaryInfosTableName, FileItemsTableName);
            return ReadInternal(cmdText);
        }

        /// <summary>
        /// Same as ReadDictionaries but filtered on the stored protocol integer, bound as a
        /// parameter built from the enum value.
        /// </summary>
        public IEnumerable<DevicePackageManifest> ReadDictionaries(DdProtocol protocol)
        {
            const string cmdTextTemplate = @"SELECT m.*, a.*, dic.*, f.*
                FROM {0} m
                INNER JOIN {1} a ON m.ManifestId = a.ManifestId
                INNER JOIN {2} dic ON m.ManifestId = dic.ManifestId
                INNER JOIN {3} f ON m.ManifestId = f.ManifestId
                WHERE dic.DictionaryProtocol = @DictionaryProtocol";
            string cmdText = string.Format(CultureInfo.InvariantCulture, cmdTextTemplate, ManifestsTableName,
                AuthorInfosTableName, DictionaryInfosTableName, FileItemsTableName);
            return ReadInternal(cmdText,
                SqliteConnection.Create("@DictionaryProtocol", (long)protocol));
        }

        /// <summary>
        /// Only manifests with a device row are returned; dictionary manifests drop out of the
        /// INNER JOIN on the device table.
        /// </summary>
        public IEnumerable<DevicePackageManifest> ReadDevices()
        {
            const string cmdTextTemplate = @"SELECT m.*, a.*, dev.*, f.*
                FROM {0} m
                INNER JOIN {1} a ON m.ManifestId = a.ManifestId
                INNER JOIN {2} dev ON m.ManifestId = dev.ManifestId
                INNER JOIN {3} f ON m.ManifestId = f.ManifestId";
            string cmdText = string.Format(CultureInfo.InvariantCulture, cmdTextTemplate, ManifestsTableName,
                AuthorInfosTableName, DeviceInfosTableName, FileItemsTableName);
            return ReadInternal(cmdText);
        }

        /// <summary>
        /// Filters device manifests on the protocol integer stored in the device row, bound from
        /// the enum value.
        /// </summary>
        public IEnumerable<DevicePackageManifest> ReadDevices(DdProtocol protocol)
        {
            const string cmdTextTemplate = @"SELECT m.*, a.*, dev.*, f.*
                FROM {0} m
                INNER JOIN {1} a ON m.ManifestId = a.ManifestId
                INNER JOIN {2} dev ON m.ManifestId = dev.ManifestId
                INNER JOIN {3} f ON m.ManifestId = f.ManifestId
                WHERE
                dev.DeviceProtocol = @DeviceProtocol";
            string cmdText = string.Format(CultureInfo.InvariantCulture, cmdTextTemplate, ManifestsTableName,
                AuthorInfosTableName, DeviceInfosTableName, FileItemsTableName);
            return ReadInternal(cmdText,
                SqliteConnection.Create("@DeviceProtocol", (long)protocol));
        }

        /// <summary>
        /// ManufacturerName must equal the stored name exactly; device rows hold the master-table
        /// name when the ID was listed at write time, so that is the name that matches.
        /// </summary>
        public IEnumerable<DevicePackageManifest> ReadDevices(DdProtocol protocol, string manufacturerName)
        {
            if (string.IsNullOrEmpty(manufacturerName)) { throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The manufacturer name cannot be empty"), "manufacturerName"); }
            const string cmdTextTemplate = @"SELECT m.*, a.*, dev.*, f.*
                FROM {0} m
                INNER JOIN {1} a ON m.ManifestId = a.ManifestId
                INNER JOIN {2} dev ON m.ManifestId = dev.ManifestId
                INNER JOIN {3} f ON m.ManifestId = f.ManifestId
                WHERE
                dev.DeviceProtocol = @DeviceProtocol AND
                dev.ManufacturerName = @ManufacturerName";
            string cmdText = string.Format(CultureInfo.InvariantCulture, cmdTextTemplate, ManifestsTableName,
                AuthorInfosTableName, DeviceInfosTableName, FileItemsTableName);
            return ReadInternal(cmdText,
                SqliteConnection.Create("@DeviceProtocol", (long)protocol),
                SqliteConnection.Create("@ManufacturerName", manufacturerName));
        }

        /// <summary>
        /// Narrows further to one device name; both name filters are exact = comparisons, so a
        /// partial name returns nothing.
        /// </summary>
        public IEnumerable<DevicePackageManifest> ReadDevices(DdProtocol protocol, string manufacturerName,
            string deviceName)
        {
            if (string.IsNullOrEmpty(manufacturerName)) { throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The manufacturer name cannot be empty"), "manufacturerName"); }
            if (string.IsNullOrEmpty(deviceName)) { throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The device name cannot be empty"), "deviceName"); }
            const string cmdTextTemplate = @"SELECT m.*, a.*, dev.*, f.*
                FROM {0} m
                INNER JOIN {1} a ON m.ManifestId = a.ManifestId
                INNER JOIN {2} dev ON m.ManifestId = dev.ManifestId
                INNER JOIN {3} f ON m.ManifestId = f.ManifestId
                WHERE
                dev.DeviceProtocol = @DeviceProtocol AND
                dev.ManufacturerName = @ManufacturerName AND
                dev.DeviceName = @DeviceName";
            string cmdText = string.Format(CultureInfo.InvariantCulture, cmdTextTemplate, ManifestsTableName,
                AuthorInfosTableName, DeviceInfosTableName, FileItemsTableName);
            return ReadInternal(cmdText,
                SqliteConnection.Create("@DeviceProtocol", (long)protocol),
                SqliteConnection.Create("@ManufacturerName", manufacturerName),
                SqliteConnection.Create("@DeviceName", deviceName));
        }

        /// <summary>
        /// Lists installation summaries for every manifest that has an installation row, whether it
        /// is a device or a dictionary package. Author and file tables are not joined, so each
        /// manifest normally yields a single row.
        /// </summary>
        public IEnumerable<DeviceInstallationInfo> ReadInstalledDevices()
        {
            const string cmdTextTemplate = @"SELECT m.*, dev.*, i.*, dic.*
                FROM {0} m
				INNER JOIN {1} i ON m.ManifestId = i.ManifestId
                LEFT OUTER JOIN {2} dev ON m.ManifestId = dev.ManifestId
				LEFT OUTER JOIN {3} dic ON m.ManifestId = dic.ManifestId";
            string cmdText = string.Format(CultureInfo.InvariantCulture, cmdTextTemplate, ManifestsTableName,
                InstallationInfoTableName, DeviceInfosTableName, DictionaryInfosTableName);
            return ReadInternalDeviceInstallationInfos(cmdText);
        }

        /// <summary>
        /// Looks up one package by its exact stored name; an empty result means no manifest has
        /// that name together with an installation row.
        /// </summary>
        public IEnumerable<DeviceInstallationInfo> ReadInstalledDevices(string packageName)
        {
            if (string.IsNullOrEmpty(packageName)) { throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The device name cannot be empty"), "packageName"); }
            const string cmdTextTemplate = @"SELECT 
				m.*, dev.*, i.*, dic.*
                FROM {0} m
				INNER JOIN {1} i ON m.ManifestId = i.ManifestId
                LEFT OUTER JOIN {2} dev ON m.ManifestId = dev.ManifestId
				LEFT OUTER JOIN {3} dic ON m.ManifestId = dic.ManifestId
                WHERE m.PackageName = @DevicePackageName";
            string cmdText = string.Format(CultureInfo.InvariantCulture, cmdTextTemplate, ManifestsTableName,
                InstallationInfoTableName, DeviceInfosTableName, DictionaryInfosTableName);
            return ReadInternalDeviceInstallationInfos(cmdText,
                SqliteConnection.Create("@DevicePackageName", packageName));
        }

        /// <summary>
        /// Adds or replaces one manifest in a single transaction: ManifestExists chooses
        /// UpdateManifest when a matching record exists and InsertManifest otherwise. The check and
        /// the write share the connection and the lock, so no other caller using the same lock name
        /// can add a match between them.
        /// </summary>
        public void Insert(DevicePackageManifest manifest)
        {
            if (manifest == null) { throw new ArgumentNullException("manifest"); }
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            {
                using (DbConnection conn = SqliteConnection.Create(_fileName))
                {
                    conn.Open();
                    using (DbCommand sqliteCommand = SqliteConnection.Create("PRAGMA foreign_keys = ON", conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    // BEGIN groups the existence check and all the writes into one transaction, so
                    // a failure part way leaves none of them committed by this method.
                    using (DbCommand sqliteCommand = SqliteConnection.Create("BEGIN", conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    if (ManifestExists(manifest, conn))
                    {
                        // For device packages the match ignores the last three characters of the
                        // name, so a package whose name differs only there overwrites the stored
                        // record instead of adding a second one.
                        UpdateManifest(manifest, conn, _masterManufacturerIdDictionary);
                    }
                    else
                    {
                        InsertManifest(manifest, conn, _masterManufacturerIdDictionary);
                    }
                    // END commits every statement since BEGIN together; an exception before this
                    // point skips the commit.
                    using (DbCommand sqliteCommand = SqliteConnection.Create("END", conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                }
            }
        }

        /// <summary>
        /// Inserts each manifest without the existence check used by the single-manifest overload,
        /// so a PackageName already stored, or repeated in the input, violates the UNIQUE
        /// constraint and throws, leaving the transaction uncommitted.
        /// </summary>
        public void Insert(IEnumerable<DevicePackageManifest> manifests)
        {
            if (manifests == null) { throw new ArgumentNullException("manifests"); }
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            {
                using (DbConnection conn = SqliteConnection.Create(_fileName))
                {
                    conn.Open();
                    using (DbCommand sqliteCommand = SqliteConnection.Create("PRAGMA foreign_keys = ON", conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    // One transaction covers all manifests, so a failure on any of them commits
                    // none of them.
                    using (DbCommand sqliteCommand = SqliteConnection.Create("BEGIN", conn))
                    { sqliteCommand.ExecuteNonQuery(); }

                    // All inserts are within the same transaction.

                    foreach (DevicePackageManifest manifest in manifests)
                    {
                        InsertManifest(manifest, conn, _masterManufacturerIdDictionary);
                    }

                    using (DbCommand sqliteCommand = SqliteConnection.Create("END", conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                }
            }
        }

        /// <summary>
        /// Removes one manifest by exact name; with foreign keys switched on, ON DELETE CASCADE
        /// also removes its author, device, dictionary, file and installation rows. A name with no
        /// match deletes nothing and does not throw.
        /// </summary>
        public void Delete(string packageName)
        {
            if (string.IsNullOrEmpty(packageName)) { throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The package name cannot be empty"), "packageName"); }
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            {
                using (DbConnection conn = SqliteConnection.Create(_fileName))
                {
                    conn.Open();
                    using (DbCommand sqliteCommand = SqliteConnection.Create("PRAGMA foreign_keys = ON", conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    const string deleteCmdText = @"DELETE FROM {0} WHERE PackageName = @PackageName";
                    String cmdText = String.Format(CultureInfo.InvariantCulture, deleteCmdText, ManifestsTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    {
                        sqliteCommand.Parameters.Add(SqliteConnection.Create("@PackageName", packageName));
                        sqliteCommand.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes every manifest whose name starts with the given text, e.g. DEVICE0 removes both
        /// DEVICE0101 and DEVICE0102, with the same cascade as Delete. It is a single statement, so
        /// all matches are removed together or not at all.
        /// </summary>
        public void DeleteUsingContain(string packageName)
        {
            if (string.IsNullOrEmpty(packageName)) { throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The package name cannot be empty"), "packageName"); }
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            {
                using (DbConnection conn = SqliteConnection.Create(_fileName))
                {
                    conn.Open();
                    using (DbCommand sqliteCommand = SqliteConnection.Create("PRAGMA foreign_keys = ON", conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    const string deleteCmdText = @"DELETE FROM {0} WHERE PackageName like @PackageName";
                    String cmdText = String.Format(CultureInfo.InvariantCulture, deleteCmdText, ManifestsTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    {
                        sqliteCommand.Parameters.Add(SqliteConnection.Create("@PackageName", packageName + "%"));
                        sqliteCommand.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Creates Driver database using SQLite, if it does not already exist
        /// </summary>
        private void CreateTables()
        {
            // Builds the schema idempotently: each table and index uses IF NOT EXISTS, so running
            // it against an existing database changes nothing. Every child table references the
            // manifests table with ON DELETE CASCADE. The installation table is handled separately
            // because creating it also needs a trigger and a back-fill that must happen only once.
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            {
                using (DbConnection conn = SqliteConnection.Create(_fileName))
                {
                    conn.Open();
                    using (DbCommand sqliteCommand = SqliteConnection.Create("PRAGMA foreign_keys = ON", conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    // PackageName is NOT NULL UNIQUE, which is what makes a second InsertManifest
                    // with the same name fail.
                    string cmdText = string.Format(CultureInfo.InvariantCulture, @"CREATE TABLE IF NOT EXISTS {0} (
                    ManifestId INTEGER PRIMARY KEY,
                    PackageName TEXT NOT NULL UNIQUE,
                    ManifestVersion TEXT,
                    VersionInfo TEXT,
                    CreationDateTime TEXT,
                    HostMachineName TEXT,
                    DdFileSourceRootPath TEXT,
                    IsDictionary INTEGER NOT NULL)", ManifestsTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    cmdText = string.Format(CultureInfo.InvariantCulture, @"CREATE INDEX IF NOT EXISTS idx{0}ManifestId ON {0} (ManifestId)", ManifestsTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    cmdText = string.Format(CultureInfo.InvariantCulture, @"CREATE TABLE IF NOT EXISTS {0} (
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
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    cmdText = string.Format(CultureInfo.InvariantCulture, @"CREATE INDEX IF NOT EXISTS idx{0}ManifestId ON {0} (ManifestId)", AuthorInfosTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    // Every detail column in the device and dictionary tables is NOT NULL, so a
                    // null name or model on an incoming manifest makes its insert throw.
                    cmdText = string.Format(CultureInfo.InvariantCulture, @"CREATE TABLE IF NOT EXISTS {0} (
                    DeviceInfoId INTEGER PRIMARY KEY,
                    ManifestId INTEGER REFERENCES {1}(ManifestId) ON DELETE CASCADE,
                    DeviceProtocol INTEGER NOT NULL,
                    ManufacturerId INTEGER NOT NULL,
                    DeviceId INTEGER NOT NULL,
                    DeviceRev INTEGER NOT NULL,
                    DdRev INTEGER NOT NULL,
                    ManufacturerName TEXT NOT NULL,
                    DeviceName TEXT NOT NULL)", DeviceInfosTableName, ManifestsTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    cmdText = string.Format(CultureInfo.InvariantCulture, @"CREATE INDEX IF NOT EXISTS idx{0}ManifestId ON {0} (ManifestId)", DeviceInfosTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    // Further indexes cover the protocol, manufacturer name and device name
                    // columns that the device query methods filter on.
                    cmdText = string.Format(CultureInfo.InvariantCulture, @"CREATE INDEX IF NOT EXISTS idx{0}DeviceProtocol ON {0} (DeviceProtocol)", DeviceInfosTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    cmdText = string.Format(CultureInfo.InvariantCulture, @"CREATE INDEX IF NOT EXISTS idx{0}ManufacturerName ON {0} (ManufacturerName)", DeviceInfosTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    cmdText = string.Format(CultureInfo.InvariantCulture, @"CREATE INDEX IF NOT EXISTS idx{0}DeviceName ON {0} (DeviceName)", DeviceInfosTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    cmdText = string.Format(CultureInfo.InvariantCulture, @"CREATE TABLE IF NOT EXISTS {0} (
                    DictionaryInfoId INTEGER PRIMARY KEY,
                    ManifestId INTEGER REFERENCES {1}(ManifestId) ON DELETE CASCADE,
                    DictionaryProtocol INTEGER NOT NULL,
                    DictionaryName TEXT NOT NULL,
                    DictionaryManufacturer TEXT NOT NULL,
                    DictionaryModel TEXT NOT NULL)", DictionaryInfosTableName, ManifestsTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    cmdText = string.Format(CultureInfo.InvariantCulture, @"CREATE INDEX IF NOT EXISTS idx{0}ManifestId ON {0} (ManifestId)", DictionaryInfosTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    // Indexes the protocol column that ReadDictionaries(DdProtocol) filters on.
                    cmdText = string.Format(CultureInfo.InvariantCulture, @"CREATE INDEX IF NOT EXISTS idx{0}DictionaryProtocol ON {0} (DictionaryProtocol)", DictionaryInfosTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    cmdText = string.Format(CultureInfo.InvariantCulture, @"CREATE TABLE IF NOT EXISTS {0} (
                    FileItemId INTEGER PRIMARY KEY,
                    ManifestId INTEGER REFERENCES {1}(ManifestId) ON DELETE CASCADE,
                    Filename TEXT NOT NULL,
                    FileItemSourcePath TEXT NOT NULL)", FileItemsTableName, ManifestsTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    { sqliteCommand.ExecuteNonQuery(); }
                    cmdText = string.Format(CultureInfo.InvariantCulture, @"CREATE INDEX IF NOT EXISTS idx{0}ManifestId ON {0} (ManifestId)", FileItemsTableName);
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    { sqliteCommand.ExecuteNonQuery(); }

                    // Add InstallationInfo table
                    cmdText = string.Format(CultureInfo.InvariantCulture, @"SELECT COUNT(*) FROM sqlite_master WHERE name='{0}'", InstallationInfoTableName);
                    // sqlite_master lists every table, index and trigger by name; a count other
                    // than 1 means the installation table is missing, which starts the one-time
                    // setup below.
                    using (DbCommand sqliteCommand = SqliteConnection.Create(cmdText, conn))
                    {
                        object count = sqliteCommand.ExecuteScalar();
                        if ((long)count != 1L)
                        {
                            // IF NOT EXISTS is only a guard here, since this block runs only when
                            // the table was found missing.
                            cmdText = string.Format(CultureInfo.InvariantCulture, @"CREATE TABLE IF NOT EXISTS {0} (
                            InstallationInfoId INTEGER PRIMARY KEY,
                            ManifestId INTEGER REFERENCES {1}(ManifestId) ON DELETE CASCADE,
                            InstallationDateTime TEXT NOT NULL)", InstallationInfoTableName, ManifestsTableName);
                            using (DbCommand sqliteCommandCt = SqliteConnection.Create(cmdText, conn))
                            { sqliteCommandCt.ExecuteNonQuery(); }
                            cmdText = string.Format(CultureInfo.InvariantCulture, @"CREATE INDEX IF NOT EXISTS idx{0}ManifestId ON {0} (ManifestId)", InstallationInfoTableName);
                            using (DbCommand sqliteCommandCt = SqliteConnection.Create(cmdText, conn))
                            { sqliteCommandCt.ExecuteNonQuery(); }
                            // From now on the trigger gives every newly inserted manifest an
                            // installation row stamped with the current UTC time, which
                            // UpdateManifest later refreshes.
                            cmdText = string.Format(CultureInfo.InvariantCulture, 
                                @"CREATE TRIGGER IF NOT EXISTS trg{0}AfterInsert AFTER INSERT ON {0} 
                            BEGIN INSERT INTO {1}(ManifestId, InstallationDateTime)
                            VALUES(NEW.ManifestId, DATETIME('now')); END", ManifestsTableName, InstallationInfoTableName);
                            using (DbCommand sqliteCommandCt = SqliteConnection.Create(cmdText, conn))
                            { sqliteCommandCt.ExecuteNonQuery(); }
                            // Back-fills one installation row for each manifest already stored,
                            // all stamped with the current time, so a database that held manifests
                            // before the table existed still lists them in ReadInstalledDevices.
                            cmdText = string.Format(CultureInfo.InvariantCulture,
                                @"INSERT INTO {0}(ManifestId, InstallationDateTime)
                            SELECT ManifestId, DATETIME('now') FROM {1}", InstallationInfoTableName, ManifestsTableName);
                            using (DbCommand sqliteCommandCt = SqliteConnection.Create(cmdText, conn))
                            { sqliteCommandCt.ExecuteNonQuery(); }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs a manifest query and folds its rows into manifests: rows are grouped while their
        /// ManifestId stays the same, the first row of a group fills the manifest's main fields,
        /// and every row adds one file item. Grouping relies on the rows of one manifest arriving
        /// next to each other; a ManifestId that reappears after another starts a new manifest.
        /// </summary>
        private IEnumerable<DevicePackageManifest> ReadInternal(string selectCmdText,
            params DbParameter[] parameters)
        {
            List<DevicePackageManifest> manifestItems = new List<DevicePackageManifest>();
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            {
                using (DbConnection conn = SqliteConnection.Create(_fileName))
                {
                    conn.Open();
                    using (DbCommand sqliteCommand = SqliteConnection.Create(selectCmdText, conn))
                    {
                        // The params array may be empty, as for Read and the unfiltered
                        // ReadDevices and ReadDictionaries.
                        sqliteCommand.Parameters.AddRange(parameters);
                        using (DbDataReader sqliteDataReader = sqliteCommand.ExecuteReader())
                        {
                            // A manifest is added before any row is read and reused for the first
                            // group, so the loop only creates objects when the id changes; the
                            // list is cleared afterwards if no row came back.
                            DevicePackageManifest manifest = new DevicePackageManifest();
                            manifestItems.Add(manifest);
                            // -1 marks that no row has been seen yet; automatically assigned
                            // rowids for an INTEGER PRIMARY KEY start at 1, so no stored
                            // ManifestId equals it.
                            long currentManifestId = -1L;
                            bool mainParamsInited = false;

                            // Ordinals are taken before the first Read, since the column layout is
                            // fixed for the whole result set.
                            Dictionary<string, int> ordinals = CreateOrdinalsMap(sqliteDataReader);

                            // Read each manifest id group of rows into the manifest list.
                            while (sqliteDataReader.Read())
                            {
                                long manifestId = (long)sqliteDataReader.GetValue(ordinals["ManifestId"]);
                                // Worked case: rows with ids 7, 7, 9 give two manifests, the first
                                // holding two file items and the second one.
                                if (manifestId != currentManifestId)
                                {
                                    // The first group reuses the manifest added before the loop;
                                    // only later groups get a new one.
                                    if (currentManifestId != -1L)
                                    {
                                        manifest = new DevicePackageManifest();
                                        manifestItems.Add(manifest);
                                    }
                                    currentManifestId = manifestId;
                                    mainParamsInited = false;
                                }
                                if (mainParamsInited == false)
                                {
                                    // This call also resets DeviceFileItems, so it has to come
                                    // before the file item of the same row is added.
                                    ReadMainParameters(sqliteDataReader, manifest, ordinals);
                                    mainParamsInited = true;
                                }
                                DevicePackageFileItem fileItem = new DevicePackageFileItem();
                                fileItem.FileItemSourcePath = sqliteDataReader.GetValue(ordinals["FileItemSourcePath"]) as string;
                                fileItem.Filename = sqliteDataReader.GetValue(ordinals["Filename"]) as string;
                                manifest.DeviceFileItems.Add(fileItem);
                            }
                            // If we didn't read any rows from the table, clear the list.
                            if (currentManifestId == -1L)
                            {
                                // Removes the placeholder manifest, so an empty result is an empty
                                // list rather than one blank manifest.
                                manifestItems.Clear();
                            }
                        }
                    }
                }
            }
            // The list is fully built before the lock is released, so callers enumerate it without
            // holding the lock or a connection.
            return manifestItems;
        }

        /// <summary>
        /// Same grouping as ReadInternal for installation summaries, except that only the first row
        /// of each ManifestId group is read and the rest of the group is skipped.
        /// </summary>
        private IEnumerable<DeviceInstallationInfo> ReadInternalDeviceInstallationInfos(string selectCmdText,
            params DbParameter[] parameters)
        {
            List<DeviceInstallationInfo> deviceInstallationInfos = new List<DeviceInstallationInfo>();
            using (NamedLock.Create(Path.GetFileName(_fileName)))
            {
                using (DbConnection conn = SqliteConnection.Create(_fileName))
                {
                    conn.Open();
                    using (DbCommand sqliteCommand = SqliteConnection.Create(selectCmdText, conn))
                    {
                        sqliteCommand.Parameters.AddRange(parameters);
                        using (DbDataReader sqliteDataReader = sqliteCommand.ExecuteReader())
                        {
                            DeviceInstallationInfo deviceInstallationInfo = new DeviceInstallationInfo();
                            // As in ReadInternal, the placeholder summary serves the first group
                            // and is removed below if no rows arrive.
                            deviceInstallationInfos.Add(deviceInstallationInfo);
                            long currentManifestId = -1L;
                            bool mainParamsInited = false;

                            Dictionary<string, int> ordinals = CreateOrdinalsMapDeviceInstallationInfo(sqliteDataReader);

                            // Read each manifest id group of rows into the manifest list.
                            while (sqliteDataReader.Read())
                            {
                                long manifestId = (long)sqliteDataReader.GetValue(ordinals["ManifestId"]);
                                if (manifestId != currentManifestId)
                                {
                                    if (currentManifestId != -1L)
                                    {
                                        deviceInstallationInfo = new DeviceInstallationInfo();
                                        deviceInstallationInfos.Add(deviceInstallationInfo);
                                    }
                                    currentManifestId = manifestId;
                                    mainParamsInited = false;
                                }
                                if (mainParamsInited == false)
                                {
                                    // The first row of a group supplies every field; later rows
                                    // for the same ManifestId add nothing.
                                    ReadMainParametersDeviceInstallationInfo(sqliteDataReader, deviceInstallationInfo, ordinals);
                                    mainParamsInited = true;
                                }
                            }
                            // If we didn't read any rows from the table, clear the list.
                            if (currentManifestId == -1L)
                            {
                                // Drops the placeholder summary when the query returned nothing,
                                // so the caller gets an empty list.
                                deviceInstallationInfos.Clear();
                            }
                        }
                    }
                }
            }
            return deviceInstallationInfos;
        }
    }
}
