namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using CloudServices.Proxy;
    using Velledex.InPlant.Common.DataTransferObjects;
    using Velledex.InPlant.InformationModel.Platform;    
    using Interfaces;
    using Interfaces.Specifiers;
    using Interfaces.Tasks;
    using LocalRepository;    
    using Messages;
    using Unity;
    using Proxy.VelledexCloudServices;

    /// <summary>
    /// Handles one register request by sending one cloud registration call per system in the
    /// install base and the registration files. Files that did not register are saved for retry and
    /// registered ones are deleted.
    /// </summary>
    public class RegisterComponents : IRegisterComponents
    {
        #region Private fields

        private IDordanorLogger _logger;
        private IUnityContainer _container;
        

        #endregion
        #region Constructors

        public RegisterComponents(IDordanorLogger logger)
        {
            this._container = new UnityContainer();
            this._logger = logger;
        }


        /// <summary>
        /// ProcessTask resolves CloudServicesCryptography from the container given here; an instance
        /// built with just a logger uses a new container of its own.
        /// </summary>
        public RegisterComponents(IUnityContainer container)
        {
            this._container = container;
            this._logger = this._container.Resolve<IDordanorLogger>();
        }

        #endregion

        private string _infoId = String.Empty;
        private Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository.DordanorContentRepo _ecsrepo = new LocalRepository.DordanorContentRepo();
        private List<RegisterTrexInformation> _requestTrexInformation = new List<RegisterTrexInformation>();
        private enum RegResult { Faulted , Full , Partial }
        public async Task<DordanorResponse> ProcessTask(DordanorRegisterComponentsRequestSpecifier requestSpecifier, DordanorUserContext userContext,
             CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            // Every progress report and log entry for this request carries this log id.
            this._infoId = requestSpecifier.Header.LogId;

            // IsComplete stays false until the end of ProcessTask sets it.
            DordanorResponseHeader header = new DordanorResponseHeader { ResponseId = Guid.Empty, RequestId = requestSpecifier.Header.RequestId, IsComplete = false };
            DordanorResponse response = new DordanorResponse { Header = header, Payload = new DordanorRegisterComponentsResponsePayload { InstallBase = new RegistrationInformation(), RegistrationFile = new List<RegistrationFile>() } };


            var regisInfoInstallBase = new List<RegistrationInformation>();
            var regFile = new List<RegistrationFile>();
            
            var ibInfo = new RegistrationInformation();
            var ibList = new List<RegistrationInformation>();
            var ibRFList = new List<RegistrationFile>();

            try
            {
                // Cancellation is checked only here. Once the requests have started they run to
                // completion.
                cancellationToken.ThrowIfCancellationRequested();

                if (requestSpecifier.Header == null)
                {
                    throw new Exception(DordanorResponseMessages.NullOrEmptyRequestHeader.Code);
                }

                // manual property correction
                requestSpecifier.Header.RequestType = DordanorRequestType.Register;

                if (requestSpecifier.Payload.InstallBase != null)
                {
                    var cuInfo = new RegistrationInformation
                    {
                        Contents = requestSpecifier.Payload.InstallBase.Contents,
                        PlatformInformation = requestSpecifier.Payload.InstallBase.PlatformInformation
                    };               

                    // Cloud service supports only one InstallBase at a time but for register request InstallBase spans 
                    // across Components in the Payload. So converting it to a list for register components 
                    // and first component for check updates
                    DordanorCheckUpdatesRequestSpecifier cuReq = new DordanorCheckUpdatesRequestSpecifier
                    {
                        Header = requestSpecifier.Header,
                        Payload = new DordanorCheckUpdatesRequestPayload
                        {
                            InstallBase = cuInfo,
                            RegistrationFile = new List<RegistrationInformation> { cuInfo }.MapRegInfoToRegFile()
                        }
                    };
                    
                    List<Task<Response>> responseTaskList = new List<Task<Response>>();
                    
                    // The request's own install base, when it has a serial number, is registered first
                    if (requestSpecifier.Payload.InstallBase != null && requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber != null)
                    {
                        // The serial is resolved to its parent before the install base joins the
                        // list, so the registration and the trex lookup both use the parent
                        // serial.
                        requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber.ResolveToParentSerialNumber();
                        regisInfoInstallBase.Add(requestSpecifier.Payload.InstallBase);

                        // ibInfo is what goes back in the response payload. If the serial does not
                        // start with "2101", it stays an empty RegistrationInformation unless a
                        // registration file sets it below.
                        if (cuReq.Payload.InstallBase.PlatformInformation.SerialNumber.StartsWith("2101"))
                        {
                            ibInfo = cuReq.Payload.InstallBase;
                        }

                        // trim the contents, once the file was added to the list
                        // this will clear physical assets from the incoming message and the file as well
                        // update the file parameter as it will be used at the end downstream
                        ibList = regisInfoInstallBase.TrimContentsForRegistration();
                    }                              
                    
                    /// Map the incoming Regisration File to Registration Information
                    /// request specifier's payload may have null RegistrationFile                    
                    if (((DordanorRegisterComponentsRequestPayload)requestSpecifier.Payload).RegistrationFile != null)
                    {                        
                        // map request registration file into registration information
                        // re-use the generic structure to register the higher priority information
                        // for legacy reasons, first we do registration information cloneup
                        regFile = ((DordanorRegisterComponentsRequestPayload)requestSpecifier.Payload).RegistrationFile;
                        // The converted files are appended after the install base, so the install
                        // base is always registered first.
                        var inCommingRegInfoInstallBase = regFile.MapRegFileToRegInfo();

                        // add the incoming Registration File moved to RegistrationInformation
                        regisInfoInstallBase.AddRange(inCommingRegInfoInstallBase);

                        // And for Installbase RF request for ECSM3ClustereSerial
                        // So that check update can get the successful response from CSS
                        // pick up the incoming request as it has higher priority
                        var prefInstallBase = ((DordanorRegisterComponentsRequestPayload)requestSpecifier.Payload).RegistrationFile.Where(rf => rf.SystemAttributes.SerialNumber.StartsWith("2101")).ToList()[0];
                        var iblist = new List<RegistrationFile>();
                        iblist.Add(prefInstallBase);
                        // A matching registration file takes priority over the install base chosen
                        // above for the response.
                        ibInfo = iblist.MapRegFileToRegInfo()[0];

                        // trim the contents, once the file was added to the list
                        // this will clear physical assets from the incoming message and the file as well
                        // update the file parameter as it will be used at the end downstream
                        ibRFList = regFile.TrimContentsForRegistration();
                        ibList = regisInfoInstallBase.TrimContentsForRegistration();
                        // Trex information comes from the trimmed files and is matched to each
                        // request by serial number.
                        this._requestTrexInformation = ibRFList.MapRequestTrexInformation();
                    }                                        
                    // Requester need not send RF if this LsID is not inappliance, hence communicate DORDANOR will make the file for us.

                    var count = ibList.Count;
                    int processedCount = 0;                  

                    // One cryptography instance is resolved here and shared by every concurrent
                    // request.
                    var crypto = this._container.Resolve<CloudServicesCryptography>();

                    foreach (RegistrationInformation installBase in ibList)
                    {
                        this._logger.Log(String.Format("RegisterComponents RF:{0}-{1}", installBase.SystemId, installBase.Contents.Count));

                        DordanorRegisterComponentsRequestSpecifier regSpecifier = new DordanorRegisterComponentsRequestSpecifier()
                        {
                            Header = requestSpecifier.Header,
                            Payload = new DordanorRegisterComponentsRequestPayload()
                            {
                                InstallBase = installBase
                            }
                        };
                        regSpecifier.Header.RequestType = DordanorRequestType.Register;

                        Request request = regSpecifier.MapRequest(userContext);

                        // Each install base may have its respective trex information. To optimize component registration invoke
                        // GetTrexInformation once and add it to each request.
                        RegisterTrexInformation reqtrex = this._requestTrexInformation.SingleOrDefault(f => f.SystemAttributes.SerialNumber == request.RequestPayLoad.SystemInformation.SerialNumber);

                        if (reqtrex != null)
                        {
                            request.RequestPayLoad.SystemInformation.TrexInformation = reqtrex;
                        }

                        // Notify client about the progress of Register Components.
                        double progressNow = ((double)processedCount / (double)count) * 90;
                        progress.Report(new DordanorRequestProgress(this._infoId, progressNow, DordanorRequestState.InProgress));

                        this._logger.LogInfo(this._infoId, String.Format("Registering {0}:{1} TrexInfo {2}", installBase.PlatformInformation.SerialNumber, installBase.Contents.Count, reqtrex != null ? reqtrex.Software.Applications.Length : 0));

                        // Every request starts before any is awaited, so all the systems register
                        // concurrently.
                        Task<Response> requestTask = Task.Run<Response>(() => crypto.ProcessRequest(request));                        
                        
                        // Add all our calls to the list so we can wait for all of the calls to complete at once
                        responseTaskList.Add(requestTask);
                        
                        // Increment the number of requests that we've sent toward registering the component
                        processedCount++;
                    }

                    List<string> registeredRfs = new List<string>();

                    // Now wait for all of our awaits to all complete
                    if(responseTaskList.Count > 0)
                    {
                        // If any request faults, WhenAll rethrows. No files are deleted then, and
                        // the catch block saves every file back.
                        await Task.WhenAll(responseTaskList.ToArray());

                         foreach (var itPayload in responseTaskList)
                        {
                            // A null result counts as not registered, so its file is kept for
                            // retry.
                            if (itPayload.IsCompleted && itPayload.Result != null)
                            {
                                var respSpecifier = CloudServicesObjectMapper.MapResponse(DordanorRequestType.Register, itPayload.Result);

                                if (!respSpecifier.Status.IsSuccessful)
                                {
                                    respSpecifier.Status = CloudServicesObjectMapper.MapFailedResponseMessageString(requestSpecifier.Header.RequestType, respSpecifier.Status);                                    
                                }

                                var it = (DordanorRegisterComponentsResponsePayload)respSpecifier.Payload;

                                if (respSpecifier.Status.IsSuccessful)
                                {
                                    // The serial comes from the response payload. It has to equal
                                    // the file's SystemAttributes serial, otherwise the file is
                                    // saved instead of deleted.
                                    registeredRfs.Add(respSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
                                }
                            }
                        }
                    }

                    // Any file whose serial is not among the registered ones is kept. For example,
                    // if 3 files were sent and 2 succeeded, 1 is saved.
                    var regResult = ibRFList.Where(f => registeredRfs.All(p2 => p2 != f.SystemAttributes.SerialNumber)).ToList();

                    if(regResult.Any())
                    {
                        this._ecsrepo.SaveRegistrationFile(regResult);
                    }

                    if(registeredRfs.Any())
                    {
                        this._ecsrepo.DeleteFile(registeredRfs);
                    }
                    response.Payload.InstallBase = ibInfo;
                    response.Status = DordanorResponseMessages.SuccessfulMessageData();
                }
            }
            catch (Exception ex)
            {
                this._logger.LogException(this._infoId, ex);
                // The original untrimmed file list is saved, so a retry sends the full contents
                // again.
                if(((DordanorRegisterComponentsRequestPayload)requestSpecifier.Payload).RegistrationFile != null)
                {
                    // need to put back file as we consumed on the progress
                    this._ecsrepo.SaveRegistrationFile(regFile);
                }
            }            

            // Status is set to success on every path, including after an exception, so failures
            // show only in the log and in the saved files.
            response.Status = DordanorResponseMessages.SuccessfulMessageData();

            if (response.Header == null)
            {
                response.Header = header;
            }

            // IsComplete is set last, just before returning, whatever happened above.
            response.Header.IsComplete = true;

            return response;
        }
    }
}
