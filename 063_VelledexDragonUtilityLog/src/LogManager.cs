/*
 * Builds the process-wide logger on first access and returns the same instance afterwards; the
 * lock makes concurrent first calls create it only once. The log file name is taken from the
 * running executable's path and given a .log extension. The logger writes through a single
 * EventLogServiceForwarder.
 */
using System;
using System.Collections.Generic;

namespace Velledex.Dragon.Utility.Log
{
    public static class LogManager
    {
        static readonly object SyncObject = new object();
        static ILog _logger;

        public static ILog Logger
        {
            get
            {
                lock (SyncObject)
                {
                    if (_logger == null)
                    {
                        // The capacity of 1024 is also the buffer size handed to the native
                        // GetModuleFileName call.
                        System.Text.StringBuilder moduleName = new System.Text.StringBuilder(1024);

                        if (Environment.OSVersion.Platform == System.PlatformID.WinCE)
                        {
                            // A zero module handle asks for the path of the process's own
                            // executable.
                            GetModuleFileNameWinCE(IntPtr.Zero, moduleName, moduleName.Capacity);
                        }
                        else
                        {
                            // Off Windows there is no kernel32; the running program's path is
                            // its first command-line argument.
                            if (Environment.OSVersion.Platform == System.PlatformID.Unix)
                                moduleName.Append(System.IO.Path.GetFullPath(Environment.GetCommandLineArgs()[0]));
                            else
                                GetModuleFileNameWin32(IntPtr.Zero, moduleName, moduleName.Capacity);
                            var moduleNameString = moduleName.ToString();

                            // Outside Windows CE, a path with the hoster executable inside a bin
                            // folder is redirected to a fixed log file in a sibling Log folder.
                            // For example, C:\App\bin\ plus the hoster name becomes C:\App\Log\
                            // plus the hoster log name. Both bin and Bin are checked because
                            // Contains is case-sensitive.
                            var logFolderName = @"Log\";
                            var autoSyncHosterLogName = "AmsAutoSync_Hoster.log";
                            var autoSyncHosterBinName = "AmsServicesHoster.exe";

                            if (moduleNameString.Contains(@"bin\" + autoSyncHosterBinName))
                                moduleName = moduleName.Replace(@"bin\" + autoSyncHosterBinName, logFolderName + autoSyncHosterLogName);
                            else if (moduleNameString.Contains(@"Bin\" + autoSyncHosterBinName))
                                moduleName = moduleName.Replace(@"Bin\" + autoSyncHosterBinName, logFolderName + autoSyncHosterLogName);
                        }

                        // Example: C:\App\Tool.exe becomes C:\App\Tool.log. The redirected name
                        // already ends in .log and stays unchanged.
                        string logFileName = System.IO.Path.ChangeExtension(moduleName.ToString(), "log");

                        var fileWriter = new EventLogServiceForwarder(logFileName);

                        var storageWriters = new List<ILogStorageWriter>();
                        storageWriters.Add(fileWriter);

                        _logger = new Log(storageWriters);
                    }
                }

                return _logger;
            }
        }

        /// <summary>
        /// Desktop Windows export; the Windows CE variant below has the same signature in coredll.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "GetModuleFileName", SetLastError = true)]
        private static extern int GetModuleFileNameWin32(IntPtr hModule, System.Text.StringBuilder lpFilename, int nSize);

        [System.Runtime.InteropServices.DllImport("coredll", EntryPoint = "GetModuleFileName", SetLastError = true)]
        private static extern int GetModuleFileNameWinCE(IntPtr hModule, System.Text.StringBuilder lpFilename, int nSize);
    }
}
