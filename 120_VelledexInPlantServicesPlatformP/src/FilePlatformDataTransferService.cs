/*
 * Copies the file named by the specifier's content identifier into the folder configured as
 * "PlatformIncomingRepository", overwriting any same-named file there. All work runs synchronously
 * on the calling thread, including ten progress reports half a second apart, so the returned task
 * is already finished when the caller receives it. Failures, including a null content identifier,
 * come back as a faulted task rather than being thrown. Pause and resume throw directly.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Services.Platform.PlatformDataTransferService.Interface;

namespace Velledex.InPlant.Services.Platform.PlatformDataTransferService.Mock
{
    /// <summary>
    /// Implements the IPlatformDataTransferService and looks for artifacts on File
    /// and copies them in PlatformIncomingRepository
    /// </summary>
    public class FilePlatformDataTransferService : IPlatformDataTransferService
    {
        /// <summary>
        /// Message for the ArgumentException placed on the task when no content identifier is
        /// given.
        /// </summary>
        const string InvalidSourceLocation = "Source Location is Invalid";

        public Task<DataTransferServiceResult> TransferAsync
            (DataTransferServiceSpecifier serviceSpecifier, CancellationToken cancellationToken, IProgress<TransferProgressResult> progress)
        {
            // Each exit path sets the task's outcome by hand before returning it.
            var retTask = new TaskCompletionSource<DataTransferServiceResult>();

            // Since we are not Async..... OK for mock

            try
            {
                if (serviceSpecifier.ContentIdentifier == null)
                {
                    var ex = new ArgumentException(FilePlatformDataTransferService.InvalidSourceLocation);
                    retTask.SetException(ex);
                    Console.WriteLine("FilePlatformDataTransferService : "+ex.Message);
                    return retTask.Task;        // early return
                }

                ISettings settings = new AppConfigSettings(Configuration.User);
                string sourceFilePath = serviceSpecifier.ContentIdentifier;

                var incomingRepository = settings.GetValue("PlatformIncomingRepository");
                // Only the source's file name is kept, so "C:\in\a.pkg" with repository "D:\repo"
                // gives "D:\repo\a.pkg".
                string destinationFilepath = Path.Combine(incomingRepository,Path.GetFileName(serviceSpecifier.ContentIdentifier));

                Console.WriteLine("FilePlatformDataTransferService : "+sourceFilePath + " to " + destinationFilepath);

                // The whole copy finishes before any progress is reported, so the reports do not
                // track copied bytes.
                File.Copy(sourceFilePath, destinationFilepath,true);

                // Simulate progress Report

                for (var progressVal = 10; progressVal <= 100; progressVal+=10)
                {
                    var progressResult = new TransferProgressResult();
                    progressResult.PercentCompleted=progressVal;

                    // The percentages go 10, 20, ..., 100: the first report is Initial, the last
                    // is Completed, and the eight between are Transferring.
                    if (progressVal==10)    
                        progressResult.TransferState = DataTransferState.Initial;
                    else if (progressVal==100)
                        progressResult.TransferState = DataTransferState.Completed;
                    else
                        progressResult.TransferState = DataTransferState.Transferring;

                    // Ten steps of 500 ms hold the caller for about five seconds, and the
                    // cancellation token is never checked.
                    Thread.Sleep(500);
                    // A null progress is accepted; the delays still occur.
                    progress?.Report(progressResult);

                }


                Console.WriteLine("FilePlatformDataTransferService : Completed "+destinationFilepath);
                
                // The result only echoes the transfer id from the specifier.
                retTask.SetResult(new DataTransferServiceResult() {TransferId=serviceSpecifier.TransferId});
            }
            catch (Exception e)
            {
                // Errors from settings, path building or the copy surface when the caller awaits
                // the task.
                retTask.SetException(e);
                Console.WriteLine("FilePlatformDataTransferService : "+e.Message);
            }
            
            return retTask.Task;
        }

        public Task<DataTransferServiceResult> PauseTransferAsync(Task<DataTransferServiceResult> task)
        {
            // Thrown synchronously, unlike TransferAsync, which reports errors through its task.
            throw new NotSupportedException();
        }

        public Task<DataTransferServiceResult> ResumeTransferAsync(Task<DataTransferServiceResult> task)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Holds no resources to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
