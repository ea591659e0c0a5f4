/*
 * Plain data holder for the values that make up one license; every property is freely settable and
 * nothing here checks or relates them.
 */
using System;

namespace Dordanor.License.Entities
{
    public class LicenseParts
    {
        public string SerialNumber { get; set; }
        public DateTime StartDate { get; set; }
        public long DurationDays { get; set; }
        public string AppId { get; set; }
        public string LicenseKey { get; set; }
        public long InstanceId { get; set; }
        public string Version { get; set; }
    }
}
