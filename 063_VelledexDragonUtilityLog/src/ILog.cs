/*
 * Public logging contract with one method per severity, each taking a composite format string and
 * its arguments as string.Format does.
 */
namespace Velledex.Dragon.Utility.Log
{
    public interface ILog
    {
        void Trace(string format, params object[] args);
        void Debug(string format, params object[] args);
        void Info(string format, params object[] args);
        void Warn(string format, params object[] args);
        void Error(string format, params object[] args);
        void Fatal(string format, params object[] args);
    }
}
