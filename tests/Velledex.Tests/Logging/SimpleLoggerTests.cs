using System.Diagnostics;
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
    }
}
