/*
 * An authority receives a TargetOperation plus an opaque user context, and answers with a response
 * that pairs a StatusValue with a Message.
 */
namespace Velledex.Dragon.TOA.Interface
{
    // Version 1.0.0
    public enum OperationType
    {
        Execute = 1,
        Command = 2,
        Query = 3,
        Read = 4,
        Write = 5,
        ReadWrite = 6,
        /// <summary>
        /// OperationType has no member equal to 0, so an unset OperationType value does not match
        /// any named operation.
        /// </summary>
        NoOp = 255
    }

    public interface ITargetOperationAuthority
    {
        AuthorizeTargetOperationResponse AuthorizeTargetOperation(TargetOperation targetOperation, object userContext);
    }

    // Version 1.0.0
    public enum StatusValue
    {
        Success = 0,
        /// <summary>
        /// The later members take implicit values that count up from Success = 0, so Failed is 1
        /// and PlatformNotActivatedAndNonCore is 8. Inserting a member in the middle renumbers
        /// every member after it.
        /// </summary>
        Failed,
        PlatformNotActivated,
        LicenseExpired,
        UserNotAuthorized,
        DependencyCheckFailed,
        TargetNotFound,
        TargetDoesNotSupportOperation,
        PlatformNotActivatedAndNonCore
    }

    // Version 1.0.0
    public class AuthorizeTargetOperationResponse
    {
        public StatusValue Status;
        public string Message;
    }
}
