/*
 * Wraps a file transfer in a pre-step and a post-step that share one piece of state, the profile's
 * Patterns list. The pre-step replaces that list with two fixed patterns, export files and log
 * files, and points each destination at a "Temp" subfolder that it empties first. The post-step
 * reads what landed in those Temp folders. Export files are merged into one file per product and
 * station, named after their latest production time, and log files are copied one level up. Each
 * Temp folder is then deleted and the list cleared. The pre-step must run first, since the
 * post-step takes the parent of each Temp folder as its real target.
 */
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Operations;
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Workflows;
using Velledex.InPlant.Services.Platform.PlatformServiceManager;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.Dragon.FileTransferUtility.Plugin.Api;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Logging.Log4Net;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;

namespace Velledex.Dragon.FileTransferUtility.Plugin.VLMFileTransfer
{    
    /// <summary>
    /// Supplies a new pre and post operation on each call; neither holds state between runs.
    /// </summary>
    public class VlmWorkflowProvider : TransferWorkflowProvider
    {
        public VlmWorkflowProvider()
        {
        }

        protected override PreOperation GetPreOperation(IPlatformServiceManager psm)
        {
            return new PreVlmOperation();
        }

        protected override PostOperation GetPostOperation(IPlatformServiceManager psm)
        {
            return new PostVlmOperation();
        }
    }

    /// <summary>
    /// Turns the Temp folders filled during the transfer into final files in their parent folders.
    /// </summary>
    internal class PostVlmOperation : PostOperation
    {
        private const string FileNameFormat = "{0}~{1}.exp";
        /// <summary>
        /// Static but assigned by each constructor, so every instance shares the newest logger, and
        /// the static helpers below can only log once an instance exists.
        /// </summary>
        private static ILogger _logger;
        public PostVlmOperation() : base(50d)
        {
            _logger = new Log4NetLogger(typeof(PostVlmOperation));
        }

        /// <summary>
        /// Reads all files in the destination folder, readd the data from all files into one file for each run with certain file name format.
        /// </summary>
        /// <param name="context">the context</param>
        /// <param name="progress">Messages that will be sent to the progress bar while this operation is running.</param>
        /// <returns></returns>
        public override async Task ExecuteAsync(OperationContext context, IProgress<ProgressResult> progress)
        {
            // Delay(0) is already complete, so the rest of the method runs synchronously on the
            // caller.
            await Task.Delay(0);
            try
            {
                // Patterns whose destination folder doesn't exist are left out and never
                // processed; each remaining pattern maps to the files present right now.
                var destinations = context.Profile.Patterns.Where(p => Directory.Exists(p.Destination)).ToDictionary(p => p, p => Directory.GetFiles(p.Destination));
                // One step per file across all folders; for example, with a MaxPercentage of 100
                // and 4 files in total, each file adds 25.
                var progressStep = ProgressResult.MaxPercentage / destinations.Values.Sum(v => v.Length);
                var currentProgress = 0.0;
                foreach (var destination in destinations)
                {
                    // Only the two patterns set by PreVlmOperation are handled; any other pattern
                    // is ignored. currentProgress is threaded through both helpers so progress
                    // keeps adding up across folders.
                    if (destination.Key.Pattern == "*.exp")
                    {
                        currentProgress = AppendExportFiles(progress, destination.Key.Destination, destination.Value, progressStep, currentProgress);
                    }
                    else if (destination.Key.Pattern == "*.txt")
                    {
                        currentProgress = CopyReplaceLogFiles(progress, destination.Key.Destination, destination.Value, progressStep, currentProgress);
                    }
                }
            }
            finally
            {
                // Runs even when processing throws, so the generated Temp destinations never stay
                // in the profile.
                context.Profile.Patterns.Clear();
            }
        }

        /// <summary>
        /// Merges exported files from the Temp folder into the folder above it and returns the
        /// updated progress. A name must split on '~' into exactly five parts: product, station, an
        /// unused part, a date and a time. Files sharing product and station are appended into
        /// "product~station.exp" in the order the array lists them. The dictionary keeps the latest
        /// production time for each merged file, which the renaming loop then puts into the final
        /// name.
        /// </summary>
        private static double AppendExportFiles(IProgress<ProgressResult> progress, string tempTargetFolder, IEnumerable<string> files, double progressStep, double currentProgress)
        {
            if (progress == null) { throw new ArgumentNullException("progress"); }
            if (tempTargetFolder == null) { throw new ArgumentNullException("tempTargetFolder"); }
            if (files == null) { throw new ArgumentNullException("files"); }

            var targetFolder = Directory.GetParent(tempTargetFolder).FullName;

            var dic = new Dictionary<string, DateTime>();
            foreach (var file in files)
            {
                try
                {
                    var name = Path.GetFileNameWithoutExtension(file);
                    if (name != null)
                    {
                        var parts = name.Split('~');
                        // This continue, and the one after a failed parse, skips the progress
                        // update at the end of the loop, so such files add no step.
                        if (parts.Length != 5)
                        {
                            var message = $"VLM File Transfer skipping file <{file}>";
                            _logger.Log(new LogEntry($"{message}", TraceEventType.Warning));
                            continue;
                        }
                        var product = parts[0];
                        var stationNo = parts[1];
                        var date = parts[3];
                        var time = parts[4];

                        DateTime tempProdTime;
                        // A 14-digit date plus time parses with the seconds format; a 12-digit one
                        // fails it and parses with the minutes-only format below; anything else is
                        // logged and skipped.
                        if (!DateTime.TryParseExact(date + time, "yyyyMMddHHmmss", CultureInfo.InvariantCulture,
                                DateTimeStyles.None, out tempProdTime))
                        {
                            if (!DateTime.TryParseExact(date + time, "yyyyMMddHHmm", CultureInfo.InvariantCulture,
                                    DateTimeStyles.None, out tempProdTime))
                            {
                                var message = $"VLM File Transfer cannot parse date-time for file <{file}>";
                                _logger.Log(new LogEntry($"{message}", TraceEventType.Error));
                                continue;
                            }
                        }

                        var newFileName = string.Format(FileNameFormat, product, stationNo);
                        var targetPath = Path.Combine(targetFolder, newFileName);
                        // AppendAllText creates the merged file if it is absent and otherwise
                        // appends, so several source files end up concatenated.
                        File.AppendAllText(targetPath, File.ReadAllText(file));
                        if (dic.ContainsKey(newFileName))
                        {
                            var existingTime = dic[newFileName];
                            if (tempProdTime > existingTime)
                            {
                                dic[newFileName] = tempProdTime;
                            }
                        }
                        else
                        {
                            dic.Add(newFileName, tempProdTime);
                        }
                    }
                }
                catch (SystemException)
                {
                    var message = $"VLM File Transfer error accessing <{file}>";
                    _logger.Log(new LogEntry($"{message}", TraceEventType.Error));
                }
                currentProgress += progressStep;
                progress.Report(new ProgressResult
                {
                    Message = "Post operation executing...",
                    TotalProgress = currentProgress,
                    State = State.InProgress
                });
            }

            foreach (var tempFile in dic)
            {
                // The key keeps its ".exp" until GetFileNameWithoutExtension strips it, so
                // "A~7.exp" with a latest time of 12:30 becomes "A~7~[yyyyMMdd_1230].exp". The
                // brackets are copied literally by the custom format.
                var newFileName = string.Format(FileNameFormat, Path.GetFileNameWithoutExtension(tempFile.Key),
                    tempFile.Value.ToString("[yyyyMMdd_HHmm]", CultureInfo.InvariantCulture));
                newFileName = Path.Combine(targetFolder, newFileName);
                // File.Move fails if the destination exists, so a file left by an earlier run is
                // removed first.
                if (File.Exists(newFileName))
                {
                    File.Delete(newFileName);
                }
                File.Move(Path.Combine(targetFolder,tempFile.Key), newFileName);
            }

            // Removes every source file, including those skipped or failed above.
            Directory.Delete(tempTargetFolder, true);
            return currentProgress;
        }

        /// <summary>
        /// Copies each log file from the Temp folder up to its parent, replacing a file of the same
        /// name, then returns the updated progress.
        /// </summary>
        private static double CopyReplaceLogFiles(IProgress<ProgressResult> progress, string tempTargetFolder, IEnumerable<string> tempFiles, double progressStep, double currentProgress)
        {
            var targetFolder = Directory.GetParent(tempTargetFolder).FullName;
            foreach (var file in tempFiles)
            {
                var fileName = Path.GetFileName(file);
                try
                {
                    var newFilePath = Path.Combine(targetFolder, fileName);
                    if (File.Exists(newFilePath))
                    {
                        File.Delete(newFilePath);
                    }

                    // The copy is made without overwrite, which is why the existing file was
                    // deleted first.
                    File.Copy(file, newFilePath);

                }
                catch (SystemException)
                {
                    var message = $"Error accessing file <{fileName}>";
                    _logger.Log(new LogEntry($"{message}", TraceEventType.Error));
                }

                currentProgress += progressStep;
                progress.Report(new ProgressResult
                {
                    Message = "Post operation executing...",
                    TotalProgress = currentProgress,
                    State = State.InProgress
                });
            }

            Directory.Delete(tempTargetFolder,true);
            return currentProgress;
        }


    }


    /// <summary>
    /// Replaces the profile's patterns and redirects them to empty Temp folders before the
    /// transfer.
    /// </summary>
    public class PreVlmOperation : PreOperation
    {
        public PreVlmOperation() : base(20)
        {
        }

        /// <summary>
        /// Remove any existing patterns in the profile and add export folder and log folder, redirects each destination to a temp folder and clears an existing temp folder.
        /// </summary>
        /// <param name="context">the context</param>
        /// <param name="progress">Messages that will be sent to the progress bar while this operation is running.</param>
        /// <returns></returns>
        public override async  Task ExecuteAsync(OperationContext context, IProgress<ProgressResult> progress)
        {
            await Task.Delay(0);

            // Whatever patterns the profile held are dropped; only the two below are transferred.
            context.Profile.Patterns.Clear();
            context.Profile.Patterns.Add(new PatternItem {DirectoryPath = "\\SDMemory\\ValveLink Mobile\\Export\\", Pattern = "*.exp", TransferType = TransferType.Copy, Destination = context.Profile.GetAbsoluteDestination("Export\\"), });
            context.Profile.Patterns.Add(new PatternItem { DirectoryPath = "\\SDMemory\\ValveLink Mobile\\Log\\", Pattern = "*.txt", TransferType = TransferType.Copy, Destination = context.Profile.GetAbsoluteDestination("Log\\"), });
            // Count is always 2 here, so the reports below show one step and then MaxPercentage.
            var progressStep = ProgressResult.MaxPercentage / context.Profile.Patterns.Count;

            // i is advanced inside the progress report (++i), so the first report already counts
            // the first pattern as done.
            for (var i = 0; i < context.Profile.Patterns.Count;)
            {
                var pattern = context.Profile.Patterns[i];
                var destination = pattern.Destination;
                try
                {
                    var tempTargetFolder = Path.Combine(destination, "Temp");
                    // The destination is rewritten before the folder check, so the transfer always
                    // writes into Temp, even if that folder doesn't exist yet.
                    pattern.Destination = tempTargetFolder;
                    // An existing Temp folder is emptied so files from an earlier run aren't
                    // merged again; a missing one isn't created here.
                    if (Directory.Exists(tempTargetFolder))
                    {
                        Directory.Delete(tempTargetFolder, true);
                        Directory.CreateDirectory(tempTargetFolder);
                    }
                }
                catch (SystemException e)
                {
                    // Any path or IO failure stops the loop and surfaces as "Invalid profile",
                    // leaving later patterns unredirected.
                    throw new ApplicationException("Invalid profile", e);
                }

                progress.Report(new ProgressResult
                {
                    Message = "Preparing destination folder",
                    TotalProgress = ++i * progressStep,
                    State = State.InProgress
                });

            }

            progress.Report(new ProgressResult { Message = "Pre operation is completed", State = State.Completed, TotalProgress = ProgressResult.MaxPercentage });
        }
    }
}
