/*
 * Severities in ascending order, because Log filters by comparing their underlying values.
 */
namespace Velledex.Dragon.Utility.Log
{
    enum Level
    {
        Trace, Debug, Info, Warn, Error, Fatal
    }
}
