using System;
using System.IO;
using System.Threading;
using Velledex.Dragon.Utility.Log;
using Xunit;

namespace Velledex.Tests.Utility
{
    public class LogTests
    {
        // LogManager names the log after the running program: its path with the extension "log".
        private static readonly string LogFile =
            Path.ChangeExtension(Path.GetFullPath(Environment.GetCommandLineArgs()[0]), "log");

        private static string WaitForLine(string marker, int attempts = 100)
        {
            for (var i = 0; i < attempts; i++)
            {
                if (File.Exists(LogFile))
                {
                    using (var stream = new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var reader = new StreamReader(stream))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (line.Contains(marker))
                                return line;
                        }
                    }
                }

                Thread.Sleep(100);
            }

            return null;
        }

        [Fact]
        public void LoggerWritesEntriesAtOrAboveItsLevelToTheProgramsLogFile()
        {
            var id = Guid.NewGuid().ToString("N");
            var log = LogManager.Logger;

            log.Info("info {0}", id);
            log.Error("error {0}", id);

            var info = WaitForLine("info " + id);
            Assert.NotNull(info);
            Assert.Contains("\tInfo\t", info);
            Assert.NotNull(WaitForLine("error " + id));
        }

        [Fact]
        public void NullArgumentsArePrintedAndBadFormatsAreDropped()
        {
            var id = Guid.NewGuid().ToString("N");

            LogManager.Logger.Warn("bad {0} {1}", id);
            LogManager.Logger.Warn("null {0} {1}", id, null);

            Assert.Contains("null " + id + " <NULL>", WaitForLine("null " + id));
            Assert.Null(WaitForLine("bad " + id, 1));
        }
    }
}
