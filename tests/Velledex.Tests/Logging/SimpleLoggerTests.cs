using System.Diagnostics;
using System.IO;
using System.Linq;
using Velledex.Dragon.CcsStyle.Common.Logging;
using Xunit;

namespace Velledex.Tests.Logging
{
    public class SimpleLoggerTests
    {
        private static LogEntry Entry(TraceEventType severity, params string[] categories)
        {
            return new LogEntry("m", categories, severity);
        }

        [Fact]
        public void SeverityTableAndRulesDecideWhatIsLogged()
        {
            var logger = new SimpleLogger(true, false, false, new Formatter());

            Assert.True(logger.ShouldLog(Entry(TraceEventType.Error)));
            Assert.False(logger.ShouldLog(Entry(TraceEventType.Information)));

            // A rule lets an entry through although its severity is switched off.
            logger.AllowLogging(new AndRule(new CategoryRule("IO"), new SeverityRule(TraceEventType.Verbose)));
            Assert.True(logger.ShouldLog(Entry(TraceEventType.Verbose, "IO")));
            Assert.False(logger.ShouldLog(Entry(TraceEventType.Verbose, "Io")));

            logger.AllowLogging(false, TraceEventType.Error);
            Assert.False(logger.ShouldLog(Entry(TraceEventType.Error)));

            // The global switch overrides both.
            logger.AllowLogging(false);
            Assert.False(logger.ShouldLog(Entry(TraceEventType.Verbose, "IO")));
        }

        [Fact]
        public void AFileLoggerWritesBesideTheAssemblyThatMadeIt()
        {
            var logger = new SimpleLogger(true, true, false, new Formatter());
            logger.Log(new LogEntry("written to file", TraceEventType.Error));

            var dir = Path.GetDirectoryName(typeof(SimpleLoggerTests).Assembly.Location);
            var log = new DirectoryInfo(dir).GetFiles("trace*.log").OrderBy(f => f.LastWriteTimeUtc).Last();
            using (var reader = new StreamReader(new FileStream(log.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains("written to file", reader.ReadToEnd());
            }
        }
    }
}
