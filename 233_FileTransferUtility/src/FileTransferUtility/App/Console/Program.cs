/*
 * Runs the console front end. It parses arguments, prints a header, and sets the working directory
 * to the executable's folder for the run. It then lists connected platforms, lists installed
 * datasets, or starts a transfer workflow while reading commands from standard input. Most
 * endings, from the workflow result, typed commands, control signals and unhandled errors, go
 * through Exit, which records the exit code once and terminates. The static Bootstrapper is
 * created in RunUtility and disposed on control signals and process exit. Output helpers stay
 * quiet in silent mode.
 */
namespace FileTransferUtility.App.Console
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;

    using Velledex.Dragon.FileTransferUtility.App.Api;
    using Velledex.Dragon.FileTransferUtility.App.Api.Platforms;
    using Velledex.Dragon.FileTransferUtility.Plugin.Api;

    using static Native;

    internal class Program
    {
        #region Static Fields

        /// <summary>
        /// Makes concurrent progress callbacks print their lines as one block instead of
        /// interleaving.
        /// </summary>
        private static readonly object ProgressSync = new object();

        /// <summary>
        /// Kept in a static field so the delegate handed to native code stays referenced and is not
        /// garbage-collected while Windows can still call it.
        /// </summary>
        private static readonly SetConsoleCtrlEventHandler CtrlHandler = ConsoleCtrlHandler;

        /// <summary>
        /// Set from the Silent flag before any output. DoNotifyProgress and WriteLine read it.
        /// </summary>
        private static bool _quietMode;

        /// <summary>
        /// Created in RunUtility. DisposeBootstrapper sets it to null and disposes it.
        /// </summary>
        private static Bootstrapper _fileTransferService;

        #endregion

        #region Methods

        /// <summary>
        /// These values become the process exit code. ConsoleCtrl (-1) also suppresses the "Result"
        /// line.
        /// </summary>
        private enum ExitCode
        {
            ConsoleCtrl = -1,

            Success = 0,

            InvalidCommandLineArguments = 1,

            Canceled = 2,

            ApplicationError = 3,

            UnexpectedError = 5
        }

        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Need to have access to command line arguments")]
        private static void Main()
        {
            // Handlers are registered first, so a control signal during parsing or startup still
            // disposes the service and exits. DisposeBootstrapper tolerates a null service.
            SusbcribeToExit();

            // Parse errors and help requests end the process inside this call via Exit.
            var commandLine = ExtractCommandLineParameters();
            _quietMode = commandLine.Silent;

            WriteHeader();

            var oldCurrentDirectory = Directory.GetCurrentDirectory();
            // Relative paths used during the run resolve against the executable's folder rather
            // than the launch folder. The finally block restores the caller's directory.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            try
            {
                RunUtility(commandLine);
            }
            catch (Exception unhandledException)
            {
                // Prints the full exception, unless in silent mode, and exits with code 5.
                WriteLine(unhandledException.ToString());
                Exit(ExitCode.UnexpectedError);
            }
            finally
            {
                Directory.SetCurrentDirectory(oldCurrentDirectory);
            }
        }

        private static void WriteHeader()
        {
            Console.Title = "File Transfer Utility. Console version";
            WriteLine(new string('*', 80));
            WriteLine(Console.Title);
            WriteLine(new string('*', 80));
        }

        private static void RunUtility(CommandLineArguments cmdArgs)
        {
            // DoNotifyProgress is handed to the service as its progress callback.
            _fileTransferService = new Bootstrapper("TrexFtu", DoNotifyProgress, new LogMock());
            if (cmdArgs.ConnectedPlatforms)
            {
                WriteLine("List the currently connected platforms:");
                // This first result is always replaced inside the loop. Each pass sleeps three
                // seconds and queries again, stopping once any platform is seen, so listing takes
                // between 3 and 6 seconds.
                var ptrModels = _fileTransferService.GetPlatformsModel().PlatformModels.ToArray();
                for (var i = 0; i < 2; i++)
                {
                    Thread.Sleep(3000);
                    ptrModels = _fileTransferService.GetPlatformsModel().PlatformModels.ToArray();
                    if (ptrModels.Any())
                    {
                        break;
                    }
                }

                for (var counter = 0; counter < ptrModels.Length; counter++)
                {
                    WriteLine("\t[{0}] {1} - {2}", counter, ptrModels[counter].Id, ptrModels[counter].ConnectionType);
                }

                // Listing modes return before any workflow exists. Main then restores the
                // directory and ends with the exit code 0 set during parsing.
                return;
            }

            if (cmdArgs.DatasetList)
            {
                WriteLine("List the datasets that are currently installed:");
                var datasets = _fileTransferService.GetProfileNames().ToArray();
                for (var counter = 0; counter < datasets.Length; counter++)
                {
                    WriteLine("\t[{0}] {1}", counter, datasets[counter]);
                }

                return;
            }

            var workflow = GetWorkflow(cmdArgs.DatasetId, cmdArgs.DestinationFolder);
            // Runs synchronously through platform polling until the workflow's first await, then
            // returns the task unawaited. The loop below keeps the main thread on standard input.
            var task = RunWorkflowAsync(workflow, cmdArgs.PlatformId, !cmdArgs.WithoutPause);
            var command = string.Empty;

            // ReadLine blocks, so workflow completion is noticed only after the next input line.
            // On null input, command keeps its previous value.
            while (command != "exit")
            {
                var consoleValue = Console.ReadLine();
                if (consoleValue != null)
                {
                    command = consoleValue.ToLower();
                }

                if (task.IsCompleted)
                {
                    Exit(ExitCode.Success);
                }

                if (string.IsNullOrEmpty(command))
                {
                    continue;
                }

                if (command == "cancel")
                {
                    // Asks the workflow to stop and waits up to five seconds. If the result is
                    // Cancelled, RunWorkflowAsync exits with code 2. Otherwise returning lets Main
                    // finish.
                    workflow.Cancel();
                    task.Wait(5000);
                    return;
                }

                if (command == "exit")
                {
                    // Treated like a console shutdown signal: the service is disposed and the
                    // process exits with code -1.
                    ConsoleCtrlHandler(CtrlType.CTRL_SHUTDOWN_EVENT);
                    return;
                }
            }
        }

        private static Velledex.Dragon.FileTransferUtility.App.Api.Workflows.IWorkflowModel GetWorkflow(
            string datasetId,
            string destinationFolder)
        {
            // The profile's file and pattern entries are changed in place before the workflow is
            // built from that profile.
            var profile = _fileTransferService.GetProfile(datasetId);
            if (!string.IsNullOrWhiteSpace(destinationFolder))
            {
                profile.Files.ForEach(f => f.Destination = destinationFolder);
                profile.Patterns.ForEach(p => p.Destination = destinationFolder);
            }

            return _fileTransferService.GetWorkflow(profile);
        }

        private static async Task RunWorkflowAsync(
            Velledex.Dragon.FileTransferUtility.App.Api.Workflows.IWorkflowModel workflow,
            string platformId,
            bool hasPause)
        {
            Velledex.Dragon.FileTransferUtility.App.Api.Workflows.WorkflowResult result;
            try
            {
                // Without an explicit platform id, the first reported platform is used. Polling
                // runs up to five times, one second apart. Example: a platform that first appears
                // on the third query is taken after about two seconds. If none appears, the
                // exception is caught below.
                if (string.IsNullOrWhiteSpace(platformId))
                {
                    IPlatformModel platformModel = null;
                    for (var index = 0; index < 5; index++)
                    {
                        platformModel = _fileTransferService.GetPlatformsModel().PlatformModels.FirstOrDefault();

                        if (platformModel != null)
                        {
                            break;
                        }

                        Thread.Sleep(1000);
                    }

                    if (platformModel == null)
                    {
                        throw new InvalidOperationException("Unable to find any Platform to connection");
                    }

                    platformId = platformModel.Id;
                }

                result = await workflow.RunAsync(platformId);
            }
            catch (Exception unexpected)
            {
                // Any failure, including no platform found, prints the exception and exits with
                // code 5. The return keeps the unassigned result from being read.
                WriteLine(unexpected.ToString());
                Exit(ExitCode.UnexpectedError);
                return;
            }

            // A result value not matched here exits nothing. The input loop then exits with
            // Success after its next line.
            switch (result)
            {
                case Velledex.Dragon.FileTransferUtility.App.Api.Workflows.WorkflowResult.Cancelled:
                    Exit(ExitCode.Canceled);
                    break;

                case Velledex.Dragon.FileTransferUtility.App.Api.Workflows.WorkflowResult.Completed:
                    // The prompt bypasses WriteLine, so it shows even in silent mode. The user's
                    // Enter then lets the input loop see the completed task and exit with Success.
                    if (hasPause)
                    {
                        WriteLine();
                        Console.WriteLine("Press Enter to exit...");
                    }
                    else
                    {
                        Exit(ExitCode.Success);
                    }

                    break;

                case Velledex.Dragon.FileTransferUtility.App.Api.Workflows.WorkflowResult.Failed:
                    Exit(ExitCode.ApplicationError);
                    break;
            }
        }

        private static CommandLineArguments ExtractCommandLineParameters()
        {
            // Reset to 0 so the listing modes and normal returns end with success.
            Environment.ExitCode = 0;
            CommandLineArguments commandLine = null;

            try
            {
                // Parse receives no arguments and reads the process's own command line, so Main
                // takes no parameters.
                commandLine = CmdLine.CommandLine.Parse<CommandLineArguments>();
            }
            catch (CmdLine.CommandLineHelpException ex)
            {
                // Help text is wrapped to the console buffer width. Help requests also exit with
                // code 1.
                WriteLine(ex.ArgumentHelp.GetHelpText(Console.BufferWidth, 5));
                Exit(ExitCode.InvalidCommandLineArguments);
            }
            catch (CmdLine.CommandLineException ex)
            {
                WriteLine(ex.ArgumentHelp.Message);
                WriteLine(ex.ArgumentHelp.GetHelpText(Console.BufferWidth, 5));
                Exit(ExitCode.InvalidCommandLineArguments);
            }
            catch (Exception unexpected)
            {
                WriteLine(unexpected.ToString());
                Exit(ExitCode.UnexpectedError);
            }

            return commandLine;
        }

        private static void DoNotifyProgress(ProgressResult progress)
        {
            if (_quietMode)
            {
                return;
            }

            lock (ProgressSync)
            {
                Console.WriteLine("/-----------------------------------/");
                Console.WriteLine(progress.Message);
                Console.WriteLine(progress.AdditionalInformation);
                Console.WriteLine("Total Progress: {0}", progress.TotalProgress);
                Console.WriteLine();
            }
        }

        private static void WriteLine()
        {
            WriteLine(string.Empty);
        }

        /// <summary>
        /// Every message except progress blocks and the "Press Enter" prompt goes through here and
        /// is dropped in silent mode.
        /// </summary>
        private static void WriteLine(string format, params object[] arg)
        {
            if (!_quietMode)
            {
                Console.WriteLine(format, arg);
            }
        }

        /// <summary>
        /// Guards Exit so that the first call decides the exit code. Later calls, such as a control
        /// signal arriving after a workflow result, return without changing it.
        /// </summary>
        private static bool _exitSystem;

        private static void SusbcribeToExit()
        {
            try
            {
                SetConsoleCtrlHandler(CtrlHandler, true);
            }
            catch (DllNotFoundException)
            {
                // No Kernel32 off Windows (Mono): Ctrl+C reaches the same handler through the
                // runtime's own console event.
                Console.CancelKeyPress += (sender, args) => ConsoleCtrlHandler(CtrlType.CTRL_C_EVENT);
            }
            // The service is also disposed on process exit. Repeat disposal is avoided inside
            // DisposeBootstrapper.
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => { DisposeBootstrapper(); };
        }

        private static void Exit(ExitCode exitCode)
        {
            if (_exitSystem)
            {
                return;
            }

            _exitSystem = true;

            Environment.ExitCode = (int)exitCode;
            if (exitCode != ExitCode.ConsoleCtrl)
            {
                WriteLine("Result -> {0}", exitCode);
            }

            // Environment.Exit terminates the process, so callers do not continue past a first
            // Exit call.
            Environment.Exit(Environment.ExitCode);
        }

        private static void DisposeBootstrapper()
        {
            // Clearing the field before disposing means a second call, such as the control handler
            // followed by ProcessExit, finds null and skips disposal.
            var fts = _fileTransferService;
            _fileTransferService = null;
            if (fts != null)
            {
                fts.Dispose();
            }
        }

        /// <summary>
        /// Returning true reports the signal as handled. In practice Exit has normally ended the
        /// process before this returns.
        /// </summary>
        private static bool ConsoleCtrlHandler(CtrlType sig)
        {
            DisposeBootstrapper();
            Exit(ExitCode.ConsoleCtrl);
            return true;
        }
        #endregion
    }
}
