/*
 * Orders log detail levels from 0, no logging, up to 5, developer detail.
 */
namespace Velledex.ChipsetServices.CdbUpdate.Interfaces
{
    public enum EVerbosity: uint
    {
        NO_LOG = 0,
        ERROR_LOG = 1,
        MAJOR_STEP_LOG = 2,
        MINOR_STEP_LOG = 3,
        MESSAGE_DATA_LOG = 4,
        DEVLOPER_LOG = 5
    };
}
