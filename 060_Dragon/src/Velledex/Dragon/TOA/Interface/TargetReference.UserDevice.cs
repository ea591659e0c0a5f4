/*
 * Ties an operation type to a target that must be a user-device reference.
 */
namespace Velledex.Dragon.TOA.Interface
{
    public class UserDeviceTargetOperation:TargetOperation
    {
        /// <summary>
        /// Forwards both arguments unchanged to the base constructor.
        /// </summary>
        public UserDeviceTargetOperation(UserDeviceTargetReference targetReference, OperationType operationType ) :
            base(targetReference, operationType) {}
    }
}
