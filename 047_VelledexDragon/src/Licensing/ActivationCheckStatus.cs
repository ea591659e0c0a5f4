/*
 * Outcomes of an activation check. Each failure value mirrors a LicenseCheckStatus, and
 * GeneralError also catches anything unmapped.
 */
namespace Velledex.Dragon.Licensing
    {
    public enum ActivationCheckStatus
		{
        ValidActivation = 0,
        InvalidPlatformId = 1,
        ActivationNotFound = 2,
        ActivationIsExpired = 3,
        InvalidActivationStartDate = 4,
        GeneralError = 99
        }
    }
