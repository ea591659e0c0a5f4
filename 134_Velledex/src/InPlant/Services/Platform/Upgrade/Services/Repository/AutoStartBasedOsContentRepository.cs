/*
 * Installs an OS content file by moving it from a source directory into a configured core-app
 * updates directory, after a disk-space check on that directory. The constructor reads the target
 * directory and the disk-space limit once from settings, both under the same section identifier.
 * An instance therefore keeps those values for its lifetime. Install checks its arguments before
 * touching the disk: it logs and throws on a null argument or a missing source directory.
 */
using System;
using System.IO;

using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;


namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    public class AutoStartBasedOsContentRepository : IOsContentRepository
    {
        #region Constants

        private const string CoreAppUpdatesPathKey = "CoreAppUpdatesPath";
        private const string DiskSpaceLimitKey = "DiskSpaceLimit";

        #endregion Constants

        #region Private Fields

        private readonly string _dirCoreAppUpdates;
        private readonly ILog _log;
        private readonly int _diskSpaceLimit;

        #endregion Private Fields

        #region Constructor

        public AutoStartBasedOsContentRepository(ISettings settings)
        {
            // The logger is obtained before the null check so the null-settings case can be logged
            // before throwing.
            _log = LogManager.Logger;
            
            if (settings == null)
            {
                _log.Error("The settings is null");
                throw new ArgumentNullException("settings");
            }

            _dirCoreAppUpdates = settings.ReadValue<string>("003952BD-9FD4-0777-B962-183242C8598B", CoreAppUpdatesPathKey);
            _diskSpaceLimit = settings.ReadValue<int>("003952BD-9FD4-0777-B962-183242C8598B", DiskSpaceLimitKey);
        }

        #endregion Constructor

        #region Public Functions

        public void Install(OsContent osContent, string sourceDirectory)
        {
            if (osContent == null)
            {
                _log.Error("The OS content is null");
                throw new ArgumentNullException("osContent");
            }

            if (sourceDirectory == null)
            {
                _log.Error("The source directory is null");
                throw new ArgumentNullException("sourceDirectory");
            }

            // Only the directory is checked here. The file itself is not checked until the move.
            if (!Directory.Exists(sourceDirectory))
            {
                _log.Error("The source directory does not exist: {0}", sourceDirectory);
                throw new ArgumentException(string.Format("The source directory does not exist: {0}", sourceDirectory), "sourceDirectory");
            }

            // The space check runs before the move. The file keeps its name when it moves into the
            // updates directory. File.Move throws if the source file is missing or a file of that
            // name already exists there, so installing the same file twice fails the second time.
            Velledex.Dragon.Utility.Disk.CheckDiskSpace(_dirCoreAppUpdates, _diskSpaceLimit);
            
            // Move the file to the update directory.
            File.Move(Path.Combine(sourceDirectory, osContent.OsFileName), Path.Combine(_dirCoreAppUpdates, osContent.OsFileName));
        }

        #endregion
    }
}
