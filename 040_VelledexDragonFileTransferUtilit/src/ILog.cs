/*
 * Declares a logging contract with one method per severity, each taking a format string and its
 * arguments.
 */
namespace Velledex.Dragon.FileTransferUtility.Plugin.Api
{
    public interface ILog
    {
        void Debug(string format, params object[] args);
        void Info(string format, params object[] args);
        void Warn(string format, params object[] args);
        void Error(string format, params object[] args);
    }
}
