using System;
using System.Diagnostics;
using System.IO;
using Velledex.Dragon.FileTransferUtility.App.Api;
using Velledex.Dragon.FileTransferUtility.Plugin.Api;

namespace Velledex.Tests.FileTransferUtility
{
    /// <summary>
    /// The FTU profiles folder as the code names it ("C:\ProgramData\...\FtuProfiles"), which on
    /// this machine is relative to the working folder. Under MONO_IOMAP, folder calls take the
    /// name as one folder and file calls as nested folders, so both spellings are made, one a link
    /// to the other. Profiles are written by the profiles loader itself (its encryption and key).
    /// </summary>
    internal static class ProfilesFolder
    {
        internal const string Name = "C:\\ProgramData\\Velledex Process Management\\UpgradeStudio\\Storage\\IPS\\FtuProfiles";

        internal static string Create(string workingFolder)
        {
            var nested = Path.Combine(workingFolder, Name.Replace('\\', '/'));
            Directory.CreateDirectory(nested);
            Shell("ln", "-s \"{0}\" \"{1}\"", nested, Path.Combine(workingFolder, Name));
            return nested;
        }

        /// <summary>
        /// Deletes the working folder with its link (the framework's recursive delete stops at it).
        /// </summary>
        internal static void Delete(string workingFolder)
        {
            Shell("rm", "-rf \"{0}\"", workingFolder);
        }

        internal static void Write(string workingFolder, string name, Profile profile)
        {
            var oldDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = workingFolder;
            try
            {
                typeof(Bootstrapper).Assembly.GetType("Velledex.Dragon.FileTransferUtility.App.Api.Plugins.ProfilesLoader")
                    .GetMethod("UpdateProfile").Invoke(null, new object[] { name, profile });
            }
            finally
            {
                Environment.CurrentDirectory = oldDirectory;
            }
        }

        private static void Shell(string command, string format, params object[] args)
        {
            using (var process = Process.Start(new ProcessStartInfo(command, string.Format(format, args)) { UseShellExecute = false }))
                process.WaitForExit();
        }
    }
}
