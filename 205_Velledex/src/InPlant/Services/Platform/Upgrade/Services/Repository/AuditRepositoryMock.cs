/*
 * Stores audit records as lines appended to a text file. The constructor resolves the file's path
 * once from settings and requires the file to exist already; AddRecord then formats each record
 * with Serialize and appends it to that path.
 */
using System;
using System.IO;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    public class AuditRepositoryMock: IAuditRepository
    {
        public AuditRepositoryMock(ISettings settings)
        {
            _log = LogManager.Logger;

            if (settings == null)
            {
                _log.Error("The settings is null");
                throw new ArgumentNullException(nameof(settings));
            }

            // The file name is joined to the configured folder by plain string concatenation, so
            // the folder value must end with a path separator.
            _repositoryFilePath = settings.ReadValue<string>("8EF8AA7D-07FA-45AD-ADA4-62341F0D1AA7", "AuditFolder") + "AuditRepository.txt";
            // Expansion runs after the concatenation, so environment variables in the configured
            // folder value are resolved in the final path.
            _repositoryFilePath = _repositoryFilePath.ExpandEnvironmentVariables();

            // The file is never created here, so a missing file makes construction fail.
            if (!File.Exists(_repositoryFilePath))
            {
                _log.Error("The repository file path does not exist: {0}", _repositoryFilePath);
                throw new ArgumentException("The file path contained in the settings does not exist", nameof(settings));
            }
        }

        public void AddRecord(AuditRecord auditRecord)
        {
            _log.Trace("Adding a record: {0}", auditRecord);

            if (auditRecord == null)
            {
                _log.Error("The audit record is null");
                throw new ArgumentNullException(nameof(auditRecord));
            }

            _repositoryFilePath.AppendAllText(Serialize(auditRecord));

            _log.Trace("The record has been added");
        }

        private static string Serialize(AuditRecord auditRecord)
        {
            // The fields go on one line, separated by single spaces and ending in "\n", for
            // example "[timestamp]: name type result details".
            return string.Format("[{0}]: {1} {2} {3} {4}\n", auditRecord.TimeStamp, auditRecord.ContentName,
                auditRecord.OperationType, auditRecord.OperationResult, auditRecord.Details);
        }

        private readonly ILog _log;
        private readonly string _repositoryFilePath;
    }
}
