/*
 * Runs an ordered list of work items for one orchestrator specifier and turns the outcome of the
 * last work item into an orchestrator result. The constructor resolves a workflow graph from the
 * Unity container by the specifier's short type name, then takes the graph's ordered work item
 * names and its Results dictionary. ProcessAsync resolves each work item and awaits it in turn.
 * The first step's specifier is filled from the orchestrator specifier, and each later one is
 * filled from Results. Every successful work item result is written back into Results for the
 * steps after it. The loop stops at the first failure, and cancellation and exceptions become a
 * progress report or a failure result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Services.IPS.OrchestratorWorkflow.Interfaces;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Services.IPS.ConnectionService.Common;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Unity;
using Unity.Resolution;

namespace Velledex.InPlant.Services.IPS.Orchestrator
{
    /// <summary>
    /// The Results dictionary is the only channel between steps. A key that
    /// GenerateWorkItemSpecifier reads must have been written by GenerateInitialWorkItemSpecifier,
    /// by SaveWorkItemResult for an earlier step, or already be present in the graph's dictionary.
    /// Adding a work item type therefore means adding matching blocks in the specifier builders, in
    /// SaveWorkItemResult and, when that type ends a workflow, in GenerateOrchestratorResult.
    /// </summary>
    public class Orchestrator : IOrchestrator
    {
        #region Attributes

        private readonly ILogger _logger;
        /// <summary>
        /// The orchestrator specifier drives the whole run. Its short type name selects both the
        /// workflow graph and the result type. Its runtime type picks which copy blocks apply in
        /// the specifier builders. Its ServiceRequestId is handed to every work item.
        /// </summary>
        private readonly OrchestratorSpecifierBase _orchestratorSpecifier;
        /// <summary>
        /// Everything is resolved from this container by registration name: the graph, each work
        /// item, each work item specifier and the final result.
        /// </summary>
        private readonly IUnityContainer _container;
        /// <summary>
        /// Resolved once in the constructor; its work item list and Results dictionary are taken at
        /// that point.
        /// </summary>
        private readonly IWorkflowGraph _workflowGraph;
        /// <summary>
        /// Set at the start of each ProcessAsync run and reused in every log line of that run.
        /// </summary>
        private string _workflowGraphLogName;

        #endregion
        
        #region Properties

        /// <summary>
        /// Ordered work item names. Each name serves both as the registration name of the work item
        /// and as the registration name of its specifier.
        /// </summary>
        public List<string> Workflow { get; set; }
        public OrchestratorState State { get; set; }
        /// <summary>
        /// Keyed by fixed strings such as "PlatformId", "Contents" and "RegistrationFiles". Values
        /// are stored as object and read back with casts, so a writer and a reader of the same key
        /// must agree on its type.
        /// </summary>
        public IDictionary<string, object> Results { get; set; }

        #endregion

        /// <summary>
        /// Arguments are checked in parameter order, so with several nulls the first one in that
        /// order is reported. A failing resolve of the workflow graph throws from the constructor,
        /// before any run starts.
        /// </summary>
        public Orchestrator(OrchestratorSpecifierBase orchestratorSpecifier, ILogger logger, IUnityContainer container)
        {
            if (orchestratorSpecifier == null) throw new ArgumentNullException("orchestratorSpecifier");
            _orchestratorSpecifier = orchestratorSpecifier;

            if (logger == null) throw new ArgumentNullException("logger");
            _logger = logger;

            if (container == null) throw new ArgumentNullException("container");
            _container = container;
            
            // GetSpecifierName strips the namespace from the full type name. A specifier whose
            // full name is "A.B.ActivatePlatformOrchestratorSpecifier" selects the graph
            // registered as "ActivatePlatformOrchestratorSpecifier". The same short name later
            // selects the result type.
            _workflowGraph = _container.Resolve<IWorkflowGraph>(GetSpecifierName(_orchestratorSpecifier.GetType().ToString()));
            Workflow = _workflowGraph.GetOrchestratorWorkflow();
            // Results starts out as the graph's own dictionary. The specifier builders and
            // SaveWorkItemResult all write into whatever this property holds.
            Results = _workflowGraph.Results;
        }

        /// <summary>
        /// Steps run strictly one after another, each awaited before the next is resolved, so a
        /// step always sees the Results entries of every earlier successful step. The returned
        /// result is built from the last step that ran. On cancellation no result is built and the
        /// method returns null. userContext, the token and progress are passed unchanged to every
        /// work item.
        /// </summary>
        public async Task<OrchestratorResultBase> ProcessAsync(object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // The loop bound is fixed at the count when the run starts.
            var workflowCount = Workflow.Count;
            // Holds the current work item name so the cancellation and failure handlers can say
            // which step was running. It stays empty if the run stops before the first step.
            var workItem = "";
            // Lives past the loop and into the catch blocks. After the loop it holds the last
            // step's result, which decides success or failure of the whole run.
            OrchestratorWorkItemResultBase workItemResult = null;
            OrchestratorResultBase orchestratorResult = null;

            try
            {
                // Computed per run from the graph's type name with known fragments removed; a
                // graph type named "ActivatePlatformWorkflowGraph" would log as
                // "ActivatePlatform".
                _workflowGraphLogName = GetLogName(_workflowGraph);
                _logger.Log(new LogEntry(string.Format("{0} started", _workflowGraphLogName), System.Diagnostics.TraceEventType.Information));

                // Checked once, before any step is resolved, so a token cancelled in advance
                // reaches the cancellation handler with workItem still empty. Checks after this
                // point are left to the work items that receive the token.
                cancellationToken.ThrowIfCancellationRequested();

                // The index counts from 1 so that i == 1 marks the first step, and Workflow[i - 1]
                // maps it back to the zero-based list. With three names, i runs 1, 2, 3 and reads
                // indexes 0, 1, 2.
                for (var i = 1; i <= workflowCount; i++)
                {
                    workItem = Workflow[i-1];
                    var workItemLogName = GetLogName(workItem);

                    _logger.Log(new LogEntry(string.Format("Executing: {0} - {1}", workItemLogName, _workflowGraphLogName), System.Diagnostics.TraceEventType.Information));

                    // Unity resolves the work item by its name. Through ParameterOverride it
                    // passes this orchestrator's container and logger to the constructor
                    // parameters named "container" and "logger", so the work item shares both.
                    var workItemProcessor = _container.Resolve<IOrchestratorWorkItem>(workItem, new ParameterOverride("container", _container), new ParameterOverride("logger", _logger));
                    OrchestratorWorkItemSpecifierBase workItemSpecifier = null;
					// Every work item carries the same ServiceRequestId as the orchestrator
					// specifier.
					workItemProcessor.ServiceRequestId = _orchestratorSpecifier.ServiceRequestId;

                    // Only the first step takes its inputs from the orchestrator specifier. Every
                    // later step takes them from Results, which the first step's builder seeds and
                    // SaveWorkItemResult extends after each success.
                    if (i == 1)
                    {
                        workItemSpecifier = GenerateInitialWorkItemSpecifier(workItem);
                    }
                    else
                    {
                        workItemSpecifier = GenerateWorkItemSpecifier(workItem);
                    }

                    // The cancellation token goes to the work item, so a cancellation inside a
                    // step surfaces here as OperationCanceledException and leaves the loop without
                    // saving anything.
                    workItemResult = await workItemProcessor.ProcessAsync(workItemSpecifier, userContext, cancellationToken, progress);

                    // A successful result is saved before the next step is built, because
                    // GenerateWorkItemSpecifier for that next step reads what SaveWorkItemResult
                    // writes here.
                    if (workItemResult.Status.IsSuccessful)
                    {
                        SaveWorkItemResult(workItemResult);
                        _logger.Log(new LogEntry(string.Format("Completed: {0} - {1}", workItemLogName, _workflowGraphLogName), System.Diagnostics.TraceEventType.Information));
                    }
                    else
                    {
                        // The failed step's StatusData is written into the error line next to the
                        // step and graph names.
                        _logger.Log(new LogEntry(string.Format("Failed: {0} - {1} : {2}", workItemLogName, _workflowGraphLogName, workItemResult.Status.StatusData), System.Diagnostics.TraceEventType.Error));
                        // Leaving the loop keeps the failed result in workItemResult. The check
                        // after the loop then takes the unsuccessful branch, and the remaining
                        // steps are never resolved.
                        break;
                    }
                }
                
                // With an empty workflow, workItemResult is still null here. Reading its Status
                // then throws NullReferenceException, which the general catch turns into a result
                // carrying the "Unknown Error in WorkItem" failure status.
                if (workItemResult.Status.IsSuccessful)
                {
                    // GenerateOrchestratorResult casts this last result to the type the workflow
                    // is expected to end with.
                    orchestratorResult = GenerateOrchestratorResult(workItemResult);
                    _logger.Log(new LogEntry(string.Format("{0} successful", _workflowGraphLogName), System.Diagnostics.TraceEventType.Information));
                }
                else
                {
                    // The failed step's status is passed on unchanged, and no fields other than
                    // Status are filled.
                    orchestratorResult = GenerateOrchestratorUnsuccessfulResult(workItemResult);
                    _logger.Log(new LogEntry(string.Format("{0} failed", _workflowGraphLogName), System.Diagnostics.TraceEventType.Information));
                }
            }
            catch (OperationCanceledException)
            {
                // Progress is optional. When it is given, it receives the ServiceRequestId, the
                // name of the step that was running, an Errored orchestrator state and a Cancelled
                // work item state. The 0 and true arguments are passed as they stand.
                if (progress != null)
                {
                    progress.Report(new OrchestratorProgressInfo(_orchestratorSpecifier.ServiceRequestId, 0, workItem, OrchestratorState.Errored, OrchestratorWorkItemState.Cancelled, true));
                }

                _logger.Log(new LogEntry(string.Format("{0} cancelled during {1}", orchestratorResult, workItem), System.Diagnostics.TraceEventType.Information));
            }
            catch (Exception ex)
            {
                // The exception is wrapped as a failure Status, whichever step the run had
                // reached.
                var status = new Status(ex, StatusType.Failure, false);

                // workItemResult holds the result of the most recent step that returned. That can
                // be an earlier successful step when the exception came while resolving or
                // building the next one. When it already has a Status, both statuses are kept in a
                // list inside one new failure Status, so the step's own status survives next to
                // the exception.
                if (workItemResult != null && workItemResult.Status != null)
                {
                    var statuses = new List<Status>(){ workItemResult.Status, status };
                    workItemResult.Status = new Status(null, StatusType.Failure, statuses, false);
                }
                else if (workItemResult != null)
                {
                    // A result without a Status simply takes the exception status. If no step
                    // returned at all, workItemResult stays null and
                    // GenerateOrchestratorResultOnException supplies its own message.
                    workItemResult.Status = status;
                }

                // Also reached when GenerateOrchestratorResult throws, for example when the last
                // result is not the type a branch casts to. The returned result then carries the
                // failure status and no data.
                orchestratorResult = GenerateOrchestratorResultOnException(workItemResult);
                // The exception message and stack trace are joined into one log line. GetLogName
                // shortens both the result type name and the step name.
                _logger.Log(new LogEntry(string.Format("{0} failed during {1} \nError: {2}", GetLogName(orchestratorResult), GetLogName(workItem), ex.Message + ex.StackTrace), System.Diagnostics.TraceEventType.Error));
            }
            
            // Null only after cancellation; every other path that returns has assigned a result.
            return orchestratorResult;
        }

        #region Private Methods
        /// <summary>
        /// Resolves the specifier registered under the step's name and copies inputs from the
        /// orchestrator specifier into it. Each block tests exact runtime types with GetType() ==,
        /// so a subclass of a listed type matches no block. Most blocks are plain ifs, so every
        /// matching pair of types applies. A pair that matches none returns the specifier as
        /// resolved, and Results gets nothing from this step.
        /// </summary>
        private OrchestratorWorkItemSpecifierBase GenerateInitialWorkItemSpecifier(string workItem)
        {
            var workItemSpecifier = _container.Resolve<OrchestratorWorkItemSpecifierBase>(workItem);

            /******************** IWorkflowGraph.DownloadContentWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(DownloadContentWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(GetPlatformUpdateOrchestratorSpecifier))
            {
                // A C# assignment yields the assigned value, so this chain sets both the work
                // item's Content and the Results entry to the orchestrator's Content in one
                // statement. ContentTargetLocation on the next line goes to the work item only,
                // not into Results.
                Results["Content"] = ((DownloadContentWorkItemSpecifier)workItemSpecifier).Content = ((GetPlatformUpdateOrchestratorSpecifier)_orchestratorSpecifier).Content;
                Results["PlatformId"] = ((DownloadContentWorkItemSpecifier)workItemSpecifier).PlatformId = ((GetPlatformUpdateOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                ((DownloadContentWorkItemSpecifier)workItemSpecifier).ContentTargetLocation = ((GetPlatformUpdateOrchestratorSpecifier)_orchestratorSpecifier).ContentTargetLocation;
            }

            /******************** IWorkflowGraph.ExportContentsFromCloudOrchestrator ***********************/
            if (workItemSpecifier.GetType() == typeof(DownloadContentForExportWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(ExportContentsFromCloudOrchestratorSpecifier))
            {
                Results["Content"] = ((DownloadContentForExportWorkItemSpecifier)workItemSpecifier).Content = ((ExportContentsFromCloudOrchestratorSpecifier)_orchestratorSpecifier).Content;
                Results["PlatformId"] = ((DownloadContentForExportWorkItemSpecifier)workItemSpecifier).PlatformId = ((ExportContentsFromCloudOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                Results["ContentTargetLocation"] = ((DownloadContentForExportWorkItemSpecifier)workItemSpecifier).ContentTargetLocation = ((ExportContentsFromCloudOrchestratorSpecifier)_orchestratorSpecifier).ContentTargetLocation;
                // All four inputs go to both the work item and Results. A later ExportContents
                // step in the cloud export run reads Content, ContentTargetLocation and
                // RegistrationFiles back from Results, unless a download result has replaced them
                // by then.
                Results["RegistrationFiles"] = ((DownloadContentForExportWorkItemSpecifier)workItemSpecifier).RegistrationFiles = ((ExportContentsFromCloudOrchestratorSpecifier)_orchestratorSpecifier).RegistrationFiles;
            }

            /*********************** IWorkflowGraph.GetPlatformMultipleUpdateWorkflow ****************************/
            if (workItemSpecifier.GetType() == typeof(DownloadMultipleContentsWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(DoPcComponentDownloadOrchestratorSpecifier))
            {
                Results["Contents"] = ((DownloadMultipleContentsWorkItemSpecifier)workItemSpecifier).Contents = ((DoPcComponentDownloadOrchestratorSpecifier)_orchestratorSpecifier).Contents;
                Results["PlatformId"] = ((DownloadMultipleContentsWorkItemSpecifier)workItemSpecifier).PlatformId = ((DoPcComponentDownloadOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                // PlatformType is recorded only in Results; nothing on the download work item
                // specifier receives it here.
                Results["PlatformType"] = ((DoPcComponentDownloadOrchestratorSpecifier)_orchestratorSpecifier).PlatformType;
            }
            else if (workItemSpecifier.GetType() == typeof(DownloadMultipleContentsWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(GetPlatformMultipleUpdateOrchestratorSpecifier))
            {
                Results["Contents"] = ((DownloadMultipleContentsWorkItemSpecifier)workItemSpecifier).Contents = ((GetPlatformMultipleUpdateOrchestratorSpecifier)_orchestratorSpecifier).Contents;
                Results["PlatformId"] = ((DownloadMultipleContentsWorkItemSpecifier)workItemSpecifier).PlatformId = ((GetPlatformMultipleUpdateOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                // The orchestrator's DestinationUri becomes ContentTargetLocation. Later
                // DownloadMultipleContents steps read it back from Results under that key.
                Results["ContentTargetLocation"] = ((DownloadMultipleContentsWorkItemSpecifier)workItemSpecifier).ContentTargetLocation = ((GetPlatformMultipleUpdateOrchestratorSpecifier)_orchestratorSpecifier).DestinationUri;
            }

            /*********************** IWorkflowGraph.DoPcComponentTransformWorkflow ****************************/
            if (workItemSpecifier.GetType() == typeof(TransformCmsPackageWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(DoPcComponentTransformOrchestratorSpecifier))
            {
                // The orchestrator's Contents array is stored under "Content", singular, while the
                // work item field is Contents.
                Results["Content"] = ((TransformCmsPackageWorkItemSpecifier)workItemSpecifier).Contents = ((DoPcComponentTransformOrchestratorSpecifier)_orchestratorSpecifier).Contents;
                Results["PlatformId"] = ((TransformCmsPackageWorkItemSpecifier)workItemSpecifier).PlatformId = ((DoPcComponentTransformOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
            }

            /*********************** IWorkflowGraph.DoPcComponentInstallationWorkflow *************************/
            if (workItemSpecifier.GetType() == typeof(NotifyPlatformToInstallContentWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(DoPcComponentInstallationOrchestratorSpecifier))
            {
                Results["Content"] = ((NotifyPlatformToInstallContentWorkItemSpecifier)workItemSpecifier).Contents = ((DoPcComponentInstallationOrchestratorSpecifier)_orchestratorSpecifier).Contents;
                Results["PlatformId"] = ((NotifyPlatformToInstallContentWorkItemSpecifier)workItemSpecifier).PlatformId = ((DoPcComponentInstallationOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                // "PC" is written into the orchestrator specifier's own PlatformType, replacing
                // whatever the caller set there, and the same value then goes into Results.
                Results["PlatformType"] = ((DoPcComponentInstallationOrchestratorSpecifier)_orchestratorSpecifier).PlatformType = "PC";
            }

            /*********************** IWorkflowGraph.DcDownloadAndInstallWorkflow *************************/
            if (workItemSpecifier.GetType() == typeof(NotifyPlatformToInstallContentWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(DcDownloadAndInstallOrchestratorSpecifier))
            {
                Results["Content"] = ((NotifyPlatformToInstallContentWorkItemSpecifier)workItemSpecifier).Contents = ((DcDownloadAndInstallOrchestratorSpecifier)_orchestratorSpecifier).Contents;
                Results["PlatformId"] = ((NotifyPlatformToInstallContentWorkItemSpecifier)workItemSpecifier).PlatformId = ((DcDownloadAndInstallOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
            }

            /******************** IWorkflowGraph.GetPlatformProductPicklistWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(GetPlatformProductPicklistWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(GetPlatformProductPicklistOrchestratorSpecifier))
            {
                // Only PlatformId is needed to start a picklist run; the registration file arrives
                // later through Results.
                Results["PlatformId"] = ((GetPlatformProductPicklistWorkItemSpecifier)workItemSpecifier).PlatformId = ((GetPlatformProductPicklistOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
            }

            /******************** IWorkflowGraph.ActivatePlatformWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(GetPlatformRegistrationFileWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(ActivatePlatformOrchestratorSpecifier))
            {
                Results["PlatformId"] = ((GetPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).PlatformId = ((ActivatePlatformOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
            }

            /******************** IWorkflowGraph.CheckPcComponentUpdateWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(GetPlatformRegistrationFileWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(CheckPcComponentUpdateOrchestratorSpecifier))
            {
                Results["PlatformId"] = ((GetPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).PlatformId = ((CheckPcComponentUpdateOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                ((GetPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).PlatformType = "PC";
            }

            /******************** IWorkflowGraph.CheckPlatformUpdateWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(GetPlatformRegistrationFileWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(CheckPlatformUpdateOrchestratorSpecifier))
            {
                Results["PlatformId"] = ((GetPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).PlatformId = ((CheckPlatformUpdateOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
            }

            /******************** IWorkflowGraph.DoPlatformRegistrationWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(GetPlatformRegistrationFileWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(DoPlatformRegistrationOrchestratorSpecifier))
            {
                Results["PlatformId"] = ((GetPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).PlatformId = ((DoPlatformRegistrationOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                // Contents from the orchestrator specifier go into Results without touching this
                // step. Later steps in the registration workflow, such as the pre-submit and
                // transfer steps, read them from there.
                Results["Contents"] = ((DoPlatformRegistrationOrchestratorSpecifier)_orchestratorSpecifier).Contents;
            }

            /******************** IWorkflowGraph.GetPlatformProductPicklistWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(GetPlatformRegistrationFileWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(GetPlatformProductPicklistOrchestratorSpecifier))
            {
                Results["PlatformId"] = ((GetPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).PlatformId = ((GetPlatformProductPicklistOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
            }

            /******************** IWorkflowGraph.GetPlatformAndContentInfoWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(GetPlatformRegistrationFileWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(GetPlatformAndContentInfoOrchestratorSpecifier))
            {
                Results["PlatformId"] = ((GetPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).PlatformId = ((GetPlatformAndContentInfoOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                // PlatformConnectionType is copied alongside PlatformId for this workflow only.
                Results["PlatformConnectionType"] = ((GetPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).PlatformConnectionType = ((GetPlatformAndContentInfoOrchestratorSpecifier)_orchestratorSpecifier).PlatformConnectionType;
            }

            /******************** IWorkflowGraph.GetPlatformInfoWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(GetPlatformRegistrationFileWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(GetPlatformInfoOrchestratorSpecifier))
            {
                Results["PlatformId"] = ((GetPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).PlatformId = ((GetPlatformInfoOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
            }

            /******************** IWorkflowGraph.ActivatePlatformOfflineWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(GeneratePlatformActivationKeyOfflineWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(ActivatePlatformOfflineOrchestratorSpecifier))
            {
                Results["PlatformId"] = ((GeneratePlatformActivationKeyOfflineWorkItemSpecifier)workItemSpecifier).PlatformId = ((ActivatePlatformOfflineOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                // The ActivationKey reaches both the offline key step and Results.
                Results["ActivationKey"] = ((GeneratePlatformActivationKeyOfflineWorkItemSpecifier)workItemSpecifier).ActivationKey = ((ActivatePlatformOfflineOrchestratorSpecifier)_orchestratorSpecifier).ActivationKey;
            }

            /******************** IWorkflowGraph.DoPlatformUninstallationWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(NotifyPlatformToUninstallContentWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(DoPlatformUninstallationOrchestratorSpecifier))
            {
                Results["PlatformId"] = ((NotifyPlatformToUninstallContentWorkItemSpecifier)workItemSpecifier).PlatformId = ((DoPlatformUninstallationOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                Results["ContentIds"] = ((NotifyPlatformToUninstallContentWorkItemSpecifier)workItemSpecifier).ContentIds = ((DoPlatformUninstallationOrchestratorSpecifier)_orchestratorSpecifier).ContentIds;
                // Both ContentIds and the full Contents are carried into the uninstall step and
                // into Results.
                Results["Contents"] = ((NotifyPlatformToUninstallContentWorkItemSpecifier)workItemSpecifier).Contents = ((DoPlatformUninstallationOrchestratorSpecifier)_orchestratorSpecifier).Contents;
            }

            /******************** IWorkflowGraph.CheckPlatformsUpdateOrchestratorWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(ProcessPlatformListWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(CheckPlatformsUpdateOrchestratorSpecifier))
            {
                // The orchestrator's PlatformIds feed whichever of these first steps the workflow
                // starts with. The value type under "PlatformIds" differs by block: here it is
                // stored as given, while the cached-platforms block stores a List built by ToList.
                Results["PlatformIds"] = ((ProcessPlatformListWorkItemSpecifier)workItemSpecifier).PlatformIds = ((CheckPlatformsUpdateOrchestratorSpecifier)_orchestratorSpecifier).PlatformIds;
            }

            /******************** IWorkflowGraph.GetConnectedPlatformsRfWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(GetConnectedPlatformsRfWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(CheckPlatformsUpdateOrchestratorSpecifier))
            {
                // Stored under "PlatformIds" even though the work item field is
                // ConnectedPlatformIds.
                Results["PlatformIds"] = ((GetConnectedPlatformsRfWorkItemSpecifier)workItemSpecifier).ConnectedPlatformIds = ((CheckPlatformsUpdateOrchestratorSpecifier)_orchestratorSpecifier).PlatformIds;
            }

            /******************** IWorkflowGraph.GetCachedPlatformsRfWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(GetCachedPlatformsRfWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(CheckPlatformsUpdateOrchestratorSpecifier))
            {
                // ToList builds new lists for the work item and for Results. PlatformIds must not
                // be null here, because Enumerable.ToList throws ArgumentNullException on a null
                // source. RegistrationFiles is optional and copied only when present; otherwise
                // any existing Results entry stays as it was.
                Results["PlatformIds"] = ((GetCachedPlatformsRfWorkItemSpecifier)workItemSpecifier).PlatformIds = ((CheckPlatformsUpdateOrchestratorSpecifier)_orchestratorSpecifier).PlatformIds.ToList();
                if (((CheckPlatformsUpdateOrchestratorSpecifier)_orchestratorSpecifier).RegistrationFiles != null)
                    Results["RegistrationFiles"] = ((GetCachedPlatformsRfWorkItemSpecifier)workItemSpecifier).RegistrationFiles =
                        ((CheckPlatformsUpdateOrchestratorSpecifier)_orchestratorSpecifier).RegistrationFiles.ToList();
            }

            /******************** IWorkflowGraph.GetCachedPlatformsRfWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(GetCachedPlatformsRfWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(GetCachedPlatformsRfOrchestratorSpecifier))
            {
                Results["PlatformIds"] = ((GetCachedPlatformsRfWorkItemSpecifier)workItemSpecifier).PlatformIds = ((GetCachedPlatformsRfOrchestratorSpecifier)_orchestratorSpecifier).PlatformIds.ToList();
            }

            /******************** IWorkflowGraph.CheckUpdatePerPlatformIdWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(CheckUpdatesPerPlatformIdWorkItemSpecifier))
            {
                // This block checks only the work item type. The cast requires the orchestrator
                // specifier to be a CheckUpdatePerPlatformIdOrchestratorSpecifier whenever this
                // work item starts a workflow. Any other type throws InvalidCastException, which
                // ProcessAsync reports as a failure.
                Results["PlatformIds"] = ((CheckUpdatesPerPlatformIdWorkItemSpecifier)workItemSpecifier).PlatformIds = ((CheckUpdatePerPlatformIdOrchestratorSpecifier)_orchestratorSpecifier).PlatformIds;
            }

            /******************** IWorkflowGraph.DoPlatformInstallationWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(NotifyPlatformToInstallContentWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(DoPlatformInstallationOrchestratorSpecifier))
            {
                Results["Contents"] = ((NotifyPlatformToInstallContentWorkItemSpecifier)workItemSpecifier).Contents = ((DoPlatformInstallationOrchestratorSpecifier)_orchestratorSpecifier).Contents;
                Results["PlatformId"] = ((NotifyPlatformToInstallContentWorkItemSpecifier)workItemSpecifier).PlatformId = ((DoPlatformInstallationOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
            }

            /******************** IWorkflowGraph.ViewLocalContentsWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(ViewLocalContentsWorkItemSpecifier))
            {
                // One work item type, two sources of input. A ViewLocalContents run takes
                // PlatformId and the source location from its own specifier. A multi-platform
                // update run sets PlatformId to the empty string, since its specifier's ids are
                // passed as PlatformIds by other blocks.
                if (_orchestratorSpecifier.GetType() == typeof(ViewLocalContentsOrchestratorSpecifier))
                {
                    Results["PlatformId"] = ((ViewLocalContentsWorkItemSpecifier)workItemSpecifier).PlatformId = ((ViewLocalContentsOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                    // The Results key is spelled "ContentSourcelocation" as it stands, and any
                    // reader must use that exact spelling.
                    Results["ContentSourcelocation"] = ((ViewLocalContentsWorkItemSpecifier)workItemSpecifier).ContentSourceLocation = ((ViewLocalContentsOrchestratorSpecifier)_orchestratorSpecifier).ContentSourceLocation;
                }
                else if (_orchestratorSpecifier.GetType() == typeof(CheckPlatformsUpdateOrchestratorSpecifier))
                {
                    Results["PlatformId"] = ((ViewLocalContentsWorkItemSpecifier)workItemSpecifier).PlatformId = string.Empty;
                }
            }

            /******************** IWorkflowGraph.ImportContentsWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(ImportContentsWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(ImportContentsOrchestratorSpecifier))
            {
                Results["Contents"] = ((ImportContentsWorkItemSpecifier)workItemSpecifier).Contents = ((ImportContentsOrchestratorSpecifier)_orchestratorSpecifier).Contents;
                // Import takes its Contents and RegistrationFiles from the specifier. The
                // ImportContents result later replaces both keys in SaveWorkItemResult.
                Results["RegistrationFiles"] = ((ImportContentsWorkItemSpecifier)workItemSpecifier).RegistrationFiles = ((ImportContentsOrchestratorSpecifier)_orchestratorSpecifier).RegistrationFiles;
            }

            /******************** IWorkflowGraph.ExportContentsWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(ExportContentsWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(ExportContentsOrchestratorSpecifier))
            {
                Results["Contents"] = ((ExportContentsWorkItemSpecifier)workItemSpecifier).Contents = ((ExportContentsOrchestratorSpecifier)_orchestratorSpecifier).Contents;
                Results["RegistrationFiles"] = ((ExportContentsWorkItemSpecifier)workItemSpecifier).RegistrationFiles = ((ExportContentsOrchestratorSpecifier)_orchestratorSpecifier).RegistrationFiles;
                // The local export takes ContentTargetLocation straight from its specifier. The
                // cloud export instead gets it back from Results on a later step.
                Results["ContentTargetLocation"] = ((ExportContentsWorkItemSpecifier)workItemSpecifier).ContentTargetLocation = ((ExportContentsOrchestratorSpecifier)_orchestratorSpecifier).ContentTargetLocation;
            }

            /*********************** IWorkflowGraph.DoPlatformInstallationPart1Workflow ****************************/
            if (workItemSpecifier.GetType() == typeof(NotifyPlatformToInstallContentWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(DoPlatformInstallationPart1OrchestratorSpecifier))
            {
                Results["Contents"] = ((NotifyPlatformToInstallContentWorkItemSpecifier)workItemSpecifier).Contents = ((DoPlatformInstallationPart1OrchestratorSpecifier)_orchestratorSpecifier).Contents;
                Results["PlatformId"] = ((NotifyPlatformToInstallContentWorkItemSpecifier)workItemSpecifier).PlatformId = ((DoPlatformInstallationPart1OrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
            }

            /******************** IWorkflowGraph.RegisterPlatformInstallWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(GetPlatformRegistrationFileWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(RegisterPlatformInstallOrchestratorSpecifier))
            {
                // A RegisterPlatformInstall run may start with either the registration-file step
                // or the install-status step. Both record PlatformId, and the status step also
                // records Contents.
                Results["PlatformId"] = ((GetPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).PlatformId = ((RegisterPlatformInstallOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
            }

            /******************** IWorkflowGraph.RegisterPlatformInstallWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(SubmitInstallStatusWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(RegisterPlatformInstallOrchestratorSpecifier))
            {
                Results["PlatformId"] = ((SubmitInstallStatusWorkItemSpecifier)workItemSpecifier).PlatformId = ((RegisterPlatformInstallOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                Results["Contents"] = ((SubmitInstallStatusWorkItemSpecifier)workItemSpecifier).Contents = ((RegisterPlatformInstallOrchestratorSpecifier)_orchestratorSpecifier).Contents;
            }

            /******************** IWorkflowGraph.PreSubmitPlatformRegistrationFileWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(PreSubmitPlatformRegistrationFileWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(DoPlatformRegistrationOrchestratorSpecifier))
            {
                // For a registration run, the pre-submit step starts with only PlatformId.
                // Contents, RegistrationFile and RegistrationFiles are set to null after
                // resolving, whatever the container filled in.
                Results["PlatformId"] = ((PreSubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).PlatformId = ((DoPlatformRegistrationOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                ((PreSubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).Contents = null;
                ((PreSubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).RegistrationFile = null;
                ((PreSubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).RegistrationFiles = null;
            }

            if (workItemSpecifier.GetType() == typeof(PreSubmitPlatformRegistrationFileWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(DcDownloadAndInstallOrchestratorSpecifier))
            {
                // For download-and-install runs, the pre-submit step keeps Contents from the
                // specifier and clears only RegistrationFiles.
                Results["PlatformId"] = ((PreSubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).PlatformId = ((DcDownloadAndInstallOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                Results["Contents"] = ((PreSubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).Contents = ((DcDownloadAndInstallOrchestratorSpecifier)_orchestratorSpecifier).Contents;
                ((PreSubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).RegistrationFiles = null;
            }

            if (workItemSpecifier.GetType() == typeof(PreSubmitPlatformRegistrationFileWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(GetPlatformMultipleUpdateOrchestratorSpecifier))
            {
                Results["PlatformId"] = ((PreSubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).PlatformId = ((GetPlatformMultipleUpdateOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                Results["Contents"] = ((PreSubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).Contents = ((GetPlatformMultipleUpdateOrchestratorSpecifier)_orchestratorSpecifier).Contents;
                ((PreSubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).RegistrationFiles = null;
            }

            if (workItemSpecifier.GetType() == typeof(CheckContentLicenseWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(CheckContentLicenseOrchestratorSpecifier))
            {
                Results["PlatformId"] = ((CheckContentLicenseWorkItemSpecifier)workItemSpecifier).PlatformId = ((CheckContentLicenseOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                Results["Contents"] = ((CheckContentLicenseWorkItemSpecifier)workItemSpecifier).Contents = ((CheckContentLicenseOrchestratorSpecifier)_orchestratorSpecifier).Contents;
                // The PreRegister flag is recorded in Results as well as on the license check
                // step.
                Results["PreRegister"] = ((CheckContentLicenseWorkItemSpecifier)workItemSpecifier).PreRegister = ((CheckContentLicenseOrchestratorSpecifier)_orchestratorSpecifier).PreRegister;
            }

            if (workItemSpecifier.GetType() == typeof(SubmitUninstallStatusWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(RegisterPlatformInstallOrchestratorSpecifier))
            {
                // The uninstall-status step in RegisterPlatformInstall runs uses the same
                // PlatformId and Contents pair as the install-status step above.
                Results["PlatformId"] = ((SubmitUninstallStatusWorkItemSpecifier)workItemSpecifier).PlatformId = ((RegisterPlatformInstallOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                Results["Contents"] = ((SubmitUninstallStatusWorkItemSpecifier)workItemSpecifier).Contents = ((RegisterPlatformInstallOrchestratorSpecifier)_orchestratorSpecifier).Contents;
            }

            /******************** IWorkflowGraph.DoPlatformRegistrationWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(SubmitUninstallStatusWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(DoPlatformRegistrationOrchestratorSpecifier))
            {
                Results["PlatformId"] = ((SubmitUninstallStatusWorkItemSpecifier)workItemSpecifier).PlatformId = ((DoPlatformRegistrationOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                Results["Contents"] = ((SubmitUninstallStatusWorkItemSpecifier)workItemSpecifier).Contents = ((DoPlatformRegistrationOrchestratorSpecifier)_orchestratorSpecifier).Contents;
            }

            // Returns the same resolved instance, filled in place.
            return workItemSpecifier;
        }
        /// <summary>
        /// Fills a later step's specifier from Results entries written by earlier steps. Each read
        /// is a cast: a null entry gives a null field, and an entry of another type throws
        /// InvalidCastException, which ProcessAsync reports as a failure. Most blocks test only the
        /// work item type, so they apply in any workflow that uses that step.
        /// </summary>
        private OrchestratorWorkItemSpecifierBase GenerateWorkItemSpecifier(string workItem)
        {
            // Uses the same named registration as for a first step, so the specifier type always
            // follows the step's name.
            var workItemSpecifier = _container.Resolve<OrchestratorWorkItemSpecifierBase>(workItem);

            /******************** IWorkflowGraph.CheckUpdatesAndDownloadUpdatesWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(CheckPcComponentUpdatesWorkItemSpecifier))
            {
                ((CheckPcComponentUpdatesWorkItemSpecifier)workItemSpecifier).LocalContents = (Content[])Results["Contents"];
                ((CheckPcComponentUpdatesWorkItemSpecifier)workItemSpecifier).RegistrationFile = (RegistrationFile)Results["RegistrationFile"];
                // A non-empty RegistrationFiles array wins over the single RegistrationFile entry,
                // and its first element replaces the value set on the line above. With
                // RegistrationFiles holding [r1] and RegistrationFile holding r0, the step gets
                // r1; with a null or empty array it keeps r0. SaveWorkItemResult stores single
                // registration files as one-element arrays, which is what this rule picks up.
                if ((RegistrationFile[])Results["RegistrationFiles"] != null && ((RegistrationFile[])Results["RegistrationFiles"]).Length > 0)
                    ((CheckPcComponentUpdatesWorkItemSpecifier)workItemSpecifier).RegistrationFile = ((RegistrationFile[])Results["RegistrationFiles"])[0];
            }

            /******************** IWorkflowGraph.CheckUpdatesAndDownloadUpdatesWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(CheckUpdatesWorkItemSpecifier))
            {
                ((CheckUpdatesWorkItemSpecifier)workItemSpecifier).RegistrationFile = (RegistrationFile)Results["RegistrationFile"];
                ((CheckUpdatesWorkItemSpecifier)workItemSpecifier).RegistrationFiles = (RegistrationFile[])Results["RegistrationFiles"];
            }

            /******************** IWorkflowGraph.DoPcComponentDownloadWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(DownloadContentWorkItemSpecifier))
            {
                ((DownloadContentWorkItemSpecifier)workItemSpecifier).PlatformId = (string)Results["PlatformId"];
                ((DownloadContentWorkItemSpecifier)workItemSpecifier).Content = (Content)Results["Content"];
            }

            /******************** IWorkflowGraph.DoPcComponentDownloadWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(DownloadMultipleContentsWorkItemSpecifier))
            {
                ((DownloadMultipleContentsWorkItemSpecifier)workItemSpecifier).PlatformId = (string)Results["PlatformId"];
                ((DownloadMultipleContentsWorkItemSpecifier)workItemSpecifier).Contents = (Content[])Results["Contents"];
                ((DownloadMultipleContentsWorkItemSpecifier)workItemSpecifier).RegistrationFile = (RegistrationFile)Results["RegistrationFile"];
                ((DownloadMultipleContentsWorkItemSpecifier)workItemSpecifier).ContentTargetLocation = (string)Results["ContentTargetLocation"];

                // Same first-element rule. The other three fields are read from Results without
                // checks, including the ContentTargetLocation that the first step stored.
                if ((RegistrationFile[])Results["RegistrationFiles"] != null && ((RegistrationFile[])Results["RegistrationFiles"]).Length > 0)
                    ((DownloadMultipleContentsWorkItemSpecifier)workItemSpecifier).RegistrationFile = ((RegistrationFile[])Results["RegistrationFiles"])[0];
            }

            /******************** IWorkflowGraph.ActivatePlatformWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(GeneratePlatformActivationKeyWorkItemSpecifier))
            {
                ((GeneratePlatformActivationKeyWorkItemSpecifier)workItemSpecifier).RegistrationFile = (RegistrationFile)Results["RegistrationFile"];
                // Same rule as above: a non-empty RegistrationFiles array overrides
                // RegistrationFile with its first element.
                if ((RegistrationFile[])Results["RegistrationFiles"] != null && ((RegistrationFile[])Results["RegistrationFiles"]).Length > 0)
                    ((GeneratePlatformActivationKeyWorkItemSpecifier)workItemSpecifier).RegistrationFile = ((RegistrationFile[])Results["RegistrationFiles"])[0];
            }

            // ConnectedPlatformIds and DisconnectedPlatformIds are written by SaveWorkItemResult
            // from a ProcessPlatformList result, so these steps must run after that one.
            if (workItemSpecifier.GetType() == typeof(GetConnectedPlatformsRfWorkItemSpecifier))
            {
                ((GetConnectedPlatformsRfWorkItemSpecifier)workItemSpecifier).ConnectedPlatformIds = (string[])Results["ConnectedPlatformIds"];
                ((GetConnectedPlatformsRfWorkItemSpecifier)workItemSpecifier).RegistrationFiles = (RegistrationFile[])Results["RegistrationFiles"];
            }

            // Reads only the disconnected ids; registration files are not passed to this step.
            if (workItemSpecifier.GetType() == typeof(GetDisconnectedPlatformsRfWorkItemSpecifier))
            {
                ((GetDisconnectedPlatformsRfWorkItemSpecifier)workItemSpecifier).DisconnectedPlatformIds = (string[])Results["DisconnectedPlatformIds"];
            }

            // Both reads are converted with ToList, so both entries must be non-null arrays here.
            // A null array makes Enumerable.ToList throw ArgumentNullException.
            if (workItemSpecifier.GetType() == typeof(GetCachedPlatformsRfWorkItemSpecifier))
            {
                ((GetCachedPlatformsRfWorkItemSpecifier)workItemSpecifier).PlatformIds = ((string[])Results["PlatformIds"]).ToList();
                ((GetCachedPlatformsRfWorkItemSpecifier)workItemSpecifier).RegistrationFiles = ((RegistrationFile[])Results["RegistrationFiles"]).ToList();
            }

            if (workItemSpecifier.GetType() == typeof(GetPlatformRegistrationFileWorkItemSpecifier))
            {
                ((GetPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).PlatformId = (string)Results["PlatformId"];
            }

            // The install notification takes Contents and PlatformId from Results in any workflow.
            if (workItemSpecifier.GetType() == typeof(NotifyPlatformToInstallContentWorkItemSpecifier))
            {
                var platformId = (string)Results["PlatformId"];
                ((NotifyPlatformToInstallContentWorkItemSpecifier)workItemSpecifier).Contents = (Content[])Results["Contents"];
                ((NotifyPlatformToInstallContentWorkItemSpecifier)workItemSpecifier).PlatformId = platformId;
            }

            if (workItemSpecifier.GetType() == typeof (NotifyPlatformToInstallMultipleContentsWorkItemSpecifier))
            {
                ((NotifyPlatformToInstallMultipleContentsWorkItemSpecifier)workItemSpecifier).Contents = (Content[])Results["Contents"];
                ((NotifyPlatformToInstallMultipleContentsWorkItemSpecifier)workItemSpecifier).PlatformId = (string)Results["PlatformId"];
            }

            // Same first-element rule for the RegistrationFile this step receives.
            if (workItemSpecifier.GetType() == typeof(RetrievePlatformsSwappablesWorkItemSpecifier))
            {
                ((RetrievePlatformsSwappablesWorkItemSpecifier)workItemSpecifier).RegistrationFile = (RegistrationFile)Results["RegistrationFile"];

                if ((RegistrationFile[])Results["RegistrationFiles"] != null && ((RegistrationFile[])Results["RegistrationFiles"]).Length > 0)
                    ((RetrievePlatformsSwappablesWorkItemSpecifier)workItemSpecifier).RegistrationFile = ((RegistrationFile[])Results["RegistrationFiles"])[0];
            }

            /******************** IWorkflowGraph.DoPlatformActivationOfflineWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(TransferContentWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(ActivatePlatformOfflineOrchestratorSpecifier))
            {
                ((TransferContentWorkItemSpecifier)workItemSpecifier).Contents = (Content[])Results["Contents"];
                ((TransferContentWorkItemSpecifier)workItemSpecifier).PlatformId = (string)Results["PlatformId"];
            }

            /******************** IWorkflowGraph.DoPlatformRegistrationWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(TransferContentWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(DoPlatformRegistrationOrchestratorSpecifier))
            {
                ((TransferContentWorkItemSpecifier)workItemSpecifier).Contents = (Content[])Results["Contents"];
                ((TransferContentWorkItemSpecifier)workItemSpecifier).PlatformId = (string)Results["PlatformId"];
            }

            // This block has no orchestrator check, so for every orchestrator type the transfer
            // step ends up with Contents and PlatformId taken from Results.
            if (workItemSpecifier.GetType() == typeof(TransferContentWorkItemSpecifier))
            {
                ((TransferContentWorkItemSpecifier)workItemSpecifier).Contents = (Content[])Results["Contents"];
                ((TransferContentWorkItemSpecifier)workItemSpecifier).PlatformId = (string)Results["PlatformId"];
            }

            // The PC transfer step reads the same two keys.
            if (workItemSpecifier.GetType() == typeof(TransferPcContentWorkItemSpecifier))
            {
                ((TransferPcContentWorkItemSpecifier)workItemSpecifier).Contents = (Content[])Results["Contents"];
                ((TransferPcContentWorkItemSpecifier)workItemSpecifier).PlatformId = (string)Results["PlatformId"];
            }

            /*********************** IWorkflowGraph.DoPcComponentTransformWorkflow ****************************/
            if (workItemSpecifier.GetType() == typeof(TransformCmsPackageWorkItemSpecifier))
            {
                ((TransformCmsPackageWorkItemSpecifier)workItemSpecifier).Contents = (Content[])Results["Contents"];
                ((TransformCmsPackageWorkItemSpecifier)workItemSpecifier).PlatformId = (string)Results["PlatformId"];
            }

            // Viewing local contents needs PlatformId and a registration file, with a non-empty
            // RegistrationFiles array taking precedence as elsewhere. The block runs only for
            // these two orchestrator types.
            if (workItemSpecifier.GetType() == typeof(ViewPlatformLocalContentsWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(CheckPcComponentUpdateOrchestratorSpecifier))
            {
                ((ViewPlatformLocalContentsWorkItemSpecifier)workItemSpecifier).PlatformId = (string)Results["PlatformId"];
                ((ViewPlatformLocalContentsWorkItemSpecifier)workItemSpecifier).RegistrationFile = (RegistrationFile)Results["RegistrationFile"];
                if ((RegistrationFile[])Results["RegistrationFiles"] != null && ((RegistrationFile[])Results["RegistrationFiles"]).Length > 0)
                    ((ViewPlatformLocalContentsWorkItemSpecifier)workItemSpecifier).RegistrationFile = ((RegistrationFile[])Results["RegistrationFiles"])[0];
            }

            /******************** IWorkflowGraph.GetPlatformAndContentInfoWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(ViewPlatformLocalContentsWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(GetPlatformAndContentInfoOrchestratorSpecifier))
            {
                ((ViewPlatformLocalContentsWorkItemSpecifier)workItemSpecifier).PlatformId = (string)Results["PlatformId"];
                ((ViewPlatformLocalContentsWorkItemSpecifier)workItemSpecifier).RegistrationFile = (RegistrationFile)Results["RegistrationFile"];
                if ((RegistrationFile[])Results["RegistrationFiles"] != null && ((RegistrationFile[])Results["RegistrationFiles"]).Length > 0)
                    ((ViewPlatformLocalContentsWorkItemSpecifier)workItemSpecifier).RegistrationFile = ((RegistrationFile[])Results["RegistrationFiles"])[0];
            }

            /******************** IWorkflowGraph.PreSubmitPlatformRegistrationFileWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(PreSubmitPlatformRegistrationFileWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(DoPlatformRegistrationOrchestratorSpecifier))
            {
                ((PreSubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).RegistrationFile = (RegistrationFile)Results["RegistrationFile"];
                ((PreSubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).Contents = (Content[])Results["Contents"];
                // When the pre-submit step comes later in a registration run, it gets
                // RegistrationFile and Contents from Results instead of the nulls the first-step
                // builder sets.
                if ((RegistrationFile[])Results["RegistrationFiles"] != null && ((RegistrationFile[])Results["RegistrationFiles"]).Length > 0)
                    ((PreSubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).RegistrationFile = ((RegistrationFile[])Results["RegistrationFiles"])[0];
            }

            // Contents is set after the registration file is chosen; the two fields are
            // independent, so their order has no effect.
            if (workItemSpecifier.GetType() == typeof(PreSubmitPlatformRegistrationFileWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(DcDownloadAndInstallOrchestratorSpecifier))
            {
                ((PreSubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).RegistrationFile = (RegistrationFile)Results["RegistrationFile"];
                if ((RegistrationFile[])Results["RegistrationFiles"] != null && ((RegistrationFile[])Results["RegistrationFiles"]).Length > 0)
                    ((PreSubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).RegistrationFile = ((RegistrationFile[])Results["RegistrationFiles"])[0];
                ((PreSubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).Contents = (Content[])Results["Contents"];
            }

            // In a registration run, the submit step gets RegistrationFile null and the whole
            // RegistrationFiles array. In any other run, it gets a single file chosen by the
            // first-element rule, plus the same array.
            if (workItemSpecifier.GetType() == typeof(SubmitPlatformRegistrationFileWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(DoPlatformRegistrationOrchestratorSpecifier))
            {
                ((SubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).RegistrationFile = null;
                ((SubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).RegistrationFiles = (RegistrationFile[])Results["RegistrationFiles"];
                ((SubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).Contents = (Content[])Results["Contents"];
            }
            else if (workItemSpecifier.GetType() == typeof(SubmitPlatformRegistrationFileWorkItemSpecifier))
            {
                ((SubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).RegistrationFile = (RegistrationFile)Results["RegistrationFile"];
                if ((RegistrationFile[])Results["RegistrationFiles"] != null && ((RegistrationFile[])Results["RegistrationFiles"]).Length > 0)
                    ((SubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).RegistrationFile = ((RegistrationFile[])Results["RegistrationFiles"])[0];
                ((SubmitPlatformRegistrationFileWorkItemSpecifier)workItemSpecifier).RegistrationFiles = (RegistrationFile[])Results["RegistrationFiles"];
            }

            /******************** IWorkflowGraph.RegisterPlatformInstallWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(SubmitInstallStatusWorkItemSpecifier))
            {
                // Registration runs take the install-status inputs from Results.
                // RegisterPlatformInstall runs take Contents straight from the orchestrator
                // specifier and clear RegistrationFile. Other orchestrator types set neither. In
                // every case PlatformId comes from Results after the branch.
                if (_orchestratorSpecifier.GetType() == typeof(DoPlatformRegistrationOrchestratorSpecifier))
                {
                    ((SubmitInstallStatusWorkItemSpecifier)workItemSpecifier).RegistrationFile = (RegistrationFile)Results["RegistrationFile"];
                    ((SubmitInstallStatusWorkItemSpecifier)workItemSpecifier).RegistrationFiles = (RegistrationFile[])Results["RegistrationFiles"];
                    ((SubmitInstallStatusWorkItemSpecifier)workItemSpecifier).Contents = (Content[])Results["Contents"];
                }
                else if (_orchestratorSpecifier.GetType() == typeof(RegisterPlatformInstallOrchestratorSpecifier))
                {
                    ((SubmitInstallStatusWorkItemSpecifier)workItemSpecifier).RegistrationFile = null;
                    ((SubmitInstallStatusWorkItemSpecifier)workItemSpecifier).Contents = ((RegisterPlatformInstallOrchestratorSpecifier)_orchestratorSpecifier).Contents;
                }

                ((SubmitInstallStatusWorkItemSpecifier)workItemSpecifier).PlatformId = (string)Results["PlatformId"];
            }

            // The uninstall-status step reads PlatformId and Contents from Results in any
            // workflow.
            if (workItemSpecifier.GetType() == typeof(SubmitUninstallStatusWorkItemSpecifier))
            {
                ((SubmitUninstallStatusWorkItemSpecifier)workItemSpecifier).PlatformId = (string)Results["PlatformId"];
                ((SubmitUninstallStatusWorkItemSpecifier)workItemSpecifier).Contents = (Content[])Results["Contents"];
            }

            /******************** IWorkflowGraph.GetPlatformProductPicklistWorkflow ***********************/
            if (workItemSpecifier.GetType() == typeof(GetPlatformProductPicklistWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(GetPlatformProductPicklistOrchestratorSpecifier))
            {
                ((GetPlatformProductPicklistWorkItemSpecifier)workItemSpecifier).PlatformId = (string)Results["PlatformId"];
                ((GetPlatformProductPicklistWorkItemSpecifier)workItemSpecifier).RegistrationFile = (RegistrationFile)Results["RegistrationFile"];
            }

            /*********************** IWorkflowGraph.ExportContentsFromCloudOrchestratorWorkflow ****************************/
            if (workItemSpecifier.GetType() == typeof(ExportContentsWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(ExportContentsFromCloudOrchestratorSpecifier))
            {
                ((ExportContentsWorkItemSpecifier)workItemSpecifier).Contents = new Content[1]{(Content)Results["Content"]};
                ((ExportContentsWorkItemSpecifier)workItemSpecifier).ContentTargetLocation = (string)Results["ContentTargetLocation"];
                ((ExportContentsWorkItemSpecifier)workItemSpecifier).RegistrationFiles = (RegistrationFile[])Results["RegistrationFiles"];
            }

            /********************* IWorkflowGraph.DoPlatformRegistrationWorkflow *********************/
            if (workItemSpecifier.GetType() == typeof(CheckContentLicenseWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(DoPlatformRegistrationOrchestratorSpecifier))
            {
                // Unlike the rest of this method, these blocks read from the orchestrator
                // specifier and write into Results. The license check therefore gets the caller's
                // PlatformId and Contents even as a later step, replacing whatever earlier steps
                // saved under those keys.
                Results["PlatformId"] = ((CheckContentLicenseWorkItemSpecifier)workItemSpecifier).PlatformId = ((DoPlatformRegistrationOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                Results["Contents"] = ((CheckContentLicenseWorkItemSpecifier)workItemSpecifier).Contents = ((DoPlatformRegistrationOrchestratorSpecifier)_orchestratorSpecifier).Contents;
            }

            // Same behaviour for download-and-install runs.
            if (workItemSpecifier.GetType() == typeof(CheckContentLicenseWorkItemSpecifier) && _orchestratorSpecifier.GetType() == typeof(DcDownloadAndInstallOrchestratorSpecifier))
            {
                Results["PlatformId"] = ((CheckContentLicenseWorkItemSpecifier)workItemSpecifier).PlatformId = ((DcDownloadAndInstallOrchestratorSpecifier)_orchestratorSpecifier).PlatformId;
                Results["Contents"] = ((CheckContentLicenseWorkItemSpecifier)workItemSpecifier).Contents = ((DcDownloadAndInstallOrchestratorSpecifier)_orchestratorSpecifier).Contents;
            }

            // Returns the filled instance.
            return workItemSpecifier;
        }

        /// <summary>
        /// Maps a 1-based step position against the step count. (3, 3) gives Done, (2, 3) gives
        /// ProcessingWorkItem, and a position past the end such as (4, 3) gives None. It reads no
        /// fields.
        /// </summary>
        private OrchestratorState GetOrchestratorItemState(int currentWorkItem, int totalWorkItem)
        {
            OrchestratorState orchestratorState;
            if (currentWorkItem == totalWorkItem)
            {
                orchestratorState = OrchestratorState.Done;
            }
            else if (currentWorkItem < totalWorkItem)
            {
                orchestratorState = OrchestratorState.ProcessingWorkItem;
            }
            else
            {
                orchestratorState = OrchestratorState.None;
            }

            return orchestratorState;
        }
        /// <summary>
        /// Copies the outputs of a successful step into Results under the keys later builders read.
        /// Dispatch is on exact runtime type, and most branches return at once. A result type
        /// listed nowhere saves nothing and leaves Results as it was.
        /// </summary>
        private void SaveWorkItemResult(OrchestratorWorkItemResultBase result)
        {
            // This branch has no return, so control goes on to the remaining checks. Since
            // GetType() equals only one type, none of those checks match and nothing else is
            // written.
            if (result.GetType() == typeof(CheckUpdatesWorkItemResult))
                Results["Contents"] = ((CheckUpdatesWorkItemResult)result).Contents;

            if (result.GetType() == typeof(CheckUpdatesPerPlatformIdWorkItemResult))
            {
                Results["Contents"] = ((CheckUpdatesPerPlatformIdWorkItemResult)result).Contents;
                return;
            }

            if (result.GetType() == typeof(DownloadContentWorkItemResult))
            {
                Results["Contents"] = ((DownloadContentWorkItemResult)result).Contents;
                return;
            }

            if (result.GetType() == typeof(DownloadContentForExportWorkItemResult))
            {
                Results["Contents"] = ((DownloadContentForExportWorkItemResult)result).Contents;
                Results["ContentTargetLocation"] = ((DownloadContentForExportWorkItemResult)result).ContentTargetLocation;
                // An export download saves three keys at once, overwriting the target location and
                // registration files the first step copied from the specifier.
                Results["RegistrationFiles"] = ((DownloadContentForExportWorkItemResult)result).RegistrationFiles;
                return;
            }

            if (result.GetType() == typeof(ExportContentsWorkItemResult))
            {
                Results["Contents"] = ((ExportContentsWorkItemResult)result).Contents;
                return;
            }

            if (result.GetType() == typeof(ImportContentsWorkItemResult))
            {
                Results["Contents"] = ((ImportContentsWorkItemResult)result).Contents;
                Results["RegistrationFiles"] = ((ImportContentsWorkItemResult)result).RegistrationFiles;
                return;
            }

            if (result.GetType() == typeof(DownloadMultipleContentsWorkItemResult))
            {
                Results["Contents"] = ((DownloadMultipleContentsWorkItemResult)result).Contents;
                return;
            }

            if (result.GetType() == typeof(GeneratePlatformActivationKeyWorkItemResult))
            {
                // Activation key results are stored under "Content", singular, not "Contents".
                Results["Content"] = ((GeneratePlatformActivationKeyWorkItemResult)result).Content;
                return;
            }

            if (result.GetType() == typeof(GeneratePlatformActivationKeyOfflineWorkItemResult))
            {
                Results["Content"] = ((GeneratePlatformActivationKeyOfflineWorkItemResult)result).Content;
                return;
            }

            if (result.GetType() == typeof(GetConnectedPlatformsRfWorkItemResult))
            {
                Results["RegistrationFiles"] = ((GetConnectedPlatformsRfWorkItemResult)result).RegistrationFiles;
                return;
            }

            if (result.GetType() == typeof(GetDisconnectedPlatformsRfWorkItemResult))
            {
                Results["RegistrationFiles"] = ((GetDisconnectedPlatformsRfWorkItemResult)result).RegistrationFiles;
                return;
            }

            if (result.GetType() == typeof(GetPlatformRegistrationFileWorkItemResult))
            {
                // A single registration file is wrapped in a one-element array. Later builders
                // find it through the non-empty RegistrationFiles check and take element 0.
                Results["RegistrationFiles"] = new List<RegistrationFile>{((GetPlatformRegistrationFileWorkItemResult)result).RegistrationFile}.ToArray();
                return;
            }

            if (result.GetType() == typeof(GetPlatformProductPicklistWorkItemResult))
            {
                // The picklist step stores its file under "RegistrationFile", singular, which the
                // picklist builder reads.
                Results["RegistrationFile"] = ((GetPlatformProductPicklistWorkItemResult)result).RegistrationFile;
                return;
            }

            if (result.GetType() == typeof(NotifyPlatformToInstallContentWorkItemResult))
            {
                // Same wrapping into a one-element array as above.
                Results["RegistrationFiles"] = new List<RegistrationFile> { ((NotifyPlatformToInstallContentWorkItemResult)result).RegistrationFile }.ToArray();
                return;
            }

            if (result.GetType() == typeof(ProcessPlatformListWorkItemResult))
            {
                // Connected and disconnected id lists are stored separately.
                // GenerateWorkItemSpecifier hands each list to its own registration-file step.
                Results["ConnectedPlatformIds"] = ((ProcessPlatformListWorkItemResult) result).ConnectedPlatformIds;
                Results["DisconnectedPlatformIds"] = ((ProcessPlatformListWorkItemResult)result).DisconnectedPlatformIds;
                return;
            }

            if (result.GetType() == typeof(RetrievePlatformsSwappablesWorkItemResult))
            {
                Results["RegistrationFiles"] = ((RetrievePlatformsSwappablesWorkItemResult)result).RegistrationFiles;
                return;
            }

            if (result.GetType() == typeof(SubmitPlatformRegistrationFileWorkItemResult))
            {
                Results["RegistrationFiles"] = new List<RegistrationFile>{ ((SubmitPlatformRegistrationFileWorkItemResult)result).RegistrationFile }.ToArray();
                return;
            }

            if (result.GetType() == typeof(TransformCmsPackageWorkItemResult))
            {
                Results["Contents"] = ((TransformCmsPackageWorkItemResult)result).Contents;
                return;
            }

            if (result.GetType() == typeof(ViewLocalContentsWorkItemResult))
            {
                Results["Contents"] = ((ViewLocalContentsWorkItemResult)result).Contents;
                Results["RegistrationFiles"] = ((ViewLocalContentsWorkItemResult)result).RegistrationFiles;
                return;
            }

            if (result.GetType() == typeof(ViewPlatformLocalContentsWorkItemResult))
            {
                Results["Contents"] = ((ViewPlatformLocalContentsWorkItemResult)result).Contents;
                return;
            }

            if (result.GetType() == typeof(PreSubmitPlatformRegistrationFileWorkItemResult))
            {
                Results["RegistrationFiles"] = ((PreSubmitPlatformRegistrationFileWorkItemResult)result).RegistrationFile;
                Results["RegistrationFiles"] = ((PreSubmitPlatformRegistrationFileWorkItemResult)result).RegistrationFiles;
                Results["Contents"] = ((PreSubmitPlatformRegistrationFileWorkItemResult)result).Contents;
                return;
            }

            if (result.GetType() == typeof(SubmitInstallStatusWorkItemResult))
            {
                Results["RegistrationFiles"] = ((SubmitInstallStatusWorkItemResult)result).RegistrationFile;
                return;
            }

            if (result.GetType() == typeof(SubmitUninstallStatusWorkItemResult))
            {
                Results["RegistrationFiles"] = ((SubmitUninstallStatusWorkItemResult)result).RegistrationFile;
                return;
            }

            if (result.GetType() == typeof(CheckContentLicenseWorkItemResult))
            {
                Results["Contents"] = ((CheckContentLicenseWorkItemResult)result).Contents;
                return;
            }

            if (result.GetType() == typeof(GetCachedPlatformsRfWorkItemResult))
            {
                // Last branch; nothing follows it, so no return is needed.
                Results["RegistrationFiles"] = ((GetCachedPlatformsRfWorkItemResult)result).RegistrationFiles;
            }
        }
        /// <summary>
        /// Resolves the result type registered under the same short specifier name as the graph,
        /// copies the step status, then moves data fields across according to the result type. Each
        /// branch casts the last step's result to the one type that ends that workflow. If the last
        /// step is of another type, the cast throws InvalidCastException and ProcessAsync builds an
        /// exception result instead. A result type with no branch carries only Status.
        /// </summary>
        private OrchestratorResultBase GenerateOrchestratorResult(OrchestratorWorkItemResultBase workItemResult)
        {
            var orchestratorResult = _container.Resolve<OrchestratorResultBase>(GetSpecifierName(_orchestratorSpecifier.GetType().ToString()));
            // On this path the status comes from a successful last step.
            orchestratorResult.Status = workItemResult.Status;

            // Both the online and the offline activation results expect the last step to be the
            // registration-file submission.
            if (orchestratorResult.GetType() == typeof(ActivatePlatformOrchestratorResult))
            {
                ((ActivatePlatformOrchestratorResult)orchestratorResult).RegistrationFile = ((SubmitPlatformRegistrationFileWorkItemResult)workItemResult).RegistrationFile;
            }
            else if (orchestratorResult.GetType() == typeof(ActivatePlatformOfflineOrchestratorResult))
            {
                ((ActivatePlatformOfflineOrchestratorResult)orchestratorResult).RegistrationFile = ((SubmitPlatformRegistrationFileWorkItemResult)workItemResult).RegistrationFile;
            }
            else if (orchestratorResult.GetType() == typeof(CheckPcComponentUpdateOrchestratorResult))
            {
                ((CheckPcComponentUpdateOrchestratorResult)orchestratorResult).RegistrationFile = ((CheckPcComponentUpdatesWorkItemResult)workItemResult).RegistrationFile;
                ((CheckPcComponentUpdateOrchestratorResult)orchestratorResult).Contents = ((CheckPcComponentUpdatesWorkItemResult)workItemResult).Contents;
                ((CheckPcComponentUpdateOrchestratorResult)orchestratorResult).LocalContents = ((CheckPcComponentUpdatesWorkItemResult)workItemResult).LocalContents;
            }
            else if (orchestratorResult.GetType() == typeof(CheckPlatformUpdateOrchestratorResult))
            {
                ((CheckPlatformUpdateOrchestratorResult)orchestratorResult).Contents = ((CheckUpdatesWorkItemResult)workItemResult).Contents;
            }
            else if (orchestratorResult.GetType() == typeof(GetPlatformUpdateOrchestratorResult))
            {
                ((GetPlatformUpdateOrchestratorResult)orchestratorResult).Contents = ((DownloadContentWorkItemResult)workItemResult).Contents;
            }
            else if (orchestratorResult.GetType() == typeof(CheckPlatformsUpdateOrchestratorResult))
            {
                ((CheckPlatformsUpdateOrchestratorResult)orchestratorResult).Contents = ((CheckUpdatesWorkItemResult)workItemResult).Contents;
            }
            else if (orchestratorResult.GetType() == typeof (CheckUpdatePerPlatformIdOrchestratorResult))
            {
                ((CheckUpdatePerPlatformIdOrchestratorResult)orchestratorResult).Contents = ((CheckUpdatesPerPlatformIdWorkItemResult)workItemResult).Contents;
            }
            else if (orchestratorResult.GetType() == typeof(DoPcComponentDownloadOrchestratorResult))
            {
                ((DoPcComponentDownloadOrchestratorResult)orchestratorResult).Contents = ((DownloadMultipleContentsWorkItemResult)workItemResult).Contents;
            }
            else if (orchestratorResult.GetType() == typeof(DoPcComponentTransformOrchestratorResult))
            {
                ((DoPcComponentTransformOrchestratorResult)orchestratorResult).Contents = ((TransformCmsPackageWorkItemResult)workItemResult).Contents;
            }
            else if (orchestratorResult.GetType() == typeof(DoPcComponentInstallationOrchestratorResult))
            {
                ((DoPcComponentInstallationOrchestratorResult)orchestratorResult).RegistrationFile = ((NotifyPlatformToInstallContentWorkItemResult)workItemResult).RegistrationFile;
            }
            else if (orchestratorResult.GetType() == typeof(DoPlatformInstallationOrchestratorResult))
            {
                ((DoPlatformInstallationOrchestratorResult)orchestratorResult).RegistrationFile = ((SubmitInstallStatusWorkItemResult)workItemResult).RegistrationFile;
            }
            else if (orchestratorResult.GetType() == typeof(DoPlatformUninstallationOrchestratorResult))
            {
                ((DoPlatformUninstallationOrchestratorResult)orchestratorResult).RegistrationFile = ((GetPlatformRegistrationFileWorkItemResult)workItemResult).RegistrationFile;
            }
            else if (orchestratorResult.GetType() == typeof(GetPlatformAndContentInfoOrchestratorResult))
            {
                ((GetPlatformAndContentInfoOrchestratorResult)orchestratorResult).RegistrationFile = ((ViewPlatformLocalContentsWorkItemResult)workItemResult).RegistrationFile;
                ((GetPlatformAndContentInfoOrchestratorResult)orchestratorResult).Contents = ((ViewPlatformLocalContentsWorkItemResult)workItemResult).Contents;
            }
            else if (orchestratorResult.GetType() == typeof(GetPlatformInfoOrchestratorResult))
            {
                ((GetPlatformInfoOrchestratorResult)orchestratorResult).RegistrationFile = ((GetPlatformRegistrationFileWorkItemResult)workItemResult).RegistrationFile;
            }
            else if (orchestratorResult.GetType() == typeof(GetPlatformUpdateOrchestratorResult))
            {
                ((GetPlatformUpdateOrchestratorResult)orchestratorResult).Contents = ((DownloadContentWorkItemResult)workItemResult).Contents;
            }
            else if (orchestratorResult.GetType() == typeof(GetPlatformMultipleUpdateOrchestratorResult))
            {
                ((GetPlatformMultipleUpdateOrchestratorResult)orchestratorResult).Contents = ((DownloadMultipleContentsWorkItemResult)workItemResult).Contents;
            }
            else if (orchestratorResult.GetType() == typeof(GetPlatformProductPicklistOrchestratorResult))
            {
                ((GetPlatformProductPicklistOrchestratorResult)orchestratorResult).Picklist = ((GetPlatformProductPicklistWorkItemResult)workItemResult).Picklist;
                ((GetPlatformProductPicklistOrchestratorResult)orchestratorResult).RegistrationFile = ((GetPlatformProductPicklistWorkItemResult)workItemResult).RegistrationFile;
            }
            else if (orchestratorResult.GetType() == typeof(DoPlatformRegistrationOrchestratorResult))
            {
                ((DoPlatformRegistrationOrchestratorResult)orchestratorResult).RegistrationFile = ((SubmitInstallStatusWorkItemResult)workItemResult).RegistrationFile;
            }
            else if (orchestratorResult.GetType() == typeof(ViewLocalContentsOrchestratorResult))
            {
                ((ViewLocalContentsOrchestratorResult)orchestratorResult).Contents = ((ViewLocalContentsWorkItemResult)workItemResult).Contents;
                ((ViewLocalContentsOrchestratorResult)orchestratorResult).RegistrationFiles = ((ViewLocalContentsWorkItemResult)workItemResult).RegistrationFiles;
            }
            else if (orchestratorResult.GetType() == typeof(GetCachedPlatformsRfOrchestratorResult))
            {
                ((GetCachedPlatformsRfOrchestratorResult)orchestratorResult).RegistrationFiles = ((GetCachedPlatformsRfWorkItemResult)workItemResult).RegistrationFiles;
            }
            else if (orchestratorResult.GetType() == typeof(ImportContentsOrchestratorResult))
            {
                ((ImportContentsOrchestratorResult)orchestratorResult).Contents = ((ImportContentsWorkItemResult)workItemResult).Contents;
                ((ImportContentsOrchestratorResult)orchestratorResult).RegistrationFiles = ((ImportContentsWorkItemResult)workItemResult).RegistrationFiles;
            }
            else if (orchestratorResult.GetType() == typeof(ExportContentsOrchestratorResult))
            {
                ((ExportContentsOrchestratorResult)orchestratorResult).Contents = ((ExportContentsWorkItemResult)workItemResult).Contents;
                ((ExportContentsOrchestratorResult)orchestratorResult).RegistrationFiles = ((ExportContentsWorkItemResult)workItemResult).RegistrationFiles;
            }
            else if (orchestratorResult.GetType() == typeof(ExportContentsFromCloudOrchestratorResult)) 
            {
                ((ExportContentsFromCloudOrchestratorResult)orchestratorResult).Contents = ((ExportContentsWorkItemResult)workItemResult).Contents;
                ((ExportContentsFromCloudOrchestratorResult)orchestratorResult).RegistrationFiles = ((ExportContentsWorkItemResult)workItemResult).RegistrationFiles;
            }
            else if (orchestratorResult.GetType() == typeof(DoPlatformInstallationPart1OrchestratorResult))
            {
                ((DoPlatformInstallationPart1OrchestratorResult)orchestratorResult).RegistrationFile = ((NotifyPlatformToInstallContentWorkItemResult)workItemResult).RegistrationFile;
            }
            else if (orchestratorResult.GetType() == typeof(DcDownloadAndInstallOrchestratorResult))
            {
                ((DcDownloadAndInstallOrchestratorResult)orchestratorResult).RegistrationFile = ((NotifyPlatformToInstallContentWorkItemResult)workItemResult).RegistrationFile;
            }
            else if (orchestratorResult.GetType() == typeof(CheckContentLicenseOrchestratorResult))
            {
                ((CheckContentLicenseOrchestratorResult)orchestratorResult).Contents = ((CheckContentLicenseWorkItemResult)workItemResult).Contents;
            }

            // Returned to ProcessAsync, which logs the success and hands the result to the caller.
            return orchestratorResult;
        }
        /// <summary>
        /// With no step result, the status is a new failure whose message embeds the orchestrator
        /// specifier's ToString text. Otherwise it is the step status as the catch block left it.
        /// No data fields are filled.
        /// </summary>
        private OrchestratorResultBase GenerateOrchestratorResultOnException(OrchestratorWorkItemResultBase workItemResult)
        {
            var orchestratorResult = _container.Resolve<OrchestratorResultBase>(GetSpecifierName(_orchestratorSpecifier.GetType().ToString()));
            orchestratorResult.Status = workItemResult == null ? new Status("Unknown Error in WorkItem \nSpecifier: " + _orchestratorSpecifier, StatusType.Failure, false) : workItemResult.Status;
            return orchestratorResult;
        }
        /// <summary>
        /// Carries only the failed step's status; the data fields stay as the container created
        /// them.
        /// </summary>
        private OrchestratorResultBase GenerateOrchestratorUnsuccessfulResult(OrchestratorWorkItemResultBase workItemResult)
        {
            var orchestratorResult = _container.Resolve<OrchestratorResultBase>(GetSpecifierName(_orchestratorSpecifier.GetType().ToString()));
            orchestratorResult.Status = workItemResult.Status;
            return orchestratorResult;
        }
        /// <summary>
        /// Returns the text after the last '.', so "A.B.GetPlatformInfoOrchestratorSpecifier" gives
        /// "GetPlatformInfoOrchestratorSpecifier". With no dot, LastIndexOf returns -1, Remove(0,
        /// 0) removes nothing, and the whole string comes back.
        /// </summary>
        private string GetSpecifierName(string specifier)
        {
            var lastIndexOf = specifier.LastIndexOf('.');
            return specifier.Remove(0, lastIndexOf + 1);
        }
        /// <summary>
        /// Builds a short name for logs. A string argument is used as it is, and any other object
        /// by its type name. The fragments "WorkItem", "WorkflowGraph" and "OrchestratorResult" are
        /// removed wherever they occur, so a step named "DownloadContentWorkItem" logs as
        /// "DownloadContent". The argument must not be null, since GetType on null throws.
        /// </summary>
        private string GetLogName(object item)
        {
            var itemName = item as string ?? item.GetType().Name;

            // Replace removes every occurrence, not only a suffix; the Contains guard just skips
            // the call when there is nothing to remove.
            if (itemName.Contains("WorkItem"))
                itemName = itemName.Replace("WorkItem", "");

            if (itemName.Contains("WorkflowGraph"))
                itemName = itemName.Replace("WorkflowGraph", "");

            if (itemName.Contains("OrchestratorResult"))
                itemName = itemName.Replace("OrchestratorResult", "");

            return itemName;
        }
        #endregion Private Methods
    }
}
