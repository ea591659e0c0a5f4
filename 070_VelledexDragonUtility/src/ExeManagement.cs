/*
 * Runs an executable, blocks until it exits and returns its exit code. An empty exeFile throws,
 * and null or empty arguments leave Arguments unset.
 */
using System;
using System.Diagnostics;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// The class contains routines for EXE management.
    /// </summary>
    public static class ExeManagement
    {
        public static Int32 Execute(String exeFile, String arguments)
        {
            if (string.IsNullOrEmpty(exeFile))
                throw new ArgumentException("The EXE file cannot be empty", "exeFile");

            var startInfo = !string.IsNullOrEmpty(arguments)
                                ? new ProcessStartInfo { FileName = exeFile, Arguments = arguments }
                                : new ProcessStartInfo { FileName = exeFile };
            // The using disposes the Process only after ExitCode has been read.
            using (var exeProc = Process.Start(startInfo))
            {
                exeProc.WaitForExit();
                return exeProc.ExitCode;
            }
        }
    }
}
