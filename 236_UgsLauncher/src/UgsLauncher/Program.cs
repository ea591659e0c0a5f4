/*
 * Stages an installer layout next to the running executable and then launches it. Main walks
 * DirectoryFilePair and copies each listed file found in the base directory into its named
 * subfolder, which turns the flat set of files into the Disk1 tree. It then creates a per-minute
 * log folder under the temp path, ends any running UpdateShell processes, and runs Disk1\res.exe
 * with arguments that point its logs at that folder. Main blocks until that process exits, and any
 * exception propagates out of it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace UgsLauncher
{
    class Program
    {
        /// <summary>
        /// Each pair is a subfolder relative to the base directory and a file name for that
        /// subfolder. A list of pairs is used instead of a dictionary because Disk1\UsbDriver
        /// repeats for many files, and a dictionary could not hold the repeated keys.
        /// </summary>
        public static List<KeyValuePair<string, string>> DirectoryFilePair = new List<KeyValuePair<string, string>>()
        {
            new KeyValuePair<string, string>(@"Disk1", "res.exe"),
            new KeyValuePair<string, string>(@"Disk1\Application", "Dragon Application Assemblies.msi"),
            new KeyValuePair<string, string>(@"Disk1\CMA", "Configuration Management Application.msi"),

            new KeyValuePair<string, string>(@"Disk1\Common", "Dragon Common Assemblies.msi"),
            new KeyValuePair<string, string>(@"Disk1\Framework451", "mu_.net_fx_4_5_1.exe"),
            new KeyValuePair<string, string>(@"Disk1\FTU", "Trex File Transfer Utility.msi"),
            new KeyValuePair<string, string>(@"Disk1\InPlant", "Dragon InPlant Assemblies.msi"),

            new KeyValuePair<string, string>(@"Disk1\MSVC201264", "vcredist_x64.exe"),
            new KeyValuePair<string, string>(@"Disk1\MSVC201286", "vcredist_x86.exe"),
            new KeyValuePair<string, string>(@"Disk1\PlatComm", "Dragon Platform Communications Assemblies.msi"),
            new KeyValuePair<string, string>(@"Disk1\PlatCommHost", "Platform Communications PC.msi"),
            new KeyValuePair<string, string>(@"Disk1\Remote", "Trex Remote Viewer.msi"),
            new KeyValuePair<string, string>(@"Disk1\TDC", "Trex Data Collector.msi"),
            new KeyValuePair<string, string>(@"Disk1\UGSHost", "Upgrade Studio.msi"),
            new KeyValuePair<string, string>(@"Disk1\UsbDriver", "0x0409.ini"),
            new KeyValuePair<string, string>(@"Disk1\UsbDriver", "data1.cab"),
            new KeyValuePair<string, string>(@"Disk1\UsbDriver", "data1.hdr"),
            new KeyValuePair<string, string>(@"Disk1\UsbDriver", "data2.cab"),
            new KeyValuePair<string, string>(@"Disk1\UsbDriver", "ISSetup.dll"),
            new KeyValuePair<string, string>(@"Disk1\UsbDriver", "layout.bin"),
            new KeyValuePair<string, string>(@"Disk1\UsbDriver", "modify.iss"),
            new KeyValuePair<string, string>(@"Disk1\UsbDriver", "remove.iss"),
            new KeyValuePair<string, string>(@"Disk1\UsbDriver", "repair.iss"),
            new KeyValuePair<string, string>(@"Disk1\UsbDriver", "setup.bmp"),
            new KeyValuePair<string, string>(@"Disk1\UsbDriver", "setup.exe"),
            new KeyValuePair<string, string>(@"Disk1\UsbDriver", "setup.ini"),
            new KeyValuePair<string, string>(@"Disk1\UsbDriver", "setup.inx"),
            new KeyValuePair<string, string>(@"Disk1\UsbDriver", "setup.isn"),
            new KeyValuePair<string, string>(@"Disk1\UsbDriver", "setup.iss")

        };

        static void Main(string[] args)
        {
            try
            {
                foreach (var item in DirectoryFilePair)
                {
                    // A file that is absent from the base directory is skipped without error, so
                    // an existing file in the subfolder is left as it is.
                    if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item.Value)))
                    {
                        if (!Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item.Key)))
                        {
                            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item.Key));
                        }

                        // The final argument overwrites any existing copy. For example, the pair
                        // (Disk1\UsbDriver, setup.exe) copies base\setup.exe to
                        // base\Disk1\UsbDriver\setup.exe.
                        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item.Value), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item.Key, item.Value), true);
                    }
                }

                // This path is the destination of the first list entry. If res.exe was neither
                // copied nor already present, Process.Start throws.
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Disk1\res.exe");


                string tempDir = Path.GetTempPath();
                string logFilePrefix = "UGS_";
                // The folder name has minute resolution, so two launches within the same minute
                // share one folder and write their logs to it.
                string finalLogFileDirpath = Path.Combine(tempDir, logFilePrefix + DateTime.Now.ToString("yyyyMMddHHmm"));

                if (!Directory.Exists(finalLogFileDirpath))
                {
                    Directory.CreateDirectory(finalLogFileDirpath);
                }
                
              
                // The same folder is passed as /log and as INSLOGLOCATION, and UGS_MainSetup.log
                // inside that folder is passed as the debug log.
                string paramList =  "/log\"" + finalLogFileDirpath + "\" /debuglog\"" + finalLogFileDirpath + "\\UGS_MainSetup.log\" INSLOGLOCATION=\"" + finalLogFileDirpath + "\"";

                // Ends every running process named UpdateShell before the setup is started.
                foreach (Process proc in Process.GetProcessesByName("UpdateShell"))
                {
                    proc.Kill();
                }

                // WaitForExit keeps the launcher running until the launched setup finishes.
                using (Process process = Process.Start(path, paramList))
                    process.WaitForExit();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
