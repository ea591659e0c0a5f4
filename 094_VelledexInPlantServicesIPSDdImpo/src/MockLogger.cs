/*
 * An ILogger implementation with only an empty constructor.
 */
using Velledex.Dragon.DevicePackageSupport.Common;

namespace Velledex.InPlant.Services.IPS.DdImportService
{
    public class MockLogger : ILogger
    {
        public MockLogger() { }
    }
}
