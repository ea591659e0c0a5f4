/*
 * Satisfies ILogger by printing each entry's message to the console, dropping LogFormat calls, and
 * reporting every entry as loggable.
 */
using Velledex.InPlant.Common.Logging.Interfaces;

namespace Velledex.InPlant.Services.IPS.ConnectionService.PlatComm
{
	public class MockLogger : ILogger
	{
		public void Log(LogEntry entry)
		{
			System.Console.WriteLine(entry.Message);
		}

		public void LogFormat(LogEntry entry, string format, params object[] args)
		{
			
		}

		public bool ShouldLog(LogEntry entry)
		{
			return true;
		}
	}
}
