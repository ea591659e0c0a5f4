using System;
using System.IO;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Settings;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    /// <summary>
    /// Provides an audit repository implementation which represents audit records as plain-text 
    /// object.
    /// </summary>
    public class AuditRepositoryMock : IAuditRepository
    {
        private readonly Velledex.Dragon.Utility.Log.ILog _log;

        #region Private Fields

        private readonly string _repositoryFilePath;

        #endregion

        #region Private Methods

        /// <summary>
        /// Serializes a specified audit record.
        /// </summary>
        /// <param name="auditRecord">The audit record to serialize.</param>
        /// <returns>The serialized object.</returns>
        private static string Serialize(AuditRecord auditRecord)
        {
            // Each record is one line ending in "\n"; fields are joined by spaces, so values that
            // contain spaces cannot be told apart when the file is read back.
            return string.Format(
                "[{0}]: {1} {2} {3} {4}\n",
                auditRecord.TimeStamp, 
                auditRecord.ContentName, 
                auditRecord.OperationType,
                auditRecord.OperationResult,
                auditRecord.Details);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditRepositoryMock"/> class.
        /// </summary>
        /// <param name="settings">The update shell settings service. The service should have the
        /// AuditFolder value - the path to the folder holding the file where the audit records are
        /// appended as plain text.</param>
        /// <exception cref="System.ArgumentException">The file built from the settings does not
        /// exist.</exception>
        /// <exception cref="System.ArgumentNullException">The settings are null</exception>
        public AuditRepositoryMock(ISettings settings)
        {
            _log = LogManager.Logger;

            if (settings == null)
            {
                _log.Error("The settings is null");
                throw new ArgumentNullException("settings");
            }

            // The folder value is joined to the file name without a separator, so it must end in
            // one.
            _repositoryFilePath =
              settings.ReadValue<string>("8EF8AA7D-07FA-45AD-ADA4-62341F0D1AA7", "AuditFolder") + 
                    "AuditRepository.txt";

            _repositoryFilePath =
                _repositoryFilePath.ExpandEnvironmentVariables();

            // The file must already exist; the constructor never creates it.
            if (!File.Exists(_repositoryFilePath))
            {
                _log.Error("The repository file path does not exist: {0}", _repositoryFilePath);
                throw new ArgumentException(
                    "The file path contained in the settings does not exist",
                    "settings");
            }
        }

        #endregion

        #region IAuditRepository Members

        /// <summary>
        /// Appends a new record to the repository.
        /// </summary>
        /// <param name="auditRecord">The audit record to append.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Any of the parameters is null.
        /// </exception>
        /// <exception cref="System.IO.PathTooLongException">
        /// The specified path, file name, or both exceed the system-defined maximum length. 
        /// For example, on Windows-based platforms, paths must be less than 248 characters, 
        /// and file names must be less than 260 characters.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException">
        /// The specified path is invalid, such as being on an unmapped drive.
        /// </exception>
        /// <exception cref="System.IO.IOException">
        /// An I/O error occurs, such as the specified file path identifying a file, 
        /// but a directory of the same name already exists.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission.
        /// </exception>
        public void AddRecord(AuditRecord auditRecord)
        {
            _log.Trace("Adding a record: {0}", auditRecord);

            if (auditRecord == null)
            {
                _log.Error("The audit record is null");
                throw new ArgumentNullException("auditRecord");
            }

            // Each call appends a single line.
            _repositoryFilePath.AppendAllText(Serialize(auditRecord));

            _log.Trace("The record has been added");
        }

        #endregion
    }
}
