/*
 * Approves every non-null user-device operation with Success and the message authorized, without
 * inspecting the operation further or using userContext.
 */
namespace Velledex.Dragon.TOA.Implementation
{
    using System;
    using Velledex.Dragon.TOA.Interface;

    public class UserDeviceAuthority : ITargetOperationAuthority
    {
        public AuthorizeTargetOperationResponse AuthorizeTargetOperation(TargetOperation userDeviceTargetOperation, object userContext)
        {
            // A null operation is the only case that is rejected.
            if (userDeviceTargetOperation == null)
            {
                throw new ArgumentNullException("userDeviceTargetOperation");
            }

            return new AuthorizeTargetOperationResponse()
            {
                Status = StatusValue.Success,
                Message = "authorized"
            };
        }
    }
}
