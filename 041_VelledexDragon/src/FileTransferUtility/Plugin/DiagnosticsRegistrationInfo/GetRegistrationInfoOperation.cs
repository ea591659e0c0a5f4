/*
 * Generates a platform's registration file through the registration service, relays transfer
 * progress to the caller, and writes the result as XML into a destination directory. The workflow
 * provider builds the operation with the service. ExecuteAsync then runs in order: read the target
 * directory, request the file, fail fast on an unsuccessful result, check for cancellation, ensure
 * the directory exists, then serialize and write.
 */
namespace Velledex.Dragon.FileTransferUtility.Plugin.DiagnosticsRegistrationInfo
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using Velledex.Dragon.FileTransferUtility.Plugin.Api;
    using Velledex.Dragon.FileTransferUtility.Plugin.Api.Operations;
    using Velledex.InPlant.Common.DataTransferObjects;
    using Velledex.InPlant.Common.Helpers;
    using Velledex.InPlant.Services.Platform.PlatformRegistrationService.Interface;

    public class GetRegistrationInfoOperation : IOperation
    {
        #region Constants

        private const string RegistrationFileName = "RegistrationFile.xml";

        #endregion Constants

        #region Fields

        private readonly IPlatformRegistrationService _registrationService;

        #endregion Fields

        #region Constructor

        public GetRegistrationInfoOperation(IPlatformRegistrationService registrationService)
        {
            if (registrationService == null)
            {
                throw new ArgumentNullException(nameof(registrationService));
            }

            this._registrationService = registrationService;
        }

        #endregion Constructor

        public double Contribution => 100;

        #region Public Methods

        public async Task ExecuteAsync(OperationContext context, IProgress<ProgressResult> progress)
        {
            // Only the first profile entry is used, and its Destination is treated as a directory.
            // An empty Files collection makes this indexer throw before the service is called.
            string directory = context.Profile.Files[0].Destination;
            var specifier = new Velledex.InPlant.Services.Platform.PlatformRegistrationService.PlatformRegistrationServiceSpecifier() { PlatformId = context.Platform.Id };
            // Progress<T> runs callbacks through the synchronization context captured here, so a
            // report can still arrive after the awaited call has returned.
            Progress<Velledex.InPlant.Services.Platform.PlatformRegistrationService.RegistrationProgressResult> downloadProgress =
                new Progress<Velledex.InPlant.Services.Platform.PlatformRegistrationService.RegistrationProgressResult>(r =>
                    {
                        // Progress from other service states is dropped, so the caller only sees
                        // updates while the service runs (transfers the file).
                        if (r.State == Velledex.InPlant.Services.Platform.PlatformRegistrationService.PlatformRegistrationServiceState.Running)
                        {
                            progress.Report(new ProgressResult() { TotalProgress = r.PercentCompletedValue, State = State.InProgress, Message = "Registration file is transferring...", AdditionalInformation = $"{context.Platform.Id}.xml" });
                        }
                    });

            Velledex.InPlant.Services.Platform.PlatformRegistrationService.PlatformRegistrationServiceResult result = await this._registrationService.GenerateRegistrationFileAsync(specifier, context.Token, downloadProgress);

            // A failed generation becomes an exception built from the service's exception type and
            // message, so no file is written.
            if (result.IsSuccessful == false)
            {
                throw ProgressResult.GetException(result.ExceptionType, result.ExceptionMessage);
            }

            // Cancellation is checked after generation but before the file system is touched, so a
            // cancelled run creates no directory and writes no file.
            context.Token.ThrowIfCancellationRequested();

            if (Directory.Exists(directory) == false)
            {
                // CreateDirectory also creates any missing parent directories.
                Directory.CreateDirectory(directory);
            }

            // The file is named after the platform id, so platform id 7 gives "7.xml".
            // WriteAllText overwrites a file already at that path.
            string fullPath = Path.Combine(directory, $"{context.Platform.Id}.xml");
            var registratioFile = XmlToolkit.ConvertObjectToXml<RegistrationFile>(result.RegistrationFile);
            File.WriteAllText(fullPath, registratioFile);
        }
        #endregion Public Methods
    }
}
