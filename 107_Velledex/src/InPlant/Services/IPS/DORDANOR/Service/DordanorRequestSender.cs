/*
 * Sends each DORDANOR request to a task implementation picked from a Unity container and returns
 * that task's response with a normalized status. Both constructors call Bootstrap, which registers
 * the logger and the bootstrapper's types in the container, so the named lookups in ProcessRequest
 * can be resolved. ProcessRequest first sets the connection name ("cloud" or "disconnected") from
 * the header credentials. It then resolves a task by that name plus a suffix chosen from the
 * specifier's exact type and the header's RequestType, and awaits it. It folds the resulting
 * status data into one message string. The connection field is shared instance state that each
 * call overwrites before reading it for its lookups.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.DORDANOR.Bootstrapper.CloudServices;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;
using Unity.Lifetime;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Service
{
    /// <summary>
    /// This is the main class that provides the "door" for the services to be used.
    /// </summary>
    public class DordanorRequestSender : IDordanorRequestSender
    {
        #region [Fields]

        /// <summary>
        /// Every task lookup goes through this container, whether it was created here or passed in
        /// by the caller.
        /// </summary>
        private readonly IUnityContainer _serviceContainer;
        /// <summary>
        /// Set once in Bootstrap and used only to log exceptions caught in ProcessRequest.
        /// </summary>
        private IDordanorLogger _logger;
        /// <summary>
        /// Connection name used as the Unity registration name, or as its prefix. Every value this
        /// class assigns is lowercase "cloud" or "disconnected".
        /// </summary>
        private string _dordanorConnection;

        #endregion

        #region [Properties]

        public string DordanorConnection
        {
            // Both the getter and the setter lowercase the value, so "Cloud" and "cloud" select
            // the same registrations.
            get => _dordanorConnection.ToLower();
            set => _dordanorConnection = value.ToLower();
        }

        #endregion

        #region [Constructs]

        /// <summary>
        /// The main constructor to be used by Solution Automation or as default. Bootstrapper will be initalized to work
        /// as Cloud-DORDANOR
        /// </summary>
        public DordanorRequestSender()
        {
            // The default constructor owns a fresh container, so only Bootstrap's registrations
            // exist in it.
            _serviceContainer = new UnityContainer();
            Bootstrap();
        }

        /// <summary>
        /// This constructor intends to be used only by FV. The container will be the one FV has created to inject this assembly to the main assembly.
        /// This container should have the register in this class. Bootstrapper will be initalized to work as Cloud-DORDANOR
        /// by default.
        /// </summary>
        /// <param name="container"></param>
        public DordanorRequestSender(IUnityContainer container)
        {
            // Bootstrap adds its registrations to the caller's container, so they become visible
            // to the caller as well.
            _serviceContainer = container;
            Bootstrap();
        }

        private void Bootstrap()
        {
            // The logger is registered with a container-controlled lifetime before anything is
            // resolved, and the next line resolves the logger instance kept for exception logging.
            _serviceContainer.RegisterType<IDordanorLogger, DordanorLogger>(new ContainerControlledLifetimeManager());
            _logger = _serviceContainer.Resolve<DordanorLogger>();
            var bootStrapper = new DordanorBootstrapper();
            // The bootstrapper registers the named task implementations that ProcessRequest
            // resolves. Without this step, those Resolve calls have no named registrations to
            // find.
            bootStrapper.RegisterTypes(_serviceContainer);
        }

        #endregion

        #region [Methods]

        /// <summary>
        /// Probes connectivity and sets the connection name to "cloud" only on a Connected result.
        /// Any other result, or any exception thrown by the probe, sets it to "disconnected".
        /// </summary>
        private async Task SetCurrentConnectionType()
        {
            try
            {
                var httpClient = new DordanorConnectivity(_serviceContainer);
                var currentConnectionType = await httpClient.TryConnectToDORDANOR();

                if (currentConnectionType == DordanorConnectivity.ServiceConnectionState.Connected)
                {
                    _dordanorConnection = "cloud".ToLower();
                }
                else
                {
                    _dordanorConnection = "disconnected".ToLower();
                }
            }
            catch (Exception)
            {
                _dordanorConnection = "disconnected".ToLower();
            }
        }

        /// <summary>
        /// The main entry point of this service. This method will determine what service to call and transfers data from the input specifiers
        /// into Dordanor's main response specifier. Input sepcifiesr will be based on the caller's needs (FV, SA, etc).
        /// </summary>
        /// <param name="requestSpecifier"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<DordanorResponse> ProcessRequest(IDordanorRequestSpecifier requestSpecifier,
            CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            // The managed thread id formatted as decimal, for example thread 12 gives "12". It is
            // written into the request header and used as the log id if an exception is caught.
            var logId = Thread.CurrentThread.ManagedThreadId.ToString("D");
            var response = new DordanorResponse();
            // Reset on every call so that no value from an earlier request carries over.
            _dordanorConnection = "disconnected";

            try
            {
                // A null specifier or header throws here, and the catch below turns that into a
                // failed response.
                requestSpecifier.Header.LogId = logId;

                ////To handle issue with Connectivity in both .net 4.5 and .Net5 Info service assemblies combined:
                if (requestSpecifier.Header.AuthenticationCredentials == null)
                {
                    _dordanorConnection = "disconnected";
                }
                else if (requestSpecifier.Header.AuthenticationCredentials != null)
                {
                    // Credentials with a null or empty user name count as disconnected, and any
                    // non-empty user name selects "cloud". For example, UserName "" resolves the
                    // "disconnected" registrations.
                    if (string.IsNullOrEmpty(requestSpecifier.Header.AuthenticationCredentials.UserName))
                    {
                        _dordanorConnection = "disconnected";
                    }
                    else
                    {
                        _dordanorConnection = "cloud";
                    }
                }

                // The same user context is passed to whichever task is chosen below.
                var dordanorContext = DordanorServicesHelper.GetDordanorUserContext();

                // A null container throws ArgumentException, which the catch below turns into a
                // failed status.
                CheckContainer(_serviceContainer);

                ////This section resolves the task to be done with the correct assembly (Cloud/Local/Disconnected) and retrieves a response.
                if (requestSpecifier.GetType() == typeof(DordanorAuthenticateUserRequestSpecifier))
                {
                    // Branches compare exact types, so a subclass of a specifier matches none of
                    // them. In that case the response created above goes straight to the status
                    // handling.
                    response = await _serviceContainer
                        .Resolve<IAuthenticateUser>(_dordanorConnection)
                        .ProcessTask(requestSpecifier as DordanorAuthenticateUserRequestSpecifier, dordanorContext,
                            cancellationToken, progress).ConfigureAwait(continueOnCapturedContext: false);
                }
                else if (requestSpecifier.GetType() == typeof(DordanorGetDefaultComponentsRequestSpecifier))
                {
                    response = await _serviceContainer.Resolve<IGetDefaultComponents>(_dordanorConnection)
                        .ProcessTask(requestSpecifier as DordanorGetDefaultComponentsRequestSpecifier, dordanorContext,
                            cancellationToken, progress).ConfigureAwait(continueOnCapturedContext: false);
                }
                else if (requestSpecifier.GetType() == typeof(DordanorRegisterComponentsRequestSpecifier))
                {
                    // Resolved with the connection name as it stands before the checks below, so
                    // reassigning the field afterwards does not change which instance runs.
                    var registerComponents = _serviceContainer.Resolve<IRegisterComponents>(_dordanorConnection);

                    if (_dordanorConnection == "cloud".ToLower() && requestSpecifier.Header.AuthenticationCredentials == null)
                    {
                        _dordanorConnection = "disconnected".ToLower();
                    }
                    else if (_dordanorConnection == "cloud".ToLower() &&
                             string.IsNullOrEmpty(requestSpecifier.Header.AuthenticationCredentials.UserName))
                    {
                        _dordanorConnection = "disconnected".ToLower();
                    }


                    response = await registerComponents.ProcessTask(
                        requestSpecifier as DordanorRegisterComponentsRequestSpecifier, dordanorContext, cancellationToken,
                        progress).ConfigureAwait(continueOnCapturedContext: false);
                }
                else if (requestSpecifier.GetType() == typeof(DordanorActivatePlatformRequestSpecifier))
                {
                    var activateRequest = _serviceContainer.Resolve<IActivatePlatform>(_dordanorConnection);

                    // A ToBeActivated request always uses the "disconnected" activation task,
                    // whatever the credentials are.
                    if (requestSpecifier.Header.RequestType == DordanorRequestType.ToBeActivated)
                    {
                        activateRequest = _serviceContainer.Resolve<IActivatePlatform>("disconnected".ToLower());
                    }

                    // RequestType is overwritten with IPS before the task runs, so both the task
                    // and the caller's header see IPS instead of the original value.
                    requestSpecifier.Header.RequestType = DordanorRequestType.IPS;
                    response = await activateRequest.ProcessTask(requestSpecifier as DordanorActivatePlatformRequestSpecifier,
                        dordanorContext, cancellationToken, progress).ConfigureAwait(continueOnCapturedContext: false);
                }
                else if (requestSpecifier.GetType() == typeof(DordanorGetContentRequestSpecifier))
                {
                    // Names are built as connection plus suffix, for example "cloud_download".
                    // Package switches to "_import" and Test switches to "_export".
                    var getContentRequest = _serviceContainer.Resolve<IGetContents>(_dordanorConnection + "_download");

                    if (requestSpecifier.Header.RequestType == DordanorRequestType.Package)
                    {
                        getContentRequest = _serviceContainer.Resolve<IGetContents>(_dordanorConnection + "_import");
                    }
                    else if (requestSpecifier.Header.RequestType == DordanorRequestType.Test)
                    {
                        getContentRequest = _serviceContainer.Resolve<IGetContents>(_dordanorConnection + "_export");
                    }

                    // DeferredContentDownloadandActivation is checked separately but can't clash
                    // with the branches above, because a request carries a single RequestType.
                    if (requestSpecifier.Header.RequestType ==
                        DordanorRequestType.DeferredContentDownloadandActivation)
                    {
                        getContentRequest =
                            _serviceContainer.Resolve<IGetContents>(_dordanorConnection + "_downloadAndLicense");
                    }

                    response = await getContentRequest
                        .ProcessTask(requestSpecifier as DordanorGetContentRequestSpecifier, dordanorContext, cancellationToken,
                            progress).ConfigureAwait(continueOnCapturedContext: false);
                }
                else if (requestSpecifier.GetType() == typeof(DordanorCheckUpdatesRequestSpecifier))
                {
                    // Reconciliation uses _local, Retry uses _pc, deferred activation uses
                    // _license, and service contract inquiry uses _servicecontract. Any other type
                    // uses _dordanor.
                    var checkUpdates = _serviceContainer.Resolve<ICheckUpdates>(_dordanorConnection + "_dordanor");

                    if (requestSpecifier.Header.RequestType == DordanorRequestType.Reconciliation)
                    {
                        checkUpdates = _serviceContainer.Resolve<ICheckUpdates>(_dordanorConnection + "_local");
                    }
                    else if (requestSpecifier.Header.RequestType ==
                             DordanorRequestType.Retry)
                    {
                        checkUpdates = _serviceContainer.Resolve<ICheckUpdates>(_dordanorConnection + "_pc");
                    }
                    else if (requestSpecifier.Header.RequestType ==
                             DordanorRequestType.CheckForPackageUpdateAndDownload)
                    {
                        // This is the only case that ignores the computed connection: it always
                        // resolves "disconnected_platform".
                        checkUpdates = _serviceContainer.Resolve<ICheckUpdates>("disconnected".ToLower() + "_platform");
                    }
                    else if (requestSpecifier.Header.RequestType == DordanorRequestType.DeferredContentActivation)
                    {
                        checkUpdates = _serviceContainer.Resolve<ICheckUpdates>(_dordanorConnection + "_license");
                    }
                    else if (requestSpecifier.Header.RequestType ==
                             DordanorRequestType.ServiceContractInquiry)
                    {
                        checkUpdates = _serviceContainer.Resolve<ICheckUpdates>(_dordanorConnection + "_servicecontract");
                    }

                    response = await checkUpdates
                        .ProcessTask(requestSpecifier as DordanorCheckUpdatesRequestSpecifier, dordanorContext, cancellationToken,
                            progress).ConfigureAwait(continueOnCapturedContext: false);
                }
                else if (requestSpecifier.GetType() == typeof(DordanorContentdeliveryStatusRequestSpecifier))
                {
                    var contentStatus = _serviceContainer.Resolve<IUpdateContentDeliveryStatus>(_dordanorConnection);

                    // TrexSynchronization selects the "_trexSync" registration, and any other
                    // request type uses the plain connection name.
                    if (requestSpecifier.Header.RequestType == DordanorRequestType.TrexSynchronization)
                    {
                        contentStatus =
                            _serviceContainer.Resolve<IUpdateContentDeliveryStatus>(_dordanorConnection + "_trexSync");
                    }

                    response = await contentStatus
                        .ProcessTask(requestSpecifier as DordanorContentdeliveryStatusRequestSpecifier, dordanorContext,
                            cancellationToken, progress).ConfigureAwait(continueOnCapturedContext: false);
                }

            
                // A task that leaves the status null is reported as successful.
                if (response.Status == null)
                {
                    response.Status = DordanorResponseMessages.SuccessfulMessageData();
                }
                else
                {
                    // Gathers the text of the top-level StatusData and of each inner status, using
                    // the message of an Exception or the string itself, and adds a newline after
                    // each. Data of any other type is skipped. For example, a top-level string
                    // "timeout" with one inner exception "x" gives "timeout\nx\n".
                    var msg = "";
                    //This part will trasnfer the status type and data from status into a string. This will ensure any exceptions get logged
                    //to the DORDANOR Server.
                    if (response.Status != null)
                    {
                        if (response.Status.StatusData is Exception statusException)
                        {
                            msg += $"{statusException.Message}\n";
                        }

                        if (response.Status.StatusData is string)
                        {
                            msg += $"{response.Status.StatusData}\n";
                        }

                        // The inner statuses are copied to a list before the loop. The top-level
                        // data and each inner status add at most one line each.
                        foreach (var status in response.Status.InnerStatuses.ToList())
                        {
                            if (status.StatusData is Exception)
                            {
                                msg += $"{((Exception) status.StatusData).Message}\n";
                            }
                            else if (status.StatusData is string)
                            {
                                msg += $"{status.StatusData}\n";
                            }
                        }
                    }

                    // The new status keeps the original type, inner statuses and success flag, and
                    // only its message becomes the gathered text.
                    response.Status = new Velledex.InPlant.Common.Status.Status(msg, response.Status.StatusType,
                        response.Status.InnerStatuses, response.Status.IsSuccessful);
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown in the steps above, including a task's own failure, becomes
                // a failed status and is logged under the thread log id.
                response.Status = DordanorResponseMessages.FailedMessageData(ex);
                _logger.LogException(logId, ex);
            }

            // Runs after both the success path and the failure path, so every returned response
            // has a header with IsComplete set to true.
            if (response.Header == null) response.Header = new DordanorResponseHeader();
            response.Header.IsComplete = true;
            return response;
        }

        #endregion

        #region [Private_Class_Methods]

        /// <summary>
        /// Throws ArgumentException with the parameter name as its message.
        /// </summary>
        private void CheckContainer(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentException(nameof(container));
            }
        }

        #endregion
    }
}
