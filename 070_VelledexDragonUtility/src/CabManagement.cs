using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// The class contains routines for CAB package management.
    /// </summary>
    public static class CabManagement
    {
        const String WceloadPath = "\\Windows\\Wceload.exe";
        const String UnloadPath = "\\Windows\\Unload.exe";
        
        /// <summary>
        /// The method install the specified CAB file.
        /// </summary>
        /// <param name="cabFile">The CAB file.</param>
        public static void Install(String cabFile)
        {
            if (string.IsNullOrEmpty(cabFile))
                throw new ArgumentException("The CAB file cannot be empty", "cabFile");

            // Blocks until wceload finishes. It runs without UI (/noui) and with the default
            // destination (/noaskdest).
            using (var wceLoadProc = Process.Start(WceloadPath, string.Format("/noaskdest /noui {0}", cabFile)))
            {
                wceLoadProc.WaitForExit();
                // The exit code is treated as an HRESULT. ThrowExceptionForHR throws only for
                // failure codes, so positive non-zero exit codes return normally.
                if (wceLoadProc.ExitCode != 0)
                    Marshal.ThrowExceptionForHR(wceLoadProc.ExitCode);
            }
        }

        /// <summary>
        /// The method uninstall the CAB file by its unload file.
        /// </summary>
        /// <param name="unloadFile">The unload file.</param>
        public static void Uninstall(string unloadFile)
        {
            if (string.IsNullOrEmpty(unloadFile))
                throw new ArgumentException("The unload file cannot be empty", "unloadFile");

            // Same pattern as Install: wait for exit, then map the exit code through
            // ThrowExceptionForHR.
            using (var unloadProc = Process.Start(UnloadPath, unloadFile))
            {
                unloadProc.WaitForExit();
                if (unloadProc.ExitCode != 0)
                    Marshal.ThrowExceptionForHR(unloadProc.ExitCode);
            }
        }
    }
}
