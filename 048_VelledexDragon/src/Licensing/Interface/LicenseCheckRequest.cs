/*
 * Carries the platform and application ids for a license check and rejects a null id when the
 * request is constructed.
 */
using System;

namespace Velledex.Dragon.Licensing.Interface
{
    public class LicenseCheckRequest
    {
        public LicenseCheckRequest(
                string platformId,
                string applicationId
            )
        {
            // Only null is checked here, so empty ids are accepted, and the public setters do not
            // repeat this check.
            if (null == platformId
                || null == applicationId)
            {
                throw new ArgumentNullException();
            }

            PlatformId = platformId;
            ApplicationId = applicationId;
        }

        public string PlatformId { get; set; }

        public string ApplicationId { get; set; }
    }
}
