/*
 * Extends the read-only registration status with the ability to set the flag.
 */
namespace Velledex.Dragon.Licensing
    {
    public interface IDeviceActivation : IDeviceActivationStatus
        {
        void SetRegistrationFlag(bool value);
        }
	}
