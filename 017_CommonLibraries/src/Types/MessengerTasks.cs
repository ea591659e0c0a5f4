/*
 * Task name strings for messenger messages, covering registration data, install, and data transfer
 * request, progress, completion and cancellation.
 */
namespace CommonLibraries.Types
{
    public class MessengerTasks
    {
        public const string GetRegistrationDataTask = "GetRegistrationData";

        public const string ToggleRegistrationFlagTask = "ToggleRegistrationFlag";

        public const string DoInstallTask = "DoInstall";

        /// <summary>
        /// Constant names differ from their values, e.g. TransferRequestTask is
        /// "InitiateDataTransfer", so the value is what gets matched.
        /// </summary>
        public const string TransferRequestTask = "InitiateDataTransfer";

        public const string TransferCompleteTask = "DataTransferFinished";

        public const string CancelRequestTask = "CancelDataTransfer";

        public const string ProgressTask = "DataTransferProgress";
    }
}
