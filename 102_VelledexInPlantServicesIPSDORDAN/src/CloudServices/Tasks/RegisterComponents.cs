/*
 * Registers components by merging the request's own install base with install-base entries mapped
 * from its registration files, then picking the first entry whose serial number begins with "2101"
 * as the returned install base. Registration files are trimmed, filtered to the same "2101" prefix
 * and saved to the local content repository. The request object is changed in place: its header
 * type is forced to Set and its install-base serial is replaced by the parent serial. Any
 * exception is logged under the request's log id and rethrown, so callers only get a response when
 * every step succeeded.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
{
    public class RegisterComponents : IRegisterComponents
    {

        #region Private Member Variables

        private IDordanorLogger _logger;
        private string _infoId = string.Empty;
        /// <summary>
        /// One repository per task instance, created with the parameterless constructor and used
        /// only to save registration files.
        /// </summary>
        private DordanorContentRepo _repo = new DordanorContentRepo();
        /// <summary>
        /// Only set by the container constructor; the logger-only constructor leaves it null.
        /// </summary>
        private IUnityContainer _container;

        #endregion

        public RegisterComponents(IDordanorLogger logger)
        {
            _logger = logger;
        }

        public RegisterComponents(IUnityContainer container)
        {
            _container = container;
            _logger = container.Resolve<IDordanorLogger>();
        }

        private enum RegResult
        {
            Faulted,
            Full,
            Partial
        }

        public async Task<DordanorResponse> ProcessTask(DordanorRegisterComponentsRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            #region Initialize

            // Overwritten on every call and used as the log id when an exception is logged.
            _infoId = requestSpecifier.Header.LogId;
            // ResponseId is left as Guid.Empty here.
            var responseHeader = new DordanorResponseHeader { ResponseId = Guid.Empty, RequestId = requestSpecifier.Header.RequestId, IsComplete = false };
            // If the request has no payload, this empty install base and empty file list are what
            // the caller gets back.
            var response = new DordanorResponse
            {
                Header = responseHeader,
                Payload = new DordanorRegisterComponentsResponsePayload { InstallBase = new RegistrationInformation(), RegistrationFile = new List<RegistrationFile>() }
            };

            List<RegistrationInformation> listInstallBase = new List<RegistrationInformation>();
            RegistrationInformation installBase = new RegistrationInformation();
            List<RegistrationFile> setViewRegFiles = new List<RegistrationFile>();
            #endregion

            try
            {
                // Cancellable
                cancellationToken.ThrowIfCancellationRequested();

                // Ensure a valid request specifier
                if (requestSpecifier.Header == null)
                    throw new Exception(DordanorResponseMessages.NullOrEmptyRequestHeader.Code);
                // Mutates the caller's header, not a copy.
                requestSpecifier.Header.RequestType = DordanorRequestType.Set;
                if (requestSpecifier.Payload != null)
                {
                    if (((DordanorRegisterComponentsRequestPayload)requestSpecifier.Payload).InstallBase != null)
                    {
                        // An install base whose serial is null is skipped entirely and contributes
                        // nothing to the list.
                        if (requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber != null)
                        {
                            // Add the Payload Install Base to return to IPS
                            requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
                            // Added first, so it comes before any entries mapped from registration
                            // files.
                            listInstallBase.Add(requestSpecifier.Payload.InstallBase);
                            // The list holds only this one entry here, so the result is that entry
                            // if its resolved serial starts with "2101", otherwise null.
                            installBase = listInstallBase.SingleOrDefault(ri => ri.PlatformInformation.SerialNumber.StartsWith("2101"));
                        }
                    }

                    if (((DordanorRegisterComponentsRequestPayload)requestSpecifier.Payload).RegistrationFile != null)
                    {
                        var regFiles = ((DordanorRegisterComponentsRequestPayload)requestSpecifier.Payload).RegistrationFile;
                        // Example: the request's install base (serial starting "2101") plus two
                        // files mapped to two entries gives three items, and the next line picks
                        // the request's own entry because it sits at index 0.
                        var installbase_FromRegFiles = DataMapper.MapRegFileToRegInfo(regFiles);
                        // Add installbase from registration files to return to IPS
                        listInstallBase.AddRange(installbase_FromRegFiles);
                        // This takes the first "2101" entry from the combined list and throws if
                        // there is none; the exception is logged and passed on.
                        installBase = listInstallBase.Where(ri => ri.PlatformInformation.SerialNumber.StartsWith("2101")).ToList()[0];

                        // Save the trimmed registration files to the local repository

                        setViewRegFiles = DataMapper.TrimContentsForRegistration(regFiles);
                        // Only "2101" files are saved; other trimmed files are dropped from
                        // persistence.
                        var setViewRegFilesNoSingel = setViewRegFiles.Where(ri => ri.SystemAttributes.SerialNumber.StartsWith("2101")).ToList();
                        if (setViewRegFilesNoSingel != null)
                        {
                            _repo.SaveRegistrationFile(setViewRegFilesNoSingel);
                        }
                    }

                    // When registration files exist, this overrides the choice made from the
                    // request's install base alone.
                    response.Payload.InstallBase = installBase;
                    response.Status = DordanorResponseMessages.SuccessfulMessageData();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and passed on to the caller.
                _logger.LogException(_infoId, ex);
                throw;
            }
            // The status is set to success after the try block, so every run that completes
            // without an exception reports success.
            response.Status = DordanorResponseMessages.SuccessfulMessageData();
            if (response.Header == null)
                response.Header = responseHeader;

            // Only reached after a run without exceptions, since the catch block rethrows.
            response.Header.IsComplete = true;
            return response;

        }
    }
}
