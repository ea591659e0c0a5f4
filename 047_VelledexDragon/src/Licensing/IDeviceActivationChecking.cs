/*
 * Contract for turning an activation request into an ActivationCheckResult, implemented by
 * DeviceActivationChecking.
 */
namespace Velledex.Dragon.Licensing
    {
    public interface IDeviceActivationChecking
        {
        ActivationCheckResult ActivationCheck(ActivationCheckRequest activationCheckRequest);
        }
    }
