/*
 * A single GUID-formatted string constant, ServiceId, is shared with callers.
 */
namespace Velledex.Dragon.TOA.Interface
{
    // Version 1.0.0
    public class Constants
    {
        public const string ServiceId = "505AA385-E871-45A6-8206-0E41A050427E";
    }
}
