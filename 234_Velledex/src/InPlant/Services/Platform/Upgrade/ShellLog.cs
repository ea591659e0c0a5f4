/*
 * Appends formatted log lines to a single file, each prefixed with the local time and the level.
 * Every level method funnels into Write, which serialises writes per instance with a lock and
 * reopens the file for each line.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade {
   using Velledex.Dragon.Utility.Log;
   using System;
   using System.IO;
   using System.Text;

   public class ShellLog : ILog {
      private readonly object _lockObject;
      private readonly string _fileName;

      internal ShellLog(string fileName) {
         _fileName = fileName;
         _lockObject = new object();
      }

      public void Trace(string format, params object[] args) {
         Write(Level.Trace, format, args);
      }

      public void Debug(string format, params object[] args) {
         Write(Level.Debug, format, args);
      }

      public void Info(string format, params object[] args) {
         Write(Level.Info, format, args);
      }

      public void Warn(string format, params object[] args) {
         Write(Level.Warn, format, args);
      }

      public void Error(string format, params object[] args) {
         Write(Level.Error, format, args);
      }

      public void Fatal(string format, params object[] args) {
         Write(Level.Fatal, format, args);
      }

      private void Write(Level level, string format, params object[] args) {
         if (format == null) {
            return;
         }

         // Nulls are replaced in the caller's own array before formatting, so the line shows
         // <NULL> for them.
         if (args != null) {
            for (int i = 0; i < args.Length; i++) {
               if (args[i] == null) {
                  args[i] = "<NULL>";
               }
            }
         }

         lock (_lockObject) {
            // Any failure in here, including a bad format string or an I/O error, is swallowed,
            // and a null format returns early. As a result, Write passes no exception to the
            // caller.
            try {
               string line = DateTime.Now + " " + level + " " + string.Format(format, args) + Environment.NewLine;
               // OpenWrite creates the file or opens it without truncating, and moving to the end
               // makes each write append.
               using (FileStream fileStream = File.OpenWrite(_fileName)) {
                  fileStream.Position = fileStream.Length;
                  byte[] bytes = Encoding.UTF8.GetBytes(line);
                  fileStream.Write(bytes, 0, bytes.Length);
               }
            }
            catch {
            }
         }
      }
   }
}
