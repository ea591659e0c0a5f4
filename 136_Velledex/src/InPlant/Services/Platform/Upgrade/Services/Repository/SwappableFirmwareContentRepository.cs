/*
 * Installs swappable firmware content by running a separate updater executable on a source folder
 * and waiting for it to finish. Install checks its inputs, starts the updater with the folder and
 * the content's SwappableId, and turns a non-zero exit code into an exception. Each failure is
 * logged before it is thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Velledex.Dragon.Utility.Log;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    public class SwappableFirmwareContentRepository : ISwappableFirmwareContentRepository
    {
        private readonly ILog _log = LogManager.Logger;
        private const string SwappableUpdaterProcessName = @"Velledex.InPlant.Services.Platform.Upgrade.Swappables.SwappableUpdater.exe";

        public void Install(SwappableFirmwareContent content, string sourcePath)
        {
            // The folder is checked before the updater file, so no process is started if either
            // one is missing.
            if (!Directory.Exists(sourcePath))
            {
                string message = String.Format(@"Swappable update. Folder {0} is not found", sourcePath);
                _log.Error(message);
                throw new DirectoryNotFoundException(message);
            }
            // The updater is expected in the same directory as this assembly, as returned by
            // GetCurrentDirectory.
            string updaterPath = Path.Combine(GetCurrentDirectory(),SwappableUpdaterProcessName);
            if (!File.Exists(updaterPath))
            {
                string message = String.Format(@"Swappable update. Update process file {0} is not found", SwappableUpdaterProcessName);
                _log.Error(message);
                throw new FileNotFoundException(message);
            }
            // The trailing backslashes of sourcePath are appended once more before the closing
            // quote. For example, C:\fw\ becomes C:\fw\\, so Windows argument parsing reads the
            // quote as a delimiter and not as an escaped character.
            Process swappableUpdaterProcess = new Process();
            // Arguments are joined with a single space; the source path is quoted so it reaches the
            // updater as one argument even when it contains spaces.
            swappableUpdaterProcess.StartInfo.Arguments = String.Format("\"{0}\" {1}", sourcePath + new string('\\', sourcePath.Length - sourcePath.TrimEnd('\\').Length), content.SwappableId);
            swappableUpdaterProcess.StartInfo.FileName = updaterPath;
            swappableUpdaterProcess.Start();
            // This blocks the caller with no timeout, and ExitCode can be read only after the
            // process has exited.
            swappableUpdaterProcess.WaitForExit();
            if(swappableUpdaterProcess.ExitCode != 0)
            {
                string message = String.Format("Swappable update. Update process has exited with {0} error code", swappableUpdaterProcess.ExitCode);
                _log.Error(message);
                throw new ExternalException(message);
            }
            // Success is logged only after a zero exit code.
            _log.Info(String.Format("Swappable update. Update process for {0} is succeeded", content.SwappableId));
        }

        /// <summary>
        /// Directory part of the executing assembly's CodeBase.
        /// </summary>
        public static string GetCurrentDirectory()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
        }
    }
}
