using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Velledex.Tests.UgsLauncher
{
    /// <summary>
    /// UgsLauncher (236) run as a program from a folder of its own: the setup files beside it go
    /// into the Disk1 layout and the res.exe stand-in, started from Disk1, records the log
    /// arguments.
    /// </summary>
    public class UgsLauncherTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ugs-tests-" + Guid.NewGuid().ToString("N"));

        public UgsLauncherTests()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "tmp"));
            var built = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var file in new[] { "UgsLauncher.exe", "res.exe" })
                File.Copy(Path.Combine(built, file), Path.Combine(_folder, file));
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void SetupFilesAreCopiedIntoDisk1AndResExeGetsTheLogArguments()
        {
            foreach (var file in new[] { "Upgrade Studio.msi", "data1.cab", "setup.exe", "Trex File Transfer Utility.msi", "unknown.msi" })
                File.WriteAllText(Path.Combine(_folder, file), file);

            // The launcher ends every UpdateShell process; wait for any other run's to finish.
            for (var i = 0; i < 60 && Process.GetProcessesByName("UpdateShell").Any(); i++)
                Thread.Sleep(1000);

            var start = new ProcessStartInfo("mono", "UgsLauncher.exe")
            {
                WorkingDirectory = _folder,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["TMPDIR"] = Path.Combine(_folder, "tmp");
            using (var process = Process.Start(start))
            {
                process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                Assert.Equal(0, process.ExitCode);
            }

            var disk1 = Path.Combine(_folder, "Disk1");
            Assert.Equal("Upgrade Studio.msi", File.ReadAllText(Path.Combine(disk1, "UGSHost", "Upgrade Studio.msi")));
            Assert.True(File.Exists(Path.Combine(disk1, "UsbDriver", "data1.cab")));
            Assert.True(File.Exists(Path.Combine(disk1, "UsbDriver", "setup.exe")));
            Assert.True(File.Exists(Path.Combine(disk1, "FTU", "Trex File Transfer Utility.msi")));
            Assert.True(File.Exists(Path.Combine(disk1, "res.exe")));
            Assert.False(Directory.EnumerateFiles(disk1, "unknown.msi", SearchOption.AllDirectories).Any());
            Assert.False(Directory.Exists(Path.Combine(disk1, "CMA")));

            var logFolder = Directory.GetDirectories(Path.Combine(_folder, "tmp"), "UGS_*").Single();
            var arguments = File.ReadAllLines(Path.Combine(disk1, "res.args.txt"));
            Assert.Equal(new[]
            {
                "/log" + logFolder,
                "/debuglog" + logFolder + "\\UGS_MainSetup.log",
                "INSLOGLOCATION=" + logFolder
            }, arguments);
        }
    }
}
