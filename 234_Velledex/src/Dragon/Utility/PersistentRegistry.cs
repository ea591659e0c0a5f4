/*
 * Runs \Windows\Writereg.exe with no arguments and waits for it to exit, but only when that file
 * exists; otherwise does nothing.
 */
namespace Velledex.Dragon.Utility {
   using System.Diagnostics;
   using System.IO;

   public static class PersistentRegistry {
      // Call writereg.exe if exists
      public static void PersistRegistry() {
         const string WriteRegExe = @"\Windows\Writereg.exe";
         if (File.Exists(WriteRegExe))
            using (Process process = Process.Start(WriteRegExe, string.Empty)) {
               process.WaitForExit();
            }
      }
   }
}
