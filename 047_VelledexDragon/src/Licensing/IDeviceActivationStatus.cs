/*
 * Read-only view of whether the device counts as registered, implemented by DeviceActivation.
 */
namespace Velledex.Dragon.Licensing
    {
    public interface IDeviceActivationStatus
        {
        bool GetRegistrationFlag();
        }
    }
