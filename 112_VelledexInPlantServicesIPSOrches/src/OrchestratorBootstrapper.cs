/*
 * Registers the orchestrator's workflow graphs, results, work items and work-item specifiers in a
 * Unity container, and declares AutoMapper maps between information-model types and transfer
 * objects. RegisterTypes adds named mappings in pairs that share one key string, so a caller that
 * resolves both halves by the same name gets a matching pair. RegisterDordanorMappings passes
 * AutoMapperBootstrapper.Initialize a configuration lambda covering registration, platform,
 * content, application, OS and data objects. Two private helpers translate the content-type enum
 * in each direction for the content maps. The container reference is the only state an instance
 * holds, and only RegisterTypes uses it.
 */
using System;
using AutoMapper;
using Velledex.InPlant.Services.IPS.DdImportService;
using Unity;

using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.DataTransferObjects.Types;
using IPS = Velledex.InPlant.Services.IPS;
using ContentSI = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
using Package = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;
using ThisSI = Velledex.InPlant.InformationModel.Platform;

namespace Velledex.InPlant.Services.IPS.Orchestrator.Bootstrapping
{
    /// <summary>
    /// Holds the Unity registrations and the AutoMapper maps for the orchestrator. RegisterTypes
    /// fills the container passed to the constructor. RegisterDordanorMappings writes to the static
    /// Mapper, so its maps are shared by the whole AppDomain. Run both before anything resolves a
    /// workflow, result or work item, or maps one of these types.
    /// </summary>
    public class OrchestratorBootstrapper
    {
        #region Fields

        /// <summary>
        /// Set once by the constructor and never reassigned. It is a reference to the caller's
        /// container, so each RegisterType call lands in the container the caller already holds and
        /// nothing needs to be returned.
        /// </summary>
        readonly IUnityContainer _container;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Stores the reference as given and does no null check. A null container is accepted here
        /// and only fails when RegisterTypes makes its first registration.
        /// </summary>
        public OrchestratorBootstrapper(IUnityContainer container)
        { _container = container; }

        #endregion

        #region Methods

        /// <summary>
        /// Adds two families of named mappings. Keys ending in OrchestratorSpecifier pair an
        /// IWorkflowGraph with an OrchestratorResultBase, and keys ending in WorkItem pair an
        /// IOrchestratorWorkItem with an OrchestratorWorkItemSpecifierBase. No object is built
        /// here: with no lifetime manager given, Unity creates a new instance on each Resolve by
        /// key. Registering the same type and name again replaces the earlier mapping, so a second
        /// call leaves the same mappings in place.
        /// </summary>
        public void RegisterTypes()
        {
            #region ActivatePlatformOrchestratorSpecifier registration

            // The key string links this graph to the result registered next. Unity looks named
            // mappings up by exact name, so renaming one of the two strings without the other
            // breaks the pairing.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.ActivatePlatformWorkflowGraph>
                ("ActivatePlatformOrchestratorSpecifier");

            // Result types are written without the IPS alias, so they come from the enclosing
            // namespaces or the using directives. The key is the same string as the graph's above.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                ActivatePlatformOrchestratorResult>("ActivatePlatformOrchestratorSpecifier");
            #endregion

            #region ActivatePlatformOfflineOrchestratorSpecifier registration

            // The offline activation has its own key. The online and offline graphs implement the
            // same interface but never share a registration.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.ActivatePlatformOfflineWorkflowGraph>
                ("ActivatePlatformOfflineOrchestratorSpecifier");

            // Paired with the offline graph by the identical key. Resolving under the online key
            // instead would give ActivatePlatformOrchestratorResult.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                ActivatePlatformOfflineOrchestratorResult>("ActivatePlatformOfflineOrchestratorSpecifier");
            #endregion

            #region CheckPcComponentUpdateOrchestratorSpecifier registration

            // This key is separate from the work-item key "CheckPcComponentUpdatesWorkItem"
            // registered further down. That key uses other interfaces and a different string, so
            // the two never replace each other.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.CheckPcComponentUpdateWorkflowGraph>
                ("CheckPcComponentUpdateOrchestratorSpecifier");

            // This name must match the graph's key character for character for the pair to resolve
            // together.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                CheckPcComponentUpdateOrchestratorResult>("CheckPcComponentUpdateOrchestratorSpecifier");
            #endregion

            #region CheckPlatformUpdateOrchestratorSpecifier registration

            // This key and the next one differ only by the s in Platforms, and each maps its own
            // graph and result. Swapping one string for the other would quietly resolve the other
            // workflow.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.CheckPlatformUpdateWorkflowGraph>
                ("CheckPlatformUpdateOrchestratorSpecifier");

            // Result for the single-platform key, spelled exactly as in the graph registration
            // above.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                CheckPlatformUpdateOrchestratorResult>("CheckPlatformUpdateOrchestratorSpecifier");
            #endregion

            #region CheckPlatformsUpdateOrchestratorSpecifier registration

            // Plural-platform key. See the note above on how close it is to the single-platform
            // key.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.CheckPlatformsUpdateWorkflowGraph>
                ("CheckPlatformsUpdateOrchestratorSpecifier");

            // Result paired with the plural-platform graph by the same string.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                CheckPlatformsUpdateOrchestratorResult>("CheckPlatformsUpdateOrchestratorSpecifier");
            #endregion

            #region DoPcComponentDownloadOrchestratorSpecifier registration

            // Download, installation and transform of PC components each get their own key, graph
            // and result in this region and the next two.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.DoPcComponentDownloadWorkflowGraph>
                ("DoPcComponentDownloadOrchestratorSpecifier");

            // Result for the download key. No other registration in this method uses this string.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                DoPcComponentDownloadOrchestratorResult>("DoPcComponentDownloadOrchestratorSpecifier");
            #endregion

            #region DoPcComponentInstallationOrchestratorSpecifier registration

            // Installation key for PC components. It is distinct from the platform installation
            // keys further down, which map different types.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.DoPcComponentInstallationWorkflowGraph>
                ("DoPcComponentInstallationOrchestratorSpecifier");

            // The type arguments and the name are spread over several lines. The name in
            // parentheses is still the key and must equal the graph's key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                DoPcComponentInstallationOrchestratorResult>
                ("DoPcComponentInstallationOrchestratorSpecifier");
            #endregion

            #region DoPcComponentTransformOrchestratorSpecifier registration

            // Transform graph for PC components under its own key.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.DoPcComponentTransformWorkflowGraph>
                ("DoPcComponentTransformOrchestratorSpecifier");

            // Result for the transform key, matched by the same string.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                DoPcComponentTransformOrchestratorResult>
                ("DoPcComponentTransformOrchestratorSpecifier");
            #endregion

            #region DoPlatformInstallationOrchestratorSpecifier registration

            // Full platform installation. "DoPlatformInstallationPart1OrchestratorSpecifier"
            // further down is a separate key with separate types, so resolving one never yields
            // the other.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.DoPlatformInstallationWorkflowGraph>
                ("DoPlatformInstallationOrchestratorSpecifier");

            // Result for the full installation key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                DoPlatformInstallationOrchestratorResult>
                ("DoPlatformInstallationOrchestratorSpecifier");
            #endregion

            #region DoPlatformUninstallationOrchestratorSpecifier registration

            // Uninstallation has a key of its own, apart from the installation key above.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.DoPlatformUninstallationWorkflowGraph>
                ("DoPlatformUninstallationOrchestratorSpecifier");

            // Result for the uninstallation key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                DoPlatformUninstallationOrchestratorResult>
                ("DoPlatformUninstallationOrchestratorSpecifier");
            #endregion

            #region DoPlatformRegistrationOrchestratorSpecifier registration

            // Platform registration graph. "RegisterPlatformInstallOrchestratorSpecifier" further
            // down is a different key with different types, so the two names are not
            // interchangeable.
            _container.RegisterType
               <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
               IPS.OrchestratorWorkflow.DoPlatformRegistrationWorkflowGraph>
                ("DoPlatformRegistrationOrchestratorSpecifier");

            // Result for the registration key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                DoPlatformRegistrationOrchestratorResult>
                ("DoPlatformRegistrationOrchestratorSpecifier");
            #endregion

            #region DoTransferContentOrchestratorSpecifier registration

            // Unlike the other orchestrator keys, this one is registered for the result type
            // alone. No IWorkflowGraph mapping uses "DoTransferContentOrchestratorSpecifier" in
            // this method.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                DoTransferContentOrchestratorResult>("DoTransferContentOrchestratorSpecifier");
            #endregion

            #region ExportContentsOrchestratorSpecifier registration

            // Export graph. The cloud export below has a key that differs only by FromCloud, and
            // it maps its own graph and result.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.ExportContentsWorkflowGraph>
                ("ExportContentsOrchestratorSpecifier");
             
            // Result paired with the export graph by the same key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                ExportContentsOrchestratorResult>("ExportContentsOrchestratorSpecifier");
            #endregion

            #region ExportContentsFromCloudOrchestratorSpecifier registration

            // Cloud export graph, kept apart from the plain export key by the FromCloud part of
            // the name.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.ExportContentsFromCloudWorkflowGraph>
                ("ExportContentsFromCloudOrchestratorSpecifier");
             
            // Result for the cloud export key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                ExportContentsFromCloudOrchestratorResult>
                ("ExportContentsFromCloudOrchestratorSpecifier");
            #endregion

            #region GetPlatformAndContentInfoOrchestratorSpecifier registration

            // Combined platform-and-content query. It is kept apart from the platform-only query
            // below by key, not by interface, since both register IWorkflowGraph.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.GetPlatformAndContentInfoWorkflowGraph>
                ("GetPlatformAndContentInfoOrchestratorSpecifier");
 
            // Result for the combined query, under the same string as its graph.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                GetPlatformAndContentInfoOrchestratorResult>
                ("GetPlatformAndContentInfoOrchestratorSpecifier");
            #endregion

            #region GetPlatformInfoOrchestratorSpecifier registration

            // Platform-only information graph.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.GetPlatformInfoWorkflowGraph>
                ("GetPlatformInfoOrchestratorSpecifier");
 
            // Result for the platform-only key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                GetPlatformInfoOrchestratorResult>("GetPlatformInfoOrchestratorSpecifier");
            #endregion

            #region GetPlatformUpdateOrchestratorSpecifier registration

            // Single update retrieval. The next key adds Multiple and maps other graph and result
            // types.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.GetPlatformUpdateWorkflowGraph>
                ("GetPlatformUpdateOrchestratorSpecifier");
 
            // Result for the single update key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                GetPlatformUpdateOrchestratorResult>("GetPlatformUpdateOrchestratorSpecifier");
            #endregion

            #region GetPlatformMultipleUpdateOrchestratorSpecifier registration

            // Multiple-update graph, resolved only by this longer key.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.GetPlatformMultipleUpdateWorkflowGraph>
                ("GetPlatformMultipleUpdateOrchestratorSpecifier");
 
            // Result for the multiple-update key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                GetPlatformMultipleUpdateOrchestratorResult>
                ("GetPlatformMultipleUpdateOrchestratorSpecifier");
            #endregion

            #region GetPlatformProductPicklistOrchestratorSpecifier registration

            // Picklist graph. The work item "GetPlatformProductPicklistWorkItem" registered later
            // uses another interface and another string, so the two entries stay independent.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.GetPlatformProductPicklistWorkflowGraph>
                ("GetPlatformProductPicklistOrchestratorSpecifier");
 
            // Result for the picklist key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                GetPlatformProductPicklistOrchestratorResult>
                ("GetPlatformProductPicklistOrchestratorSpecifier");
            #endregion

            #region ImportContentsOrchestratorSpecifier registration

            // Import graph. The import work item further down has its own key,
            // "ImportContentsWorkItem".
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.ImportContentsWorkflowGraph>
                ("ImportContentsOrchestratorSpecifier");
 
            // Result for the import key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                ImportContentsOrchestratorResult>("ImportContentsOrchestratorSpecifier");
            #endregion

            #region ViewLocalContentsOrchestratorSpecifier registration

            // Graph for viewing local contents. The work-item keys "ViewLocalContentsWorkItem" and
            // "ViewPlatformLocalContentsWorkItem" are separate registrations.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.ViewLocalContentsWorkflowGraph>
                ("ViewLocalContentsOrchestratorSpecifier");
 
            // Result for the local-contents key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                ViewLocalContentsOrchestratorResult>
                ("ViewLocalContentsOrchestratorSpecifier");
            #endregion

            #region DoPlatformInstallationPart1OrchestratorSpecifier registration

            // Part1 key. It maps its own graph and result, separate from
            // "DoPlatformInstallationOrchestratorSpecifier".
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.DoPlatformInstallationPart1WorkflowGraph>
                ("DoPlatformInstallationPart1OrchestratorSpecifier");
 
            // Result for the Part1 key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                DoPlatformInstallationPart1OrchestratorResult>
                ("DoPlatformInstallationPart1OrchestratorSpecifier");
            #endregion

            #region RegisterPlatformInstallOrchestratorSpecifier registration

            // Graph for registering a platform install, under a key distinct from
            // "DoPlatformRegistrationOrchestratorSpecifier".
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.RegisterPlatformInstallWorkflowGraph>
                ("RegisterPlatformInstallOrchestratorSpecifier");
 
            // Result for the install-registration key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                RegisterPlatformInstallOrchestratorResult>
                ("RegisterPlatformInstallOrchestratorSpecifier");
            #endregion

            #region CheckContentLicenseOrchestratorSpecifier registration

            // License check graph. The work item with the similar name
            // "CheckContentLicenseWorkItem" is registered later against other interfaces.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.CheckContentLicenseWorkflowGraph>
                ("CheckContentLicenseOrchestratorSpecifier");
 
            // Result for the license check key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                CheckContentLicenseOrchestratorResult>
                ("CheckContentLicenseOrchestratorSpecifier");
            #endregion

            #region DcDownloadAndInstallOrchestratorSpecifier registration

            // DcDownloadAndInstall gets a graph and a result under one key, like the other
            // orchestrator entries.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.DcDownloadAndInstallWorkflowGraph>
                ("DcDownloadAndInstallOrchestratorSpecifier");
 
            // Result for the DcDownloadAndInstall key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                DcDownloadAndInstallOrchestratorResult>
                ("DcDownloadAndInstallOrchestratorSpecifier");
            #endregion

            #region CheckUpdatePerPlatformIdOrchestratorSpecifier registration

            // This key says Update, while the work-item key further down says Updates
            // ("CheckUpdatesPerPlatformIdWorkItem"). The strings are not the same and must not be
            // swapped.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.CheckUpdatePerPlatformIdWorkflowGraph>
                ("CheckUpdatePerPlatformIdOrchestratorSpecifier");
 
            // Result for the per-platform-id update key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                CheckUpdatePerPlatformIdOrchestratorResult>
                ("CheckUpdatePerPlatformIdOrchestratorSpecifier");
            #endregion
            #region GetConnectedPlatformsRfOrchestratorSpecifier registration

            // Connected-platforms graph. Its work item is keyed "GetConnectedPlatformsRfWorkItem",
            // under a different interface.
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.GetConnectedPlatformsRfWorkflowGraph>
                ("GetConnectedPlatformsRfOrchestratorSpecifier");
 
            // Result for the connected-platforms key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                GetConnectedPlatformsRfOrchestratorResult>
                ("GetConnectedPlatformsRfOrchestratorSpecifier");
            #endregion

            #region GetCachedPlatformsRfOrchestratorSpecifier registration

            // Cached-platforms graph. Its work item appears at the end of this method under
            // "GetCachedPlatformsRfWorkItem".
            _container.RegisterType
                <IPS.OrchestratorWorkflow.Interfaces.IWorkflowGraph,
                IPS.OrchestratorWorkflow.GetCachedPlatformsRfWorkflowGraph>
                ("GetCachedPlatformsRfOrchestratorSpecifier");
 
            // Result for the cached-platforms key.
            _container.RegisterType
                <IPS.Orchestrator.Interfaces.OrchestratorResultBase,
                GetCachedPlatformsRfOrchestratorResult>
                ("GetCachedPlatformsRfOrchestratorSpecifier");
            #endregion

			#region CheckPcComponentUpdatesWorkItemSpecifier registration

            // Work-item registrations start here. Unity keys a named mapping on the registered
            // type together with the name. The work item and its specifier can therefore share
            // "CheckPcComponentUpdatesWorkItem" without replacing each other. These keys drop the
            // Specifier suffix that the region titles carry.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                        IPS.OrchestratorWorkItem.CheckPcComponentUpdatesWorkItem>
                        ("CheckPcComponentUpdatesWorkItem");

            // The specifier uses the work item's key, so one string resolves both halves of the
            // pair.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.CheckPcComponentUpdatesWorkItemSpecifier>
                ("CheckPcComponentUpdatesWorkItem");
            #endregion

            #region CheckUpdatesWorkItemSpecifier registration

            // Key "CheckUpdatesWorkItem", used for both the work item and the specifier in this
            // region.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.CheckUpdatesWorkItem>
				("CheckUpdatesWorkItem");
				
			_container.RegisterType
			<IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
			IPS.OrchestratorWorkItem.CheckUpdatesWorkItem>
			("CheckUpdatesWorkItem");

            // Specifier for the update-check work item, under the same key as the work item above.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.CheckUpdatesWorkItemSpecifier>
                ("CheckUpdatesWorkItem");
            #endregion

            #region DownloadContentWorkItemSpecifier registration

            // DownloadContent, DownloadContentForExport and DownloadMultipleContents are three
            // distinct keys, each with its own work item and specifier.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.DownloadContentWorkItem>
                ("DownloadContentWorkItem");

            // Specifier for the single download, keyed like its work item.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.DownloadContentWorkItemSpecifier>
                ("DownloadContentWorkItem");
            #endregion

            #region DownloadContentForExportWorkItemSpecifier registration

            // Download for export. The key differs from the plain download key only by ForExport.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.DownloadContentForExportWorkItem>
                ("DownloadContentForExportWorkItem");

            // Specifier for the export download.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.DownloadContentForExportWorkItemSpecifier>
                ("DownloadContentForExportWorkItem");
            #endregion

            #region DownloadMultipleContentsWorkItemSpecifier registration

            // Download of several contents under its own key.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.DownloadMultipleContentsWorkItem>
                ("DownloadMultipleContentsWorkItem");

            // Specifier for the multiple-contents download.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.DownloadMultipleContentsWorkItemSpecifier>
                ("DownloadMultipleContentsWorkItem");
            #endregion

            #region ExportContentsWorkItemSpecifier registration

            // Export work item. It does not clash with "ExportContentsOrchestratorSpecifier",
            // since both the name and the registered interface differ.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.ExportContentsWorkItem>
                ("ExportContentsWorkItem");

            // Specifier for the export work item.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.ExportContentsWorkItemSpecifier>
                ("ExportContentsWorkItem");
            #endregion

            #region GeneratePlatformActivationKeyWorkItemSpecifier registration

            // Activation key generation. The offline variant below has a separate key, work item
            // and specifier.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.GeneratePlatformActivationKeyWorkItem>
                ("GeneratePlatformActivationKeyWorkItem");

            // Specifier for the online activation key work item.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.GeneratePlatformActivationKeyWorkItemSpecifier>
                ("GeneratePlatformActivationKeyWorkItem");
            #endregion

            #region GeneratePlatformActivationKeyOfflineWorkItemSpecifier registration

            // Offline activation key generation, resolved only by this key.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.GeneratePlatformActivationKeyOfflineWorkItem>
                ("GeneratePlatformActivationKeyOfflineWorkItem");

            // Specifier for the offline activation key work item.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.GeneratePlatformActivationKeyOfflineWorkItemSpecifier>
                ("GeneratePlatformActivationKeyOfflineWorkItem");
            #endregion

            #region GetConnectedPlatformsRfWorkItemSpecifier registration

            // Connected-platforms work item. It is the counterpart in key naming of
            // "GetConnectedPlatformsRfOrchestratorSpecifier", but lives under the work-item
            // interfaces.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.GetConnectedPlatformsRfWorkItem>
                ("GetConnectedPlatformsRfWorkItem");

            // Specifier for the connected-platforms work item.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.GetConnectedPlatformsRfWorkItemSpecifier>
                ("GetConnectedPlatformsRfWorkItem");
            #endregion

            #region GetDisconnectedPlatformsRfWorkItemSpecifier registration

            // Disconnected-platforms work item. No orchestrator key in this method has a matching
            // name.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.GetDisconnectedPlatformsRfWorkItem>
                ("GetDisconnectedPlatformsRfWorkItem");

            // Specifier for the disconnected-platforms work item.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.GetDisconnectedPlatformsRfWorkItemSpecifier>
                ("GetDisconnectedPlatformsRfWorkItem");
            #endregion

            #region GetPlatformProductPicklistWorkItemSpecifier registration

            // Picklist work item, separate from the picklist orchestrator registration by
            // interface and name.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.GetPlatformProductPicklistWorkItem>
                ("GetPlatformProductPicklistWorkItem");

            // Specifier for the picklist work item.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.GetPlatformProductPicklistWorkItemSpecifier>
                ("GetPlatformProductPicklistWorkItem");
            #endregion

            #region GetPlatformRegistrationFileWorkItemSpecifier registration

            // Getting a registration file. Pre-submit and submit of that file have their own keys
            // further down.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.GetPlatformRegistrationFileWorkItem>
                ("GetPlatformRegistrationFileWorkItem");

            // Specifier for getting the registration file.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.GetPlatformRegistrationFileWorkItemSpecifier>
                ("GetPlatformRegistrationFileWorkItem");
            #endregion

            #region ImportContentsWorkItemSpecifier registration

            // Import work item under "ImportContentsWorkItem".
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.ImportContentsWorkItem>
                ("ImportContentsWorkItem");

            // Specifier for the import work item.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.ImportContentsWorkItemSpecifier>
                ("ImportContentsWorkItem");
            #endregion

            #region NotifyPlatformToInstallContentWorkItemSpecifier registration

            // Install and uninstall notifications, plus the multiple-contents install
            // notification, are three separate keys.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.NotifyPlatformToInstallContentWorkItem>
                ("NotifyPlatformToInstallContentWorkItem");

            // Specifier for the single-content install notification.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.NotifyPlatformToInstallContentWorkItemSpecifier>
                ("NotifyPlatformToInstallContentWorkItem");
            #endregion

            #region NotifyPlatformToUninstallContentWorkItemSpecifier registration

            // Uninstall notification key.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.NotifyPlatformToUninstallContentWorkItem>
                ("NotifyPlatformToUninstallContentWorkItem");

            // Specifier for the uninstall notification.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.NotifyPlatformToUninstallContentWorkItemSpecifier>
                ("NotifyPlatformToUninstallContentWorkItem");
            #endregion

            #region NotifyPlatformToInstallMultipleContentsWorkItemSpecifier registration

            // Notification for installing several contents, under its own key.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.NotifyPlatformToInstallMultipleContentsWorkItem>
                ("NotifyPlatformToInstallMultipleContentsWorkItem");

            // Specifier for the multiple-contents install notification.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.NotifyPlatformToInstallMultipleContentsWorkItemSpecifier>
                ("NotifyPlatformToInstallMultipleContentsWorkItem");
            #endregion

            #region ProcessPlatformListWorkItemSpecifier registration

            // Platform list processing work item.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.ProcessPlatformListWorkItem>
                ("ProcessPlatformListWorkItem");

            // Specifier for platform list processing.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.ProcessPlatformListWorkItemSpecifier>
                ("ProcessPlatformListWorkItem");
            #endregion

            #region RetrievePlatformsSwappablesWorkItemSpecifier registration

            // Work item under "RetrievePlatformsSwappablesWorkItem", paired with the specifier of
            // the same key.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.RetrievePlatformsSwappablesWorkItem>
                ("RetrievePlatformsSwappablesWorkItem");

            // Specifier for the swappables work item.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.RetrievePlatformsSwappablesWorkItemSpecifier>
                ("RetrievePlatformsSwappablesWorkItem");
            #endregion

            #region SubmitPlatformRegistrationFileWorkItemSpecifier registration

            // Submitting the registration file. "PreSubmitPlatformRegistrationFileWorkItem"
            // further down is a different key.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.SubmitPlatformRegistrationFileWorkItem>
                ("SubmitPlatformRegistrationFileWorkItem");

            // Specifier for the submit work item.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.SubmitPlatformRegistrationFileWorkItemSpecifier>
                ("SubmitPlatformRegistrationFileWorkItem");
            #endregion

            #region TransferContentWorkItemSpecifier registration

            // Content transfer. The PC content transfer below differs by Pc in the key and maps
            // other types.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.TransferContentWorkItem>
                ("TransferContentWorkItem");

            // Specifier for content transfer.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.TransferContentWorkItemSpecifier>
                ("TransferContentWorkItem");
            #endregion

            #region TransferPcContentWorkItemSpecifier registration

            // PC content transfer, resolved only by its own key.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.TransferPcContentWorkItem>
                ("TransferPcContentWorkItem");

            // Specifier for PC content transfer.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.TransferPcContentWorkItemSpecifier>
                ("TransferPcContentWorkItem");
            #endregion

            #region TransformCmsPackageWorkItemSpecifier registration

            // Work item under "TransformCmsPackageWorkItem".
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.TransformCmsPackageWorkItem>
                ("TransformCmsPackageWorkItem");

            // Specifier for the package transform work item.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.TransformCmsPackageWorkItemSpecifier>
                ("TransformCmsPackageWorkItem");
            #endregion

            #region ViewLocalContentsWorkItemSpecifier registration

            // Local contents view. "ViewPlatformLocalContentsWorkItem" below is a separate key.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.ViewLocalContentsWorkItem>
                ("ViewLocalContentsWorkItem");

            // Specifier for the local contents view.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.ViewLocalContentsWorkItemSpecifier>
                ("ViewLocalContentsWorkItem");
            #endregion

            #region ViewPlatformLocalContentsWorkItemSpecifier registration

            // Per-platform local contents view, keyed apart from the general view above.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.ViewPlatformLocalContentsWorkItem>
                ("ViewPlatformLocalContentsWorkItem");

            // Specifier for the per-platform view.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.ViewPlatformLocalContentsWorkItemSpecifier>
                ("ViewPlatformLocalContentsWorkItem");
            #endregion

            #region PreSubmitPlatformRegistrationFileWorkItemSpecifier registration

            // Pre-submit step for the registration file, keyed apart from the submit step.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.PreSubmitPlatformRegistrationFileWorkItem>
                ("PreSubmitPlatformRegistrationFileWorkItem");

            // Specifier for the pre-submit step.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.PreSubmitPlatformRegistrationFileWorkItemSpecifier>
                ("PreSubmitPlatformRegistrationFileWorkItem");
            #endregion

            #region SubmitInstallStatusWorkItemSpecifier registration

            // Install and uninstall status submissions each have their own key.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.SubmitInstallStatusWorkItem>
                ("SubmitInstallStatusWorkItem");

            // Specifier for the install status submission.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.SubmitInstallStatusWorkItemSpecifier>
                ("SubmitInstallStatusWorkItem");
            #endregion

            #region SubmitUninstallStatusWorkItemSpecifier registration

            // Uninstall status submission key.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.SubmitUninstallStatusWorkItem>
                ("SubmitUninstallStatusWorkItem");

            // Specifier for the uninstall status submission.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.SubmitUninstallStatusWorkItemSpecifier>
                ("SubmitUninstallStatusWorkItem");
            #endregion

            #region CheckContentLicenseWorkItemSpecifier registration

            // License check work item, apart from "CheckContentLicenseOrchestratorSpecifier".
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.CheckContentLicenseWorkItem>
                ("CheckContentLicenseWorkItem");

            // Specifier for the license check work item.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.CheckContentLicenseWorkItemSpecifier>
                ("CheckContentLicenseWorkItem");
            #endregion

            #region CheckUpdatesPerPlatformIdWorkItemSpecifier registration

            // Uses Updates in the key, unlike the orchestrator key
            // "CheckUpdatePerPlatformIdOrchestratorSpecifier".
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.CheckUpdatesPerPlatformIdWorkItem>
                ("CheckUpdatesPerPlatformIdWorkItem");

            // Specifier for the per-platform-id update check.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.CheckUpdatesPerPlatformIdWorkItemSpecifier>
                ("CheckUpdatesPerPlatformIdWorkItem");
            #endregion

            #region GetCachedPlatformsRfWorkItemSpecifier registration

            // Cached-platforms work item, the last registration in this method.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.IOrchestratorWorkItem,
                IPS.OrchestratorWorkItem.GetCachedPlatformsRfWorkItem>
                ("GetCachedPlatformsRfWorkItem");

            // Specifier for the cached-platforms work item.
            _container.RegisterType
                <IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemSpecifierBase,
                IPS.OrchestratorWorkItem.GetCachedPlatformsRfWorkItemSpecifier>
                ("GetCachedPlatformsRfWorkItem");

            #endregion
        }

        /// <summary>
        /// Declares every map inside one lambda handed to AutoMapperBootstrapper.Initialize, with
        /// each CreateMap made on the cfg it receives. Several MapFrom lambdas call the private
        /// helpers, so they capture this instance and keep it reachable as long as the
        /// configuration holds them. Nothing here touches the Unity container, so no order is
        /// needed against RegisterTypes.
        /// </summary>
        public void RegisterDordanorMappings()
        {
            // The Mapper keeps only its last initialization, so these maps join the other
            // components' maps there.
            AutoMapperBootstrapper.Initialize(cfg => {
            // ReverseMap returns the expression for the opposite direction. The ForMember calls
            // after it therefore configure RegistrationFile to RegistrationInformation, with dest
            // being the information-model type. Each listed member maps to the member of the same
            // name.
            cfg.CreateMap<ThisSI.RegistrationInformation, RegistrationFile>()
                   .ReverseMap()
                   .ForMember(dest => dest.SystemId, opts => opts.MapFrom(src => src.SystemId))
                   .ForMember(dest => dest.RegionalSettings, opts => opts.MapFrom(src => src.RegionalSettings))
                   .ForMember(dest => dest.RegistrationFlag, opts => opts.MapFrom(src => src.RegistrationFlag))
                   .ForMember(dest => dest.TimeStamp, opts => opts.MapFrom(src => src.TimeStamp))
                   .ForMember(dest => dest.TimeZone, opts => opts.MapFrom(src => src.TimeZone))
                   .ForMember(dest => dest.DownloadedDateTime, opts => opts.MapFrom(src => src.DownloadedDateTime))
                   .ForMember(dest => dest.FileSize, opts => opts.MapFrom(src => src.FileSize))
                   .ForMember(dest => dest.Location, opts => opts.MapFrom(src => src.Location));

            // Mirror of the statement above. Here the ForMember chain after ReverseMap configures
            // RegistrationInformation to RegistrationFile, with the same eight members named one
            // to one.
            cfg.CreateMap<RegistrationFile, ThisSI.RegistrationInformation>()
                   .ReverseMap()
                   .ForMember(dest => dest.SystemId, opts => opts.MapFrom(src => src.SystemId))
                   .ForMember(dest => dest.RegionalSettings, opts => opts.MapFrom(src => src.RegionalSettings))
                   .ForMember(dest => dest.RegistrationFlag, opts => opts.MapFrom(src => src.RegistrationFlag))
                   .ForMember(dest => dest.TimeStamp, opts => opts.MapFrom(src => src.TimeStamp))
                   .ForMember(dest => dest.TimeZone, opts => opts.MapFrom(src => src.TimeZone))
                   .ForMember(dest => dest.DownloadedDateTime, opts => opts.MapFrom(src => src.DownloadedDateTime))
                   .ForMember(dest => dest.FileSize, opts => opts.MapFrom(src => src.FileSize))
                   .ForMember(dest => dest.Location, opts => opts.MapFrom(src => src.Location));

            // No ReverseMap here, so this statement covers only PlatformInformation to
            // SystemAttribute. ParentPlatformId is named explicitly in this direction.
            cfg.CreateMap<ThisSI.PlatformInformation, SystemAttribute>()
                  .ForMember(dest => dest.Name, opts => opts.MapFrom(src => src.Name))
                  .ForMember(dest => dest.Model, opts => opts.MapFrom(src => src.Model))
                  .ForMember(dest => dest.SerialNumber, opts => opts.MapFrom(src => src.SerialNumber))
                  .ForMember(dest => dest.ParentPlatformId, opts => opts.MapFrom(src => src.ParentPlatformId))
                  .ForMember(dest => dest.TagNumber, opts => opts.MapFrom(src => src.TagNumber))
                  .ForMember(dest => dest.BiosVersion, opts => opts.MapFrom(src => src.BiosVersion))
                  .ForMember(dest => dest.Processor, opts => opts.MapFrom(src => src.Processor))
                  .ForMember(dest => dest.Memory, opts => opts.MapFrom(src => src.Memory))
                  .ForMember(dest => dest.DiskDrive, opts => opts.MapFrom(src => src.DiskDrive));

            // Explicit list for SystemAttribute to PlatformInformation. It names the same members
            // as the map above except ParentPlatformId, which is left to AutoMapper's matching by
            // name.
            cfg.CreateMap<SystemAttribute, ThisSI.PlatformInformation>()
                  .ForMember(dest => dest.Name, opts => opts.MapFrom(src => src.Name))
                  .ForMember(dest => dest.Model, opts => opts.MapFrom(src => src.Model))
                  .ForMember(dest => dest.SerialNumber, opts => opts.MapFrom(src => src.SerialNumber))
                  .ForMember(dest => dest.TagNumber, opts => opts.MapFrom(src => src.TagNumber))
                  .ForMember(dest => dest.BiosVersion, opts => opts.MapFrom(src => src.BiosVersion))
                  .ForMember(dest => dest.Processor, opts => opts.MapFrom(src => src.Processor))
                  .ForMember(dest => dest.Memory, opts => opts.MapFrom(src => src.Memory))
                  .ForMember(dest => dest.DiskDrive, opts => opts.MapFrom(src => src.DiskDrive));

            // Three members change on the way: Description becomes Name, FileSize becomes Length,
            // and ContentTypeDetail.ContentType passes through GetContentType. For example, a
            // package content whose detail holds OsPackage arrives with ContentType Os.
            cfg.CreateMap<ContentSI.CmsPackageBase.Content.Content, Content>()
                .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.Id))
                .ForMember(dest => dest.Location, opts => opts.MapFrom(src => src.Location))
                .ForMember(dest => dest.Name, opts => opts.MapFrom(src => src.Description))
                .ForMember(dest => dest.Publisher, opts => opts.MapFrom(src => src.Publisher))
                .ForMember(dest => dest.PartNumber, opts => opts.MapFrom(src => src.PartNumber))
                .ForMember(dest => dest.Version, opts => opts.MapFrom(src => src.Version))
                .ForMember(dest => dest.ContentType, opts => opts.MapFrom(src => GetContentType(src.ContentTypeDetail.ContentType)))
                .ForMember(dest => dest.DownloadedDateTime, opts => opts.MapFrom(src => src.DownloadedDateTime))
                .ForMember(dest => dest.CreationDate, opts => opts.MapFrom(src => src.CreationDate))
                .ForMember(dest => dest.Length, opts => opts.MapFrom(src => src.FileSize))
                .ForMember(dest => dest.ContentStatus, opts => opts.MapFrom(src => src.ContentStatus))
                .ForMember(dest => dest.IsUpdate, opts => opts.MapFrom(src => src.IsUpdate))
                .ForMember(dest => dest.InstallType, opts => opts.MapFrom(src => src.InstallType));

            // Reverses the renames above: Name goes back to Description and Length to FileSize,
            // and the DTO ContentType is rebuilt as a new ContentTypeDetail by
            // GetContentImContentType. PartNumber is not in this explicit list.
            cfg.CreateMap<Content, ContentSI.CmsPackageBase.Content.Content>()
                .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.Id))
                .ForMember(dest => dest.Location, opts => opts.MapFrom(src => src.Location))
                .ForMember(dest => dest.Description, opts => opts.MapFrom(src => src.Name))
                .ForMember(dest => dest.Publisher, opts => opts.MapFrom(src => src.Publisher))
                .ForMember(dest => dest.Version, opts => opts.MapFrom(src => src.Version))
                .ForMember(dest => dest.ContentTypeDetail, opts => opts.MapFrom(src => GetContentImContentType(src.ContentType)))
                .ForMember(dest => dest.DownloadedDateTime, opts => opts.MapFrom(src => src.DownloadedDateTime))
                .ForMember(dest => dest.CreationDate, opts => opts.MapFrom(src => src.CreationDate))
                .ForMember(dest => dest.FileSize, opts => opts.MapFrom(src => src.Length))
                .ForMember(dest => dest.ContentStatus, opts => opts.MapFrom(src => src.ContentStatus))
                .ForMember(dest => dest.IsUpdate, opts => opts.MapFrom(src => src.IsUpdate))
                .ForMember(dest => dest.InstallType, opts => opts.MapFrom(src => src.InstallType));

            // Application gets Id, Name (from Description), Publisher and Version explicitly. Its
            // other members are left to matching by name.
            cfg.CreateMap<ContentSI.CmsPackageBase.Content.Content, Application>()
                .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.Id))
                .ForMember(dest => dest.Name, opts => opts.MapFrom(src => src.Description))
                .ForMember(dest => dest.Publisher, opts => opts.MapFrom(src => src.Publisher))
                .ForMember(dest => dest.Version, opts => opts.MapFrom(src => src.Version));

            // OS view: OsName comes from Description and Build from Version. Any other members are
            // matched by name.
            cfg.CreateMap<ContentSI.CmsPackageBase.Content.Content, Os>()
                .ForMember(dest => dest.OsName, opts => opts.MapFrom(src => src.Description))
                .ForMember(dest => dest.Build, opts => opts.MapFrom(src => src.Version));

            // Application.Type is passed to GetContentImContentType, so the package kind comes
            // from the DTO ContentType the application carries. A kind outside the ten translated
            // cases ends up as Unknown.
            cfg.CreateMap<Application, ContentSI.CmsPackageBase.Content.Content>()
                .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.Id))
                .ForMember(dest => dest.Description, opts => opts.MapFrom(src => src.Name))
                .ForMember(dest => dest.Publisher, opts => opts.MapFrom(src => src.Publisher))
                .ForMember(dest => dest.ContentTypeDetail, opts => opts.MapFrom(src => GetContentImContentType(src.Type)))
                .ForMember(dest => dest.Version, opts => opts.MapFrom(src => src.Version));

            // Key, Value and Detail copy across under the same names. Only this direction is
            // declared.
            cfg.CreateMap<ContentSI.CmsPackageBase.Content.Data, Data>()
                .ForMember(dest => dest.Key, opts => opts.MapFrom(src => src.Key))
                .ForMember(dest => dest.Value, opts => opts.MapFrom(src => src.Value))
                .ForMember(dest => dest.Detail, opts => opts.MapFrom(src => src.Detail));
            });
        }

        #region PrivateMethods

        /// <summary>
        /// Translates the package content-type enum into the DTO enum. A value not listed in the
        /// switch maps to the DTO member of the same name, else to Unknown. For example,
        /// FirmwarePackage becomes Firmware, EamLinkDefinitions becomes EAM and DD stays DD.
        /// </summary>
        private ContentType GetContentType(Package.Content.ContentType contentType)
        {
            // A kind the switch does not cover keeps its name (Application, DD, OS, PdfFiles...);
            // Unknown is the fallback for a name the transfer objects do not have.
            ContentType tempContentType;
            // TryParse is called without ignoreCase, so names must match exactly. If the DTO enum
            // spells a name differently, such as PCComponent against PcComponent, the parse fails
            // and the switch below supplies the value. ToString of a value with no name yields its
            // number, and TryParse accepts numeric text, so an unnamed package value such as 42
            // comes back as DTO value 42.
            if (!Enum.TryParse(contentType.ToString(), out tempContentType))
            {
                // A failed parse leaves Unknown as the value the switch starts from. Any kind the
                // switch lists overwrites it.
                tempContentType = ContentType.Unknown;
            }

            // The switch has no default and runs after the parse, so it wins for its ten cases.
            // Any other kind keeps what the parse produced.
            switch (contentType)
            {
                // Unknown is set explicitly, so it does not depend on what the parse returned.
                case Package.Content.ContentType.Unknown:
                     tempContentType = ContentType.Unknown;
                     break;
                case Package.Content.ContentType.FirmwarePackage:
                     tempContentType = ContentType.Firmware;
                     break;
                // OsPackage becomes Os. A parse of "OsPackage" only succeeds if the DTO enum has
                // that exact name, and this case decides the result either way.
                case Package.Content.ContentType.OsPackage:
                     tempContentType = ContentType.Os;
                     break;
                // The two Foundation kinds map to DTO members with the same name. Listing them
                // keeps their result independent of the parse.
                case Package.Content.ContentType.FoundationDockerImage:
                     tempContentType = ContentType.FoundationDockerImage;
                     break;
                case Package.Content.ContentType.FoundationSystemImage:
                     tempContentType = ContentType.FoundationSystemImage;
                     break;
                // PcApplicationPackage becomes PCApplication. Both the casing and the Package
                // suffix differ, so the name match alone would not produce it.
                case Package.Content.ContentType.PcApplicationPackage:
                     tempContentType = ContentType.PCApplication;
                     break;
                // PcComponent becomes PCComponent, where only the casing differs and the
                // case-sensitive parse would not match.
                case Package.Content.ContentType.PcComponent:
                     tempContentType = ContentType.PCComponent;
                     break;
                case Package.Content.ContentType.PcExtension:
                     tempContentType = ContentType.PCExtension;
                     break;
                // BirtReport becomes BirtReportPackage. Here the DTO name is the longer one.
                case Package.Content.ContentType.BirtReport:
                     tempContentType = ContentType.BirtReportPackage;
                     break;
                case Package.Content.ContentType.EamLinkDefinitions:
                     tempContentType = ContentType.EAM;
                     break;
            }

            // Precedence of the result: the switch value for the ten listed kinds, else the parsed
            // name, else Unknown.
            return tempContentType;
        }

        /// <summary>
        /// Inverse of GetContentType, from the DTO enum to a new ContentTypeDetail. There is no
        /// match by name here: only the ten listed kinds are translated, and every other value
        /// comes out as Unknown. Each call builds a fresh detail object, so no two mapped contents
        /// share one.
        /// </summary>
        private Package.Content.ContentTypeDetail GetContentImContentType(ContentType contentType)
        {
            // Starting at Unknown gives unlisted kinds their result, since the switch below has no
            // default.
            Package.Content.ContentTypeDetail contentTypeDetail = new Package.Content.ContentTypeDetail
            {
                ContentType = Package.Content.ContentType.Unknown
            };

            // These ten cases mirror the switch in GetContentType one for one. A kind among them
            // survives a round trip, for example PcApplicationPackage to PCApplication and back to
            // PcApplicationPackage.
            switch (contentType)
            {
                // Same value as the initializer. The case makes this table line up with the other
                // direction.
                case ContentType.Unknown:
                     contentTypeDetail.ContentType = Package.Content.ContentType.Unknown;
                     break;
                case ContentType.Firmware:
                     contentTypeDetail.ContentType = Package.Content.ContentType.FirmwarePackage;
                     break;
                case ContentType.Os:
                     contentTypeDetail.ContentType = Package.Content.ContentType.OsPackage;
                     break;
                case ContentType.FoundationDockerImage:
                     contentTypeDetail.ContentType = Package.Content.ContentType.FoundationDockerImage;
                     break;
                case ContentType.FoundationSystemImage:
                     contentTypeDetail.ContentType = Package.Content.ContentType.FoundationSystemImage;
                     break;
                // PCApplication goes back to PcApplicationPackage, undoing the case in
                // GetContentType.
                case ContentType.PCApplication:
                     contentTypeDetail.ContentType = Package.Content.ContentType.PcApplicationPackage;
                     break;
                case ContentType.PCComponent:
                     contentTypeDetail.ContentType = Package.Content.ContentType.PcComponent;
                     break;
                case ContentType.PCExtension:
                     contentTypeDetail.ContentType = Package.Content.ContentType.PcExtension;
                     break;
                // BirtReportPackage goes back to the shorter package name BirtReport.
                case ContentType.BirtReportPackage:
                     contentTypeDetail.ContentType = Package.Content.ContentType.BirtReport;
                     break;
                case ContentType.EAM:
                     contentTypeDetail.ContentType = Package.Content.ContentType.EamLinkDefinitions;
                     break;
            }

            // This method sets only ContentType on the returned detail. Its other members keep
            // whatever the object initializer leaves them with.
            return contentTypeDetail;
        }
        #endregion

        #endregion
    }
}
