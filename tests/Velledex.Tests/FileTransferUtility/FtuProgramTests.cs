using System;
using System.Diagnostics;
using System.IO;
using Velledex.Dragon.FileTransferUtility.Plugin.Api;
using Xunit;

namespace Velledex.Tests.FileTransferUtility
{
    /// <summary>
    /// File Transfer Utility (233) run as a program, from a copy of its files in a temp folder (it
    /// works in its own folder, where the profiles folder then lies).
    /// </summary>
    public class FtuProgramTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ftu-program-" + Guid.NewGuid().ToString("N"));

        public FtuProgramTests()
        {
            Directory.CreateDirectory(_folder);
            var built = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var file in Directory.GetFiles(built, "*.dll"))
                File.Copy(file, Path.Combine(_folder, Path.GetFileName(file)));
            foreach (var file in new[] { "FileTransferUtility.exe", "FileTransferUtility.exe.config" })
                File.Copy(Path.Combine(built, file), Path.Combine(_folder, file));
        }

        public void Dispose()
        {
            ProfilesFolder.Delete(_folder);
        }

        private int Run(string arguments, out string output)
        {
            var exe = Path.Combine(_folder, "FileTransferUtility.exe");
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
            {
                WorkingDirectory = Path.GetTempPath(),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            // A registry of its own, without PlatformComm settings.
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(_folder, "registry");
            using (var process = Process.Start(start))
            {
                process.StandardInput.Close();
                output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(120000), output);
                return process.ExitCode;
            }
        }

        [Fact]
        public void BadArgumentsPrintTheHelpAndExitWithInvalidArguments()
        {
            string output;
            Assert.Equal(1, Run("Reports -x", out output));
            Assert.Contains("Unknown parameter '-x'", output);
            Assert.Contains("List the datasets that are currently installed", output);
            Assert.Contains("Result -> InvalidCommandLineArguments", output);

            Assert.Equal(1, Run("-?", out output));
            Assert.Contains("-p PlatformId", output);
        }

        [Fact]
        public void DatasetListShowsTheProfilesInTheProfilesFolder()
        {
            ProfilesFolder.Create(_folder);
            ProfilesFolder.Write(_folder, "Reports", new Profile { ProfileUserFriendlyName = "Daily reports" });
            ProfilesFolder.Write(_folder, "Logs", new Profile { ProfileUserFriendlyName = "Logs" });

            string output;
            Assert.Equal(0, Run("-l", out output));
            Assert.Contains("List the datasets that are currently installed:", output);
            Assert.Contains("] Reports", output);
            Assert.Contains("] Logs", output);

            Assert.Equal(0, Run("-l -s", out output));
            Assert.DoesNotContain("Reports", output);
        }

        [Fact]
        public void ConnectedPlatformsAreAskedOfThePlatformCommConnectionService()
        {
            string output;
            Assert.Equal(5, Run("-c", out output));
            Assert.Contains("List the currently connected platforms:", output);
            // The connection service's own error: no PlatformComm host to start here.
            Assert.Contains("40401 Id:TrexFtu", output);
            Assert.Contains("Result -> UnexpectedError", output);
        }
    }
}
