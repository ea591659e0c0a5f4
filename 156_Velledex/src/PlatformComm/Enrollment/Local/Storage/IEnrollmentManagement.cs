/*
 * Declares how a platform's enrollment is managed: adding, removing, locking and unlocking, each
 * by its PlatformId.
 */
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.PlatformComm.Enrollment.Local.Storage
{
    public interface IEnrollmentManagement
    {
        void AddPlatform(PlatformId platformId);
        void RemovePlatform(PlatformId platformId);
        void LockPlatform(PlatformId platformId);
        void UnlockPlatform(PlatformId platformId);
    }
}
