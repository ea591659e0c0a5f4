/*
 * Carries the platform identifier that DeviceActivationChecking.ActivationCheck passes on to a
 * license check. The constructor rejects a null identifier, but an empty string is accepted.
 */
using System;

namespace Velledex.Dragon.Licensing
    {
    public class ActivationCheckRequest
        {
        #region Public Properties

        public string PlatformId
            {
            get;
            set;
            }

        #endregion Public Properties

        public ActivationCheckRequest(string platformId)
            {
            if (platformId == null)
                throw new ArgumentNullException("platformId");

            PlatformId = platformId;
            }
        }
    }
