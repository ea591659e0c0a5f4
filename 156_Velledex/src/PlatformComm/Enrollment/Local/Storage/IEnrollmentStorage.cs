/*
 * Declares how enrollment records are read, either all of them or those matching one key/value
 * filter, and how one record is written.
 */
using Velledex.PlatformComm.Enrollment.Shared;

namespace Velledex.PlatformComm.Enrollment.Local.Storage
{
    public interface IEnrollmentStorage
    {
        EnrollmentRecord[] GetEnrollmentRecords();
        EnrollmentRecord[] GetEnrollmentRecords(string filterKey, string filterValue);
        void SetEnrollmentRecord(EnrollmentRecord record);
    }
}
