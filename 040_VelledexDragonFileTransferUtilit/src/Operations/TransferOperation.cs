/*
 * Copies or moves the files named by a profile, using the platform data-transfer service, and
 * reports progress along the way. ExecuteAsync first builds the list from the profile's explicit
 * files plus files matching its patterns. It then transfers each item in order: it picks the
 * direction from the form of the path, makes sure the destination directory exists, and maps each
 * file's percentage into the overall progress. Cancellation is checked before each file, and a
 * failed transfer throws and ends the run. Move sources are deleted only after every transfer has
 * succeeded, followed by one final Completed report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Velledex.InPlant.Services.Platform.PlatformDataTransferService;
using Velledex.InPlant.Services.Platform.PlatformDataTransferService.Interface;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;

namespace Velledex.Dragon.FileTransferUtility.Plugin.Api.Operations
{
    public class TransferOperation : IOperation
    {
        private readonly IPlatformDataTransferService _dataTransfer;
        private readonly IFileSystemService _fileSystem;

        public TransferOperation(IPlatformDataTransferService dataTransfer, IFileSystemService fileSystem)
        {
            _dataTransfer = dataTransfer;
            _fileSystem = fileSystem;
        }

        public async Task ExecuteAsync (OperationContext context, IProgress<ProgressResult> progress)
        {
            // Serves both as the index of the current item and as the count of files already
            // finished; the progress handler reads it when it fires, so it must only advance after
            // a file's transfer returns.
            var counter = 0;

            // Get the full transfer list
            var transferList = await GetFullTransferListAsync(context);

            // Check for any files to be transferred
            if (transferList.Count == 0)
            {
                // Throwing here also keeps the progress-step division below from dividing by zero.
                throw new ApplicationException("No files to transfer");
            }

            // Use as a step for a progress counter
            var progressStep = ProgressResult.MaxPercentage / transferList.Count;

            // Do everything that should be done in the workflow
            while (counter < transferList.Count)
            {
                // Validate Cancellation 
                context.Token.ThrowIfCancellationRequested();

                // Add a ProgressChanged event to the progress object
                var progressEx = new ProgressEx<TransferProgressResult>();

                // Add the progress event handler, same as adding any other event handler
                EventHandler<TransferProgressResult> progressChanged = (s, r) =>
                {
                    // Only Transferring updates are forwarded, so other transfer states never move the
                    // overall progress bar.
                    if (r.TransferState == DataTransferState.Transferring)
                    {
                        // NOTE: Calculate progress always as max value of 100 which is equal to 100%
                        var transferProgress = counter * progressStep + progressStep * r.PercentCompleted / 100;

                        progress.Report(new ProgressResult
                        {
                            Message = $"\"{Path.GetFileName(r.TransferMessage)}\" is transferring...",
                            AdditionalInformation = $"{(counter)} of {transferList.Count} files transferred",
                            TotalProgress = transferProgress,
                            State = State.InProgress
                        });
                    }
                };

                progressEx.ProgressChanged += progressChanged;

                // Specifier
                var item = transferList[counter];
                DataTransferServiceSpecifier specifier;

                // An empty destination becomes null, so the local directory creation below is
                // skipped and the specifier carries null rather than an empty path.
                if (item.Destination == "") { item.Destination = null; }

                // An empty path or one starting with a backslash makes the platform the source;
                // any other path makes the platform the target.
                if (string.IsNullOrWhiteSpace(item.FilePath) || item.FilePath.StartsWith("\\"))
                {
                    specifier = new DataTransferServiceSpecifier
                    {
                        Destination = item.Destination,
                        ContentIdentifier = item.FilePath,
                        SourceLocation = context.Platform.Id,
                        TargetLocation = null
                    };

                    // In this direction the destination is created with System.IO, on the machine
                    // running this code, before the transfer writes into it.
                    if (item.Destination != null && !Directory.Exists(item.Destination))
                    {
                        Directory.CreateDirectory(item.Destination);
                    }
                }
                else
                {
                    specifier = new DataTransferServiceSpecifier
                    {
                        Destination = item.Destination,
                        ContentIdentifier = item.FilePath,
                        SourceLocation = null,
                        TargetLocation = context.Platform.Id
                    };
                }

                // Check if the target operation directory exists
                try
                {
                    var existsTarget = false;
                    // Lists the destination's parent directory on the platform and looks for an
                    // exact string match for the destination; if none is found, the destination is
                    // created there.
                    var operationLocationDirectory = await _fileSystem.BrowseDirectoryAsync(new FileSystemSpecifier
                    {
                        Path = Path.GetDirectoryName(item.Destination),
                        PlatformId = context.Platform.Id
                    });

                    foreach (var operationLocation in operationLocationDirectory)
                    {
                        if (operationLocation == item.Destination)
                        {
                            existsTarget = true;
                        }
                    }

                    if (!existsTarget)
                    {
                        await _fileSystem.CreateDirectoryAsync(new FileSystemSpecifier
                        {
                            Path = item.Destination,
                            PlatformId = context.Platform.Id
                        });
                    }
                }
                catch (Exception)
                {
                }

                // Make the call to DataTransfer/ImportContent/ExportContent
                var transferResult = await _dataTransfer.TransferAsync(specifier, context.Token, progressEx);

                // The failure type and message are turned into an exception, which ends the loop;
                // because deletes happen only after the loop, no Move source is removed when any
                // transfer fails.
                if (!transferResult.IsSuccessful)
                {
                    throw ProgressResult.GetException(transferResult.ExceptionType, transferResult.ExceptionMessage);
                }

                // Detaches the handler so this file's progress object stops driving the shared
                // counter-based reports.
                progressEx.ProgressChanged -= progressChanged;

                // Marks the end of this file's slice: for counter 2 of 4 with a step of 25, this
                // reports 75 and "3 of 4".
                progress.Report(new ProgressResult
                {
                    Message = $"\"{Path.GetFileName(item.FilePath)}\" is transferred...",
                    AdditionalInformation = $"{(counter + 1)} of {transferList.Count} files transferred",
                    TotalProgress = counter * progressStep + progressStep,
                    State = State.InProgress
                });

                counter++;
            }

            // Move items are deleted from the platform one by one; the first failed delete is
            // wrapped and thrown, which leaves the later sources in place and skips the Completed
            // report.
            foreach (var item in transferList.Where(item => item.TransferType == TransferType.Move))
            {
                try
                {
                    await _fileSystem.DeleteAsync(new FileSystemSpecifier
                    {
                        Path = item.FilePath,
                        PlatformId = context.Platform.Id
                    });
                }
                catch (Exception ex)
                {
                    throw new ApplicationException("Transfer error", ex);
                }
            }
            
            // By this point counter equals the list length, so the message reads, for example, "4
            // of 4".
            progress.Report(new ProgressResult
            {
                Message = "Transfer Complete",
                AdditionalInformation = $"{counter} of {transferList.Count} files transferred",
                TotalProgress = ProgressResult.MaxPercentage,
                State = State.Completed
            });
        }

        public double Contribution => 100.0;

        /// <summary>
        /// Explicit files come first, followed by each pattern's matches in pattern order; nothing
        /// is deduplicated, so a file that is both listed and matched appears twice.
        /// </summary>
        private async Task<List<FileItem>> GetFullTransferListAsync(OperationContext context)
        {
            var transferList = new List<FileItem>();
            transferList.AddRange(context.Profile.Files);

            foreach (var patternItem in context.Profile.Patterns)
            {
                // The pattern is passed as the additional parameter when browsing the pattern's
                // directory on the current platform.
                var filesInDirectory = await _fileSystem.BrowseFilesAsync(new FileSystemSpecifier
                {
                    AdditionalParameter = patternItem.Pattern,
                    Path = patternItem.DirectoryPath,
                    PlatformId = context.Platform.Id
                });

                // Each match inherits its pattern's destination and transfer type.
                transferList.AddRange(filesInDirectory.Select(i => new FileItem
                {
                    Destination = patternItem.Destination,
                    FilePath = i,
                    TransferType = patternItem.TransferType
                }).ToArray());
            }

            return transferList;
        }

        protected DataTransferServiceSpecifier BuildSpecifier(string platformId, string fileName, string targetFolder) => new DataTransferServiceSpecifier
        {
            ContentIdentifier = fileName, Destination = targetFolder, SourceLocation = platformId, TargetLocation = null
        };
    }
}
