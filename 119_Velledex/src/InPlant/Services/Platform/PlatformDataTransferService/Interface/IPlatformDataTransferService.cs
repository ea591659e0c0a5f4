namespace Velledex.InPlant.Services.Platform.PlatformDataTransferService.Interface
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// IPlatformDataTransferService
    /// </summary>
    public interface IPlatformDataTransferService
    {
        /// <summary>
        /// Transfer Data
        /// </summary>
        /// <param name="serviceSpecifier">Data transfer specifier and options to transfer the data</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="progress">Data transfer progress</param>
        /// <returns>data transfer status and noatification business logic</returns>
        Task<DataTransferServiceResult> TransferAsync(DataTransferServiceSpecifier serviceSpecifier, CancellationToken cancellationToken,
            IProgress<TransferProgressResult> progress);

        /// <summary>
        /// Pause current data transfer operation.
        /// </summary>
        /// <param name="task">A task</param>
        /// <returns>The data transfer result</returns>
        Task<DataTransferServiceResult> PauseTransferAsync(Task<DataTransferServiceResult> task);

        /// <summary>
        /// Resume current data transfer operation.
        /// </summary>
        /// <param name="task">A task</param>
        /// <returns>The data transfer result</returns>
        Task<DataTransferServiceResult> ResumeTransferAsync(Task<DataTransferServiceResult> task);
    }
}
