/*
 * Pairs an activation status with the License it came from.
 * DeviceActivationChecking.ActivationCheck builds it from a license check result.
 */
using System;
using Velledex.Dragon.Licensing.Interface;

namespace Velledex.Dragon.Licensing
    {
    public class ActivationCheckResult
        {
        #region Public Properties
        public ActivationCheckStatus ActivationCheckStatus
            {
            get;
            set;
            }

        public License License
            {
            get;
            set;
            }

        #endregion Public Properties
        public ActivationCheckResult(ActivationCheckStatus activationCheckStatus, License license)
            {
            // A License is required even when the status is a failure. A checker that returns no
            // License for a failed check makes construction throw.
            if (license == null)
                throw new ArgumentNullException("license");

            ActivationCheckStatus = activationCheckStatus;
            License = license;
            }
        }
    }
