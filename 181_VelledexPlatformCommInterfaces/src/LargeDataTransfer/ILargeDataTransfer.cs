/*
 * Declares a Begin/End asynchronous transfer: BeginTransfer returns an IAsyncOperation, and
 * EndTransfer, Pause, Resume and Cancel take that same object to act on that transfer.
 */
namespace Velledex.PlatformComm.Interfaces.LargeDataTransfer
{
    using Velledex.PlatformComm.Interfaces.Requests;

    public interface ILargeDataTransfer
    {
        IAsyncOperation BeginTransfer(
                            RequestSpecifier<TransferTopicData> specifier,
                            AsyncOperationCallback callback,
                            object state);

        LargeDataTransferResult EndTransfer(IAsyncOperation asyncResult);

        void Pause(IAsyncOperation asyncResult);

        void Resume(IAsyncOperation asyncResult);

        void Cancel(IAsyncOperation asyncResult);
    }
}
