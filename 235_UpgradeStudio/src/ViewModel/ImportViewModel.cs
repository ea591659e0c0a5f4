using System;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.LanguageResources;
using UpgradeStudio.Managers;

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// Imports contents exported by another Upgrade Studio (a folder with contents and registration
    /// files): the contents meant for no unit in particular are given to each enrolled unit, then
    /// the orchestrator imports them into the local repositories.
    /// </summary>
    public class ImportViewModel : ViewModelBase
    {
        private readonly IOrchestratorService _orchestratorService;
        private readonly IContentManager _contentManager;
        private readonly IpsImportServices _importServices;
        private string _sourceFolder;
        private string _message;

        public ImportViewModel(IOrchestratorService orchestratorService, IContentManager contentManager)
        {
            _orchestratorService = orchestratorService;
            _contentManager = contentManager;
            _importServices = new IpsImportServices(orchestratorService);
            ImportCommand = new RelayCommand(() => ImportAsync());
        }

        public RelayCommand ImportCommand { get; private set; }

        public string SourceFolder
        {
            get { return _sourceFolder; }
            set { _sourceFolder = value; RaisePropertyChanged("SourceFolder"); }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; RaisePropertyChanged("Message"); }
        }

        public async Task<bool> ImportAsync()
        {
            var contents = await _importServices.DistributeUntargettedContents(SourceFolder);
            if (contents.Count == 0)
            {
                Message = MainResources.ImportNoContents;
                return false;
            }

            var specifier = new ServiceRequestSpecifier
            {
                ServiceRequestId = Guid.NewGuid(),
                PlatformId = string.Empty,
                UseCaseWorkItem = "EuImportContents",
                UserAccount = DordanorConnectionInfo.DORDANORUser,
                ServiceRequestPayload = new object[] { SourceFolder, contents }
            };

            var result = await _orchestratorService.ExecuteOrchestratorAsync(specifier, CancellationToken.None,
                new Progress<ServiceRequestProgressResult>());
            if (result.RequestState != ServiceRequestState.Completed)
            {
                Message = MainResources.ImportFailed;
                return false;
            }

            await _contentManager.RefreshPlatformContentsAsync();
            Message = MainResources.ImportCompleted;
            return true;
        }
    }
}
