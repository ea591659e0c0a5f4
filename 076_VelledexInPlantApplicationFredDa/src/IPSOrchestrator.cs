/*
 * Adapts the application's service requests to an orchestrator manager and converts the manager's
 * replies back into application objects. ExecuteOrchestratorAsync rejects a default user account
 * and builds a UserContext from the account. ResolveSpecifier turns the request's UseCaseWorkItem
 * string and payload into the matching orchestrator specifier, and after the manager is awaited,
 * ResolveResult maps the typed orchestrator result into a ServiceRequestResult. Progress from the
 * manager flows through OrchestratorProgressReporter into one shared _progressResult object, which
 * is printed, logged and finally handed to the caller's progress sink. Two enum mappers translate
 * content types in both directions, and every switch throws ArgumentOutOfRangeException for a work
 * item or value it does not list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using CommonLibraries.Helpers;

using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.DataTransferObjects.Types;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Integration;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Services.IPS.OrchestratorManager.Interfaces;
using Velledex.InPlant.Services.IPS.Orchestrator;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService;

using Content = Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks
{
    /// <summary>
    /// Implements IOrchestratorService on top of an injected IOrchestratorManager. Per-request
    /// state lives in instance fields, so overlapping calls on one instance share the progress sink
    /// field and the progress snapshot.
    /// </summary>
    public class IPSOrchestrator : IOrchestratorService
    {
        private IOrchestratorManager _orchestratorManager;
        private ILogger _logger;
        /// <summary>
        /// This is a single progress snapshot, created in the constructor and mutated in place by
        /// OrchestratorProgressReporter. It is never replaced, so its state, percentage and work
        /// item carry over from one request to the next on the same instance.
        /// </summary>
        private ServiceRequestProgressResult _progressResult;
        /// <summary>
        /// Each ExecuteOrchestratorAsync call overwrites this with the caller's progress sink, but
        /// the method itself reports through its parameter rather than this field.
        /// </summary>
        private IProgress<ServiceRequestProgressResult> _outServiceProgress;
        private IProgress<OrchestratorProgressInfo> _outOrchProgress;

        #region Constructor
        /// <summary>
        /// Stores the manager used for every request and creates the logger and the shared progress
        /// snapshot. Nothing here checks orchestratorManager for null; a null manager fails only
        /// when a request reaches ExecuteAsync, and that failure lands in the catch block.
        /// </summary>
        public IPSOrchestrator(IOrchestratorManager orchestratorManager)
        {
            _orchestratorManager = orchestratorManager;
            _logger = new Log4NetLogging(typeof(IPSOrchestrator));
            _progressResult = new ServiceRequestProgressResult();
        }
        #endregion

        #region Implementation of IOrchestratorService
        /// <summary>
        /// The overload without cancellation or progress always throws NotSupportedException, so
        /// callers must use the three-argument overload.
        /// </summary>
        public Task<ServiceRequestResult> ExecuteOrchestratorAsync(ServiceRequestSpecifier requestSpecifier)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Runs one request end to end and completes its outcome through a TaskCompletionSource,
        /// whose Result is read synchronously at the end. Any exception raised in the try block is
        /// logged and stored on that source instead of being thrown straight away. This includes
        /// the failure exceptions that ResolveResult rethrows.
        /// </summary>
        public async Task<ServiceRequestResult> ExecuteOrchestratorAsync(
            ServiceRequestSpecifier requestSpecifier,
            CancellationToken cancellationToken,
            IProgress<ServiceRequestProgressResult> progress)
        {
            _outServiceProgress = progress;

            // The try block and the catch block each complete this source exactly once. Because of
            // that, the Task.Result read after them never waits.
            var taskCompletionSource = new TaskCompletionSource<ServiceRequestResult>();

            // The token passed to the manager comes from this local source, which is linked to the
            // caller's cancellationToken. Cancelling the caller's token therefore reaches the
            // orchestrator.
            var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            // This starts as an empty result and is replaced by whatever ResolveResult builds.
            ServiceRequestResult result = new ServiceRequestResult();

            UserContext context = new UserContext();


            try
            {
                #region PRE
                // Rejects a request whose account compares equal to a freshly constructed
                // FredUser, using FredUser's own equality. Such a request fails with an
                // UnauthorizedAccessException as its ResultContainer, without reaching the manager
                // or the progress sink.
                if (requestSpecifier.UserAccount == new FredUser())
                {
                    result.RequestState = ServiceRequestState.Failed;
                    result.ResultContainer = new System.UnauthorizedAccessException("Invalid Account");
                    taskCompletionSource.SetResult(result);
                    return result;
                }

                var stringToolKit = new StringToolkit();
                // UserContext takes the password as text, so the SecurePassword is converted to an
                // ordinary string before the context is built.
                var pwd = stringToolKit.ConvertToUnSecureString(requestSpecifier.UserAccount.SecurePassword);

                context = new UserContext() { UserName = requestSpecifier.UserAccount.UserName, Password = pwd };
                #endregion

                // An unknown UseCaseWorkItem, or a payload of the wrong type, throws here before
                // any call to the manager and ends in the catch block.
                var specifier = ResolveSpecifier(requestSpecifier);
                var token = cts.Token;

                // Progress<T> invokes OrchestratorProgressReporter on the synchronization context
                // captured when it is constructed here, or on the thread pool when there is none.
                // Handler calls can therefore still be pending when the await returns. The handler
                // only updates the shared snapshot, so the caller's sink is not fed while the
                // orchestration runs.
                OrchestratorResultBase orchestratorResult = await _orchestratorManager.ExecuteAsync(specifier, context,
                   cancellationToken: token, progress: new Progress<OrchestratorProgressInfo>(OrchestratorProgressReporter));

                // The caller receives one report after execution. It holds whatever state,
                // percentage and work item the last handled orchestrator report left in
                // _progressResult. A null progress argument throws at this point and is caught
                // below.
                progress.Report(_progressResult);//added to place to get completed request on the UI

                Console.WriteLine("AFTER AWAIT...");

                // Both branches pass the result to ResolveResult and differ only in console text.
                // Failure handling lives in ResolveResult: for most work items it logs and throws
                // the exception held in Status.StatusData. A failed orchestration therefore
                // usually ends in the catch block rather than returning a Failed result.
                if (orchestratorResult.Status.IsSuccessful)
                {
                    Console.WriteLine("DONE");

                    var done = orchestratorResult;

                    var successResult = ResolveResult(requestSpecifier.UseCaseWorkItem, done);
                    
                    #region POST
                    result = successResult;
                    // PlatformId is overwritten with the request's PlatformId. This replaces the
                    // platform Name that the installation and platform-info cases of ResolveResult
                    // store there.
                    result.PlatformId = requestSpecifier.PlatformId;
                    #endregion
                }
                else
                {
                    Console.WriteLine("DONE - FAILED");

                    var failed = orchestratorResult;

                    var failResult = ResolveResult(requestSpecifier.UseCaseWorkItem, failed);
                    #region POST
                    result = failResult;
                    result.PlatformId = requestSpecifier.PlatformId;
                    #endregion
                }

                taskCompletionSource.SetResult(result);
            }
            catch(Exception e)
            {
                _logger.Exception(e);
                // The exception is stored rather than rethrown here. It surfaces when Task.Result
                // is read below.
                taskCompletionSource.SetException(e);
            }

            // Task.Result wraps a stored exception in AggregateException, so callers of this
            // method see AggregateException instead of the original exception type. On success the
            // task is already complete and Result returns at once.
            var returnedResult = taskCompletionSource.Task.Result;

            return (returnedResult);
        }
        #endregion

        #region Conversions
        /// <summary>
        /// Maps the work item string to the specifier type the manager expects, copying PlatformId.
        /// Cases that need more data cast ServiceRequestPayload to one exact type, and a payload of
        /// any other type throws InvalidCastException. The string switch matches exactly and is
        /// case-sensitive.
        /// </summary>
        private OrchestratorSpecifierBase ResolveSpecifier(ServiceRequestSpecifier specifier)
        {
            switch (specifier.UseCaseWorkItem)
            {
                case "DcGetPlatformProductPicklist":
                    return new GetPlatformProductPicklistOrchestratorSpecifier() { PlatformId = specifier.PlatformId };

                // DcCheckPlatformUpdateDc and EuCheckPlatformUpdate build the same specifier type
                // from PlatformId alone.
                case "DcCheckPlatformUpdateDc":
                    return new CheckPlatformUpdateOrchestratorSpecifier() { PlatformId = specifier.PlatformId };

                case "DcDoPlatformRegistration":
                    {
                        // The payload must be an ObservableCollection<IContent>, and each item
                        // becomes one foreign Content with its type converted by
                        // ResolveToForeignType. Size goes through its invariant-culture text into
                        // long.Parse: a size of 1024 becomes 1024L, while text that is not a whole
                        // number throws FormatException.
                        var payload = (ObservableCollection<IContent>)specifier.ServiceRequestPayload;
                        var contents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

                        foreach (var content in payload)
                        {
                            contents.Add(new Velledex.InPlant.Common.DataTransferObjects.Content()
                            {
                                ContentType = ResolveToForeignType(content.ContentType),
                                Id = content.Id,
                                Length = long.Parse(content.Size.ToString(CultureInfo.InvariantCulture)),
                                Location = content.Location,
                                Name = content.Name,
                                Publisher = content.Manufacturer
                            });
                        }

                        var spec =
                            new DoPlatformRegistrationOrchestratorSpecifier()
                            {
                                Contents = contents.ToArray(),
                                PlatformId = specifier.PlatformId,
                            };

                        return spec;
                    }

                case "EuActivatePlatform":
                    return new ActivatePlatformOrchestratorSpecifier() { PlatformId = specifier.PlatformId };

                case "EuActivatePlatformOffline":
                    // The offline activation key is the whole payload cast to string, so a null
                    // payload gives a null key.
                    return new ActivatePlatformOfflineOrchestratorSpecifier() { PlatformId = specifier.PlatformId, ActivationKey = (string)specifier.ServiceRequestPayload };

                case "EuCheckPlatformUpdate":
                    return new CheckPlatformUpdateOrchestratorSpecifier() { PlatformId = specifier.PlatformId };

                case "EuCheckMultiplePlatformUpdates":
                    {
                        // PlatformIds are taken from each platform's Name, not an Id. The payload
                        // must itself be a List<IPlatform>, and any other collection type throws
                        // InvalidCastException. An empty list gives an empty PlatformIds array.
                        return new CheckPlatformsUpdateOrchestratorSpecifier()
                        {
                            PlatformIds = ((List<IPlatform>)specifier.ServiceRequestPayload).Select(platform => platform.Name).ToArray(),
                        };
                    }

                case "EuCheckLocalRepo":
                    {
                        return new ViewLocalContentsOrchestratorSpecifier() { PlatformId = specifier.PlatformId };
                    }

                case "EuDoPlatformInstallation":
                    {
                        // Unlike registration, installation accepts any IEnumerable<IContent>. It
                        // copies only size, location, name and publisher, leaving ContentType and
                        // Id at their defaults. Size is formatted with the current culture before
                        // long.Parse.
                        var payload = (IEnumerable<IContent>)specifier.ServiceRequestPayload;
                        var contents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

                        foreach (var content in payload)
                        {
                            contents.Add(new Velledex.InPlant.Common.DataTransferObjects.Content()
                            {
                                Length = long.Parse(content.Size.ToString()),
                                Location = content.Location,
                                Name = content.Name,
                                Publisher = content.Manufacturer
                            });
                        }

                        var spec = new DoPlatformInstallationOrchestratorSpecifier()
                        {
                            Contents = contents.ToArray(),
                            PlatformId = specifier.PlatformId
                        };

                        return spec;
                    }

                case "EuGetPlatformUpdate":
                    {
                        // The payload must be an object array holding the target local path at
                        // index 0 and a VelledexContent at index 1. A shorter array throws
                        // IndexOutOfRangeException, and wrong element types throw
                        // InvalidCastException.
                        var payload = (object[])specifier.ServiceRequestPayload;

                        var localPath = (string)payload[0];
                        var emContent = (VelledexContent)payload[1];

                        // The content's Id is turned into text with ToString. The path from
                        // payload index 0 travels separately as ContentTargetLocation.
                        var content = new Velledex.InPlant.Common.DataTransferObjects.Content()
                                {
                                    ContentType = ResolveToForeignType(emContent.ContentType),
                                    Id = emContent.Id.ToString(),
                                    Length = long.Parse(emContent.Size.ToString()),
                                    Location = emContent.Location,
                                    Name = emContent.Name,
                                    Publisher = emContent.Manufacturer,
                                };

                        var spec =

                            new GetPlatformUpdateOrchestratorSpecifier()
                            {
                                Content = content,
                                ContentTargetLocation = localPath,
                                PlatformId = specifier.PlatformId,

                            };
                        return spec;
                    }

                case "EuGetPlatformInfoAndContents":
                    return new GetPlatformAndContentInfoOrchestratorSpecifier() { PlatformId = specifier.PlatformId };

                case "EuGetPlatformInfo":
                    return new GetPlatformInfoOrchestratorSpecifier() { PlatformId = specifier.PlatformId };

                default:
                    // The work item text is passed as the exception's parameter name, so the
                    // message names the work item that matched no case.
                    throw new ArgumentOutOfRangeException(specifier.UseCaseWorkItem);
            }
        }
        /// <summary>
        /// Splits one request into several specifiers, one per unit of work, for two work items.
        /// Any other work item yields an empty list.
        /// </summary>
        private IEnumerable<OrchestratorSpecifierBase> ResolveMultipleSpecifiers(ServiceRequestSpecifier specifier)
        {
            var specifiers = new List<OrchestratorSpecifierBase>();

            if (specifier.UseCaseWorkItem == "EuDoPlatformInstallation")
            {
                var payload = (IEnumerable<IContent>)specifier.ServiceRequestPayload;
                
                var contents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

                foreach (var content in payload)
                {
                    // Reusing one cleared list works because ToArray copies it into each
                    // specifier. For example, a payload of three contents yields three
                    // installation specifiers, each holding exactly one Content.
                    contents.Clear();
                    contents.Add(new Velledex.InPlant.Common.DataTransferObjects.Content()
                    {
                        Length = long.Parse(content.Size.ToString()),
                        Location = content.Location,
                        Name = content.Name,
                        Publisher = content.Manufacturer

                    });

                    specifiers.Add(new DoPlatformInstallationOrchestratorSpecifier()
                    {
                        Contents = contents.ToArray(),
                        PlatformId = specifier.PlatformId
                    });
                }
            }
            else if (specifier.UseCaseWorkItem == "EuCheckPlatformUpdate")
            {
                // Create all RFs
                var platformConnectionService = new FilePlatformConnectionService();
                // The connected-platform task is used only if it has already finished when
                // IsCompleted is checked. Otherwise no specifiers are produced and no files are
                // written.
                var connectedPlatforms = platformConnectionService.GetConnectedPlatformsRfAsync(progress: new Progress<ConnectionProgressResult>(ConProgressReporter));
                if (connectedPlatforms.IsCompleted)
                {
                    var rfs = connectedPlatforms.Result;

                    foreach (var rf in rfs)
                    {
                        // rfp is the same object as rf, so replacing Swappables here also empties
                        // them on rf. The original list stays reachable through the swappables
                        // local read just before.
                        var rfp = rf;

                        var swappables = rf.Swappables;
                        rfp.Swappables = new List<Swappable>();

                        var ifs = new List<RegistrationFile>();

                        // Each swappable becomes its own registration file, named by its serial
                        // number. It takes the parent's serial number as ParentPlatformId and
                        // copies the parent's model.
                        foreach (var swappable in swappables)
                        {
                            var received_rf = new RegistrationFile();

                            received_rf.SystemAttributes = new SystemAttribute();
                            received_rf.SystemAttributes.Name = swappable.SerialNumber;
                            received_rf.SystemAttributes.ParentPlatformId = rf.SystemAttributes.SerialNumber;
                            received_rf.SystemAttributes.SerialNumber = swappable.SerialNumber;
                            received_rf.SystemAttributes.Model = rf.SystemAttributes.Model;

                            received_rf.Software = new Software();
                            received_rf.Software.Applications = swappable.Applications;

                            ifs.Add(received_rf);
                        }

                        // The parent is appended after its swappables. A platform with two
                        // swappables gives three files, written and turned into specifiers in that
                        // order with the parent last.
                        ifs.Add(rfp);

                        foreach (var i in ifs)
                        {
                            // The folder is read from configuration on every iteration and joined
                            // by plain concatenation, so the configured value must end with a
                            // directory separator. For example, C:\Temp\ and the name ABC give
                            // C:\Temp\ABC.xml.
                            var getIps = new AppConfigSettings(Configuration.Application);

                            var temporaryFolder = getIps.GetValue("IpsTemporaryRepository");

                            // Each file is serialized with XmlToolkit and written with
                            // File.WriteAllText, which replaces any earlier file of the same name.
                            var file = XmlToolkit.ConvertObjectToXml(i);

                            File.WriteAllText(temporaryFolder + i.SystemAttributes.Name + ".xml", file);

                            // Each specifier's PlatformId is the file's SystemAttributes.Name,
                            // which for a swappable is its serial number.
                            specifiers.Add(new CheckPlatformUpdateOrchestratorSpecifier() { PlatformId = i.SystemAttributes.Name });
                        }
                    }
                }
            }

            return specifiers;
        }

        /// <summary>
        /// Casts the untyped orchestrator result to the result type belonging to the work item and
        /// converts its data into application objects stored in ResultContainer. A result of
        /// another type throws InvalidCastException. On an unsuccessful status most cases log and
        /// throw the exception held in Status.StatusData, which ExecuteOrchestratorAsync then
        /// records in its catch block.
        /// </summary>
        private ServiceRequestResult ResolveResult(string useCaseWorkItem, object orchResult)
        {
            // Each case fills this fresh result. RequestState is set to Completed only by the
            // update-check, local-repository, platform-update and both platform-info cases; the
            // other cases leave it as constructed.
            var result = new ServiceRequestResult();
                                      
            #region Specifiers
            switch (useCaseWorkItem)
            {
                #region Default Update - GetPlatformProductPicklist                
                case "DcGetPlatformProductPicklist":
                    {
                        var res = (GetPlatformProductPicklistOrchestratorResult)orchResult;
                        // Only this case checks for a null result, and a null result returns an
                        // empty ServiceRequestResult. This case is also the only one to default a
                        // missing Version to 1.0 and to copy PartNumber.
                        if (res != null)
                        {
                            if (res.Status.IsSuccessful)
                            {
                                var contents = res.Picklist;
                                var emContents = new List<VelledexContent>();

                                foreach (var content in contents)
                                {
                                    emContents.Add(new VelledexContent()
                                    {
                                        Id = content.Id,
                                        Name = content.Name,
                                        ContentType = ResolveToLocalTypes(content.ContentType),
                                        Manufacturer = content.Publisher,
                                        Model = "information not available",
                                        Version = content.Version ?? "1.0",
                                        Protocol = CommunicationProtocol.Internet,
                                        Details = "information not available",
                                        Size = content.Length,
                                        Location = content.Location,

                                        IsAnUpdate = false,
                                        IsSelected = false,
                                        PartNumber = content.PartNumber,
                                    });
                                }

                                result.ResultContainer = emContents;
                            }
                            else
                            {
                                // StatusData is cast to Exception, so a failed status must carry
                                // an exception object there; anything else throws
                                // InvalidCastException instead.
                                var ex = (Exception)res.Status.StatusData;

                                _logger.Exception(ex);
                                throw ex;
                            }
                        }
                    }
                    break;
                #endregion

                #region Default Update - GetPlatformProductUpdateContent
                case "DcCheckPlatformUpdateDc":
                    {
                        var res = (CheckPlatformUpdateOrchestratorResult)orchResult;

                        if (res.Status.IsSuccessful)
                        {
                            var contents = res.Contents;
                            var emContents = new List<VelledexContent>();

                            foreach (var content in contents)
                            {
                                emContents.Add(new VelledexContent()
                                {
                                    Id = content.Id,
                                    Name = content.Name,
                                    ContentType = ResolveToLocalTypes(content.ContentType),
                                    Manufacturer = content.Publisher,
                                    Model = "information not available",
                                    Version = content.Version,
                                    Protocol = CommunicationProtocol.Internet,
                                    Details = "information not available",
                                    Size = content.Length,
                                    Location = content.Location,

                                    IsAnUpdate = false,
                                    IsSelected = false,
                                });
                            }

                            result.ResultContainer = emContents;
                        }
                        else
                        {
                            var ex = (Exception)res.Status.StatusData;

                            _logger.Exception(ex);
                            throw ex;
                        }
                    }
                    break;
                #endregion

                #region Workflow - DoPlatformRegistration
                case "DcDoPlatformRegistration":
                    {
                        var res = (DoPlatformRegistrationOrchestratorResult)orchResult;

                        if (res.Status.IsSuccessful)
                        {
                            var rf = res.RegistrationFile;

                            // Mapping errors here, such as a missing SystemAttributes, are logged
                            // and swallowed. ResultContainer is then left unset while the request
                            // still completes normally.
                            try
                            {

                                var platform = new DragonProduct()
                                {
                                    Id = rf.SystemAttributes.SerialNumber,
                                    Name = rf.SystemAttributes.Name,
                                    ActivationState = ResolveActivationState(rf.RegistrationFlag)
                                  
                                };

                                result.ResultContainer = platform;
                            }
                            catch (Exception e)
                            {
                                _logger.Exception(e);
                            }
                        }
                        else
                        {
                            var ex = (Exception)res.Status.StatusData;

                            _logger.Exception(ex);
                            throw ex;
                        }
                    }
                    break;
                #endregion

                #region ActivatePlatform
                case "EuActivatePlatform":
                    {
                        var res = (ActivatePlatformOrchestratorResult)orchResult;

                        if (res.Status.IsSuccessful)
                        {
                            var rf = res.RegistrationFile;

                            // Online and offline activation map the registration file the same
                            // way. Both produce a DragonProduct with only Id, Name and
                            // ActivationState set.
                            var platform = new DragonProduct()
                            {
                                Id = rf.SystemAttributes.SerialNumber,
                                Name = rf.SystemAttributes.Name,
                                ActivationState = ResolveActivationState(rf.RegistrationFlag)
                            };

                            result.ResultContainer = platform;
                        }
                        else
                        {
                            // Only this case substitutes a generic exception when StatusData is
                            // null, so both the logged and the thrown exception always have a
                            // value.
                            var ex = (Exception)res.Status.StatusData ?? new Exception("Unknown reason!");

                            _logger.Exception(ex);
                            throw ex;
                        }
                    }
                    break;
                #endregion

                #region Offline - ActivatePlatformOffline
                case "EuActivatePlatformOffline":
                    {
                        var res = (ActivatePlatformOfflineOrchestratorResult)orchResult;

                        if (res.Status.IsSuccessful)
                        {
                            var rf = res.RegistrationFile;

                            var platform = new DragonProduct()
                            {
                                Id = rf.SystemAttributes.SerialNumber,
                                Name = rf.SystemAttributes.Name,
                                ActivationState = ResolveActivationState(rf.RegistrationFlag)
                            };

                            result.ResultContainer = platform;
                        }
                        else
                        {
                            var ex = (Exception)res.Status.StatusData;

                            _logger.Exception(ex);
                            throw ex;
                        }
                    }
                    break;
                #endregion

                #region Workflow - CheckPlatformUpdate
                // The single-platform specifier built for EuCheckPlatformUpdate gets its own result
                // type, whose status and contents are taken into the multi-platform one, so both
                // update-check work items map the same way.
                case "EuCheckPlatformUpdate":
                case "EuCheckMultiplePlatformUpdates":
                    {
                        var singleRes = orchResult as CheckPlatformUpdateOrchestratorResult;
                        var res = singleRes != null
                            ? new CheckPlatformsUpdateOrchestratorResult { Status = singleRes.Status, Contents = singleRes.Contents }
                            : (CheckPlatformsUpdateOrchestratorResult)orchResult;

                        // Unlike the other cases, a failed update check does not throw. It breaks
                        // out and returns a result with no ResultContainer and RequestState left
                        // unset.
                        if (!res.Status.IsSuccessful)
                        {
                            break;
                        }
                        
                        var contents = new List<IContent>();

                        foreach (var content in res.Contents)
                        {
                            // TargetPlatform copies each content's TargetedPlatformId, so entries
                            // from a multi-platform check remain tied to their platform.
                            contents.Add(new VelledexContent()
                            {
                                Id = content.Id,
                                Name = content.Name,
                                ContentType = ResolveToLocalTypes(content.ContentType),
                                Manufacturer = content.Publisher,
                                Model = "information not available",
                                Version = content.Version,
                                Protocol = CommunicationProtocol.Internet,
                                Details = "information not available",
                                Size = content.Length,
                                Location = content.Location,

                                IsAnUpdate = false,
                                IsSelected = false,
                                TargetPlatform = content.TargetedPlatformId
                            });
                        }

                        result.RequestState = ServiceRequestState.Completed;
                       
                        result.ResultContainer = contents;
                    }
                    break;
                #endregion

                #region Workflow - CheckLocalRepository
                case "EuCheckLocalRepo":
                    {
                        var res = (CheckPlatformUpdateOrchestratorResult)orchResult;

                        if (res.Status.IsSuccessful)
                        {
                            var contents = new List<IContent>();

                            foreach (var content in res.Contents)
                            {
                                contents.Add(new VelledexContent()
                                {
                                    Id = content.Id,
                                    Name = content.Name,
                                    ContentType = ResolveToLocalTypes(content.ContentType),
                                    Manufacturer = content.Publisher,
                                    Model = "information not available",
                                    Version = content.Version,
                                    Protocol = CommunicationProtocol.Internet,
                                    Details = "information not available",
                                    Size = content.Length,
                                    Location = content.Location,

                                    IsAnUpdate = false,
                                    IsSelected = false,
                                });
                            }

                            result.RequestState = ServiceRequestState.Completed;

                            //ResultContainer
                            result.ResultContainer = contents;
                        }
                        else
                        {
                            var ex = (Exception)res.Status.StatusData;

                            _logger.Exception(ex);
                            throw ex;
                        }
                    }

                    break;
                #endregion

                #region Workflow - InstallPlatform
                case "EuDoPlatformInstallation":
                    {
                        var res = (DoPlatformInstallationOrchestratorResult)orchResult;
                        var platforms = new List<IPlatform>();

                        if (res.Status.IsSuccessful)
                        {
                            var rf = res.RegistrationFile;
                            
                            var contents = new List<IContent>();

                            // Applications are listed only when an installed OS is reported, and
                            // the OS is appended last as a bare entry with only name and build.
                            // Two applications therefore give three entries with the OS at the
                            // end. Without InstalledOs, InstalledContents is an empty list.
                            if (rf.Software.InstalledOs != null)
                            {
                                //SOFTWARE
                                var software = rf.Software.Applications;
                                foreach (var app in software)
                                {
                                    contents.Add(new VelledexContent()
                                    {
                                        Name = app.Name,
                                        ContentType = Content.Application,
                                        Manufacturer = app.Publisher,
                                        Version = app.Version,
                                        Protocol = CommunicationProtocol.Internet,
                                        Details = "information not available",
                                        TargetPlatform = rf.SystemAttributes.SerialNumber
                                    });
                                }

                                contents.Add(new VelledexContent()
                                {
                                    Name = rf.Software.InstalledOs.OsName,
                                    Version = rf.Software.InstalledOs.Build
                                });
                            }

                            var platform = new DragonProduct()
                            {
                                Id = rf.SystemAttributes.SerialNumber,
                                Name = rf.SystemAttributes.Name,
                                Model = rf.SystemAttributes.Model,
                                Processor = rf.SystemAttributes.Processor,
                                DiskDrive = rf.SystemAttributes.DiskDrive,
                                ActivationState = ResolveActivationState(rf.RegistrationFlag),
                                InstalledContents = contents,
                            };

                            // The result is a one-element list of platforms, and PlatformId is set
                            // to the platform Name rather than its serial number.
                            platforms.Add(platform);

                            result.PlatformId = platform.Name;
                            result.ResultContainer = platforms;
                        }
                        else
                        {
                            var ex = (Exception)res.Status.StatusData;

                            _logger.Exception(ex);
                            throw ex;
                        }
                    }
                    break;
                #endregion

                #region EuGetPlatformUpdate

                case "EuGetPlatformUpdate":
                    {
                        var res = (GetPlatformUpdateOrchestratorResult) orchResult;

                        if (res.Status.IsSuccessful)
                        {
                            result.RequestState = ServiceRequestState.Completed;
                            // On success the raw StatusData is passed through as the result
                            // without conversion.
                            result.ResultContainer = res.Status.StatusData;
                        }
                        else
                        {
                            var ex = (Exception)res.Status.StatusData;

                            _logger.Exception(ex);
                            throw ex;
                        }
                    }
                    break;

                #endregion

                #region EuGetPlatformInfoAndContents
                case "EuGetPlatformInfoAndContents":
                    {
                        var res = (GetPlatformAndContentInfoOrchestratorResult)orchResult;

                        if (res.Status.IsSuccessful)
                        {
                            result.RequestState = ServiceRequestState.Completed;

                            var rf = res.RegistrationFile;
                            var contents = res.Contents;
                            var emContents = new List<IContent>();

                            foreach (var content in contents)
                            {
                                // Entitled contents come from res.Contents and are tagged with the
                                // registration file's serial number as TargetPlatform.
                                emContents.Add(new VelledexContent()
                                {
                                    Id = content.Id,
                                    Name = content.Name,
                                    ContentType = ResolveToLocalTypes(content.ContentType),
                                    Manufacturer = content.Publisher,
                                    Model = "information not available",
                                    Version = content.Version,
                                    Protocol = CommunicationProtocol.Internet,
                                    Details = "information not available",
                                    Size = content.Length,
                                    Location = content.Location,

                                    IsAnUpdate = false,
                                    TargetPlatform = rf.SystemAttributes.SerialNumber
                                });
                            }

                            var allContents = new List<IContent>();
                            var conState = PlatformConnectionState.NotConnected;

                            // Whether InstalledOs is present also decides the connection state.
                            // With an OS the platform is Connected and lists its applications plus
                            // the OS; without one it is NotConnected with an empty installed list.
                            if (rf.Software.InstalledOs != null)
                            {
                                //SOFTWARE
                                var software = rf.Software.Applications;
                                foreach (var app in software)
                                {
                                    allContents.Add(new VelledexContent()
                                    {
                                        Name = app.Name,
                                        ContentType = Content.Application,
                                        Manufacturer = app.Publisher,
                                        Version = app.Version,
                                        Protocol = CommunicationProtocol.Internet,
                                        Details = "information not available",
                                        TargetPlatform = rf.SystemAttributes.SerialNumber
                                    });
                                }

                                allContents.Add(new VelledexContent()
                                {
                                    Name = rf.Software.InstalledOs.OsName,
                                    Version = rf.Software.InstalledOs.Build
                                });

                                conState = PlatformConnectionState.Connected;
                            }
                            else
                            {
                                conState = PlatformConnectionState.NotConnected;
                            }

                            var platform = new DragonProduct()
                            {
                                Id = rf.SystemAttributes.SerialNumber,
                                Name = rf.SystemAttributes.Name,
                                Model = rf.SystemAttributes.Model,
                                Processor = rf.SystemAttributes.Processor,
                                DiskDrive = rf.SystemAttributes.DiskDrive,
                                ConnectionState = conState,
                                ActivationState = ResolveActivationState(rf.RegistrationFlag),
                                MaxMemoryStorage = rf.SystemAttributes.Memory,
                                InstalledContents = allContents,
                                EntitledContents = emContents
                            };

                            result.PlatformId = platform.Name;
                            result.ResultContainer = platform;
                        }
                        else
                        {
                            var ex = (Exception)res.Status.StatusData;

                            _logger.Exception(ex);
                            throw ex;
                        }
                    }
                    break;
                #endregion

                #region EuGetPlatformInfo

                case "EuGetPlatformInfo":
                    {
                        var res = (GetPlatformInfoOrchestratorResult)orchResult;

                        if (res.Status.IsSuccessful)
                        {
                            result.RequestState = ServiceRequestState.Completed;

                            var rf = res.RegistrationFile;

                            // This case always reports NotConnected with empty installed and
                            // entitled lists; only the registration file's system attributes and
                            // flag are mapped.
                            var conState = PlatformConnectionState.NotConnected;

                            var platform = new DragonProduct()
                            {
                                Id = rf.SystemAttributes.SerialNumber,
                                Name = rf.SystemAttributes.Name,
                                Model = rf.SystemAttributes.Model,
                                Processor = rf.SystemAttributes.Processor,
                                DiskDrive = rf.SystemAttributes.DiskDrive,
                                ConnectionState = conState,
                                ActivationState = ResolveActivationState(rf.RegistrationFlag),
                                MaxMemoryStorage = rf.SystemAttributes.Memory,
                                InstalledContents = new List<IContent>(),
                                EntitledContents = new List<IContent>()
                            };

                            result.PlatformId = platform.Name;
                            result.ResultContainer = platform;
                        }
                        else
                        {
                            var ex = (Exception)res.Status.StatusData;

                            _logger.Exception(ex);
                            throw ex;
                        }
                    }
                    break;

                    #endregion

                default:
                    // Unknown work items are logged before the throw, so they appear in the log
                    // even though the catch block in ExecuteOrchestratorAsync logs the thrown
                    // exception again.
                    _logger.Exception(new ArgumentOutOfRangeException(useCaseWorkItem));
                    throw new ArgumentOutOfRangeException(useCaseWorkItem);
            }
            #endregion

            return result;
        }
        #endregion

        #region Event Handlers
        public event EventHandler ProgressChanged;
        public event Action<Guid> OnExecuteRequestStarted;
        public event Action<Guid, ServiceRequestState> OnExecuteRequestCompleted;
        #endregion

        #region Helpers
        /// <summary>
        /// Copies the percentage, mapped state and current work item into the shared snapshot, then
        /// prints and logs it. An orchestrator state outside the five mapped values makes
        /// mapRequestState throw inside this handler.
        /// </summary>
        private void OrchestratorProgressReporter(OrchestratorProgressInfo orchProgress)
        {
            _progressResult.PercentageCompleted = orchProgress.PercentCompletedValue;
            _progressResult.State = mapRequestState(orchProgress.OrchestratorState);
            _progressResult.UseCaseWorkItem = orchProgress.CurrentWorkItem;

            ReportProgressToConsole();
            LogProgress();
        }
        private void RegistrationProgressReporter(RegistrationProgressResult progress)
        {
            Console.WriteLine("IPSOrchestrator, Getting Registration File : " + DateTime.Now.ToLongTimeString() + ":" + progress.State + " : " + progress.PercentCompletedValue + " % completed.");
        }
        /// <summary>
        /// Prints connection progress while ResolveMultipleSpecifiers gathers the connected
        /// platforms.
        /// </summary>
        private void ConProgressReporter(ConnectionProgressResult progress)
        {
            Console.WriteLine("IPSOrchestrator, Getting Registration File : " + DateTime.Now.ToLongTimeString() + ":" + progress.State + " : " + progress.PercentageCompleted + " % completed.");
        }
        private void ReportProgressToConsole()
        {
            Console.WriteLine("IPSOrchestrator : " + DateTime.Now.ToLongTimeString() + ":" + _progressResult.State + " : " + _progressResult.UseCaseWorkItem + ". " + _progressResult.PercentageCompleted + " % completed.");
        }
        /// <summary>
        /// Writes the same text as ReportProgressToConsole to the logger at Info level, so console
        /// and log show identical snapshot values.
        /// </summary>
        private void LogProgress()
        {
            _logger.Info("IPSOrchestrator : " + DateTime.Now.ToLongTimeString() + ":" + _progressResult.State + " : " + _progressResult.UseCaseWorkItem + ". " + _progressResult.PercentageCompleted + " % completed.");
        }

        /// <summary>
        /// Converts the orchestrator's content type to the local Content enumeration value by
        /// value. Names match except that PatchHotfix becomes Hotfix and OsAssociatedProduct
        /// becomes OsAssociated. Any value not listed throws ArgumentOutOfRangeException.
        /// </summary>
        private Content ResolveToLocalTypes(Velledex.InPlant.Common.DataTransferObjects.Types.ContentType contentType)
        {
            switch (contentType)
            {
                case ContentType.Unknown:
                    return Content.Unknown;

                case ContentType.Information:
                    return Content.Information;

                case ContentType.Recipe:
                    return Content.Recipe;

                case ContentType.Utility:
                    return Content.Utility;

                case ContentType.PatchHotfix:
                    return Content.Hotfix;

                case ContentType.Uri:
                    return Content.Uri;

                case ContentType.Firmware:
                    return Content.Firmware;

                case ContentType.Application:
                    return Content.Application;

                case ContentType.Product:
                    return Content.Product;

                case ContentType.Manuals:
                    return Content.Manuals;

                case ContentType.ApplicationAndSupport:
                    return Content.ApplicationAndSupport;

                case ContentType.OsAssociatedProduct:
                    return Content.OsAssociated;

                default:
                    throw new ArgumentOutOfRangeException(contentType.ToString());
            }
        }
        /// <summary>
        /// This is the inverse of ResolveToLocalTypes with the same two renamed pairs, so each of
        /// the twelve listed values survives a round trip through both methods.
        /// </summary>
        private Velledex.InPlant.Common.DataTransferObjects.Types.ContentType ResolveToForeignType(Content contentType)
        {
            switch (contentType)
            {
                case Content.Unknown:
                    return ContentType.Unknown;

                case Content.Information:
                    return ContentType.Information;

                case Content.Utility:
                    return ContentType.Utility;

                case Content.Recipe:
                    return ContentType.Recipe;

                case Content.Uri:
                    return ContentType.Uri;

                case Content.Hotfix:
                    return ContentType.PatchHotfix;

                case Content.Product:
                    return ContentType.Product;

                case Content.Firmware:
                    return ContentType.Firmware;

                case Content.Manuals:
                    return ContentType.Manuals;

                case Content.Application:
                    return ContentType.Application;

                case Content.ApplicationAndSupport:
                    return ContentType.ApplicationAndSupport;

                case Content.OsAssociated:
                    return ContentType.OsAssociatedProduct;

                default:
                    throw new ArgumentOutOfRangeException(contentType.ToString());
            }
        }
        /// <summary>
        /// Logs the raw flag, then maps false to NotActivated and true to Activated.
        /// </summary>
        private PlatformActivationState ResolveActivationState(bool flag)
        {
            _logger.Info("Registration Flag : " + flag);
            return flag == false ? PlatformActivationState.NotActivated : PlatformActivationState.Activated;
        }
        /// <summary>
        /// Maps the five orchestrator states one to one by name. Any other value throws
        /// ArgumentOutOfRangeException with no parameter name.
        /// </summary>
        private ServiceRequestState mapRequestState(OrchestratorState oState)
        {
            switch (oState)
            {
                case OrchestratorState.Started: return ServiceRequestState.Started;
                case OrchestratorState.Cancelled: return ServiceRequestState.Cancelled;
                case OrchestratorState.Failed: return ServiceRequestState.Failed;
                case OrchestratorState.Completed: return ServiceRequestState.Completed;
                case OrchestratorState.Waiting: return ServiceRequestState.Waiting;
                default: throw new ArgumentOutOfRangeException();
            }
        }
        #endregion
    }
}
