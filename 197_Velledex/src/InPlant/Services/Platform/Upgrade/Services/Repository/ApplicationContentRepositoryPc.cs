namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    using System;
    using System.Diagnostics;
    using System.IO;

    using Dragon.Utility;
    using Dragon.Utility.Log;
    using Dragon.Utility.Settings;
    using Common;

    /// <summary>
    /// Deploys application contents of the PC edition into their own folder under the contents
    /// folder, after closing the processes related to the package.
    /// </summary>
    public class ApplicationContentRepositoryPc : IApplicationContentRepository
    {
        #region Fields

        /// <summary>
        /// How long a related process is given to close its main window before it is killed.
        /// </summary>
        private const int CloseTimeout = 5000; // ms

        private readonly ILog _log;
        private readonly string _contentsFolder;
        private readonly RelatedProcessesInfo _relatedProcessesInfo;

        #endregion

        #region Constructors

        /// <param name="settings">The settings holding the ContentsFolder value.</param>
        /// <param name="relatedProcessesInfo">The processes to close first; null for none.</param>
        public ApplicationContentRepositoryPc(ISettings settings, RelatedProcessesInfo relatedProcessesInfo)
        {
            _log = LogManager.Logger;

            if (settings == null)
            {
                _log.Error("The settings is null");
                throw new ArgumentNullException("settings");
            }

            _contentsFolder = EnvironmentExtensions.ExpandEnvironmentVariables(
                settings.ReadValue<string>(Constants.UpgradeService.PcId, Constants.RegKeyName.ContentsFolder));
            _relatedProcessesInfo = relatedProcessesInfo;
        }

        #endregion

        #region IApplicationContentRepository implementation

        /// <summary>
        /// Replaces the content's folder with the files of the source directory.
        /// </summary>
        public void Install(ApplicationContent applicationContent, string sourceDirectory)
        {
            if (applicationContent == null)
            {
                throw new ArgumentNullException("applicationContent");
            }

            if (sourceDirectory == null)
            {
                throw new ArgumentNullException("sourceDirectory");
            }

            if (!Directory.Exists(sourceDirectory))
            {
                _log.Error("The source directory does not exist: {0}", sourceDirectory);
                throw new DirectoryNotFoundException(string.Format("The source directory does not exist: {0}", sourceDirectory));
            }

            string targetFolder = GetContentFolder(applicationContent.Id);
            _log.Trace("Deploying the application {0} to {1}", applicationContent.Id, targetFolder);

            CloseRelatedProcesses();

            if (Directory.Exists(targetFolder))
            {
                Directory.Delete(targetFolder, true);
            }

            CopyFolder(sourceDirectory, targetFolder);
            _log.Trace("The application has been deployed");
        }

        /// <summary>
        /// Removes the content's folder; a content with no folder is left as it is.
        /// </summary>
        public void Uninstall(ApplicationContent applicationContent)
        {
            if (applicationContent == null)
            {
                throw new ArgumentNullException("applicationContent");
            }

            string targetFolder = GetContentFolder(applicationContent.Id);
            _log.Trace("Removing the application {0} from {1}", applicationContent.Id, targetFolder);

            CloseRelatedProcesses();

            if (Directory.Exists(targetFolder))
            {
                Directory.Delete(targetFolder, true);
            }

            _log.Trace("The application has been removed");
        }

        #endregion

        #region Auxiliary methods

        private string GetContentFolder(string contentId)
        {
            if (string.IsNullOrEmpty(contentId) || contentId.IndexOfAny(new[] { '/', '\\' }) >= 0 || contentId == "..")
            {
                throw new ArgumentException(string.Format("The content ID is not a valid folder name: {0}", contentId), "contentId");
            }

            return Path.Combine(_contentsFolder, contentId);
        }

        private void CloseRelatedProcesses()
        {
            if (_relatedProcessesInfo == null || _relatedProcessesInfo.ProcessNames == null)
            {
                return;
            }

            foreach (string processName in _relatedProcessesInfo.ProcessNames)
            {
                foreach (Process process in Process.GetProcessesByName(processName))
                {
                    using (process)
                    {
                        _log.Info("Closing the related process {0} ({1})", processName, process.Id);
                        // A process without a window, or one that does not close in time, is
                        // killed.
                        if (!process.CloseMainWindow() || !process.WaitForExit(CloseTimeout))
                        {
                            process.Kill();
                            process.WaitForExit();
                        }
                    }
                }
            }
        }

        private static void CopyFolder(string sourceFolder, string targetFolder)
        {
            Directory.CreateDirectory(targetFolder);

            foreach (string file in Directory.GetFiles(sourceFolder))
            {
                File.Copy(file, Path.Combine(targetFolder, Path.GetFileName(file)), true);
            }

            foreach (string folder in Directory.GetDirectories(sourceFolder))
            {
                CopyFolder(folder, Path.Combine(targetFolder, Path.GetFileName(folder)));
            }
        }

        #endregion
    }
}
