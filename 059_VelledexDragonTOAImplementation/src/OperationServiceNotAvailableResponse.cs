/*
 * Response for an operation whose handling service is absent: status
 * TargetDoesNotSupportOperation, with the service name carried as the message.
 */
namespace Velledex.Dragon.TOA.Implementation
{
    using Velledex.Dragon.TOA.Interface;

    public class OperationServiceNotAvailableResponse : AuthorizeTargetOperationResponse
    {
        public OperationServiceNotAvailableResponse(string serviceName)
        {
            Status = StatusValue.TargetDoesNotSupportOperation;
            Message = serviceName;
        }
        
    }
}
