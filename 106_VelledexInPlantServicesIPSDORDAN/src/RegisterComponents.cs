using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.IPS.DORDANOR.MockServices.Tasks
{
    /// <summary>
    /// An InPlant version of the IRegisterComponents task
    /// </summary>
    public class RegisterComponents : IRegisterComponents
    {
        /// <summary>
        /// Tag passed to every log entry from this task.
        /// </summary>
        private const string _infoId = "RegisterComponents";
        private IDordanorLogger _logger;

        /// <summary>
        /// Instantiate the RegisterComponents task
        /// </summary>
        /// <param name="logger">An IDordanorLogger object to record progress</param>
        public RegisterComponents(IDordanorLogger logger)
        {
            _logger = logger;
        }
        /// <summary>
        /// Instantiate the RegisterComponents task
        /// </summary>
        /// <param name="container">An Unity container</param>
        public RegisterComponents(IUnityContainer container)
        {
            // Resolves the logger once at construction, so the container needs an IDordanorLogger
            // registered before this task is built.
            _logger = container.Resolve<IDordanorLogger>();
        }
        /// <summary>
        /// Process a InPlant PPRC RegisterComponents request
        /// </summary>
        /// <param name="requestSpecifier">A register components request</param>
        /// <param name="userContext">A user context containing the authenticated user</param>
        /// <param name="cancellationToken">For future expansion, not yet implemented</param>
        /// <param name="progress">For future expansion, not yet implemented</param>
        /// <returns></returns>
        public async Task<DordanorResponse> ProcessTask(DordanorRegisterComponentsRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            // The request id is read from the header before the null check below, so a request
            // with no header throws here, outside the try, and the caller gets an exception
            // instead of a failed response.
            DordanorResponse response = new DordanorResponse() { Header = new DordanorResponseHeader() { ResponseId = Guid.NewGuid(), RequestId = requestSpecifier.Header.RequestId, IsComplete = false } };

            try
            {
                //****************************************************
                if (requestSpecifier.Header == null) { throw new Exception(DordanorResponseMessages.NullOrEmptyRequestHeader.Code); }

                // The incoming request is changed in place, so the caller sees its request type
                // set to PpDeliverContent after this call.
                requestSpecifier.Header.RequestType = DordanorRequestType.PpDeliverContent;

                // This replaces the header built above, so the response id changes and a time
                // stamp is added. IsComplete falls back to its default until it is set at the end.
                response.Header = new DordanorResponseHeader() { RequestId = requestSpecifier.Header.RequestId, ResponseId = Guid.NewGuid(), TimeStamp = DateTime.Now };
                _logger.LogInfo(_infoId, $"Saving RFs in Local Installbase repository");

                //****************************************************
                Helper.ValidateSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation,true);

                //****************************************************
                //Register the platform.
                //Process any RF files attached
                List<RegistrationFile> registrationFiles = ((DordanorRegisterComponentsRequestPayload)requestSpecifier.Payload).RegistrationFile;
                // With no registration files, nothing is saved, and the request still succeeds and
                // echoes the install base.
                if (registrationFiles != null && registrationFiles.Count > 0)
                {
                    // we will keep track of the RFs we process in the platform plus fixed portion of the iiot VM
                    var dordanorContent = new DordanorContentRepo() { PlatformId = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber };    // platform id here is the vHMI serial number
                    // Only the first file is stored. Any further files in the list are ignored.
                    dordanorContent.SaveRegistrationFile(registrationFiles[0]);      // line 0 for now is the platform
                }

                //****************************************************
                //Local repository never needs to fetch metadata
                await Task.Delay(0);

                //****************************************************
                response.Payload = new DordanorRegisterComponentsResponsePayload()
                {
                    InstallBase = requestSpecifier.Payload.InstallBase      // just return what was sent as the install base
                };

                response.Status = DordanorResponseMessages.SuccessfulMessageData();
            }
            catch (Exception taskEx)
            {
                // Any failure, including serial number validation, becomes a failed status rather
                // than an exception. It is logged at info level with only the message.
                response.Status = DordanorResponseMessages.FailedMessageData(taskEx);
                _logger.LogInfo(_infoId, taskEx.Message);
            }

            // This is set on both paths, so IsComplete means the task finished, not that it
            // succeeded.
            response.Header.IsComplete = true;  // this service is to get step 1 done for registration

            return response;
        }
    }

}
