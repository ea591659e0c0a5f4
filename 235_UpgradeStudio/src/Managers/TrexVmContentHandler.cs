/*
 * Builds the category view models for a content page and fills each category with the content
 * items that belong to it. A caller first uses one of the two SetContentCategories overloads to
 * turn a list of content types into one view model per type. Each view model is wired to the
 * supplied callbacks and given a localized name and an icon by SetContentCategoryProps. The caller
 * then passes that list, together with the fetched items, to SortContents for available items or
 * to SortInstalledContents for installed ones. Both methods find each category's position in the
 * list and append every recognised item to the matching category's collection. The handler holds
 * only the content manager and the orchestrator service, and it hands both to every category it
 * creates.
 */
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.LanguageResources;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using UpgradeStudio.ViewModel;

namespace UpgradeStudio.Managers
{
    public class TrexVmContentHandler
    {
        #region Properties
        /// <summary>
        /// Assigned only in the constructor and passed as they are to every
        /// ContentCategoryViewModel built by either SetContentCategories overload.
        /// </summary>
        private IContentManager _contentManager;
        private IOrchestratorService _orchestratorService;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="TrexVmContentHandler" /> class.
        /// </summary>
        /// <param name="contentManager">The content manager.</param>
        /// <param name="orchestratorService">The orchestrator service.</param>
        public TrexVmContentHandler(IContentManager contentManager, IOrchestratorService orchestratorService)
        {
            _contentManager = contentManager;
            _orchestratorService = orchestratorService;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets the content categories.
        /// </summary>
        /// <param name="contentTypes">The content types.</param>
        /// <param name="processStarted">The method to execute when a process started.</param>
        /// <param name="processRunning">The method to execute when a process is running.</param>
        /// <param name="processCompleted">The method to execute when a process is completed.</param>
        /// <returns>A list of content categories.</returns>
        public List<ContentCategoryViewModel> SetContentCategories(List<Content> contentTypes, Action<ContentCategoryViewModel> processStarted = null, Action<double> processRunning = null, Action<Guid, ServiceRequestState> processCompleted = null)
        {
            // The loop builds one category per entry, in the order of contentTypes, so a repeated
            // type yields two separate categories. A null list throws when the foreach starts.
            List<ContentCategoryViewModel> result = new List<ContentCategoryViewModel>();
            ContentCategoryViewModel contentCategory;
            foreach (Content currentContent in contentTypes)
            {
                contentCategory = new ContentCategoryViewModel(_orchestratorService, _contentManager);
                contentCategory.Type = currentContent;

                // Only non-null callbacks are subscribed. The same delegate is attached to every
                // category, so one handler receives the events of all categories and must tell
                // them apart by the arguments it is given.
                if (processStarted != null)
                {
                    contentCategory.OnOperationStarted += processStarted;
                }

                if (processRunning != null)
                {
                    contentCategory.OnPercentageChanged += processRunning;
                }

                if (processCompleted != null)
                {
                    contentCategory.OnOperationCompleted += processCompleted;
                }

                // Events are wired before the name and icon are set. SetContentCategoryProps
                // returns the same instance it receives, so the list holds the wired objects.
                result.Add(SetContentCategoryProps(contentCategory));
            }
            return result;
        }

        /// <summary>
        /// Sets the content categories.
        /// </summary>
        /// <param name="contentTypes">The content types.</param>
        /// <param name="processInstall">The method to execute when a contents are install.</param>
        /// <param name="processUninstall">The method to execute when contents are uninstall.</param>        
        /// <returns>A list of content categories.</returns>
        public List<ContentCategoryViewModel> SetContentCategories(List<Content> contentTypes, Action<List<IContent>> processInstall, Action<List<IContent>> processUninstall)
        {
            // Same construction as the first overload, but with install and uninstall handlers
            // instead of progress handlers. Because every parameter of the first overload is
            // optional, a call that passes only the list binds to the first overload.
            List<ContentCategoryViewModel> result = new List<ContentCategoryViewModel>();
            ContentCategoryViewModel contentCategory;
            foreach (Content currentContent in contentTypes)
            {
                contentCategory = new ContentCategoryViewModel(_orchestratorService, _contentManager);
                contentCategory.Type = currentContent;
                if(processInstall != null)
                {
                    contentCategory.OnProcessInstallContents += processInstall;
                }

                if(processUninstall != null)
                {
                    contentCategory.OnProcessUninstallContents += processUninstall;
                }

                result.Add(SetContentCategoryProps(contentCategory));
            }
            return result;
        }

        /// <summary>
        /// Sets the content category properties.
        /// </summary>
        /// <param name="contentCategory">The content category.</param>
        /// <returns>A content category with properties.</returns>
        public ContentCategoryViewModel SetContentCategoryProps(ContentCategoryViewModel contentCategory)
        {
            // FindResource throws when a key is missing, a null Application.Current throws on
            // access, and a resource that is not an ImageSource fails the cast. Any such exception
            // is swallowed, and the category comes back with whatever was set before the failure,
            // for example with Name set but Icon not.
            try
            {
                // Only the seven types below get a name and an icon here. Any other type, such as
                // AppCollector or Update, goes to default and is returned without Name or Icon
                // being set by this method.
                switch (contentCategory.Type)
                {
                    case Content.FDTCatalog:
                        contentCategory.Type = Content.FDTCatalog;
                        contentCategory.Name = MainResources.TrexSynchronizationFiles;
                        contentCategory.Icon = (ImageSource)Application.Current.FindResource("RegistrationInformationIcon");
                        break;
                    case Content.DD:
                        contentCategory.Type = Content.DD;
                        contentCategory.Name = MainResources.DeviceDescription;
                        contentCategory.Icon = (ImageSource)Application.Current.FindResource("DeviceDescriptionIcon");
                        break;
                    case Content.Application:
                        contentCategory.Type = Content.Application;
                        contentCategory.Name = MainResources.Application;
                        contentCategory.Icon = (ImageSource)Application.Current.FindResource("ApplicationsIcon");
                        break;
                    case Content.Firmware:
                        contentCategory.Type = Content.Firmware;
                        contentCategory.Name = MainResources.Firmware;
                        contentCategory.Icon = (ImageSource)Application.Current.FindResource("FirmwareIcon");
                        break;
                    case Content.OperatingSystem:
                        contentCategory.Type = Content.OperatingSystem;
                        contentCategory.Name = MainResources.OperatingSystem;
                        // The operating system category looks up the same icon key as the Kba
                        // category, so the two show the same image.
                        contentCategory.Icon = (ImageSource)Application.Current.FindResource("KbaIcon");
                        break;
                    case Content.Kba:
                        contentCategory.Type = Content.Kba;
                        contentCategory.Name = MainResources.Kba;
                        contentCategory.Icon = (ImageSource)Application.Current.FindResource("KbaIcon");
                        break;                    
                    case Content.Manual:
                        contentCategory.Type = Content.Manual;
                        contentCategory.Name = MainResources.Manual;
                        contentCategory.Icon = (ImageSource)Application.Current.FindResource("ManualsIcon");
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }

            return contentCategory;
        }

        /// <summary>
        /// Sorts the contents.
        /// </summary>
        /// <param name="contents">The contents to categorize.</param>
        /// <param name="contentCategories">The content categories.</param>
        public void SortContents(List<IContent> contents, List<ContentCategoryViewModel> contentCategories)
        {
            #region Get the Content type indexes
            // These fallback positions assume the categories follow the order FDTCatalog, DD,
            // Application, Firmware, OperatingSystem, Kba, Manual; when a type has no category in
            // the list, its content goes to whatever category sits at that fallback position.
            // Manuals and picklists go to the last category. Only the types the switch below names
            // are placed: any other (Update, CorePackage, ServerConfiguration, License, ...) is
            // dropped, even where the page has a category of that type.
            int tagIndex = 0;
            int ddIndex = 1;
            int appIndex = 2;
            int firmwareIndex = 3;
            int osIndex = 4;
            int kbaIndex = 5;
            // Worked example for categories [DD, Firmware, Manual], where Count is 3. tagIndex and
            // ddIndex become 0, appIndex stays 2 (the Manual category), firmwareIndex becomes 1,
            // manualIndex becomes 2, and osIndex 4 and kbaIndex 5 lie outside the list. Adding an
            // OS or Kba item then throws ArgumentOutOfRangeException. With an empty category list,
            // every item of a placed type throws the same way.
            int manualIndex = contentCategories.Count - 1;
            // When several categories share a type, each later match overwrites the index, so the
            // last such category in the list receives the items.
            for (int index = 0; index < contentCategories.Count; index++)
            {
                if (contentCategories[index].Type == Content.FDTCatalog)
                {
                    tagIndex = index;
                }

                if (contentCategories[index].Type == Content.DD)
                {
                    ddIndex = index;
                }

                // Any of four category types can serve as the application category. If several are
                // present, the last one in the list wins.
                if (contentCategories[index].Type == Content.Application || contentCategories[index].Type == Content.AppCollector || contentCategories[index].Type == Content.Collector || contentCategories[index].Type == Content.AppCollectorBinary)
                {
                    appIndex = index;
                }

                if (contentCategories[index].Type == Content.Firmware)
                {
                    firmwareIndex = index;
                }

                if (contentCategories[index].Type == Content.OperatingSystem)
                {
                    osIndex = index;
                }

                if (contentCategories[index].Type == Content.Kba)
                {
                    kbaIndex = index;
                }

                if (contentCategories[index].Type == Content.Picklist || contentCategories[index].Type == Content.Manual)
                {
                    manualIndex = index;
                }                
            }
            #endregion

            // Items are appended in input order with no check for duplicates, so passing the same
            // list twice adds every item twice.
            foreach (IContent content in contents)
            {
                // The Version of a Collector item is cleared on the item object itself before it
                // is placed, so the caller's instance also loses its version. This happens even if
                // the item is later dropped.
                if (content.ContentType == Content.Collector)
                {
                    content.Version = string.Empty;
                }

                switch (content.ContentType)
                {
                    case Content.FDTCatalog:
                        contentCategories[tagIndex].ContentsViewModel.Contents.Add(content);
                        break;
                    case Content.DD:
                    case Content.DDBinary:
                        contentCategories[ddIndex].ContentsViewModel.Contents.Add(content);
                        break;
                    case Content.Application:
                    // AppBinary items join the application category even though no category type
                    // named AppBinary is searched for in the index loop above.
                    case Content.AppBinary:
                    case Content.Collector:
                    case Content.AppCollector:
                    case Content.AppCollectorBinary:
                        contentCategories[appIndex].ContentsViewModel.Contents.Add(content);
                        break;
                    case Content.Firmware:
                    case Content.FirmwareBinary:
                        contentCategories[firmwareIndex].ContentsViewModel.Contents.Add(content);
                        break;
                    case Content.OperatingSystem:
                    case Content.OsBinary:
                        contentCategories[osIndex].ContentsViewModel.Contents.Add(content);
                        break;
                    case Content.Kba:
                        contentCategories[kbaIndex].ContentsViewModel.Contents.Add(content);
                        break;                    
                    case Content.Manual:
                    case Content.Picklist:
                        contentCategories[manualIndex].ContentsViewModel.Contents.Add(content);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Sorts the installed contents.
        /// </summary>
        /// <param name="contents">The contents to categorize.</param>
        /// <param name="contentCategories">The content categories.</param>
        public void SortInstalledContents(List<IContent> contents, List<ContentCategoryViewModel> contentCategories)
        {
            #region Get the Content type indexes
            // Same fallback order as in SortContents; a missing category type sends its items to
            // the category at that position, manuals and picklists to the last category, and the
            // types the switch below does not name are dropped.
            int tagIndex = 0;
            // The fallback positions are the same as in SortContents, so the same out-of-range
            // cases apply when the list is shorter than the default index of a type.
            int ddIndex = 1;
            int appIndex = 2;
            int firmwareIndex = 3;
            int osIndex = 4;
            int kbaIndex = 5;
            int manualIndex = contentCategories.Count - 1;
            for (int index = 0; index < contentCategories.Count; index++)
            {
                if (contentCategories[index].Type == Content.FDTCatalog)
                {
                    tagIndex = index;
                }

                if (contentCategories[index].Type == Content.DD)
                {
                    ddIndex = index;
                }

                // Unlike SortContents, AppCollectorBinary is not looked for here, so a category of
                // that type cannot become the application category for installed items.
                if (contentCategories[index].Type == Content.Application || contentCategories[index].Type == Content.AppCollector || contentCategories[index].Type == Content.Collector)
                {
                    appIndex = index;
                }

                if (contentCategories[index].Type == Content.Firmware)
                {
                    firmwareIndex = index;
                }

                if (contentCategories[index].Type == Content.OperatingSystem)
                {
                    osIndex = index;
                }

                if (contentCategories[index].Type == Content.Kba)
                {
                    kbaIndex = index;
                }

                if (contentCategories[index].Type == Content.Picklist || contentCategories[index].Type == Content.Manual)
                {
                    manualIndex = index;
                }                    
            }
            #endregion

            foreach (IContent content in contents)
            {
                // As in SortContents, a Collector item's version is blanked on the shared object
                // before placement.
                if (content.ContentType == Content.Collector)
                {
                    content.Version = string.Empty;
                }

                switch (content.ContentType)
                {
                    case Content.FDTCatalog:
                        // Installed items go into InstalledContentsViewModel rather than
                        // ContentsViewModel, so one category keeps its available and installed
                        // lists apart. Calling both sort methods on the same categories fills both
                        // lists.
                        contentCategories[tagIndex].InstalledContentsViewModel.Contents.Add(content);
                        break;
                    case Content.DD:
                    case Content.DDBinary:
                        contentCategories[ddIndex].InstalledContentsViewModel.Contents.Add(content);
                        break;
                    case Content.Application:
                    case Content.AppBinary:
                    case Content.Collector:
                    // This switch accepts CollectorBinary but not AppCollectorBinary, the reverse
                    // of SortContents. Installed AppCollectorBinary items therefore reach default
                    // and are not placed in any category.
                    case Content.CollectorBinary:
                    case Content.AppCollector:
                        contentCategories[appIndex].InstalledContentsViewModel.Contents.Add(content);
                        break;
                    case Content.Firmware:
                    case Content.FirmwareBinary:
                        contentCategories[firmwareIndex].InstalledContentsViewModel.Contents.Add(content);
                        break;
                    case Content.OperatingSystem:
                    case Content.OsBinary:
                        contentCategories[osIndex].InstalledContentsViewModel.Contents.Add(content);
                        break;
                    case Content.Kba:
                        contentCategories[kbaIndex].InstalledContentsViewModel.Contents.Add(content);
                        break;                    
                    case Content.Manual:
                    case Content.Picklist:
                        contentCategories[manualIndex].InstalledContentsViewModel.Contents.Add(content);
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion
    }
}
