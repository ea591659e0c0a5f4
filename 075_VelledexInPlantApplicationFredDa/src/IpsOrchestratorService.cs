/*
 * Connects the application's service requests to an IOrchestratorManager and maps the outcome
 * back. ExecuteOrchestratorAsync turns a ServiceRequestSpecifier into an orchestrator specifier
 * through ResolveSpecifier, runs it on the manager, and turns the typed orchestrator result into a
 * ServiceRequestResult through ResolveResult; both steps switch on the same UseCaseWorkItem names.
 * Any exception on that path comes back as an Error result rather than escaping, and
 * OnExecuteRequestCompleted is raised once per call. Progress runs beside it: the manager's
 * started event seeds a per-request list of work items, OrchestratorProgressReporter updates that
 * list and reports to the caller's IProgress, and the manager's completed event drops both
 * per-request entries. Two locks guard the two dictionaries because progress callbacks need not
 * arrive on the calling thread.
 */
namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Velledex.InPlant.Application.Fred.Common.Helpers;
    using Velledex.InPlant.Application.Fred.Common.Interfaces;
    using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
    using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
    using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
    using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
    using Velledex.InPlant.Application.Fred.LanguageResources;
    using Velledex.InPlant.Common.DataTransferObjects;
    using Velledex.InPlant.Common.Status;
    using Velledex.InPlant.Services.IPS.Orchestrator;
    using Velledex.InPlant.Services.IPS.Orchestrator.Common;
    using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
    using Velledex.InPlant.Services.IPS.OrchestratorManager.Interfaces;
    using Types = Velledex.InPlant.Application.Fred.Common.Interfaces.Types;

    public class IpsOrchestratorService : IOrchestratorService
    {
        /// <summary>
        /// Manufacturer text given to the synthetic operating-system entry and to firmware built
        /// from swappables in several of ResolveResult's mappings.
        /// </summary>
        private const string Epm = "Velledex Process Management";

        /// <summary>
        /// Serves two roles in ResolveResult: applications whose upper-cased Id equals it are
        /// skipped, and the synthetic OS entry is given it as Id, so the operating system is listed
        /// once, as that entry, and not also as an application.
        /// </summary>
        private const string OsId = "TREX_ARM_OS";

        public event Action<Guid> OnExecuteRequestStarted;

        /// <summary>
        /// Raised from ExecuteOrchestratorAsync's finally block with the request's own id and its
        /// final state, which is Completed or Error, since the catch block turns every failure into
        /// Error.
        /// </summary>
        public event Action<Guid, ServiceRequestState> OnExecuteRequestCompleted;

        /// <summary>
        /// Guards _serviceRequestWorkItems and the WorkItemProgressResult objects inside it, which
        /// OrchestratorProgressReporter mutates. Where both locks are held together, this one is
        /// taken first.
        /// </summary>
        private object _serviceRequestWorkItemsLock = new object();

        /// <summary>
        /// Runs the specifiers; the constructor subscribes to its started and completed events,
        /// which drive the per-request progress bookkeeping.
        /// </summary>
        private IOrchestratorManager _orchestratorManager;

        private readonly ILogger _logger;

        private ServiceRequestProgressResult _progressResult;
        /// <summary>
        /// Work items per service request id. Filled by the manager's started event, read and
        /// updated by OrchestratorProgressReporter, and removed by the manager's completed event.
        /// </summary>
        private Dictionary<Guid, List<WorkItemProgressResult>> _serviceRequestWorkItems;
        /// <summary>
        /// The caller's progress sink per service request id. Set by ExecuteOrchestratorAsync
        /// before the manager runs, read by OrchestratorProgressReporter, and removed by the
        /// manager's completed event.
        /// </summary>
        private Dictionary<Guid, IProgress<ServiceRequestProgressResult>> _serviceRequestProgress;

        /// <summary>
        /// Guards _serviceRequestProgress. It is taken on its own in ExecuteOrchestratorAsync and
        /// in the completed handler, and nested inside the work-items lock in
        /// OrchestratorProgressReporter.
        /// </summary>
        private object __serviceRequestProgressLock = new object();

        /// <summary>
        /// The manager must not be null: the constructor subscribes to its events straight away, so
        /// a null manager fails here with a NullReferenceException rather than at the first
        /// request.
        /// </summary>
        public IpsOrchestratorService(IOrchestratorManager orchestratorManager)
        {
            this._orchestratorManager = orchestratorManager;

            // The logger is named after the declaring type of the running constructor, that is
            // this class, found through reflection.
            this._logger =
                new FredLog4NetLogger(
                    System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

            this._progressResult = new ServiceRequestProgressResult();

            _serviceRequestWorkItems = new Dictionary<Guid, List<WorkItemProgressResult>>();
            _serviceRequestProgress = new Dictionary<Guid, IProgress<ServiceRequestProgressResult>>();

            // These subscriptions make the manager's per-request start and end notifications
            // maintain the work-item and progress maps; without them OrchestratorProgressReporter
            // would find no work items and report nothing.
            this._orchestratorManager.OnExecuteRequestStarted += OrchestratorManager_OnExecuteRequestStarted;
            this._orchestratorManager.OnExecuteRequestCompleted += OrchestratorManager_OnExecuteRequestCompleted;
        }

        /// <summary>
        /// Runs one service request end to end: builds credentials, resolves the specifier,
        /// registers the progress sink, awaits the manager, then maps the result. Both a successful
        /// and a failed orchestrator status go through ResolveResult, which decides per use case
        /// whether a failure is thrown or returned as data. Exceptions from any step, including a
        /// throw from ResolveResult, are logged and returned as an Error result holding the
        /// exception; the method itself does not throw for them.
        /// </summary>
        [SuppressMessage(
            category: "StyleCop.CSharp.ReadabilityRules",
            checkId: "SA1118:ParameterMustNotSpanMultipleLines",
            Justification =
                "Allow spanning on Action<>")]
        public async Task<ServiceRequestResult> ExecuteOrchestratorAsync(
            ServiceRequestSpecifier requestSpecifier,
            CancellationToken cancellationToken,
            IProgress<ServiceRequestProgressResult> progress)
        {
            // Completed exactly once on every path, by TrySetResult in either the try or the
            // catch, so the Result read at the end returns a finished value.
            var taskCompletionSource = new TaskCompletionSource<ServiceRequestResult>();

            var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            var serviceRequestResult = new ServiceRequestResult();

            // Placeholder only; both branches below replace it before it is used.
            var userContext = new UserContext();

            OrchestratorSpecifierBase specifier = null;

            var serviceRequestState = ServiceRequestState.Pending;
            try
            {
                var stringToolkit = new StringToolkit();

                // With an account, the user name is used as is and the SecureString password is
                // turned into a plain string by StringToolkit for the orchestrator's UserContext.
                // Without one, both fields are set to empty strings rather than left null.
                if (requestSpecifier.UserAccount != null)
                {
                    var userName = requestSpecifier.UserAccount.UserName;

                    var password = stringToolkit.ConvertToUnSecureString(requestSpecifier.UserAccount.SecurePassword);

                    userContext = new UserContext
                    {
                        UserName = userName,
                        Password = password
                    };
                }
                else
                {
                    userContext = new UserContext
                    {
                        UserName = string.Empty,
                        Password = string.Empty
                    };
                }

                // Resolved before the progress sink is stored, so a request that fails here
                // (unknown use case, wrongly shaped payload, unparsable size) never gets a
                // progress entry and goes straight to the catch block.
                specifier = this.ResolveSpecifier(requestSpecifier);

                lock (__serviceRequestProgressLock)
                {
                    // Keyed by the request's own id; a second request with the same id replaces
                    // the first one's sink. OrchestratorProgressReporter looks the sink up by the
                    // id carried in each orchestrator progress report.
                    this._serviceRequestProgress[requestSpecifier.ServiceRequestId] = progress;
                }

                // A Progress<T> posts its callback to the synchronization context captured when it
                // is constructed, or to the thread pool if there is none, so
                // OrchestratorProgressReporter may run on another thread; that is why the shared
                // maps are locked.
                var ct = cancellationTokenSource.Token;

                // The token passed on comes from a source linked to the caller's token, so
                // cancelling the caller's token reaches the orchestrator.
                var orchResult = await this._orchestratorManager.ExecuteAsync(
                                     specifier,
                                     userContext,
                                     ct,
                                     new Progress<OrchestratorProgressInfo>(this.OrchestratorProgressReporter));

                System.Console.WriteLine("AFTER AWAIT...");

                // Both branches map through ResolveResult with the same use case; they differ only
                // in the state later passed to OnExecuteRequestCompleted. The RequestState inside
                // the returned result comes from ResolveResult and is set separately.
                if (orchResult.Status.IsSuccessful)
                {
                    System.Console.WriteLine("DONE");
                    // PlatformId is overwritten with the request's PlatformId after mapping, so a
                    // PlatformId that ResolveResult took from the platform's registration file
                    // does not survive on this path.
                    serviceRequestResult = this.ResolveResult(requestSpecifier.UseCaseWorkItem, orchResult);
                    serviceRequestResult.PlatformId = requestSpecifier.PlatformId;
                    serviceRequestState = ServiceRequestState.Completed;
                }
                else
                {
                    System.Console.WriteLine("DONE - FAILED");

                    serviceRequestResult = this.ResolveResult(requestSpecifier.UseCaseWorkItem, orchResult);
                    serviceRequestResult.PlatformId = requestSpecifier.PlatformId;
                    // A failed status can still return normally here, for example when
                    // ResolveResult turns a DORDANOR status into an Error result carrying a
                    // message; only failures that ResolveResult throws reach the catch block.
                    serviceRequestState = ServiceRequestState.Error;
                }

                // TrySetResult is used so that completing the source cannot itself throw.
                taskCompletionSource.TrySetResult(serviceRequestResult);
            }
            catch (Exception ex)
            {
                // Reached by exceptions from ResolveSpecifier, from the manager and from
                // ResolveResult. Because serviceRequestResult is only reassigned after
                // ResolveResult returns, here it is still the object created at the top, so
                // PlatformId is not set. Example: an unknown UseCaseWorkItem "Foo" throws
                // ArgumentOutOfRangeException in ResolveSpecifier; the caller gets RequestState
                // Error, ResultContainer holding that exception, and the completed event carries
                // Error.
                this._logger.Exception(ex);

                serviceRequestResult.RequestState = ServiceRequestState.Error;
                serviceRequestResult.ResultContainer = ex;
                serviceRequestState = ServiceRequestState.Error;

                taskCompletionSource.TrySetResult(serviceRequestResult);
            }
            finally
            {
                // Raised from finally so listeners hear about every request, including ones that
                // failed before a specifier was built, by the id the request itself carries.
                if (this.OnExecuteRequestCompleted != null)
                {
                    // Handlers run synchronously on the thread that finishes the request, before
                    // the result is returned to the caller.
                    this.OnExecuteRequestCompleted(
                        requestSpecifier.ServiceRequestId,
                        serviceRequestState);
                }
            }

            // The source was completed above, so this does not block.
            return taskCompletionSource.Task.Result;
        }

        /// <summary>
        /// The resolve specifier.
        /// </summary>
        /// <param name="specifier">
        /// The specifier.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Throws Argument Out Of Range Exception
        /// </exception>
        /// <returns>
        /// The <see cref="OrchestratorSpecifierBase"/>.
        /// </returns>
        [SuppressMessage(
            category: "Microsoft.Maintainability",
            checkId: "CA1502:NotSupportedHighCyclomaticComplexity",
            Justification = "Behavior already test.")]
        [SuppressMessage(
            category: "StyleCop.CSharp.ReadabilityRules",
            checkId: "SA1121:UseBuiltInTypeAlias",
            Justification = "Readability more important")]
        [SuppressMessage(
            category: "StyleCop.CSharp.ReadabilityRules",
            checkId: "SA1129:DoNotUseDefaultValueTypeConstructor",
            Justification = "Use of default constructor is better to understand default state")]
        [SuppressMessage(
            category: "StyleCop.CSharp.ReadabilityRules",
            checkId: "SA1120:CommentsMustContainText",
            Justification = "Case is self explanatory")]
        [SuppressMessage(
            category: "Microsoft.Maintainability",
            checkId: "CA1502:NotSupportedHighCyclomaticComplexity",
            Justification = "Switch statement is used. May be refactored")]
        [SuppressMessage(
            category: "StyleCop.CSharp.ReadabilityRules",
            checkId: "SA1118:ParameterMustNotSpanMultipleLines",
            Justification =
                "Simple select sentence we needed to split the select for a better understanding")]
        [SuppressMessage(
         category: "Microsoft.Reliability",
         checkId: "CA2000:DisposeObjectsBeforeLosingScope",
         Justification = "Stream object should not be disposed because is used in different places")]
        private OrchestratorSpecifierBase ResolveSpecifier(
            ServiceRequestSpecifier specifier)
        {
            // Builds the orchestrator specifier for one use case. Most cases copy ServiceRequestId
            // and PlatformId; cases with a ServiceRequestPayload cast it to a fixed shape, noted
            // per case, and convert IContent items into Content transfer objects, mapping the type
            // with IpsDataResolver.GetForeignType. A payload of the wrong shape throws
            // InvalidCastException, and a size that does not parse throws from long.Parse; both
            // end as Error results in ExecuteOrchestratorAsync. ResolveResult switches on the same
            // names, so a new use case needs a case in both.
            switch (specifier.UseCaseWorkItem)
            {
                // Uses the request's PlatformIds list rather than a single PlatformId; no payload
                // is read.
                case "DcCheckUpdatesPerPlatformId":
                    return new CheckUpdatePerPlatformIdOrchestratorSpecifier()
                    {
                        ServiceRequestId = specifier.ServiceRequestId,
                        PlatformIds = specifier.PlatformIds
                    };

                // The same specifier type as EuGetPlatformInfoAndContents, but without a
                // connection type; ResolveResult maps the two results differently.
                case "DcGetPlatformInstalledContents":
                    {
                        return new GetPlatformAndContentInfoOrchestratorSpecifier()
                        {
                            ServiceRequestId = specifier.ServiceRequestId,
                            PlatformId = specifier.PlatformId
                        };
                    }

                // Only the platform id is needed; the picklist comes back in the orchestrator
                // result.
                case "DcGetPlatformProductPicklist":
                    {
                        return
                            new GetPlatformProductPicklistOrchestratorSpecifier
                                {
                                    PlatformId = specifier.PlatformId
                                };
                    }

                // The same specifier type as DcCheckPlatformUpdates and
                // DcQueryDordanorForContents; only ResolveResult tells them apart, marking these
                // contents as selected and keeping part numbers.
                case "DcCheckPlatformUpdateDc":
                    {
                        return
                            new CheckPlatformUpdateOrchestratorSpecifier
                                {
                                    PlatformId = specifier.PlatformId
                                };
                    }

                case "DcGetPlatformUpdate":
                    {
                        var platformid = specifier.PlatformId;

                        // The payload must be a Tuple whose first item is the contents to fetch
                        // and whose second is the destination; the destination becomes both each
                        // content's TargetedPlatformId and the specifier's DestinationUri.
                        var payload =
                            (Tuple<List<IContent>, string>)specifier.ServiceRequestPayload;

                        var destionationUri = payload.Item2;

                        var dragonContents = payload.Item1;

                        var contents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

                        foreach (var dragonContent in dragonContents)
                        {
                            // A fresh LicenseKey entry per item. Its value is filled only for
                            // packages, and only packages attach it below.
                            var data = new Velledex.InPlant.Common.DataTransferObjects.Data();

                            data.Key = "LicenseKey";

                            if (dragonContent.ContentType == Types.Content.Package)
                            {
                              data.Value = dragonContent.Details;
                            }

                            // Size goes through ToString and long.Parse, so it must print as a
                            // plain integer, or the parse throws and the whole request fails.
                            // Packages are sent with an empty Version. ContentDetails always has
                            // one slot: the LicenseKey entry for a package, a null element for
                            // anything else.
                            var content = new Velledex.InPlant.Common.DataTransferObjects.Content
                            {
                                ContentType = IpsDataResolver.GetForeignType(dragonContent.ContentType),
                                Id = dragonContent.Id,
                                Length = long.Parse(dragonContent.Size.ToString()),
                                Location = dragonContent.Location,
                                Name = dragonContent.Name,
                                Publisher = dragonContent.Manufacturer,
                                Version = dragonContent.ContentType == Types.Content.Package ? string.Empty : dragonContent.Version,
                                ContentDetails = new Velledex.InPlant.Common.DataTransferObjects.Data[]
                                {
                                    dragonContent.ContentType == Types.Content.Package ? data : null
                                },
                                TargetedPlatformId = destionationUri
                            };

                            contents.Add(content);
                        }

                        // Carries the converted contents together with the destination and
                        // platform, in payload order.
                        var result = new GetPlatformMultipleUpdateOrchestratorSpecifier
                                            {
                                                ServiceRequestId = specifier.ServiceRequestId,
                                                Contents = contents.ToArray(),
                                                DestinationUri = destionationUri,
                                                PlatformId = platformid
                                            };

                        return result;
                    }

                case "DcInstalContents":
                    {
                        // The payload must be a List of IContent; each item becomes one Content in
                        // the same order.
                        var payload = (List<IContent>)specifier.ServiceRequestPayload;

                        var dataContents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

                        foreach (var dragonContent in payload)
                        {
                            var data = new Velledex.InPlant.Common.DataTransferObjects.Data();

                            data.Key = "LicenseKey";

                            // Details is copied for every item, but the entry reaches the
                            // orchestrator only for packages, through the single ContentDetails
                            // slot below; other types get a null element.
                            data.Value = dragonContent.Details;

                            dataContents.Add(new Velledex.InPlant.Common.DataTransferObjects.Content()
                            {
                                ContentType = IpsDataResolver.GetForeignType(dragonContent.ContentType),
                                Id = dragonContent.Id,
                                Length = long.Parse(dragonContent.Size.ToString()),
                                Location = dragonContent.Location,
                                Name = dragonContent.Name,
                                Publisher = dragonContent.Manufacturer,
                                Version = dragonContent.Version.ToString(),
                                ContentDetails = new Velledex.InPlant.Common.DataTransferObjects.Data[]
                                                                         {
                                                                             dragonContent.ContentType
                                                                             == Types.Content.Package
                                                                                 ? data
                                                                                 : null
                                                                         }
                            });
                        }

                        // The converted contents are sent as one download-and-install request for
                        // the platform.
                        var result = 
                        new DcDownloadAndInstallOrchestratorSpecifier()
                            {
                                ServiceRequestId = specifier.ServiceRequestId,
                                Contents = dataContents.ToArray(),
                                PlatformId = specifier.PlatformId
                            };
                        
                        return result;
                    }

                case "DcRegisterPlatformContents":
                    {
                        // The payload must be an object array with the installed contents at index
                        // 0 and the available contents at index 1, each castable to IEnumerable of
                        // IContent.
                        var payload = (object[])specifier.ServiceRequestPayload;

                        var installedContents = (IEnumerable<IContent>)payload[0];

                        var availableContents = (IEnumerable<IContent>)payload[1];

                        var dataContents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

                        // An installed item is marked Installed when an available item has the
                        // same Id, and Licensed otherwise. Example: installed {A, B} and available
                        // {B, C} give A Licensed, B Installed, then B Licensed and C Licensed from
                        // the next loop, so B is sent twice with different statuses.
                        foreach (var content in installedContents)
                        {
                            dataContents.Add(new Velledex.InPlant.Common.DataTransferObjects.Content()
                            {
                                ContentType = IpsDataResolver.GetForeignType(content.ContentType),
                                Id = content.Id,
                                Length = long.Parse(content.Size.ToString()),
                                Location = content.Location,
                                Name = content.Name,
                                Publisher = content.Manufacturer,
                                Version = content.Version.ToString(),
                                ContentStatus =
                                                availableContents.Any(x => x.Id == content.Id)
                                                    ? Velledex.InPlant.Common.DataTransferObjects.ContentStatus.Installed
                                                    : Velledex.InPlant.Common.DataTransferObjects.ContentStatus.Licensed
                            });
                        }

                        // Every available item is added as Licensed, after the installed ones,
                        // regardless of whether it was also installed.
                        foreach (var content in availableContents)
                        {
                            dataContents.Add(new Velledex.InPlant.Common.DataTransferObjects.Content()
                            {
                                ContentType = IpsDataResolver.GetForeignType(content.ContentType),
                                Id = content.Id,
                                Length = long.Parse(content.Size.ToString()),
                                Location = content.Location,
                                Name = content.Name,
                                Publisher = content.Manufacturer,
                                Version = content.Version.ToString(),
                                ContentStatus = Velledex.InPlant.Common.DataTransferObjects.ContentStatus.Licensed
                            });
                        }

                        return new DoPlatformRegistrationOrchestratorSpecifier()
                                        {
                                            PlatformId = specifier.PlatformId,
                                            ServiceRequestId = specifier.ServiceRequestId,
                                            Contents = dataContents.ToArray()
                                        };
                    }

                case "DcExportContentsFromDordanor":
                    {
                        var dataContents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

                        var fileDefinitions =
                            new List<Velledex.InPlant.Common.DataTransferObjects.RegistrationFile>();

                        var contentTargetLocation = string.Empty;

                        // The payload must be an object array: the target location string at index
                        // 0 and a List of IContent at index 1.
                        var payload = (object[])specifier.ServiceRequestPayload;

                        var contents = (List<IContent>)payload[1];

                        contentTargetLocation = (string)payload[0];

                        foreach (var content in contents)
                        {
                            // Nothing is rebuilt here: FileDefinition items must carry a
                            // RegistrationFile as SourceObject and every other item a Content
                            // transfer object, or the cast throws. The file-definition entries
                            // that ResolveResult builds for local repository and import results
                            // set SourceObject to the registration file, which matches this cast.
                            if (content.ContentType == Types.Content.FileDefinition)
                            {
                                fileDefinitions.Add(((Velledex.InPlant.Common.DataTransferObjects.RegistrationFile)content.SourceObject));
                            }
                            else
                            {
                                dataContents.Add(((Velledex.InPlant.Common.DataTransferObjects.Content)content.SourceObject));
                            }
                        }

                        return new ExportContentsOrchestratorSpecifier()
                                        {
                                            ServiceRequestId = specifier.ServiceRequestId,
                                            Contents = dataContents.ToArray(),
                                            ContentTargetLocation = contentTargetLocation,
                                            RegistrationFiles = fileDefinitions.ToArray()
                                        };
                    }

                case "DcDoPlatformUninstall":
                    {
                        // The payload must be a List of DragonContent exactly; a List of IContent
                        // fails the cast even when every element is a DragonContent, because List
                        // casts are not covariant. Only the ids are sent.
                        var dragonContents = (List<DragonContent>)specifier.ServiceRequestPayload;

                        return
                            new DoPlatformUninstallationOrchestratorSpecifier()
                                {
                                    PlatformId = specifier.PlatformId,
                                    ContentIds = dragonContents.Select(content => content.Id).ToArray()
                                };
                    }

                case "DcCheckContentsLicensefromDordanor":
                    {
                        // The payload must be a List of IContent. The size is printed with the
                        // invariant culture before parsing, and no ContentDetails are attached.
                        var dragonContents = (List<IContent>)specifier.ServiceRequestPayload;

                        var dataContents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

                        foreach (var dragonContent in dragonContents)
                        {
                            dataContents.Add(new Velledex.InPlant.Common.DataTransferObjects.Content
                            {
                                ContentType = IpsDataResolver.GetForeignType(dragonContent.ContentType),
                                Id = dragonContent.Id,
                                Length =
                                    long.Parse(
                                        dragonContent.Size.ToString(
                                            System.Globalization.CultureInfo.InvariantCulture)),
                                Location = dragonContent.Location,
                                Name = dragonContent.Name,
                                Publisher = dragonContent.Manufacturer,
                                Version = dragonContent.Version.ToString()
                            });
                        }

                        // PreRegister is set for this use case only.
                        return
                            new CheckContentLicenseOrchestratorSpecifier()
                                {
                                    Contents = dataContents.ToArray(),
                                    PlatformId = specifier.PlatformId,
                                    PreRegister = true
                                };
                    }

                case "DcDoPlatformRegistration":
                    {
                        // The payload must be an ObservableCollection of IContent (or a type
                        // derived from it); a plain List fails the cast.
                        var dragonContents =
                            (ObservableCollection<IContent>)specifier.ServiceRequestPayload;

                        var dataContents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

                        foreach (var dragonContent in dragonContents)
                        {
                            // As in the install case, Details is copied for every item but only
                            // packages carry the LicenseKey entry; other types get a null element
                            // in the single ContentDetails slot.
                            var data = new Velledex.InPlant.Common.DataTransferObjects.Data();

                            data.Key = "LicenseKey";

                            data.Value = dragonContent.Details;

                            dataContents.Add(new Velledex.InPlant.Common.DataTransferObjects.Content()
                            {
                                ContentType = IpsDataResolver.GetForeignType(dragonContent.ContentType),
                                Id = dragonContent.Id,
                                Length =
                                    long.Parse(
                                        dragonContent.Size.ToString(
                                            System.Globalization.CultureInfo.InvariantCulture)),
                                Location = dragonContent.Location,
                                Name = dragonContent.Name,
                                Publisher = dragonContent.Manufacturer,
                                Version = dragonContent.Version.ToString(),
                                ContentDetails = new Velledex.InPlant.Common.DataTransferObjects.Data[]
                                {
                                    dragonContent.ContentType
                                    == Types.Content.Package
                                        ? data
                                        : null
                                }
                            });
                        }

                        return new DoPlatformRegistrationOrchestratorSpecifier()
                                    {
                                        Contents = dataContents.ToArray(),
                                        PlatformId = specifier.PlatformId
                                    };
                    }

                // Both of these names build the same platform-only specifier, and ResolveResult
                // handles them in one shared case.
                case "DcCheckPlatformUpdates":
                    {
                        return new CheckPlatformUpdateOrchestratorSpecifier
                                    {
                                        PlatformId = specifier.PlatformId
                                    };
                    }

                case "DcQueryDordanorForContents":
                    {
                        return new CheckPlatformUpdateOrchestratorSpecifier
                                    {
                                        PlatformId = specifier.PlatformId
                                    };
                    }

                case "EuActivatePlatform":
                    {
                        return new ActivatePlatformOrchestratorSpecifier()
                                    {
                                        ServiceRequestId = specifier.ServiceRequestId,
                                        PlatformId = specifier.PlatformId
                                    };
                    }

                case "EuActivatePlatformOffline":
                    {
                        // The payload is the activation key and must be a string; a null payload
                        // passes the cast and sends a null key.
                        return new ActivatePlatformOfflineOrchestratorSpecifier
                                    {
                                        ServiceRequestId = specifier.ServiceRequestId,
                                        PlatformId = specifier.PlatformId,
                                        ActivationKey = (string)specifier.ServiceRequestPayload
                                    };
                    }

                case "EuCheckPlatformUpdate":
                    {
                        return new CheckPlatformUpdateOrchestratorSpecifier()
                                    {
                                        ServiceRequestId = specifier.ServiceRequestId,
                                        PlatformId = specifier.PlatformId
                                    };
                    }

                case "EuCheckPcUpdate":
                    {
                        return new CheckPcComponentUpdateOrchestratorSpecifier()
                                    {
                                        ServiceRequestId = specifier.ServiceRequestId,
                                        PlatformId = specifier.PlatformId
                                    };
                    }

                case "EuCheckMultiplePlatformUpdates":
                    {
                        // The payload must be a List of IPlatform; only the ids are sent, in list
                        // order.
                        var platformList = (List<IPlatform>)specifier.ServiceRequestPayload;

                        return new CheckPlatformsUpdateOrchestratorSpecifier()
                                    {
                                        ServiceRequestId = specifier.ServiceRequestId,
                                        PlatformIds = platformList.Select(platform => platform.Id).ToArray()
                                    };
                    }

                // Shares its specifier with EuCheckLocalRepo; the payload string is the location
                // to read contents from, and ResolveResult maps both results in one case.
                case "EuGetSupportInformation":
                    {
                        return new ViewLocalContentsOrchestratorSpecifier()
                                    {
                                        ServiceRequestId = specifier.ServiceRequestId,
                                        PlatformId = specifier.PlatformId,
                                        ContentSourceLocation = (string)specifier.ServiceRequestPayload
                                    };
                    }

                case "EuDoPlatformInstallation":
                    {
                        // Every converted item is marked Licensed; the payload can be any
                        // IEnumerable of IContent.
                        var eContents = (IEnumerable<IContent>)specifier.ServiceRequestPayload;

                        var platformInstallContents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

                        foreach (var eContent in eContents)
                        {
                            platformInstallContents.Add(new Velledex.InPlant.Common.DataTransferObjects.Content()
                            {
                                ContentType = IpsDataResolver.GetForeignType(eContent.ContentType),
                                Id = eContent.Id,
                                Length = long.Parse(eContent.Size.ToString()),
                                Location = eContent.Location,
                                Name = eContent.Name,
                                Publisher = eContent.Manufacturer,
                                Version = eContent.Version.ToString(),
                                ContentStatus = Velledex.InPlant.Common.DataTransferObjects.ContentStatus.Licensed
                            });
                        }

                        return new DoPlatformInstallationPart1OrchestratorSpecifier()
                                    {
                                        ServiceRequestId = specifier.ServiceRequestId,
                                        Contents = platformInstallContents.ToArray(),
                                        PlatformId = specifier.PlatformId
                                    };
                    }

                case "EuRegisterPlatformInstall":
                    {
                        // Same two-element payload shape as DcRegisterPlatformContents, but the
                        // contents sent are built from index 1 only, each marked Licensed, so no
                        // Installed status is produced for this use case.
                        var payload = (object[])specifier.ServiceRequestPayload;

                        var installedContents = (IEnumerable<IContent>)payload[0];

                        var availableContents = (IEnumerable<IContent>)payload[1];

                        var dataContents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

                        foreach (var content in availableContents)
                        {
                            dataContents.Add(new Velledex.InPlant.Common.DataTransferObjects.Content()
                            {
                                ContentType = IpsDataResolver.GetForeignType(content.ContentType),
                                Id = content.Id,
                                Length = long.Parse(content.Size.ToString()),
                                Location = content.Location,
                                Name = content.Name,
                                Publisher = content.Manufacturer,
                                Version = content.Version.ToString(),
                                ContentStatus =
                                    Velledex.InPlant.Common.DataTransferObjects.ContentStatus.Licensed
                                                                         });
                        }

                        return new RegisterPlatformInstallOrchestratorSpecifier()
                                      {
                                          PlatformId = specifier.PlatformId,
                                          ServiceRequestId = specifier.ServiceRequestId,
                                          Contents = dataContents.ToArray()
                                      };
                    }

                case "EuGetPlatformUpdate":
                    {
                        var targetPlatformSerialNumber = string.Empty;

                        // The payload must be an object array: a string at index 0, the
                        // DragonContent to fetch at index 1, and an optional destination string at
                        // index 2.
                        var payload = (object[])specifier.ServiceRequestPayload;

                        targetPlatformSerialNumber = (string)payload[0];

                        var dragonContent = (DragonContent)payload[1];

                        var destinationUri = string.Empty;
                        // The destination is read only when the array has exactly three elements.
                        // Example: {serial, content} leaves it empty, {serial, content, path} uses
                        // path, and a fourth element would leave it empty again.
                        if (payload.Length == 3)
                        {
                            destinationUri = (string)payload[2];
                        }

                        var dataList = new List<Velledex.InPlant.Common.DataTransferObjects.Data>();

                        // A package sends one LicenseKey entry built from Details.
                        if (dragonContent.ContentType == Types.Content.Package)
                        {
                            dataList.Add(new Velledex.InPlant.Common.DataTransferObjects.Data() { Key = "LicenseKey", Value = dragonContent.Details });
                        }
                        else if (dragonContent.ContentType == Types.Content.PackageConsolidation)
                        {
                            // A package consolidation must carry a Content transfer object as
                            // SourceObject; each key and value pair of its ContentDetails is
                            // copied into a new Data object, so the outgoing content does not hold
                            // the source's Data instances.
                            var pkgConsolidationContent = (Velledex.InPlant.Common.DataTransferObjects.Content)dragonContent.SourceObject;

                            foreach (var data in pkgConsolidationContent.ContentDetails)
                            {
                                dataList.Add(new Velledex.InPlant.Common.DataTransferObjects.Data() { Key = data.Key, Value = data.Value });
                            }
                        }

                        // ContentDetails is the collected list only for packages and package
                        // consolidations; any other type sends null. Packages send an empty
                        // Version, and InstallType is passed through.
                        var content = new Velledex.InPlant.Common.DataTransferObjects.Content
                        {
                            ContentType = IpsDataResolver.GetForeignType(dragonContent.ContentType),
                            Id = dragonContent.Id,
                            Length = long.Parse(dragonContent.Size.ToString()),
                            Location = dragonContent.Location,
                            Name = dragonContent.Name,
                            Publisher = dragonContent.Manufacturer,
                            Version = dragonContent.ContentType == Types.Content.Package ? string.Empty : dragonContent.Version,
                            ContentDetails = dragonContent.ContentType == Types.Content.Package || dragonContent.ContentType == Types.Content.PackageConsolidation ? dataList.ToArray() : null,
                            InstallType = dragonContent.InstallType
                        };

                        return new Velledex.InPlant.Services.IPS.Orchestrator.
                            GetPlatformUpdateOrchestratorSpecifier
                                {
                                    ServiceRequestId = specifier.ServiceRequestId,
                                    Content = content,
                                    ContentTargetLocation = destinationUri,
                                    PlatformId = specifier.PlatformId
                                };
                    }

                case "EuDownloadPcUpdate":
                    {
                        // Same conversion as EuTransformPcUpdate and EuDoSystemInstallation; the
                        // three cases differ only in the specifier type they build.
                        var contents = (IEnumerable<IContent>)specifier.ServiceRequestPayload;

                        var checkPcUpdateContents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

                        foreach (var content in contents)
                        {
                            checkPcUpdateContents.Add(new Velledex.InPlant.Common.DataTransferObjects.Content()
                            {
                                ContentType = IpsDataResolver.GetForeignType(content.ContentType),
                                Id = content.Id,
                                Length = long.Parse(content.Size.ToString()),
                                Location = content.Location,
                                Name = content.Name,
                                Publisher = content.Manufacturer,
                                Version = content.Version.ToString()
                            });
                        }

                        return new DoPcComponentDownloadOrchestratorSpecifier
                                    {
                                        ServiceRequestId = specifier.ServiceRequestId,
                                        Contents = checkPcUpdateContents.ToArray(),
                                        PlatformId = specifier.PlatformId
                                    };
                    }

                case "EuTransformPcUpdate":
                    {
                        var contents = (IEnumerable<IContent>)specifier.ServiceRequestPayload;

                        var checkPcUpdateContents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

                        foreach (var content in contents)
                        {
                            checkPcUpdateContents.Add(new Velledex.InPlant.Common.DataTransferObjects.Content()
                            {
                                ContentType = IpsDataResolver.GetForeignType(content.ContentType),
                                Id = content.Id,
                                Length = long.Parse(content.Size.ToString()),
                                Location = content.Location,
                                Name = content.Name,
                                Publisher = content.Manufacturer,
                                Version = content.Version.ToString()
                            });
                        }

                        return new DoPcComponentTransformOrchestratorSpecifier
                        {
                            ServiceRequestId = specifier.ServiceRequestId,
                            Contents = checkPcUpdateContents.ToArray(),
                            PlatformId = specifier.PlatformId
                        };
                    }

                case "EuDoSystemInstallation":
                    {
                        var contents =
                            (IEnumerable<IContent>)specifier.ServiceRequestPayload;

                        var checkPcUpdateContents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

                        foreach (var content in contents)
                        {
                            checkPcUpdateContents.Add(new Velledex.InPlant.Common.DataTransferObjects.Content()
                            {
                                ContentType = IpsDataResolver.GetForeignType(content.ContentType),
                                Id = content.Id,
                                Length = long.Parse(content.Size.ToString()),
                                Location = content.Location,
                                Name = content.Name,
                                Publisher = content.Manufacturer,
                                Version = content.Version.ToString()
                            });
                        }

                        return new DoPcComponentInstallationOrchestratorSpecifier
                        {
                            ServiceRequestId = specifier.ServiceRequestId,
                            Contents = checkPcUpdateContents.ToArray(),
                            PlatformId = specifier.PlatformId
                        };
                    }

                case "EuGetPlatformInfoAndContents":
                    {
                        // The request's connection type is translated by IpsDataResolver, which is
                        // the only difference from DcGetPlatformInstalledContents.
                        return
                            new GetPlatformAndContentInfoOrchestratorSpecifier
                                {
                                    ServiceRequestId = specifier.ServiceRequestId,
                                    PlatformId = specifier.PlatformId,
                                    PlatformConnectionType =
                                    IpsDataResolver
                                    .GetIpsConnectionType(
                                        specifier.PlatformConnectionType)
                                };
                    }

                case "EuGetPlatformInfo":
                    {
                        return new GetPlatformInfoOrchestratorSpecifier()
                                    {
                                        ServiceRequestId = specifier.ServiceRequestId,
                                        PlatformId = specifier.PlatformId
                                    };
                    }

                case "EuGetCachedRfs":
                    {
                        // The payload must be a List of strings, one platform id each.
                        return new GetCachedPlatformsRfOrchestratorSpecifier
                                     {
                                         ServiceRequestId = specifier.ServiceRequestId,
                                         PlatformIds = (List<string>)specifier.ServiceRequestPayload
                                     };
                    }

                case "EuDoPlatformUninstallation":
                    {
                        // The payload must be a List of IContent. Ids go out twice: as ContentIds,
                        // and inside minimal Content objects with only Id, Version and Installed
                        // status.
                        var contenIds = (List<IContent>)specifier.ServiceRequestPayload;

                        var contents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

                        foreach (var content in contenIds)
                        {
                            contents.Add(new Velledex.InPlant.Common.DataTransferObjects.Content { Id = content.Id, Version = content.Version, ContentStatus = Velledex.InPlant.Common.DataTransferObjects.ContentStatus.Installed });
                        }

                        return
                            new DoPlatformUninstallationOrchestratorSpecifier()
                                {
                                    ServiceRequestId = specifier.ServiceRequestId,
                                    PlatformId = specifier.PlatformId,
                                    ContentIds = contenIds.Select(content => content.Id).ToArray(),
                                    Contents = contents.ToArray()
                                };
                    }

                case "EuExportContents":
                    {
                        // Unlike DcExportContentsFromDordanor, non-file contents are rebuilt from
                        // the IContent fields instead of taken from SourceObject; file definitions
                        // still need a RegistrationFile as SourceObject.
                        var dataContents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

                        var fileDefinitions =
                            new List<Velledex.InPlant.Common.DataTransferObjects.RegistrationFile>();

                        var contentTargetLocation = string.Empty;

                        var payload = (object[])specifier.ServiceRequestPayload;

                        // Payload layout: target location string at index 0, List of IContent at
                        // index 1.
                        var contents = (List<IContent>)payload[1];

                        contentTargetLocation = (string)payload[0];

                        foreach (var content in contents)
                        {
                            if (content.ContentType == Types.Content.FileDefinition)
                            {
                                fileDefinitions.Add(((Velledex.InPlant.Common.DataTransferObjects.RegistrationFile)content.SourceObject));
                            }
                            else
                            {
                                dataContents.Add(new Velledex.InPlant.Common.DataTransferObjects.Content()
                                {
                                    ContentType = IpsDataResolver.GetForeignType(content.ContentType),
                                    Id = content.Id,
                                    Length = long.Parse(content.Size.ToString()),
                                    Location = content.Location,
                                    Name = content.Name,
                                    Publisher = content.Manufacturer,
                                    Version = content.Version
                                });
                            }
                        }

                        return new ExportContentsOrchestratorSpecifier()
                        {
                            ServiceRequestId = specifier.ServiceRequestId,
                            Contents = dataContents.ToArray(),
                            ContentTargetLocation = contentTargetLocation,
                            RegistrationFiles = fileDefinitions.ToArray()
                        };
                    }

                case "EuImportContents":
                    {
                        var dataContents = new List<Velledex.InPlant.Common.DataTransferObjects.Content>();

                        var fileDefinitions =
                            new List<Velledex.InPlant.Common.DataTransferObjects.RegistrationFile>();

                        // Only index 1 of the object-array payload is read here, but the array
                        // must still have at least two elements.
                        var payload = (object[])specifier.ServiceRequestPayload;

                        var contents = (List<IContent>)payload[1];

                        foreach (var content in contents)
                        {
                            if (content.ContentType == Types.Content.FileDefinition)
                            {
                                fileDefinitions.Add(((Velledex.InPlant.Common.DataTransferObjects.RegistrationFile)content.SourceObject));
                            }
                            else
                            {
                                // Unlike export, import also carries InstallType and the content
                                // details that GetDdContentDetails builds from DdDetails.
                                dataContents.Add(new Velledex.InPlant.Common.DataTransferObjects.Content()
                                {
                                    ContentType = IpsDataResolver.GetForeignType(content.ContentType),
                                    Id = content.Id,
                                    Length = long.Parse(content.Size.ToString()),
                                    Location = content.Location,
                                    Name = content.Name,
                                    Publisher = content.Manufacturer,
                                    Version = content.Version,
                                    InstallType = content.InstallType,
                                    ContentDetails = IpsDataResolver.GetDdContentDetails(content.DdDetails)
                                });
                            }
                        }

                        return new ImportContentsOrchestratorSpecifier()
                        {
                            ServiceRequestId = specifier.ServiceRequestId,
                            Contents = dataContents.ToArray(),
                            RegistrationFiles = fileDefinitions.ToArray()
                        };
                    }

                case "EuCheckLocalRepo":
                    {
                        // Identical to EuGetSupportInformation: the payload string is the location
                        // to read contents from.
                        return new ViewLocalContentsOrchestratorSpecifier()
                        {
                            ServiceRequestId = specifier.ServiceRequestId,
                            PlatformId = specifier.PlatformId,
                            ContentSourceLocation = (string)specifier.ServiceRequestPayload
                        };
                    }

                default:
                    {
                        // The message argument is the parameter name, so ParamName carries the
                        // unknown use case; ExecuteOrchestratorAsync turns the exception into an
                        // Error result.
                        throw new ArgumentOutOfRangeException(specifier.UseCaseWorkItem);
                    }
            }
        }

        /// <summary>
        /// The resolve result.
        /// </summary>
        /// <param name="useCaseWorkItem">
        /// The use case work item.
        /// </param>
        /// <param name="orchResult">
        /// The orchestrator result
        /// </param>
        /// <exception cref="InvalidOperationException">
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Throws Argument Out Of Range Exception
        /// </exception>
        /// <returns>
        /// The <see cref="ServiceRequestResult"/>.
        /// </returns>
        [SuppressMessage(
            category: "StyleCop.CSharp.ReadabilityRules",
            checkId: "SA1121:UseBuiltInTypeAlias",
            Justification = "Readability more important")]
        [SuppressMessage(
            category: "StyleCop.CSharp.ReadabilityRules",
            checkId: "SA1648:InheritDocMustBeUsedWithInheritingClass",
            Justification = "Reviewed. Suppression is OK here.")]
        [SuppressMessage(
            category: "StyleCop.CSharp.ReadabilityRules",
            checkId: "SA1118:ParameterMustNotSpanMultipleLines",
            Justification =
                "Simple select sentence we needed to split the select for a better understanding")]
        [SuppressMessage(
            category: "StyleCop.CSharp.Readability", 
            checkId: "SA1615:ElementReturnValueMustBeDocumented", 
            Justification = "Return statement is well documented")]
        private ServiceRequestResult ResolveResult(
            string useCaseWorkItem,
            object orchResult)
        {
            // Maps an orchestrator result to a ServiceRequestResult for one use case. Each case
            // casts orchResult to its own result type, so a result of another type throws
            // InvalidCastException. On success the contents or platform are rebuilt as
            // DragonContent or DragonProduct objects in ResultContainer. On failure a case either
            // throws, which ExecuteOrchestratorAsync turns into an Error result holding the
            // exception, or returns an Error result with a DORDANOR message as data, or, in a few
            // cases, returns the result untouched.
            var serviceRequestResult = new ServiceRequestResult();

            // Used throughout to turn byte counts into the human-readable size strings shown on
            // contents and platforms.
            var fileToolkit = new FileToolkit();

            switch (useCaseWorkItem)
            {
                case "DcGetPlatformInstalledContents":
                    {
                        var result =
                            (GetPlatformAndContentInfoOrchestratorResult)orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            // Setting the state before building is harmless: if a later step
                            // throws, ExecuteOrchestratorAsync discards this object and returns
                            // its own Error result.
                            serviceRequestResult.RequestState = ServiceRequestState.Completed;

                            // === 1. ITEMS ====
                            var registrationFile = result.RegistrationFile;

                            var items = new List<IContent>();

                            // A platform counts as Reachable only when its registration file
                            // reports an installed OS.
                            var platformState = PlatformConnectionState.NotReachable;

                            // Applications are read only when an OS is reported; without one the
                            // platform is returned with no installed contents, apart from any
                            // swappable firmware added below.
                            if (registrationFile.Software.InstalledOs != null)
                            {
                                var applications = registrationFile.Software.Applications;

                                foreach (var application in applications)
                                {
                                    // A version ending in a dot gets a trailing zero. Example:
                                    // "2.1." becomes "2.1.0"; "2.1" is unchanged, and "." alone is
                                    // unchanged because the match must be at an index above 0.
                                    if (application.Version.IndexOf('.', application.Version.Length - 1) > 0)
                                    {
                                        application.Version = application.Version + "0";
                                    }

                                    // Drivers, firmware, firmware modules, hardware and the OS
                                    // application are left out of the application list; the OS is
                                    // added separately below with its own fields, and firmware
                                    // comes from the swappables.
                                    if (application.Type != Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Driver
                                        && application.Type != Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Firmware
                                        && application.Type != Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Firmware_Module
                                        && application.Type != Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Hardware
                                        && application.Id.ToUpper() != OsId)
                                    {
                                        // An empty InstalledDate is kept empty; any other value is
                                        // parsed and shown as a short date in the current culture.
                                        var content = new DragonContent
                                        {
                                            Id = application.Id,
                                            Name = application.Name,
                                            ContentType = IpsDataResolver.GetLocalType(application.Type),
                                            Manufacturer = application.Publisher,
                                            Protocol = Types.CommunicationProtocol.FTP,
                                            Details = "information not available",
                                            IsAnUpdate = false,
                                            TargetPlatform = registrationFile.SystemAttributes.SerialNumber,

                                            InstalledDate = application.InstalledDate == string.Empty ? application.InstalledDate : IpsDataResolver.ParseToDateTime(application.InstalledDate).ToShortDateString(),
                                            Version = IpsDataResolver.GetVersion(application.Version, application.Type, false)
                                        };

                                        // Function contents get an expiration date looked up with
                                        // the platform serial number joined to the application id,
                                        // across the whole application list.
                                        if (application.Type == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Function)
                                        {
                                            content.ExpirationDate = IpsDataResolver.GetExpirationDate(
                                                registrationFile.SystemAttributes.SerialNumber + application.Id,
                                                applications);
                                        }

                                        // Package contents are passed to GetDdInformation, and the
                                        // content it returns replaces the one built here.
                                        if (application.Type == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Package)
                                        {
                                            content = IpsDataResolver.GetDdInformation(content, null);
                                        }

                                        items.Add(content);
                                    }
                                }

                                // The synthetic OS entry uses OsId and Epm and shows the build as
                                // its version, with a not-available installed date.
                                items.Add(new DragonContent
                                {
                                    Name = registrationFile.Software.InstalledOs.OsName,
                                    ContentType = Types.Content.OperatingSystem,
                                    Id = OsId,
                                    Version = registrationFile.Software.InstalledOs.Build,
                                    Manufacturer = Epm,
                                    TargetPlatform = registrationFile.SystemAttributes.SerialNumber,
                                    InstalledDate = MainResources.NotAvailable
                                });

                                platformState = PlatformConnectionState.Reachable;
                            }
                            else
                            {
                                platformState = PlatformConnectionState.NotReachable;
                            }

                            // DiskDrive and Memory are parsed as doubles with a null treated as
                            // "0", so a missing value shows as a zero size instead of failing.
                            var platform = new DragonProduct
                            {
                                Id = registrationFile.SystemId,
                                Name = registrationFile.SystemAttributes.Name,
                                Model = registrationFile.SystemAttributes.Model,
                                Processor = registrationFile.SystemAttributes.Processor,
                                DiskDrive =
                                    fileToolkit.GetHumanReadableFileSize(
                                        double.Parse(registrationFile.SystemAttributes.DiskDrive ?? "0")),
                                ConnectionState = platformState,
                                ActivationState =
                                    IpsDataResolver.GetActivationState(
                                        registrationFile.RegistrationFlag),
                                MaxMemoryStorage =
                                    fileToolkit.GetHumanReadableFileSize(
                                        double.Parse(registrationFile.SystemAttributes.Memory ?? "0")),
                                InstalledContents = items,
                                EntitledContents = null,
                                Swappables = new List<ISwappable>()
                            };

                            // OsName and OsBuild stay unset when no OS is reported.
                            if (registrationFile.Software.InstalledOs != null)
                            {
                                platform.OsName = registrationFile.Software.InstalledOs.OsName;
                                platform.OsBuild = registrationFile.Software.InstalledOs.Build;
                            }

                            var swappables = registrationFile.Swappables;

                            // Runs whether or not an OS was reported, so swappable firmware can
                            // appear on an otherwise empty platform.
                            foreach (var swappableDto in swappables)
                            {
                                // A swappable without applications still gets its DragonSwappable
                                // entry below; only its firmware list is skipped.
                                if (swappableDto.Applications != null)
                                {
                                    foreach (var swappableContent in swappableDto.Applications)
                                    {
                                        // Built as Firmware from the swappable's application
                                        // before GetFirmware resolves it against the swappable's
                                        // model type.
                                        var dragonContent =
                                            new DragonContent
                                                {
                                                    Name = swappableContent.Name,
                                                    ContentType = Types.Content.Firmware,
                                                    Id = swappableContent.Id,
                                                    Version = swappableContent.Version,
                                                    Manufacturer = Epm,
                                                    TargetPlatform = registrationFile.SystemAttributes.SerialNumber,
                                                    InstalledDate = swappableContent.InstalledDate == string.Empty ? swappableContent.InstalledDate : IpsDataResolver.ParseToDateTime(swappableContent.InstalledDate).ToShortDateString()
                                                };

                                        dragonContent = IpsDataResolver.GetFirmware(dragonContent,  swappableDto.ModelType);

                                        // A null Id after GetFirmware drops the entry. For kept
                                        // entries, Id and InstalledDate are set again from the
                                        // swappable application, so any values GetFirmware put
                                        // there are overwritten, and the version is normalized as
                                        // firmware.
                                        if (dragonContent.Id != null)
                                        {
                                            dragonContent.Version = IpsDataResolver.GetVersion(dragonContent.Version, Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Firmware, false);
                                            dragonContent.Id = swappableContent.Id;
                                            dragonContent.InstalledDate = swappableContent.InstalledDate == string.Empty ? swappableContent.InstalledDate : IpsDataResolver.ParseToDateTime(swappableContent.InstalledDate).ToShortDateString();
                                            // items is the same list object already assigned to
                                            // platform.InstalledContents, so firmware added here
                                            // shows up on the platform.
                                            items.Add(dragonContent);
                                        }
                                    }
                                }

                                // The module type enum is passed by its name to
                                // GetFirmwareModuleType.
                                platform.Swappables.Add(new DragonSwappable
                                                            {
                                                                SerialNumber = swappableDto.SerialNumber,
                                                                ModelName = swappableDto.ModelName,
                                                                ModelRevision = swappableDto.ModelRevision,
                                                                ModuleType = IpsDataResolver.GetFirmwareModuleType(swappableDto.ModuleType.ToString())
                                                            });
                            }

                            // Add platform as return value
                            serviceRequestResult.PlatformId = platform.Id;
                            // Unlike other single-platform cases, the DragonProduct itself is
                            // returned, not a list.
                            serviceRequestResult.ResultContainer = platform;
                        }
                        else
                        {
                            // StatusData must be an Exception on failure; the cast throws
                            // otherwise.
                            var exception = (Exception)result.Status.StatusData;

                            this._logger.Exception(exception);

                            throw exception;
                        }
                    }

                    break;

                case "DcGetPlatformProductPicklist":
                    {
                        // A null result passes this cast, skips the block below, and returns the
                        // initial result with no state set and nothing thrown.
                        var returnResult =
                            (GetPlatformProductPicklistOrchestratorResult)orchResult;

                        var registrationFile =
                            new Velledex.InPlant.Common.DataTransferObjects.
                                RegistrationFile();

                        if (returnResult != null)
                        {
                            var result =
                                returnResult;

                            if (result.Status.IsSuccessful)
                            {
                                // The registration file travels with the picklist so the caller
                                // gets both in one object.
                                var picklistResult =
                                    new PicklistResult
                                        {
                                            RegistrationFile = result.RegistrationFile
                                        };

                                var contents = result.Picklist;

                                registrationFile = result.RegistrationFile;

                                var items = new List<IContent>();

                                foreach (var content in contents)
                                {
                                    // Each content is mapped on its own: one that fails, such as a
                                    // package with no ContentDetails entry to read Details from,
                                    // is logged with its Id and Name and left out, and the rest
                                    // are still returned.
                                    try
                                    {
                                        // Packages show an empty Version and take Details from
                                        // their first ContentDetails value. A missing
                                        // DownloadedDateTime shows today's date and a missing
                                        // CreationDate the current time. Every entry starts
                                        // selected.
                                        var dragonContent = new DragonContent
                                        {
                                            Id = content.Id,
                                            Name = content.Name,
                                            PartNumber = content.PartNumber,
                                            ContentType =
                                                IpsDataResolver.GetLocalType(
                                                    content.ContentType),
                                            Manufacturer = content.Publisher,
                                            Model =
                                                "information not available",
                                            Version =
                                                IpsDataResolver.GetLocalType(
                                                    content.ContentType)
                                                == Types.Content.Package
                                                    ? string.Empty
                                                    : content.Version,
                                            Protocol =
                                                Types.CommunicationProtocol
                                                     .FTP,
                                            Details =
                                                IpsDataResolver.GetLocalType(
                                                    content.ContentType)
                                                == Types.Content.Package
                                                    ? content.ContentDetails[0]
                                                             .Value
                                                    : "information not available",
                                            Size = content.Length,
                                            HumanReadableFileSize =
                                                fileToolkit
                                                .GetHumanReadableFileSize(
                                                    content.Length),
                                            Location = content.Location,
                                            IsAnUpdate = content.IsUpdate,
                                            TargetPlatform = content.TargetedPlatformId,
                                            LastUpdateDate =
                                                !string.IsNullOrEmpty(
                                                    content
                                                        .DownloadedDateTime)
                                                    ? IpsDataResolver
                                                    .ParseToDateTime(
                                                        content
                                                            .DownloadedDateTime)
                                                    .ToShortDateString()
                                                    : DateTime
                                                    .Now
                                                    .ToShortDateString(),
                                            CreationDate =
                                            string.IsNullOrEmpty(
                                                content.CreationDate)
                                                ? DateTime
                                                .Now
                                                : IpsDataResolver
                                                .ParseToDateTime(
                                                    content
                                                        .CreationDate),
                                            ContentStatus =
                                                content.ContentStatus,
                                            IsSelected = true
                                        };

                                        var contentType =
                                            content.ContentType;

                                        // The check uses the orchestrator's content type, and the
                                        // content GetDdInformation returns replaces the one built
                                        // above.
                                        if (contentType ==
                                            Velledex.InPlant.Common
                                                   .DataTransferObjects.Types.
                                                   ContentType.Package)
                                        {
                                            dragonContent =
                                                IpsDataResolver
                                                .GetDdInformation(
                                                    dragonContent,
                                                    null);
                                        }

                                        items.Add(dragonContent);
                                    }
                                    catch (Exception)
                                    {
                                        this._logger.Error(string.Format("Cannot parse picklist content {0}-{1}", content.Id, content.Name));
                                    }
                                }

                                picklistResult.Contents = items;

                                serviceRequestResult.ResultContainer =
                                    picklistResult;

                                serviceRequestResult.RequestState =
                                    ServiceRequestState.Completed;
                            }
                            else if (result.Status.InnerStatuses.Any())
                            {
                                // Inner status data are joined without separators into one
                                // exception message. Example: inner data "Timeout" and "Denied"
                                // give the message "TimeoutDenied".
                                var exceptionMessages = string.Empty;

                                foreach (var status in result.Status.InnerStatuses)
                                {
                                    exceptionMessages += status.StatusData.ToString();
                                }

                                var exception = new Exception(exceptionMessages);

                                throw exception;
                            }
                            else
                            {
                                var exception = (Exception)result.Status.StatusData;

                                this._logger.Exception(exception);

                                throw exception;
                            }
                        }
                    }

                    break;

                case "DcCheckPlatformUpdateDc":
                    {
                        var result = (CheckPlatformUpdateOrchestratorResult)orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            var contents = result.Contents;

                            // ToList runs the projection immediately, so a mapping failure, such
                            // as a package with no ContentDetails, throws here and fails the whole
                            // request. Entries keep their part number, are not marked as updates,
                            // and start selected.
                            var items = contents.Select(
                                content =>
                                new DragonContent
                                {
                                    Id = content.Id,
                                    Name = content.Name,
                                    PartNumber = content.PartNumber,
                                    ContentType = IpsDataResolver.GetLocalType(content.ContentType),
                                    Manufacturer = content.Publisher,
                                    Model = "information not available",
                                    Version = content.Version,
                                    Protocol = Types.CommunicationProtocol.FTP,
                                    Details =
                                        IpsDataResolver.GetLocalType(content.ContentType) == Types.Content.Package
                                            ? content.ContentDetails[0].Value
                                            : "information not available",
                                    Size = content.Length,
                                    Location = content.Location,
                                    IsAnUpdate = false,
                                    IsSelected = true,
                                    TargetPlatform = content.TargetedPlatformId
                                }).Cast<IContent>().ToList();

                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                            serviceRequestResult.ResultContainer = items;
                        }
                        else
                        {
                            var exception = (Exception)result.Status.StatusData;

                            this._logger.Exception(exception);

                            throw exception;
                        }
                    }

                    break;

                case "DcDoPlatformRegistration":
                    {
                        var result =
                            (DoPlatformRegistrationOrchestratorResult)
                            orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            // Only the id, name and activation state are read from the returned
                            // registration file.
                            var orchRegistrationFile = result.RegistrationFile;

                            try
                            {
                                var platform = new DragonProduct
                                {
                                    Id = orchRegistrationFile.SystemId,
                                    Name = orchRegistrationFile.SystemAttributes.Name,
                                    ActivationState = IpsDataResolver.GetActivationState(orchRegistrationFile.RegistrationFlag)
                                };

                                serviceRequestResult.RequestState = ServiceRequestState.Completed;
                                serviceRequestResult.ResultContainer = platform;
                            }
                            catch (Exception exc)
                            {
                                // A mapping failure is logged and not rethrown, so the result
                                // keeps its initial values and the request still returns normally.
                                this._logger.Exception(exc);
                            }
                        }
                        else
                        {
                            var exception = new Exception();

                            // DORDANOR errors are returned as an Error result carrying
                            // the translated message. They are not thrown, so the caller sees them
                            // as data.
                            if (result.Status.StatusType == StatusType.Dordanor)
                            {
                                var dordanorStatus = result.Status;

                                var messageString = IpsDataResolver.GetDordanorStatusMessage(dordanorStatus);

                                serviceRequestResult.ResultContainer = messageString;

                                serviceRequestResult.RequestState = ServiceRequestState.Error;

                                this._logger.Error(messageString);
                            }
                            else
                            {
                                // Inner status data are concatenated, but they are only used when
                                // StatusData itself is null; otherwise StatusData must be an
                                // Exception.
                                var errorMessages = string.Empty;

                                foreach (var status in result.Status.InnerStatuses)
                                {
                                    errorMessages = errorMessages + status.StatusData;
                                }

                                exception = result.Status.StatusData == null ? new Exception(errorMessages) : (Exception)result.Status.StatusData;

                                this._logger.Exception(exception);

                                throw exception;
                            }
                        }
                    }

                    break;

                case "DcCheckPlatformUpdates":
                case "DcQueryDordanorForContents":
                    {
                        var result = (CheckPlatformUpdateOrchestratorResult)orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            var newContents = new List<IContent>();

                            var contents = result.Contents;

                            // Same fields as DcCheckPlatformUpdateDc except that part numbers are
                            // not copied and the entries start unselected.
                            foreach (var content in contents)
                            {
                                newContents.Add(new DragonContent
                                {
                                    Id = content.Id,
                                    Name = content.Name,
                                    ContentType = IpsDataResolver.GetLocalType(content.ContentType),
                                    Manufacturer = content.Publisher,
                                    Model = "information not available",
                                    Version = content.Version,
                                    Protocol = Types.CommunicationProtocol.FTP,
                                    Details =
                                        IpsDataResolver.GetLocalType(content.ContentType) == Types.Content.Package
                                            ? content.ContentDetails[0].Value
                                            : "information not available",
                                    Size = content.Length,
                                    Location = content.Location,
                                    IsAnUpdate = false,
                                    IsSelected = false,
                                    TargetPlatform = content.TargetedPlatformId
                                });
                            }

                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                            serviceRequestResult.ResultContainer = newContents;
                        }
                        else
                        {
                            // StatusData is expected to be an Exception or a string; a string
                            // becomes the message of a new Exception, and any other type makes the
                            // string cast throw instead.
                            var exception = result.Status.StatusData as Exception ?? new Exception((string)result.Status.StatusData);

                            this._logger.Exception(exception);

                            throw exception;
                        }
                    }

                    break;

                case "DcExportContentsFromDordanor":
                    {
                        var result = (ExportContentsOrchestratorResult)orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                            // The status data itself is handed back as the result.
                            serviceRequestResult.ResultContainer = result.Status.StatusData;
                        }
                        else
                        {
                            var exception = (Exception)result.Status.StatusData;

                            this._logger.Exception(exception);

                            throw exception;
                        }
                    }

                    break;

                case "DcCheckContentsLicensefromDordanor":
                    {
                        var result = (CheckContentLicenseOrchestratorResult)orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            var contents = result.Contents;

                            var items = new List<IContent>();

                            foreach (var content in contents)
                            {
                                // Hardware whose name does not already contain "license", in any
                                // case, gets " License" appended. Example: "Scanner" shows as
                                // "Scanner License" and "Scanner License Pack" is unchanged.
                                // Packages show an empty Version and take Details from their first
                                // ContentDetails value.
                                items.Add(new DragonContent
                                {
                                    Id = content.Id,
                                    PartNumber = content.PartNumber,
                                    Name =
                                        content.Name +
                                        (content.ContentType == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Hardware &&
                                         !content.Name.ToLower().Contains("license")
                                             ? " License"
                                             : string.Empty),
                                    ContentType = IpsDataResolver.GetLocalType(content.ContentType),
                                    Manufacturer = content.Publisher,
                                    Model = "information not available",
                                    Version =
                                        IpsDataResolver.GetLocalType(content.ContentType) ==
                                        Types.Content.Package
                                            ? string.Empty
                                            : content.Version,
                                    Protocol = Types.CommunicationProtocol.FTP,
                                    Details =
                                        IpsDataResolver.GetLocalType(content.ContentType) ==
                                        Types.Content.Package
                                            ? content.ContentDetails[0].Value
                                            : "information not available",
                                    Size = content.Length,
                                    HumanReadableFileSize =
                                        fileToolkit.GetHumanReadableFileSize(
                                            content.Length),
                                    Location = content.Location,
                                    IsAnUpdate = content.IsUpdate,
                                    TargetPlatform = content.TargetedPlatformId,
                                    LastUpdateDate = !string.IsNullOrEmpty(content.DownloadedDateTime)
                                                         ? IpsDataResolver.ParseToDateTime(content.DownloadedDateTime).ToShortDateString()
                                                         : DateTime.Now.ToShortDateString(),
                                    CreationDate = string.IsNullOrEmpty(content.CreationDate)
                                                       ? DateTime.Now
                                                       : IpsDataResolver.ParseToDateTime(
                                                           content.CreationDate),
                                    ContentStatus = content.ContentStatus
                                });
                            }

                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                            serviceRequestResult.ResultContainer = items;
                        }
                        else
                        {
                            var exception = (Exception)result.Status.StatusData;

                            this._logger.Exception(exception);

                            throw exception;
                        }
                    }

                    break;

                case "DcGetPlatformUpdate":
                    {
                        var result = (GetPlatformMultipleUpdateOrchestratorResult)orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            var items = new List<IContent>();

                            foreach (var content in result.Contents)
                            {
                                // A content without a target platform gets the name of the folder
                                // that holds its file. Example: Location "C:\repo\SN123\pkg.zip"
                                // gives GetDirectoryName "C:\repo\SN123" and then "SN123". The
                                // orchestrator's content object is changed in place.
                                if (string.IsNullOrEmpty(content.TargetedPlatformId))
                                {
                                    content.TargetedPlatformId = Path.GetFileName(Path.GetDirectoryName(content.Location));
                                }

                                items.Add(new DragonContent
                                {
                                    Id = content.Id,
                                    Name = content.Name,
                                    ContentType = IpsDataResolver.GetLocalType(content.ContentType),
                                    Manufacturer = content.Publisher,
                                    Model = "information not available",
                                    Version = content.Version,
                                    Protocol = Types.CommunicationProtocol.FTP,
                                    Details =
                                        IpsDataResolver.GetLocalType(content.ContentType) == Types.Content.Package
                                            ? content.ContentDetails[0].Value
                                            : "information not available",
                                    Size = content.Length,
                                    Location = content.Location,
                                    IsAnUpdate = false,
                                    IsSelected = true,
                                    InstallType = content.InstallType,
                                    TargetPlatform = content.TargetedPlatformId
                                });
                            }

                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                            serviceRequestResult.ResultContainer = items;
                        }
                        else
                        {
                            var exception = (Exception)result.Status.StatusData;

                            this._logger.Exception(exception);

                            throw exception;
                        }
                    }

                    break;

                case "DcInstalContents":
                    {
                        var result =
                            (DcDownloadAndInstallOrchestratorResult)orchResult;

                        // The single platform is wrapped in a list, unlike
                        // DcGetPlatformInstalledContents, which returns the DragonProduct itself.
                        var platformList = new List<IPlatform>();

                        if (result.Status.IsSuccessful)
                        {
                            var registrationFile = result.RegistrationFile;

                            var items = new List<IContent>();

                            // Applications and the OS entry are read only when an OS is reported;
                            // unlike DcGetPlatformInstalledContents there are no swappables and no
                            // connection state here.
                            if (registrationFile.Software.InstalledOs != null)
                            {
                                var applications = registrationFile.Software.Applications;

                                foreach (var application in applications)
                                {
                                    if (application.Type != Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Driver
                                        && application.Type != Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Firmware
                                        && application.Type != Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Firmware_Module
                                        && application.Type != Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Hardware
                                        && application.Id.ToUpper() != OsId)
                                    {
                                        // Every kept application is typed as Application
                                        // regardless of its source type, and neither its Id nor
                                        // its installed date is copied.
                                        var content = new DragonContent
                                        {
                                            Name = application.Name,
                                            ContentType = Types.Content.Application,
                                            Manufacturer = application.Publisher,
                                            Protocol = Types.CommunicationProtocol.FTP,
                                            Details = "information not available",
                                            TargetPlatform = registrationFile.SystemAttributes.SerialNumber
                                        };

                                        content.Version = IpsDataResolver.GetVersion(application.Version, application.Type, false);

                                        // Packages are detected on the source type, because the
                                        // ContentType set above is always Application.
                                        if (application.Type == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Package)
                                        {
                                            content = IpsDataResolver.GetDdInformation(content, null);
                                        }

                                        items.Add(content);
                                    }
                                }

                                items.Add(
                                    new DragonContent
                                    {
                                        Name = registrationFile.Software.InstalledOs.OsName,
                                        ContentType = Types.Content.OperatingSystem,
                                        Id = OsId,
                                        Version = registrationFile.Software.InstalledOs.Build,
                                        Manufacturer = Epm,
                                        TargetPlatform = registrationFile.SystemAttributes.SerialNumber,
                                        InstalledDate = MainResources.NotAvailable
                                    });
                            }

                            var platform = new DragonProduct
                            {
                                Id = registrationFile.SystemId,
                                Name = registrationFile.SystemAttributes.Name,
                                Model = registrationFile.SystemAttributes.Model,
                                Processor = registrationFile.SystemAttributes.Processor,
                                DiskDrive =
                                    fileToolkit.GetHumanReadableFileSize(
                                        double.Parse(registrationFile.SystemAttributes.DiskDrive ?? "0")),
                                ActivationState =
                                    IpsDataResolver.GetActivationState(
                                        registrationFile.RegistrationFlag),
                                InstalledContents = items
                            };

                            platformList.Add(platform);

                            serviceRequestResult.RequestState = ServiceRequestState.Completed;

                            // Add platform as return value
                            serviceRequestResult.PlatformId = platform.Id;
                            // Carries the list holding the one platform; PlatformId is later
                            // overwritten by ExecuteOrchestratorAsync with the request's own
                            // PlatformId.
                            serviceRequestResult.ResultContainer = platformList;
                        }
                        else
                        {
                            var exception = new Exception();

                            // A DORDANOR status is returned as an Error result carrying the
                            // translated message and is not thrown.
                            if (result.Status.StatusType == StatusType.Dordanor)
                            {
                                var dordanorStatus = result.Status;

                                var messageString = IpsDataResolver.GetDordanorStatusMessage(dordanorStatus);

                                serviceRequestResult.ResultContainer = messageString;

                                serviceRequestResult.RequestState = ServiceRequestState.Error;

                                this._logger.Error(messageString);
                            }
                            else
                            {
                                // An Exception in StatusData is thrown as it is; anything else
                                // becomes an InvalidOperationException with its text, and a null
                                // StatusData fails on ToString instead.
                                exception = result.Status.StatusData as Exception ??
                                            new InvalidOperationException(result.Status.StatusData.ToString());

                                this._logger.Exception(exception);

                                throw exception;
                            }
                        }
                    }

                    break;

                case "DcRegisterPlatformContents":
                    {
                        var result =
                            (DoPlatformRegistrationOrchestratorResult)
                            orchResult;

                        // This case never throws: the state follows the status and the
                        // registration file is returned either way.
                        if (result.Status.IsSuccessful)
                        {
                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                        }
                        else
                        {
                            serviceRequestResult.RequestState = ServiceRequestState.Error;
                        }

                        serviceRequestResult.ResultContainer = result.RegistrationFile;
                    }

                    break;

                case "DcCheckUpdatesPerPlatformId":
                    {
                        var result = (CheckUpdatePerPlatformIdOrchestratorResult)orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            var contents = new List<IContent>();

                            // A successful status with no contents returns an empty list, not
                            // null.
                            if (result.Contents.Any())
                            {
                                foreach (var content in result.Contents)
                                {
                                    // Same mapping as the license check apart from the name
                                    // suffix. A package must have at least one ContentDetails
                                    // entry, because its Details comes from the first one.
                                    var dragonContent = new DragonContent
                                    {
                                        Id = content.Id,
                                        Name = content.Name,
                                        PartNumber = content.PartNumber,
                                        ContentType = IpsDataResolver.GetLocalType(content.ContentType),
                                        Manufacturer = content.Publisher,
                                        Model = "information not available",
                                        Version =
                                            IpsDataResolver.GetLocalType(content.ContentType) == Types.Content.Package
                                                ? string.Empty
                                                : content.Version,
                                        Protocol = Types.CommunicationProtocol.FTP,
                                        Details =
                                            IpsDataResolver.GetLocalType(content.ContentType) == Types.Content.Package
                                                ? content.ContentDetails[0].Value
                                                : "information not available",
                                        Size = content.Length,
                                        HumanReadableFileSize =
                                            fileToolkit.GetHumanReadableFileSize(content.Length),
                                        Location = content.Location,
                                        IsAnUpdate = content.IsUpdate,
                                        TargetPlatform = content.TargetedPlatformId,
                                        LastUpdateDate = !string.IsNullOrEmpty(content.DownloadedDateTime)
                                                             ? IpsDataResolver.ParseToDateTime(content.DownloadedDateTime).ToShortDateString()
                                                             : DateTime.Now.ToShortDateString(),
                                        CreationDate = string.IsNullOrEmpty(content.CreationDate)
                                                           ? DateTime.Now
                                                           : IpsDataResolver.ParseToDateTime(content.CreationDate),
                                        ContentStatus = content.ContentStatus
                                    };

                                    if (content.ContentType == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Package)
                                    {
                                        dragonContent = IpsDataResolver.GetDdInformation(dragonContent, null);
                                    }

                                    contents.Add(dragonContent);
                                }
                            }

                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                            serviceRequestResult.ResultContainer = contents;
                        }
                        else if (result.Status.StatusData is string || result.Status.StatusData is Exception)
                        {
                            var exception = result.Status.StatusData as Exception ?? new Exception((string)result.Status.StatusData);
                            this._logger.Exception(exception);
                            throw exception;
                        }
                    }

                    break;

                case "EuActivatePlatform":
                    {
                        var result = (ActivatePlatformOrchestratorResult)orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            var registrationFile = result.RegistrationFile;

                            var platform = new DragonProduct
                            {
                                Id = registrationFile.SystemId,
                                Name = registrationFile.SystemAttributes.Name,
                                ActivationState = IpsDataResolver.GetActivationState(registrationFile.RegistrationFlag)
                            };

                            serviceRequestResult.ResultContainer = platform;
                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                        }
                        else
                        {
                            // If StatusData is neither a string nor an Exception, a plain
                            // Exception with the default message is thrown.
                            var exception = new Exception();

                            if (result.Status.StatusData is string)
                            {
                                exception = new Exception((string)result.Status.StatusData);
                            }
                            else if (result.Status.StatusData is Exception)
                            {
                                exception = (Exception)result.Status.StatusData;
                            }

                            this._logger.Exception(exception);

                            throw exception;
                        }
                    }

                    break;

                case "EuActivatePlatformOffline":
                    {
                        var result = (ActivatePlatformOfflineOrchestratorResult)orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            var registrationFile = result.RegistrationFile;

                            var platform = new DragonProduct
                            {
                                Id = registrationFile.SystemId,
                                Name = registrationFile.SystemAttributes.Name,
                                ActivationState = IpsDataResolver.GetActivationState(registrationFile.RegistrationFlag)
                            };

                            serviceRequestResult.ResultContainer = platform;
                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                        }
                        else
                        {
                            // A DORDANOR status returns its translated message, and the request
                            // state below is Error on both failure paths.
                            if (result.Status.StatusType == StatusType.Dordanor)
                            {
                                var messageString = IpsDataResolver.GetDordanorStatusMessage(result.Status);

                                serviceRequestResult.ResultContainer = messageString;

                                this._logger.Error(messageString);
                            }
                            else
                            {
                                // Offline activation never throws. A non-DORDANOR failure returns a
                                // product marked NotActivated with Error state, so the caller can
                                // show the platform as unactivated.
                                var exception = (Exception)result.Status.StatusData;

                                this._logger.Exception(exception);

                                serviceRequestResult.ResultContainer = new DragonProduct
                                {
                                    ActivationState = PlatformActivationState.NotActivated
                                };
                            }

                            serviceRequestResult.RequestState = ServiceRequestState.Error;
                        }
                    }

                    break;

                case "EuCheckPcUpdate":
                    {
                        var result = (CheckPcComponentUpdateOrchestratorResult)orchResult;

                        // No failure branch: an unsuccessful status returns the initial result
                        // without throwing.
                        if (result.Status.IsSuccessful)
                        {
                            var updateContents = new List<IContent>();

                            var localContents = new List<IContent>();

                            var contents = result.Contents;

                            var oLocalContents = result.LocalContents;

                            var registrationFile = result.RegistrationFile;

                            // Built from the registration file as in
                            // DcGetPlatformInstalledContents, but no OS entry is added and no
                            // connection state is set.
                            var installedContents = new List<IContent>();

                            if (registrationFile.Software.InstalledOs != null)
                            {
                                var applications = registrationFile.Software.Applications;

                                foreach (var application in applications)
                                {
                                    if (application.Type != Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Driver
                                        && application.Type != Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Firmware
                                        && application.Type != Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Firmware_Module
                                        && application.Type != Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Hardware
                                        && application.Id.ToUpper() != OsId)
                                    {
                                        var content = new DragonContent
                                        {
                                            Id = application.Id,
                                            Name = application.Name,
                                            ContentType = IpsDataResolver.GetLocalType(application.Type),
                                            Manufacturer = application.Publisher,
                                            Protocol = Types.CommunicationProtocol.FTP,
                                            Details = "information not available",
                                            IsAnUpdate = false,
                                            TargetPlatform = registrationFile.SystemAttributes.SerialNumber,
                                            InstalledDate = application.InstalledDate == string.Empty ? application.InstalledDate : IpsDataResolver.ParseToDateTime(application.InstalledDate).ToShortDateString(),
                                            Version = IpsDataResolver.GetVersion(application.Version, application.Type, false)
                                        };

                                        if (application.Type == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Function)
                                        {
                                            content.ExpirationDate = IpsDataResolver.GetExpirationDate(
                                                registrationFile.SystemAttributes.SerialNumber + application.Id,
                                                applications);
                                        }

                                        if (application.Type == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Package)
                                        {
                                            content = IpsDataResolver.GetDdInformation(content, null);
                                        }

                                        installedContents.Add(content);
                                    }
                                }
                            }

                            // Every update content is flagged as an update and checked for
                            // certification from its ContentDetails; Details is not taken from
                            // ContentDetails here.
                            foreach (var content in contents)
                            {
                                updateContents.Add(new DragonContent
                                {
                                    Id = content.Id,
                                    Name = content.Name,
                                    IsCertified = IpsDataResolver.IsCertified(content.ContentDetails),
                                    ContentType = IpsDataResolver.GetLocalType(content.ContentType),
                                    Manufacturer = content.Publisher,
                                    Model = "information not available",
                                    Version = content.Version,
                                    Protocol = Types.CommunicationProtocol.FTP,
                                    Details = "information not available",
                                    Size = content.Length,
                                    HumanReadableFileSize = fileToolkit.GetHumanReadableFileSize(content.Length),
                                    Location = content.Location,
                                    IsAnUpdate = true,
                                    TargetPlatform = content.TargetedPlatformId,
                                    LastUpdateDate = !string.IsNullOrEmpty(content.DownloadedDateTime)
                                                         ? IpsDataResolver.ParseToDateTime(content.DownloadedDateTime).ToShortDateString()
                                                         : DateTime.Now.ToShortDateString(),
                                    CreationDate = string.IsNullOrEmpty(content.CreationDate)
                                                       ? DateTime.Now
                                                       : IpsDataResolver.ParseToDateTime(content.CreationDate)
                                });
                            }

                            // Local contents are mapped exactly like the update contents above,
                            // including IsAnUpdate true.
                            foreach (var content in oLocalContents)
                            {
                                localContents.Add(new DragonContent
                                {
                                    Id = content.Id,
                                    Name = content.Name,
                                    IsCertified = IpsDataResolver.IsCertified(content.ContentDetails),
                                    ContentType = IpsDataResolver.GetLocalType(content.ContentType),
                                    Manufacturer = content.Publisher,
                                    Model = "information not available",
                                    Version = content.Version,
                                    Protocol = Types.CommunicationProtocol.FTP,
                                    Details = "information not available",
                                    Size = content.Length,
                                    HumanReadableFileSize = fileToolkit.GetHumanReadableFileSize(content.Length),
                                    Location = content.Location,
                                    IsAnUpdate = true,
                                    TargetPlatform = content.TargetedPlatformId,
                                    LastUpdateDate = !string.IsNullOrEmpty(content.DownloadedDateTime)
                                                         ? IpsDataResolver.ParseToDateTime(content.DownloadedDateTime).ToShortDateString()
                                                         : DateTime.Now.ToShortDateString(),
                                    CreationDate = string.IsNullOrEmpty(content.CreationDate)
                                                       ? DateTime.Now
                                                       : IpsDataResolver.ParseToDateTime(content.CreationDate)
                                });
                            }

                            // The platform from the registration file holds the local contents as
                            // entitled and the application list as installed.
                            var platform = new DragonProduct
                            {
                                Id = registrationFile.SystemId,
                                EntitledContents = localContents,
                                InstalledContents = installedContents
                            };

                            // A second product with the fixed id "0" carries the update contents,
                            // so the caller gets two platforms in one list, in this order.
                            var pcPlatform = new DragonProduct
                            {
                                Id = "0",
                                EntitledContents = updateContents
                            };

                            var platformList = new List<IPlatform> { platform, pcPlatform };

                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                            serviceRequestResult.ResultContainer = platformList;
                        }
                    }

                    break;

                // The single-platform check returns its own result type, whose status and
                // contents are taken into the multi-platform one, so both map the same way.
                case "EuCheckPlatformUpdate":
                case "EuCheckMultiplePlatformUpdates":
                    {
                        // The cast with as lets either result type through; any other type falls
                        // to the explicit cast and throws InvalidCastException.
                        var singleResult = orchResult as CheckPlatformUpdateOrchestratorResult;
                        var result = singleResult != null
                                         ? new CheckPlatformsUpdateOrchestratorResult { Status = singleResult.Status, Contents = singleResult.Contents }
                                         : (CheckPlatformsUpdateOrchestratorResult)orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            var contents = new List<IContent>();

                            if (result.Contents.Any())
                            {
                                foreach (var content in result.Contents)
                                {
                                    // Hardware shows an empty version; other types go through
                                    // GetVersion with its flag set to true. The orchestrator
                                    // content is kept as SourceObject, and a package must have at
                                    // least one ContentDetails entry because Details comes from
                                    // the first one.
                                    var dragonContent = new DragonContent
                                    {
                                        Id = content.Id,
                                        Name = content.Name,
                                        ContentType = IpsDataResolver.GetLocalType(content.ContentType),
                                        Manufacturer = content.Publisher,
                                        Model = "information not available",
                                        Version = content.ContentType == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Hardware ? string.Empty :
                                        IpsDataResolver.GetVersion(content.Version, content.ContentType, true),
                                        Protocol = Types.CommunicationProtocol.FTP,
                                        Details =
                                            IpsDataResolver.GetLocalType(content.ContentType) == Types.Content.Package
                                                ? content.ContentDetails[0].Value
                                                : "information not available",
                                        Size = content.Length,
                                        HumanReadableFileSize =
                                            fileToolkit.GetHumanReadableFileSize(content.Length),
                                        Location = content.Location,
                                        IsAnUpdate = content.IsUpdate,
                                        TargetPlatform = content.TargetedPlatformId,
                                        LastUpdateDate = !string.IsNullOrEmpty(content.DownloadedDateTime)
                                                             ? IpsDataResolver.ParseToDateTime(content.DownloadedDateTime).ToShortDateString()
                                                             : DateTime.Now.ToShortDateString(),
                                        CreationDate = string.IsNullOrEmpty(content.CreationDate)
                                                           ? DateTime.Now
                                                           : IpsDataResolver.ParseToDateTime(content.CreationDate),
                                        ContentStatus = content.ContentStatus,
                                        SourceObject = content
                                    };

                                    // The content GetDdInformation returns replaces the one built
                                    // above.
                                    if (content.ContentType == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Package)
                                    {
                                        dragonContent = IpsDataResolver.GetDdInformation(dragonContent, null);
                                    }

                                    contents.Add(dragonContent);
                                }
                            }

                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                            serviceRequestResult.ResultContainer = contents;
                        }
                        else if (result.Status.StatusData is string || result.Status.StatusData is Exception)
                        {
                            var exception = result.Status.StatusData as Exception ?? new Exception((string)result.Status.StatusData);
                            this._logger.Exception(exception);
                            throw exception;
                        }
                    }

                    break;

                case "EuCheckLocalRepo":
                case "EuGetSupportInformation":
                    {
                        // One result type serves both use cases: content found at the location
                        // plus any registration files stored with it.
                        var result = (ViewLocalContentsOrchestratorResult)orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            var dragonContent = new List<IContent>();

                            var contentList = result.Contents;

                            var fDefList = result.RegistrationFiles;

                            foreach (var resultContent in contentList)
                            {
                                // Except for OS content, a target that
                                // IsLocationTargetSerialNumber rejects is replaced by
                                // "NotTargeted". The orchestrator's content is changed in place
                                // before it is copied into TargetPlatform.
                                if (resultContent.ContentType
                                    != Velledex.InPlant.Common.DataTransferObjects.Types
                                             .ContentType.OS)
                                {
                                    resultContent.TargetedPlatformId =
                                        IpsDataResolver.IsLocationTargetSerialNumber(resultContent.TargetedPlatformId)
                                            ? resultContent.TargetedPlatformId
                                            : "NotTargeted";
                                }

                                // Hardware shows an empty version; other versions go through
                                // GetVersion. IsCriticalUpdate mirrors IsUpdate, and Details is a
                                // fixed text rather than taken from ContentDetails.
                                var content = new DragonContent
                                {
                                    Id = resultContent.Id,
                                    Name = resultContent.Name,
                                    IsCertified = IpsDataResolver.IsCertified(resultContent.ContentDetails),
                                    ContentType = IpsDataResolver.GetLocalType(resultContent.ContentType),
                                    Manufacturer = resultContent.Publisher,
                                    Model = "information not available",
                                    Version = resultContent.ContentType == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Hardware
                                                  ? string.Empty
                                                  : IpsDataResolver.GetVersion(resultContent.Version, resultContent.ContentType, true),
                                    Protocol = Types.CommunicationProtocol.FTP,
                                    Details = "information not available",
                                    Size = resultContent.Length,
                                    HumanReadableFileSize =
                                        fileToolkit.GetHumanReadableFileSize(resultContent.Length),
                                    Location = resultContent.Location,
                                    IsAnUpdate = resultContent.IsUpdate,
                                    TargetPlatform = resultContent.TargetedPlatformId,
                                    LastUpdateDate = !string.IsNullOrEmpty(resultContent.DownloadedDateTime)
                                                        ? IpsDataResolver.ParseToDateTime(resultContent.DownloadedDateTime).ToShortDateString()
                                                        : DateTime.Now.ToShortDateString(),
                                    CreationDate = string.IsNullOrEmpty(resultContent.DownloadedDateTime)
                                                      ? DateTime.Now
                                                      : IpsDataResolver.ParseToDateTime(resultContent.DownloadedDateTime),
                                    InstallType = resultContent.InstallType,
                                    IsCriticalUpdate = resultContent.IsUpdate
                                };

                                // GetDdInformation gets the package's ContentDetails here and is
                                // skipped when there are none.
                                if (resultContent.ContentType == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Package
                                    && resultContent.ContentDetails != null)
                                {
                                    content = IpsDataResolver.GetDdInformation(content, resultContent.ContentDetails);
                                }

                                dragonContent.Add(content);
                            }

                            // Each registration file becomes a FileDefinition entry keeping the
                            // file as SourceObject, which is what the export cases of
                            // ResolveSpecifier cast back to a RegistrationFile. A missing
                            // TimeStamp shows the current time.
                            foreach (var fdef in fDefList)
                            {
                                dragonContent.Add(new DragonContent()
                                {
                                    Id = fdef.SystemId,
                                    Name = fdef.SystemAttributes.Name,
                                    ContentType = Types.Content.FileDefinition,
                                    Model = fdef.SystemAttributes.Model,
                                    Protocol = Types.CommunicationProtocol.FTP,
                                    Size = fdef.FileSize,
                                    HumanReadableFileSize = fileToolkit.GetHumanReadableFileSize(fdef.FileSize),
                                    Location = fdef.Location,
                                    SourceObject = fdef,
                                    TargetPlatform = fdef.SystemAttributes.SerialNumber,
                                    CreationDate = string.IsNullOrEmpty(fdef.TimeStamp) ? DateTime.Now : IpsDataResolver.ParseToDateTime(fdef.TimeStamp)
                                });
                            }

                            // File definitions follow all regular contents in the returned list.
                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                            serviceRequestResult.ResultContainer = dragonContent;
                        }
                        else
                        {
                            var exception = (Exception)result.Status.StatusData;

                            this._logger.Exception(exception);

                            throw exception;
                        }
                    }

                    break;

                case "EuDoPlatformInstallation":
                    {
                        var result =
                            (DoPlatformInstallationPart1OrchestratorResult)orchResult;

                        var platformList = new List<IPlatform>();

                        if (result.Status.IsSuccessful)
                        {
                            var registrationFile = result.RegistrationFile;

                            var items = new List<IContent>();

                            if (registrationFile.Software.InstalledOs != null)
                            {
                                var applications = registrationFile.Software.Applications;

                                foreach (var application in applications)
                                {
                                    if (application.Type != Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Driver
                                        && application.Type != Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Firmware
                                        && application.Type != Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Firmware_Module
                                        && application.Type != Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Hardware
                                        && application.Id.ToUpper() != OsId)
                                    {
                                        // Same mapping as DcInstalContents: every kept application
                                        // is typed Application, and neither Id nor installed date
                                        // is copied.
                                        var content = new DragonContent
                                        {
                                            Name = application.Name,
                                            ContentType = Types.Content.Application,
                                            Manufacturer = application.Publisher,
                                            Protocol = Types.CommunicationProtocol.FTP,
                                            Details = "information not available",
                                            TargetPlatform = registrationFile.SystemAttributes.SerialNumber
                                        };

                                        content.Version = IpsDataResolver.GetVersion(application.Version, application.Type, false);

                                        if (application.Type == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Package)
                                        {
                                            content = IpsDataResolver.GetDdInformation(content, null);
                                        }

                                        items.Add(content);
                                    }
                                }

                                items.Add(
                                    new DragonContent
                                    {
                                        Name = registrationFile.Software.InstalledOs.OsName,
                                        ContentType = Types.Content.OperatingSystem,
                                        Id = OsId,
                                        Version = registrationFile.Software.InstalledOs.Build,
                                        Manufacturer = Epm,
                                        TargetPlatform = registrationFile.SystemAttributes.SerialNumber,
                                        InstalledDate = MainResources.NotAvailable
                                    });
                            }

                            var platform = new DragonProduct
                            {
                                Id = registrationFile.SystemId,
                                Name = registrationFile.SystemAttributes.Name,
                                Model = registrationFile.SystemAttributes.Model,
                                Processor = registrationFile.SystemAttributes.Processor,
                                DiskDrive =
                                    fileToolkit.GetHumanReadableFileSize(
                                        double.Parse(registrationFile.SystemAttributes.DiskDrive ?? "0")),
                                ActivationState =
                                    IpsDataResolver.GetActivationState(
                                        registrationFile.RegistrationFlag),
                                InstalledContents = items
                            };

                            platformList.Add(platform);

                            serviceRequestResult.RequestState = ServiceRequestState.Completed;

                            // Add platform as return value
                            serviceRequestResult.PlatformId = platform.Id;
                            serviceRequestResult.ResultContainer = platformList;
                        }
                        else
                        {
                            var exception = new Exception();

                            // A DORDANOR status is returned as an Error result carrying the
                            // translated message instead of being thrown.
                            if (result.Status.StatusType == StatusType.Dordanor)
                            {
                                var dordanorStatus = result.Status;

                                var messageString = IpsDataResolver.GetDordanorStatusMessage(dordanorStatus);

                                serviceRequestResult.ResultContainer = messageString;

                                serviceRequestResult.RequestState = ServiceRequestState.Error;

                                this._logger.Error(messageString);
                            }
                            else
                            {
                                // An Exception in StatusData is thrown as it is; anything else
                                // becomes an InvalidOperationException with its text.
                                exception = result.Status.StatusData as Exception ??
                                            new InvalidOperationException(result.Status.StatusData.ToString());

                                this._logger.Exception(exception);

                                throw exception;
                            }
                        }
                    }

                    break;

                case "EuRegisterPlatformInstall":
                    {
                        var result =
                            (RegisterPlatformInstallOrchestratorResult)
                            orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                        }
                        else
                        {
                            serviceRequestResult.RequestState = ServiceRequestState.Error;
                        }

                        // This case never throws: the state follows the status and the
                        // registration file is returned either way.
                        serviceRequestResult.ResultContainer = result.RegistrationFile;
                    }

                    break;

                case "EuDownloadPcUpdate":
                    {
                        var result = (DoPcComponentDownloadOrchestratorResult)orchResult;

                        // No failure branch: an unsuccessful status returns the initial result
                        // without throwing.
                        if (result.Status.IsSuccessful)
                        {
                            var contents = new List<IContent>();

                            var oContents = result.Contents;

                            foreach (var oContent in oContents)
                            {
                                // Every downloaded content is flagged as an update; a missing
                                // DownloadedDateTime shows today's date and a missing CreationDate
                                // the current time.
                                contents.Add(new DragonContent()
                                                 {
                                                     Id = oContent.Id,
                                                     Name = oContent.Name,
                                                     ContentType =
                                                         IpsDataResolver.GetLocalType(
                                                             oContent.ContentType),
                                                     Manufacturer =
                                                         oContent.Publisher,
                                                     Version = oContent.Version,
                                                     Size = oContent.Length,
                                                     HumanReadableFileSize =
                                                         fileToolkit
                                                         .GetHumanReadableFileSize
                                                         (oContent.Length),
                                                     Location =
                                                         oContent.Location,
                                                     IsAnUpdate = true,
                                                     TargetPlatform = oContent.TargetedPlatformId,
                                                     LastUpdateDate =
                                                       !string.IsNullOrEmpty(
                                                       oContent
                                                       .DownloadedDateTime)
                                                       ? IpsDataResolver
                                                       .ParseToDateTime(
                                                       oContent
                                                       .DownloadedDateTime)
                                                       .ToShortDateString()
                                                       : DateTime
                                                       .Now
                                                       .ToShortDateString(),
                                                     CreationDate =
                                                       string.IsNullOrEmpty(
                                                       oContent
                                                       .CreationDate)
                                                           ? DateTime
                                                           .Now
                                                           : IpsDataResolver
                                                                              .ParseToDateTime(
                                                                              oContent
                                                                              .CreationDate)
                                                 });
                            }

                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                            serviceRequestResult.ResultContainer = contents;
                        }
                    }

                    break;

                case "EuTransformPcUpdate":
                    {
                        var result = (DoPcComponentTransformOrchestratorResult)orchResult;

                        // Same mapping as the download case, and likewise an unsuccessful status
                        // returns the initial result without throwing.
                        if (result.Status.IsSuccessful)
                        {
                            var newContents = new List<IContent>();

                            var contents = result.Contents;

                            foreach (var content in contents)
                            {
                                newContents.Add(new DragonContent
                                {
                                    Id = content.Id,
                                    Name = content.Name,
                                    ContentType = IpsDataResolver.GetLocalType(content.ContentType),
                                    Manufacturer = content.Publisher,
                                    Version = content.Version,
                                    Size = content.Length,
                                    HumanReadableFileSize = fileToolkit.GetHumanReadableFileSize(content.Length),
                                    Location = content.Location,
                                    IsAnUpdate = true,
                                    TargetPlatform = content.TargetedPlatformId,
                                    LastUpdateDate = !string.IsNullOrEmpty(content.DownloadedDateTime)
                                                         ? IpsDataResolver.ParseToDateTime(content.DownloadedDateTime).ToShortDateString()
                                                         : DateTime.Now.ToShortDateString(),
                                    CreationDate = string.IsNullOrEmpty(content.CreationDate)
                                                       ? DateTime.Now
                                                       : IpsDataResolver.ParseToDateTime(content.CreationDate)
                                });
                            }

                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                            serviceRequestResult.ResultContainer = newContents;
                        }
                    }

                    break;

                case "EuDoSystemInstallation":
                    {
                        var result = (DoPcComponentInstallationOrchestratorResult)orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            // Success carries no data; only the state is set.
                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                        }
                        else
                        {
                            var exception = new Exception();

                            if (result.Status.StatusType == StatusType.Dordanor)
                            {
                                var dordanorStatus = result.Status;

                                var messageString = IpsDataResolver.GetDordanorStatusMessage(dordanorStatus);

                                serviceRequestResult.ResultContainer = messageString;

                                serviceRequestResult.RequestState = ServiceRequestState.Error;

                                this._logger.Error(messageString);
                            }
                            else
                            {
                                // Non-DORDANOR failures must carry an Exception in StatusData; the
                                // cast throws otherwise.
                                exception = (Exception)result.Status.StatusData;

                                this._logger.Exception(exception);

                                throw exception;
                            }
                        }
                    }

                    break;

                case "EuGetPlatformUpdate":
                    {
                        var result = (GetPlatformUpdateOrchestratorResult)orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            var contents = new List<IContent>();

                            // A successful status with no contents returns an empty list.
                            if (result.Contents.Any())
                            {
                                foreach (var content in result.Contents)
                                {
                                    // TargetPlatform comes from the last folder name of Location,
                                    // or is empty when there is no location, rather than from
                                    // TargetedPlatformId. The orchestrator content is kept as
                                    // SourceObject, and a package needs at least one
                                    // ContentDetails entry for its Details.
                                    var dragonContent = new DragonContent
                                    {
                                        Id = content.Id,
                                        Name = content.Name,
                                        IsCertified = IpsDataResolver.IsCertified(content.ContentDetails),
                                        ContentType = IpsDataResolver.GetLocalType(content.ContentType),
                                        Manufacturer = content.Publisher,
                                        Model = "information not available",
                                        Version = content.ContentType == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Hardware
                                                      ? string.Empty
                                                      : IpsDataResolver.GetVersion(content.Version, content.ContentType, true),
                                        Protocol = Types.CommunicationProtocol.FTP,
                                        Details =
                                            IpsDataResolver.GetLocalType(content.ContentType) == Types.Content.Package
                                                ? content.ContentDetails[0].Value
                                                : "information not available",
                                        Size = content.Length,
                                        HumanReadableFileSize =
                                            fileToolkit.GetHumanReadableFileSize(content.Length),
                                        Location = content.Location,
                                        IsAnUpdate = content.IsUpdate,
                                        TargetPlatform = string.IsNullOrEmpty(content.Location)
                                                             ? string.Empty
                                                             : IpsDataResolver.GetLastFolderNameFromPath(content.Location),
                                        LastUpdateDate = !string.IsNullOrEmpty(content.DownloadedDateTime)
                                                             ? IpsDataResolver.ParseToDateTime(content.DownloadedDateTime).ToShortDateString()
                                                             : DateTime.Now.ToShortDateString(),
                                        CreationDate = string.IsNullOrEmpty(content.CreationDate)
                                                           ? DateTime.Now
                                                           : IpsDataResolver.ParseToDateTime(content.CreationDate),
                                        ContentStatus = content.ContentStatus,
                                        SourceObject = content,
                                        InstallType = content.InstallType
                                    };

                                    // The content GetDdInformation returns replaces the one built
                                    // above.
                                    if (content.ContentType == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Package)
                                    {
                                        dragonContent = IpsDataResolver.GetDdInformation(dragonContent, null);
                                    }

                                    contents.Add(dragonContent);
                                }
                            }

                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                            serviceRequestResult.ResultContainer = contents;
                        }
                        else if (result.Status.StatusData is string)
                        {
                            // Only a string StatusData is thrown; any other failure returns the
                            // initial result without throwing.
                            var exception = new Exception((string)result.Status.StatusData);
                            this._logger.Exception(exception);
                            throw exception;
                        }
                    }

                    break;

                case "EuGetPlatformInfoAndContents":
                    {
                        var result =
                            (GetPlatformAndContentInfoOrchestratorResult)orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            serviceRequestResult.RequestState =
                                ServiceRequestState.Completed;

                            var registrationFile = result.RegistrationFile;

                            var contents = result.Contents;

                            // The platform's own fields come from
                            // MapRegistrationFileToDragonProduct; this case adds only the entitled
                            // contents.
                            var platform =
                                IpsDataResolver
                                    .MapRegistrationFileToDragonProduct(
                                        registrationFile);

                            // === 1. ITEMS ====
                            var items = new List<IContent>();

                            // Mapped like the local repository contents, but without the
                            // NotTargeted rewrite of the target platform.
                            foreach (var content in contents)
                            {
                                var dragonContent = new DragonContent
                                {
                                    Id = content.Id,
                                    Name = content.Name,
                                    IsCertified = IpsDataResolver.IsCertified(content.ContentDetails),
                                    ContentType = IpsDataResolver.GetLocalType(content.ContentType),
                                    Manufacturer = content.Publisher,
                                    Model = "information not available",
                                    Version =
                                        content.ContentType
                                        == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Hardware
                                            ? string.Empty
                                            : IpsDataResolver.GetVersion(content.Version, content.ContentType, true),
                                    Protocol = Types.CommunicationProtocol.FTP,
                                    Details =
                                        "information not available",
                                    Size = content.Length,
                                    HumanReadableFileSize =
                                        fileToolkit.GetHumanReadableFileSize(
                                            content.Length),
                                    Location = content.Location,
                                    IsAnUpdate = content.IsUpdate,
                                    TargetPlatform = content.TargetedPlatformId,
                                    LastUpdateDate = !string.IsNullOrEmpty(content.DownloadedDateTime)
                                                         ? IpsDataResolver.ParseToDateTime(content.DownloadedDateTime).ToShortDateString()
                                                         : DateTime.Now.ToShortDateString(),
                                    CreationDate = string.IsNullOrEmpty(content.DownloadedDateTime)
                                                       ? DateTime.Now
                                                       : IpsDataResolver.ParseToDateTime(content.DownloadedDateTime),
                                    InstallType = content.InstallType,
                                    IsCriticalUpdate = content.IsUpdate
                                };

                                var contentType = content.ContentType;
                                // GetDdInformation runs only for packages that carry
                                // ContentDetails.
                                if (contentType == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Package &&
                                    content.ContentDetails != null)
                                {
                                    dragonContent = IpsDataResolver.GetDdInformation(dragonContent, content.ContentDetails);
                                }

                                // Package consolidations are mapped but not listed among the
                                // entitled contents.
                                if (contentType !=
                                    Velledex.InPlant.Common.DataTransferObjects.Types
                                             .ContentType.PackageConsolidation)
                                {
                                    items.Add(dragonContent);
                                }
                            }

                            // An empty contents list gives the platform an empty, not null,
                            // entitled list.
                            platform.EntitledContents = items;

                            // Add platform as return value
                            serviceRequestResult.PlatformId = platform.Id;
                            serviceRequestResult.ResultContainer = platform;
                        }
                        else
                        {
                            var exception = (Exception)result.Status.StatusData;

                            this._logger.Exception(exception);

                            throw exception;
                        }
                    }

                    break;

                case "EuGetPlatformInfo":
                    {
                        var result =
                            (GetPlatformInfoOrchestratorResult)orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            serviceRequestResult.RequestState =
                                ServiceRequestState.Completed;

                            var registrationFile = result.RegistrationFile;

                            // Only the mapped platform is returned; no contents are read.
                            var platform =
                                IpsDataResolver
                                    .MapRegistrationFileToDragonProduct(
                                        registrationFile);

                            serviceRequestResult.PlatformId = platform.Id;
                            serviceRequestResult.ResultContainer = platform;
                        }
                        else
                        {
                            var exception = (Exception)result.Status.StatusData;

                            this._logger.Exception(exception);

                            throw exception;
                        }
                    }

                    break;

                case "EuDoPlatformUninstallation":
                case "DcDoPlatformUninstall":
                    {
                        var result =
                            (DoPlatformUninstallationOrchestratorResult)
                            orchResult;

                        // The same status and registration-file shape serves both the Dc and the
                        // Eu uninstall use cases.
                        var dordanorStatus = result.Status;

                        var registrationFile = result.RegistrationFile;

                        var platformList = new List<IPlatform>();

                        if (dordanorStatus.IsSuccessful)
                        {
                            serviceRequestResult.RequestState =
                                ServiceRequestState.Completed;

                            // === 1. ITEMS ====
                            var items = new List<IContent>();

                            var state =
                                PlatformConnectionState.NotReachable;

                            // The platform is Reachable only when an OS is reported; otherwise it
                            // is returned with no installed contents.
                            if (registrationFile.Software.InstalledOs != null)
                            {
                                var applications =
                                    registrationFile.Software.Applications;

                                // Unlike the install mappings, every application is listed
                                // unfiltered, typed as Application, with its raw version and not
                                // selected.
                                foreach (var application in applications)
                                {
                                    items.Add(
                                        new DragonContent
                                            {
                                                Name = application.Name,
                                                ContentType =
                                                    Types.Content
                                                             .Application,
                                                Manufacturer =
                                                    application.Publisher,
                                                Version = application.Version,
                                                Protocol =
                                                    Types.
                                                    CommunicationProtocol.FTP,
                                                Details =
                                                    "information not available",
                                                IsSelected = false,
                                                TargetPlatform =
                                                    registrationFile
                                                    .SystemAttributes
                                                    .SerialNumber
                                            });
                                }

                                // The OS entry carries only its name and build, with no id, type
                                // or manufacturer.
                                items.Add(
                                    new DragonContent
                                        {
                                            Name =
                                                registrationFile.Software
                                                                .InstalledOs
                                                                .OsName,
                                            Version =
                                                registrationFile.Software
                                                                .InstalledOs
                                                                .Build
                                        });

                                state = PlatformConnectionState.Reachable;
                            }
                            else
                            {
                                state =
                                    PlatformConnectionState.NotReachable;
                            }

                            // DiskDrive and Memory fall back to "0" when missing before being
                            // parsed and formatted.
                            var platform = new DragonProduct
                                                { Id = registrationFile.SystemId,
                                                  Name =
                                                      registrationFile
                                                      .SystemAttributes.Name,
                                                  Model =
                                                      registrationFile
                                                      .SystemAttributes.Model,
                                                  Processor =
                                                      registrationFile
                                                      .SystemAttributes
                                                      .Processor,
                                                  DiskDrive =
                                                      fileToolkit
                                                      .GetHumanReadableFileSize(
                                                          double.Parse(
                                                              registrationFile
                                                              .SystemAttributes
                                                              .DiskDrive ?? "0")),
                                                  ConnectionState =
                                                      state,
                                                  ActivationState =
                                                      IpsDataResolver
                                                      .GetActivationState(
                                                          registrationFile
                                                              .RegistrationFlag),
                                                  MaxMemoryStorage
                                                      =
                                                          fileToolkit
                                                          .GetHumanReadableFileSize(
                                                              double.Parse(
                                                                  registrationFile
                                                                  .SystemAttributes
                                                                  .Memory ?? "0")),
                                                  InstalledContents
                                                      =
                                                          items
                                              };

                            platformList.Add(platform);

                            // The one platform is returned inside a list, as in the install cases.
                            serviceRequestResult.ResultContainer =
                                platformList;
                        }
                        else
                        {
                            // Failures must carry an Exception in StatusData; the cast throws
                            // otherwise.
                            var exception = (Exception)dordanorStatus.StatusData;

                            this._logger.Exception(exception);

                            throw exception;
                        }
                    }

                    break;

                case "EuExportContents":
                    {
                        var result = (ExportContentsOrchestratorResult)orchResult;

                        var dordanorStatus = result.Status;

                        if (dordanorStatus.IsSuccessful)
                        {
                            // Success carries no data; only the state is set.
                            serviceRequestResult.RequestState = ServiceRequestState.Completed;
                        }
                        else
                        {
                            // Failures must carry an Exception in StatusData; the cast throws
                            // otherwise.
                            var exception = (Exception)dordanorStatus.StatusData;

                            this._logger.Exception(exception);

                            throw exception;
                        }
                    }

                    break;

                case "EuImportContents":
                    {
                        var result = (ImportContentsOrchestratorResult)orchResult;

                        var dordanorStatus = result.Status;

                        if (dordanorStatus.IsSuccessful)
                        {
                            var contentList = new List<IContent>();

                            var dataContents = result.Contents;

                            var fileDefinitions = result.RegistrationFiles;

                            // Mapped exactly like the local repository results: the NotTargeted
                            // rewrite for non-OS content, an empty version for hardware, and
                            // GetDdInformation for packages with details.
                            foreach (var dataContent in dataContents)
                            {
                                if (dataContent.ContentType != Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.OS)
                                {
                                    dataContent.TargetedPlatformId =
                                        IpsDataResolver.IsLocationTargetSerialNumber(dataContent.TargetedPlatformId)
                                            ? dataContent.TargetedPlatformId
                                            : "NotTargeted";
                                }

                                var content = new DragonContent
                                {
                                    Id = dataContent.Id,
                                    Name = dataContent.Name,
                                    IsCertified = IpsDataResolver.IsCertified(dataContent.ContentDetails),
                                    ContentType = IpsDataResolver.GetLocalType(dataContent.ContentType),
                                    Manufacturer = dataContent.Publisher,
                                    Model = "information not available",
                                    Version = dataContent.ContentType == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Hardware
                                                  ? string.Empty
                                                  : IpsDataResolver.GetVersion(dataContent.Version, dataContent.ContentType, true),
                                    Protocol = Types.CommunicationProtocol.FTP,
                                    Details = "information not available",
                                    Size = dataContent.Length,
                                    HumanReadableFileSize = fileToolkit.GetHumanReadableFileSize(dataContent.Length),
                                    Location = dataContent.Location,
                                    IsAnUpdate = dataContent.IsUpdate,
                                    TargetPlatform = dataContent.TargetedPlatformId,
                                    LastUpdateDate = !string.IsNullOrEmpty(dataContent.DownloadedDateTime)
                                                         ? IpsDataResolver.ParseToDateTime(dataContent.DownloadedDateTime).ToShortDateString()
                                                         : DateTime.Now.ToShortDateString(),
                                    CreationDate = string.IsNullOrEmpty(dataContent.DownloadedDateTime)
                                                       ? DateTime.Now
                                                       : IpsDataResolver.ParseToDateTime(dataContent.DownloadedDateTime),
                                    InstallType = dataContent.InstallType,
                                    IsCriticalUpdate = dataContent.IsUpdate
                                };

                                if (dataContent.ContentType == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.Package
                                    && dataContent.ContentDetails != null)
                                {
                                    content = IpsDataResolver.GetDdInformation(content, dataContent.ContentDetails);
                                }

                                contentList.Add(content);
                            }

                            // Imported registration files become FileDefinition entries with the
                            // file as SourceObject, after all regular contents.
                            foreach (var fdef in fileDefinitions)
                            {
                                contentList.Add(new DragonContent
                                                    {
                                                        Id = fdef.SystemId,
                                                        Name = fdef.SystemAttributes.Name,
                                                        ContentType = Types.Content.FileDefinition,
                                                        Model = fdef.SystemAttributes.Model,
                                                        Protocol = Types.CommunicationProtocol.FTP,
                                                        Size = fdef.FileSize,
                                                        HumanReadableFileSize = fileToolkit.GetHumanReadableFileSize(fdef.FileSize),
                                                        Location = fdef.Location,
                                                        SourceObject = fdef,
                                                        TargetPlatform = fdef.SystemAttributes.SerialNumber,
                                                        CreationDate = string.IsNullOrEmpty(fdef.TimeStamp) ? DateTime.Now : IpsDataResolver.ParseToDateTime(fdef.TimeStamp)
                                                    });
                            }

                            serviceRequestResult.RequestState = ServiceRequestState.Completed;

                            serviceRequestResult.ResultContainer = contentList;
                        }
                        else
                        {
                            var exception = (Exception)dordanorStatus.StatusData;

                            this._logger.Exception(exception);

                            throw exception;
                        }
                    }

                    break;

                case "EuGetCachedRfs":
                    {
                        var result = (GetCachedPlatformsRfOrchestratorResult)orchResult;

                        if (result.Status.IsSuccessful)
                        {
                            var platformList = new List<IPlatform>();

                            var registrationFiles =
                            result.RegistrationFiles;

                            // One platform per cached registration file, in the order returned.
                            foreach (var registrationFile in registrationFiles)
                            {
                                var platform =
                                    IpsDataResolver
                                        .MapRegistrationFileToDragonProduct(
                                            registrationFile);

                                platformList.Add(platform);

                                // State and ResultContainer are set inside the loop, so an empty
                                // list leaves the result with its initial values. PlatformId ends
                                // as the last platform's id. Example: files for P1 and P2 return
                                // both platforms with PlatformId P2.
                                serviceRequestResult.RequestState =
                                    ServiceRequestState.Completed;

                                serviceRequestResult.PlatformId = platform.Id;
                                serviceRequestResult.ResultContainer =
                                    platformList;
                            }
                        }
                    }

                    break;

                default:

                    // Logged here before being thrown; ExecuteOrchestratorAsync logs it again and
                    // returns it inside an Error result.
                    var ex = new ArgumentOutOfRangeException(useCaseWorkItem);

                    this._logger.Exception(ex);

                    throw ex;
            }

            // Reached by every case that did not throw, including failures that leave the result
            // with its initial values.
            return serviceRequestResult;
        }

        private ServiceRequestState mapRequestState(OrchestratorState oState)
        {
            switch (oState)
            {
                case OrchestratorState.Initiating:
                    return ServiceRequestState.Pending;

                case OrchestratorState.InProgress:
                    return ServiceRequestState.InProgress;

                case OrchestratorState.Cancelling:
                    return ServiceRequestState.Cancelling;

                case OrchestratorState.Error:
                    return ServiceRequestState.Error;

                case OrchestratorState.Completed:
                    return ServiceRequestState.Completed;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Handles one progress report from the manager. Nothing is reported unless the manager's
        /// started event has stored a non-empty work-item list for the request id. When it has, the
        /// matching unfinished work item is updated, then an aggregate result is sent to the
        /// caller's sink registered under the same id.
        /// </summary>
        private void OrchestratorProgressReporter(OrchestratorProgressInfo orchProgress)
        {
            lock (_serviceRequestWorkItemsLock)
            {
                if (_serviceRequestWorkItems.ContainsKey(orchProgress.ServiceRequestId) && _serviceRequestWorkItems[orchProgress.ServiceRequestId] != null && _serviceRequestWorkItems[orchProgress.ServiceRequestId].Count > 0)
                {
                    WorkItemProgressResult newWorkItem = null;

                    try
                    {
                        // Finds the first item whose name matches the current work item, ignoring
                        // case, and that is not yet at 100. Example: with two items named
                        // "Download", once the first reaches 100 later reports update the second.
                        newWorkItem = _serviceRequestWorkItems[orchProgress.ServiceRequestId].Find(x => string.Compare(x.Name, orchProgress.CurrentWorkItem, true) == 0 && x.PercentageCompleted != 100);
                    }
                    catch
                    {
                    }

                    // A report naming no unfinished item updates nothing, but the aggregate below
                    // is still sent.
                    if (newWorkItem != null)
                    {
                        newWorkItem.PercentageCompleted = orchProgress.WorkItemPercentCompletedValue;
                        newWorkItem.State = ServiceRequestState.InProgress;
                    }

                    // Nested inside the work-items lock; this is the only place both locks are
                    // held together, always in this order.
                    lock (__serviceRequestProgressLock)
                    {
                        if (_serviceRequestProgress.ContainsKey(orchProgress.ServiceRequestId))
                        {
                            IProgress<ServiceRequestProgressResult> progress = _serviceRequestProgress[orchProgress.ServiceRequestId];

                            // A null sink stored by ExecuteOrchestratorAsync is skipped, so
                            // requests run without progress still work.
                            if (progress != null)
                            {
                                ServiceRequestProgressResult globalResult = new ServiceRequestProgressResult();

                                var workItems = _serviceRequestWorkItems[orchProgress.ServiceRequestId];

                                globalResult.ServiceRequestId = orchProgress.ServiceRequestId;
                                // The aggregate names the work item currently running, not the use
                                // case, and always reports InProgress.
                                globalResult.UseCaseWorkItem = orchProgress.CurrentWorkItem;
                                globalResult.State = ServiceRequestState.InProgress;
                                globalResult.PercentageCompleted = ((workItems.Sum(x => x.PercentageCompleted) / (workItems.Count*100)) * 100);

                                progress.Report(globalResult);
                            }
                        }
                    }
                }
            }
        }

        private void ReportProgressToConsole()
        {
            Console.WriteLine("IPSOrchestrator : " + DateTime.Now.ToLongTimeString() + ":" + this._progressResult.State +
                              " : " + this._progressResult.UseCaseWorkItem + ". " +
                              this._progressResult.PercentageCompleted + " % completed.");
        }

        private void LogProgress()
        {
            this._logger.Info("IPSOrchestrator : " + DateTime.Now.ToLongTimeString() + ":" + this._progressResult.State +
                              " : " + this._progressResult.UseCaseWorkItem + ". " +
                              this._progressResult.PercentageCompleted + " % completed.");
        }

        public event EventHandler ProgressChanged;

        /// <summary>
        /// Raises ProgressChanged with this instance as sender when there are subscribers; derived
        /// classes can override it.
        /// </summary>
        protected virtual void OnProgressChanged(ProgressEventArgs e)
        {
            if (this.ProgressChanged != null)
            {
                this.ProgressChanged(this, e);
            }
        }

        /// <summary>
        /// Called by the manager when a request starts, with the names of its work items. Each
        /// becomes a Pending WorkItemProgressResult, and the list replaces any earlier one for the
        /// same id.
        /// </summary>
        private void OrchestratorManager_OnExecuteRequestStarted(Guid serviceRequestId, List<string> workItems)
        {
            lock (_serviceRequestWorkItemsLock)
            {
                List<WorkItemProgressResult> valueWorkItems = new List<WorkItemProgressResult>();
                
                foreach (var workItem in workItems)
                {
                    WorkItemProgressResult item = new WorkItemProgressResult();

                    item.Name = workItem;
                    item.State = ServiceRequestState.Pending;

                    valueWorkItems.Add(item);
                }

                // The list order follows the manager's names, which is the order
                // OrchestratorProgressReporter searches.
                _serviceRequestWorkItems[serviceRequestId] = valueWorkItems;
            }
        }

        /// <summary>
        /// Called by the manager when a request ends. It drops the request's work items and
        /// progress sink, so later reports for that id are ignored.
        /// </summary>
        private void OrchestratorManager_OnExecuteRequestCompleted(Guid serviceRequestId)
        {
            lock (_serviceRequestWorkItemsLock)
            {
                if (_serviceRequestWorkItems.Keys.Contains(serviceRequestId))
                {
                    // Each lock is taken and released in turn, never held together, which keeps
                    // the lock order used by OrchestratorProgressReporter.
                    _serviceRequestWorkItems.Remove(serviceRequestId);
                }
            }

            lock (__serviceRequestProgressLock)
            {
                if (_serviceRequestProgress.Keys.Contains(serviceRequestId))
                {
                    _serviceRequestProgress.Remove(serviceRequestId);
                }
            }
        }
    }
}
