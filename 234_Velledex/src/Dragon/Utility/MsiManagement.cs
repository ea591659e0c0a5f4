/*
 * Installs or removes an MSI package by starting msiexec.exe silently, blocking until it exits and
 * returning its exit code. Both methods share the same checks and launch pattern and differ only
 * in the /i or /x switch.
 */
namespace Velledex.Dragon.Utility {
   using System;
   using System.Diagnostics;

   public static class MsiManagement {
      private const string MsiExePath = "msiexec.exe";

      public static int Install(string msiFile) {
         if (string.IsNullOrEmpty(msiFile)) {
            throw new ArgumentException("The MSI file cannot be empty", "msiFile");
         }
         // A double quote would end the quoted path inside the argument string, so names
         // containing one are rejected before launch.
         if (msiFile.IndexOf('"') >= 0) {
            throw new ArgumentException("The MSI file name contains invalid characters", "msiFile");
         }

         // WaitForExit must come before ExitCode, which is only valid once the process has ended.
         using (Process process = Process.Start(MsiExePath, string.Format("/i\"{0}\"/qn", msiFile))) {
            process.WaitForExit();
            return process.ExitCode;
         }
      }

      public static int Uninstall(string msiFile) {
         if (string.IsNullOrEmpty(msiFile)) {
            throw new ArgumentException("The unload MSI file cannot be empty", "msiFile");
         }
         if (msiFile.IndexOf('"') >= 0) {
            throw new ArgumentException("The MSI file name contains invalid characters", "msiFile");
         }

         using (Process process = Process.Start(MsiExePath, string.Format("/x\"{0}\"/qn", msiFile))) {
            process.WaitForExit();
            return process.ExitCode;
         }
      }
   }
}
