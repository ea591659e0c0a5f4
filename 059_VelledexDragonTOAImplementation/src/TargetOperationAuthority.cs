/*
 * Routes each operation to one of two authorities by its runtime type: an operation whose exact
 * type is UserDeviceTargetOperation goes to the user-device authority, and everything else goes to
 * the platform runtime authority. When no user-device authority was supplied, such operations get
 * a not-available response instead.
 */
namespace Velledex.Dragon.TOA.Implementation
{
    using System;
    using Velledex.Dragon.TOA.Interface;

    public class TargetOperationAuthority : ITargetOperationAuthority
    {
        private readonly PlatformRuntimeAuthority _platformRuntimeOperationAuthorityService;
        private readonly UserDeviceAuthority _userDeviceAuthorityService;

        /// <summary>
        /// Neither authority is null-checked here; a null user-device authority is handled at
        /// dispatch time instead.
        /// </summary>
        public TargetOperationAuthority(PlatformRuntimeAuthority platformRuntimeOperationAuthorityService, UserDeviceAuthority userDeviceAuthorityService)
        {
            _platformRuntimeOperationAuthorityService = platformRuntimeOperationAuthorityService;
            _userDeviceAuthorityService = userDeviceAuthorityService;

        }

        public AuthorizeTargetOperationResponse AuthorizeTargetOperation(TargetOperation targetOperation, object userContext)
        {
            if (targetOperation == null)
            {
                throw new ArgumentNullException("targetOperation");
            }

            // Exact type equality, so a type derived from UserDeviceTargetOperation is routed to
            // the platform authority.
            if (targetOperation.GetType() == typeof(UserDeviceTargetOperation))
            {
                if (_userDeviceAuthorityService == null)
                {
                    return new OperationServiceNotAvailableResponse("UserDeviceAuthorityService");
                }   
                else
                {
                    return _userDeviceAuthorityService.AuthorizeTargetOperation(targetOperation, userContext);
                }
            }

            return _platformRuntimeOperationAuthorityService.AuthorizeTargetOperation(targetOperation, userContext);
        }
    }
}
