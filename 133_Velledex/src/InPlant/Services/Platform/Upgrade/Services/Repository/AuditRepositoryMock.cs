/*
 * Keeps an audit trail by appending one text line per record to a file named in settings. The
 * constructor builds the path from the audit folder setting, expands environment variables in it
 * and fails unless the file already exists, since nothing here creates it. AddRecord rejects null,
 * formats the record with Serialize and appends it.
 */
using System;
using System.IO;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    public class AuditRepositoryMock : IAuditRepository
    {
        #region Fields

        private readonly ILog _log;
        private readonly string _repositoryFilePath;

        #endregion

        #region Private methods

        /// <summary>
        /// Produces one line per record: content Pkg, operation Install, result Success and details
        /// ok give "[&lt;timestamp&gt;]: Pkg Install Success ok", ending in a bare newline
        /// character.
        /// </summary>
        private static string Serialize(AuditRecord auditRecord)
        {
            return string.Format("[{0}]: {1} {2} {3} {4}\n", auditRecord.TimeStamp, auditRecord.ContentName, auditRecord.OperationType, auditRecord.OperationResult, auditRecord.Details);
        }

        #endregion

        #region Constructors

        public AuditRepositoryMock(ISettings settings)
        {
            _log = LogManager.Logger;

            if (settings == null)
            {
                _log.Error("The settings is null");
                throw new ArgumentNullException("settings");
            }
            
            // The folder setting is joined to the file name with no separator added, so it must
            // end with one: a folder of C:\Audit\ gives C:\Audit\AuditRepository.txt.
            _repositoryFilePath = settings.ReadValue<string>("003952BD-9FD4-0777-B962-183242C8598B", "AuditFolder") + "AuditRepository.txt";
            _repositoryFilePath = _repositoryFilePath.ExpandEnvironmentVariables();
            
            if (!File.Exists(_repositoryFilePath))
            {
                _log.Error("The repository file path does not exist: {0}", _repositoryFilePath);
                throw new ArgumentException("The file path contained in the settings does not exist", "settings");
            }
        }
        
        #endregion

        #region Interface members

        public void AddRecord(AuditRecord auditRecord)
        {
            _log.Trace("Adding a record: {0}", auditRecord);
            
            if (auditRecord == null)
            {
                _log.Error("The audit record is null");
                throw new ArgumentNullException("auditRecord");
            }
            
            _repositoryFilePath.AppendAllText(Serialize(auditRecord));

            _log.Trace("The record has been added");
        }
        
        #endregion
    }
}
