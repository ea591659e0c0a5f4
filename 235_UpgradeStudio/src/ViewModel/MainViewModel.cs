using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using Unity;
using UpgradeStudio.Managers;
using UpgradeStudio.View;

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// The main window's page host: shows the page the navigation manager switches to (the landing
    /// page, the unit list with its Activate, Update, Transfer and Security pages, or the upgrade
    /// check), opens the dialogs of the other jobs, and dims the window behind a progress dialog.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private readonly INavigationManager _navigationManager;
        private readonly TrexListParentViewModel _trexListParent;
        private readonly IUnityContainer _container;
        private readonly HashSet<ViewType> _viewsToRefresh = new HashSet<ViewType>();
        private UserControl _body;
        private Visibility _progressBackgroundVisibility = Visibility.Collapsed;
        private TrexListParentView _trexListParentView;
        private LandingPageView _landingPageView;
        private CheckForUpgradesView _checkForUpgradesView;

        public MainViewModel(INavigationManager navigationManager, TrexListParentViewModel trexListParent, IUnityContainer container,
            LoginViewModel loginScreen, MainViewStatusBarModel statusBar)
        {
            _navigationManager = navigationManager;
            _trexListParent = trexListParent;
            _container = container;
            _navigationManager.ViewChanged += ShowView;

            // Signing in or out reloads the unit list for the user and shows the user in the status line.
            loginScreen.LoginStateChanged += () =>
            {
                _trexListParent.RefreshViewFromLogin();
                statusBar.Refresh();
            };

            GotoViewCommand = new RelayCommand<ViewType>(_navigationManager.GotoView);
            CheckPcUpdateCommand = new RelayCommand(ShowPcUpdate);
            ShowAboutCommand = new RelayCommand(() => ShowWindow(new AboutView()));
            ShowPdfImportCommand = new RelayCommand(() => ShowWindow(new PdfImportView { DataContext = _container.Resolve<PdfImportViewModel>() }));
            ShowDdImportCommand = new RelayCommand(() => ShowDialog(_container.Resolve<DdImportViewModel>()));
            ShowImportCommand = new RelayCommand(() => ShowDialog(_container.Resolve<ImportViewModel>()));
            ShowExportCommand = new RelayCommand(ShowExport);
            ShowLanguagesCommand = new RelayCommand(() => ShowDialog(_container.Resolve<LanguagesViewModel>()));
            ShowSettingsCommand = new RelayCommand(() => ShowDialog(_container.Resolve<AppSettingsViewModel>()));
        }

        public RelayCommand<ViewType> GotoViewCommand { get; private set; }
        public RelayCommand CheckPcUpdateCommand { get; private set; }
        public RelayCommand ShowAboutCommand { get; private set; }
        public RelayCommand ShowPdfImportCommand { get; private set; }
        public RelayCommand ShowDdImportCommand { get; private set; }
        public RelayCommand ShowImportCommand { get; private set; }
        public RelayCommand ShowExportCommand { get; private set; }
        public RelayCommand ShowLanguagesCommand { get; private set; }
        public RelayCommand ShowSettingsCommand { get; private set; }

        public UserControl Body
        {
            get { return _body; }
            set { _body = value; RaisePropertyChanged("Body"); }
        }

        public Visibility ProgressBackgroundVisibility
        {
            get { return _progressBackgroundVisibility; }
            set { _progressBackgroundVisibility = value; RaisePropertyChanged("ProgressBackgroundVisibility"); }
        }

        /// <summary>
        /// Shows the landing page and loads the unit list (after the splash or the PC update).
        /// </summary>
        public void ShowMainPage()
        {
            _navigationManager.GotoView(ViewType.Landing);
            _trexListParent.RefreshView(true);
        }

        /// <summary>
        /// The given pages reload their units the next time they are shown.
        /// </summary>
        public void TagViewsToRefresh(params ViewType[] views)
        {
            foreach (var view in views)
            {
                _viewsToRefresh.Add(view);
            }
        }

        private void ShowView(ViewType viewType)
        {
            if (_viewsToRefresh.Remove(viewType))
            {
                _trexListParent.RefreshView(true);
            }

            switch (viewType)
            {
                case ViewType.Landing:
                    Body = _landingPageView ?? (_landingPageView = new LandingPageView());
                    break;
                case ViewType.AddContent:
                    Body = _checkForUpgradesView ?? (_checkForUpgradesView = new CheckForUpgradesView());
                    ((CheckForUpgradesViewModel)_checkForUpgradesView.DataContext).Refresh();
                    break;
                default:
                    _trexListParent.ParentType = viewType == ViewType.DeviceManager ? ViewType.Landing : viewType;
                    _trexListParent.DisplayContent();
                    Body = _trexListParentView ?? (_trexListParentView = new TrexListParentView { DataContext = _trexListParent });
                    break;
            }
        }

        private void ShowPcUpdate()
        {
            var view = new PcUpdateView();
            Body = view;
            var viewModel = view.DataContext as PcUpdateViewModel;
            if (viewModel != null)
            {
                viewModel.Initialize(this);
            }
        }

        private void ShowExport()
        {
            var viewModel = _container.Resolve<ExportUpdatesViewModel>();
            viewModel.Refresh();
            ShowDialog(viewModel);
        }

        private void ShowWindow(Window window)
        {
            window.Owner = ApplicationHandler.ParentWindow;
            window.ShowDialog();
        }

        private void ShowDialog(object content)
        {
            var window = new DialogWindow { DataContext = new DialogWindowViewModel { Content = content } };
            _navigationManager.CurrentModalWindow = window;
            ShowWindow(window);
        }
    }
}
