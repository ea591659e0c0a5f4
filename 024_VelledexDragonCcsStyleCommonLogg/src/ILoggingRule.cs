/*
 * A predicate that decides whether one log entry may be written.
 */
namespace Velledex.Dragon.CcsStyle.Common.Logging
{
    
    public interface ILoggingRule
    {
        bool ShouldAllow(LogEntry entry);
    }
}
