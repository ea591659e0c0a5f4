/*
 * Answers activation checks by treating activation as the license feature "ACTIVATION". The
 * request's platform id is wrapped in a LicenseCheckRequest and checked through the injected
 * ILicenseChecking2. The resulting LicenseCheckStatus is then translated into an
 * ActivationCheckStatus, while the License object is handed through unchanged.
 */
using System;
using Velledex.Dragon.Licensing.Interface;
using Velledex.Dragon.Utility.Log;

namespace Velledex.Dragon.Licensing
    {
    public class DeviceActivationChecking : IDeviceActivationChecking
        {
        #region Private Readonly Fields

        private readonly ILog _log;
        private readonly ILicenseChecking2 _licenseChecking2;

        #endregion Private Readonly Fields

        #region Constructor

        public DeviceActivationChecking(ILog log, ILicenseChecking2 licenseChecking2)
            {
            if (log == null)
                throw new ArgumentNullException("log");

            if (licenseChecking2 == null)
                throw new ArgumentNullException("licenseChecking2");

            _log = log;
            _licenseChecking2 = licenseChecking2;
            }

        #endregion Constructor

        public ActivationCheckResult ActivationCheck(ActivationCheckRequest activationCheckRequest)
            {
            if (activationCheckRequest == null)
                throw new ArgumentNullException("activationCheckRequest");

            // The feature name is the same string DeviceActivation.GetRegistrationFlag passes to
            // ILicenseChecking.Check.
            LicenseCheckRequest licenseCheckRequest = new LicenseCheckRequest(activationCheckRequest.PlatformId, "ACTIVATION");
			LicenseCheckResult licenseCheckResult = _licenseChecking2.LicenseCheck(licenseCheckRequest);

            // ActivationCheckResult throws ArgumentNullException if the license check returns a
            // null License. So a failed check still needs a License object to produce a result
            // here.
            ActivationCheckResult activationCheckResult = new ActivationCheckResult(ConvertLicenceCheckStatus(licenseCheckResult.LicenseCheckStatus), licenseCheckResult.License);
            return activationCheckResult;
            }

        /// <summary>
        /// Maps each license status onto its activation counterpart. For example, LicenseIsExpired
        /// becomes ActivationIsExpired and InvalidLicenseStartDate becomes
        /// InvalidActivationStartDate.
        /// </summary>
        private ActivationCheckStatus ConvertLicenceCheckStatus(LicenseCheckStatus licenseCheckStatus)
            {
            // This starting value is overwritten in every branch, including default.
            ActivationCheckStatus result = ActivationCheckStatus.ValidActivation;

            switch (licenseCheckStatus)
                {
                case LicenseCheckStatus.ValidLicense:
                    {
                    result = ActivationCheckStatus.ValidActivation;
                    break;
                    }
                case LicenseCheckStatus.GeneralError:
                    {
                    result = ActivationCheckStatus.GeneralError;
                    break;
                    }
                case LicenseCheckStatus.InvalidLicenseStartDate:
                    {
                    result = ActivationCheckStatus.InvalidActivationStartDate;
                    break;
                    }
                case LicenseCheckStatus.InvalidPlatformId:
                    {
                    result = ActivationCheckStatus.InvalidPlatformId;
                    break;
                    }
                case LicenseCheckStatus.LicenseIsExpired:
                    {
                    result = ActivationCheckStatus.ActivationIsExpired;
                    break;
                    }
                case LicenseCheckStatus.LicenseNotFound:
                    {
                    result = ActivationCheckStatus.ActivationNotFound;
                    break;
                    }
                // Any unlisted value, such as a later enum member or an undefined integer cast to
                // LicenseCheckStatus, is reported as GeneralError rather than ValidActivation.
                default:
                    {
                    result = ActivationCheckStatus.GeneralError;
                    break;
                    }
                }

            return result;
            }
        }
    }
