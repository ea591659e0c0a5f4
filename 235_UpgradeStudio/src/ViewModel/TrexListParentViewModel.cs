/*
 * Drives the unit list pane and the content pane of a WPF window: it exposes the collection held
 * by the list manager, tracks which units are selected, and swaps the content body between the
 * landing, transfer, activate, update and security views according to ParentType. Selection comes
 * either from the list's command, with the control's selected items, or from manager events and
 * refreshes that queue a one-item list on the UI dispatcher; each path ends in
 * TrexSelectionChangedAction, which rebuilds SelectedTrexes and picks the pane to show. Manager
 * refresh events and the public refresh methods set the busy, warning and empty-list states
 * through shared visibility and message properties.
 */
using System;
using System.Linq;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.LanguageResources;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using UpgradeStudio.Managers;
using UpgradeStudio.Model;
using UpgradeStudio.Properties;
using UpgradeStudio.View;

namespace UpgradeStudio.ViewModel
{
	public class TrexListParentViewModel : ViewModelBase
	{
		#region Variables
		/// <summary>
		/// Static lock object, so every instance shares it; it is handed to BindingOperations in
		/// the constructor so WPF takes it whenever binding reads the unit collection.
		/// </summary>
		private static readonly object SyncLock = new object();
		private readonly ILogger _logger;
		private ITrexVmListManager _trexVmManager;
		private IPlatformManager _platformManager;
		private INavigationManager _navigationManager;
		/// <summary>
		/// The five views below are created lazily by DisplayContent on first use and then reused,
		/// so each keeps its own view model state across switches of ParentType.
		/// </summary>
		private UserControl _transferWindow;
		private UserControl _activateWindow;
		private UserControl _updateWindow;
		private UserControl _securityWindow;
		private UserControl _landingWindow;
		private TrexViewModel _selectedTrex;
		private ViewType _parentType;
		private UserControl _body;
		private int _availUpdateTotal = 0;
		private bool _isTrexListBusy = false;
		/// <summary>
		/// Rebuilt in place by TrexSelectionChangedAction; the instance is passed to the child view
		/// models through HandleTrexSelection.
		/// </summary>
		private ObservableCollection<TrexViewModel> _selectedTrexesVMs = new ObservableCollection<TrexViewModel>();
		private string _genericMessagePlaceholder = string.Empty;
		private string _contentMessagePlaceholder = string.Empty;
        /// <summary>
        /// Starts at -1; SetTrexVisibility uses its default branch, showing every unit, for any
        /// value that matches none of its three category cases.
        /// </summary>
        private int _selectedType = -1;
		private bool _isFilterEnabled = true;
        private Visibility _genericMessageIsBusyIconVisibility = Visibility.Collapsed;
        private Visibility _genericMessageWarningIconVisibility = Visibility.Collapsed;
        private Visibility _trexListPaneVisibility = Visibility.Collapsed;
        private Visibility _contentPaneVisibility = Visibility.Collapsed;
		#endregion

		#region Properties
        public ObservableCollection<TrexViewModel> TrexVMs
        {
            get
            {
                // When no manager is present, a new empty collection is returned on every call, so
                // changes made to it are not kept anywhere.
                return _trexVmManager != null ?_trexVmManager.TrexViewModels : new ObservableCollection<TrexViewModel>();
            }

			set
			{
				// Without a manager the assignment is dropped and no change notification is
				// raised.
				if(_trexVmManager != null)
				{
					RaisePropertyChanging("TrexVMs");
					_trexVmManager.TrexViewModels = value;
					RaisePropertyChanged("TrexVMs");
				}
			}
		}

        /// <summary>
        /// Get of set selected TREX View Model
		/// </summary> 
		public TrexViewModel SelectedTrex
		{
            get
            {

					return _selectedTrex;
				}

			set
			{
				// Reference comparison, so assigning the same instance again raises no
				// notifications.
				if(_selectedTrex == value)
					return;
				RaisePropertyChanging("SelectedTrex");
				_selectedTrex = value;
				RaisePropertyChanged("SelectedTrex");
			}
		}

		public ObservableCollection<TrexViewModel> SelectedTrexes
		{
			get
			{
				return _selectedTrexesVMs;
			}
			set
			{
				// Replacing the instance skips the in-place Clear/Add flow;
				// TrexSelectionChangedAction only ever works on whatever instance is current.
				if(_selectedTrexesVMs == value)
					return;
				RaisePropertyChanging("SelectedTrexes");
				_selectedTrexesVMs = value;
				RaisePropertyChanged("SelectedTrexes");
			}
		}

		/// <summary>
		/// Get or set parent view type
		/// </summary>
		public ViewType ParentType
		{
			get
			{
				return _parentType;
			}
			set
			{
				if(_parentType == value)
					return;
				RaisePropertyChanging("ParentType");
				_parentType = value;
				RaisePropertyChanged("ParentType");
			}
		}

		/// <summary>
		/// Gets or sets parent user control
		/// </summary>
		public UserControl Body
		{
			get
			{
				return _body;
			}
			set
			{
				if(_body == value)
					return;
				RaisePropertyChanging("Body");
				_body = value;
				RaisePropertyChanged("Body");
			}
		}

		/// <summary>
		/// Gets or sets generic message thats dispays status text
		/// </summary>
		public string GenericMessagePlaceholder
		{
			get
			{
				return _genericMessagePlaceholder;
			}
			set
			{
				if(_genericMessagePlaceholder == value)
					return;
				RaisePropertyChanging("GenericMessagePlaceholder");
				_genericMessagePlaceholder = value;
				RaisePropertyChanged("GenericMessagePlaceholder");
			}
		}

		/// <summary>
		/// Conentent Placeholder Message for missing/error on content pane
		/// </summary>
		public string ContentMessagePlaceholder
		{
			get
			{
				return _contentMessagePlaceholder;
			}
			set
			{
				if(_contentMessagePlaceholder == value)
					return;
				RaisePropertyChanging("ContentMessagePlaceholder");
				_contentMessagePlaceholder = value;
				RaisePropertyChanged("ContentMessagePlaceholder");
			}
		}

        public int SelectedType
        {
            get
            {
                return _selectedType;
            }
            set
            {
                if (_selectedType == value)
                {
                    return;
                }

                RaisePropertyChanging("SelectedType");
                _selectedType = value;
                RaisePropertyChanged("SelectedType");
            }
        }

		/// <summary>
		/// Gets the count of TREX units that has available updates
		/// </summary>
		public int AvailableUpdatesTotalCount
		{
			get
			{
				return _availUpdateTotal;
			}
			set
			{
				if(_availUpdateTotal == value)
					return;
				RaisePropertyChanging("AvailableUpdatesTotalCount");
				_availUpdateTotal = value;
				RaisePropertyChanged("AvailableUpdatesTotalCount");
			}
		}

		/// <summary>
		/// Get or sets Trex List Busy State
		/// </summary>
		public bool IsTrexListBusy
		{
			get
			{
				return _isTrexListBusy;
			}
			set
			{
				if(_isTrexListBusy == value)
					return;
				RaisePropertyChanging("IsTrexListBusy");
				_isTrexListBusy = value;
				RaisePropertyChanged("IsTrexListBusy");
			}
		}

		/// <summary>
		/// Gets or sets the state of the TREX filter checkboxes
		/// </summary>
		public bool IsFilterEnabled
		{
			get
			{
				return _isFilterEnabled;
			}
			// Unlike the other setters there is no equality check, so both notifications are
			// raised on every assignment, even with the current value.
			set
			{
				RaisePropertyChanging("IsFilterEnabled");
				_isFilterEnabled = value;
				RaisePropertyChanged("IsFilterEnabled");
			}
		}

        public Visibility GenericMessageIsBusyIconVisibility
        {
            get
            {
                return _genericMessageIsBusyIconVisibility;
            }
            set
            {
                if (_genericMessageIsBusyIconVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging("GenericMessageIsBusyIconVisibility");
                _genericMessageIsBusyIconVisibility = value;
                RaisePropertyChanged("GenericMessageIsBusyIconVisibility");
            }
        }

        public Visibility GenericMessageWarningIconVisibility
        {
            get
            {
                return _genericMessageWarningIconVisibility;
            }
            set
            {
                if (_genericMessageWarningIconVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging("GenericMessageWarningIconVisibility");
                _genericMessageWarningIconVisibility = value;
                RaisePropertyChanged("GenericMessageWarningIconVisibility");
            }
        }

        public Visibility TrexListPaneVisibility
        {
            get
            {
                return _trexListPaneVisibility;
            }
            set
            {
                if (_trexListPaneVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging("TrexListPaneVisibility");
                _trexListPaneVisibility = value;
                RaisePropertyChanged("TrexListPaneVisibility");
            }
        }

        public Visibility ContentPaneVisibility
        {
            get
            {
                return _contentPaneVisibility;
            }
            set
            {
                if (_contentPaneVisibility == value)
                {
                    return;
                }

                // Only PropertyChanged is raised here; ShowContentBasedonTrexSelected sets this to
                // Hidden and then to a final value, so bindings can see two changes per selection.
                _contentPaneVisibility = value;
                RaisePropertyChanged("ContentPaneVisibility");
            }
        }

        private Visibility _contentPaneMessageVisibility;

        public Visibility ContentPaneMessageVisibility
        {
            get
            {
                return _contentPaneMessageVisibility;
            }
            set
            {
                if (_contentPaneMessageVisibility == value)
                {
                    return;
                }

                // Only PropertyChanged is raised here, so listeners of PropertyChanging do not see
                // this property change.
                _contentPaneMessageVisibility = value;
                RaisePropertyChanged("ContentPaneMessageVisibility");
            }
        }

        private Visibility _disconnectedActivationVisibility;

        public Visibility DisconnectedActivationVisibility
        {
            get
            {
                return _disconnectedActivationVisibility;
            }
            set
            {
                if (_disconnectedActivationVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging("DisconnectedActivationVisibility");
                _disconnectedActivationVisibility = value;
                RaisePropertyChanged("DisconnectedActivationVisibility");
            }
        }

        private Visibility _trexListLoadingPaneVisibility;
        public Visibility TrexListLoadingPaneVisibility
        {
            get
            {
                return _trexListLoadingPaneVisibility;
            }
            set
            {
                if (_trexListLoadingPaneVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging("TrexListLoadingPaneVisibility");
                _trexListLoadingPaneVisibility = value;
                RaisePropertyChanged("TrexListLoadingPaneVisibility");
            }
        }
		#endregion

		#region Commands
		/// <summary>
		/// Bound to the list's selection change; the parameter is the control's selected items,
		/// which TrexSelectionChangedAction casts item by item to TrexViewModel.
		/// </summary>
		public RelayCommand<System.Collections.IList> ChangeTrexSelectionCommand
		{
			get;
			private set;
		}

		/// <summary>
		/// Re-applies the category filter to every unit after SelectedType changes.
		/// </summary>
		public RelayCommand ChangeTrexTypeSelectionCommand
		{
			get;
			private set;
		}
		#endregion

		public TrexListParentViewModel(ITrexVmListManager trexVmListManager,
            IPlatformManager platformManager, INavigationManager navigationManager)
		{
            _trexVmManager = trexVmListManager;
            _platformManager = platformManager;
			_navigationManager = navigationManager;

			// The logger is named after the declaring type found by reflection, which is this view
			// model.
			_logger = new FredLog4NetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

			ChangeTrexSelectionCommand = new RelayCommand<System.Collections.IList>(TrexSelectionChangedAction);
			ChangeTrexTypeSelectionCommand = new RelayCommand(TrexComboBoxSelectionChangedAction);

            // Evaluated once at construction; a later login does not update this visibility from
            // here.
            DisconnectedActivationVisibility = DordanorConnectionInfo.DORDANORUserIsLoggedIn ? Visibility.Collapsed : Visibility.Visible;
			// Registers the collection instance returned at this moment, so WPF locks on SyncLock
			// when it reads it for binding.
			BindingOperations.EnableCollectionSynchronization(TrexVMs, SyncLock);

            // These handlers may run before any view is shown; the ones that change selection
            // marshal their work onto the UI dispatcher with BeginInvoke.
            _trexVmManager.RefreshTrexModelList += OnRefreshTrexModelList;
            _trexVmManager.RefreshTrexModel += OnRefreshTrexModel;
            _trexVmManager.RefreshTvmAfterUpdate += OnRefreshTvmAfterUdpate;
            _trexVmManager.SetSelectedTvm += OnSetSelectedTvm;
		}

        private void OnRefreshTvmAfterUdpate(TrexViewModel tvm)
        {
            // Only a connected unit is reselected; the one-item list is queued so
            // TrexSelectionChangedAction runs on the UI thread after this handler returns.
            if (tvm.PlatformIsConnected)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action<System.Collections.Generic.List<TrexViewModel>>(TrexSelectionChangedAction), new System.Collections.Generic.List<TrexViewModel>() { tvm } );
            }
            // Queued after the selection, so at the same dispatcher priority it runs once that has
            // been applied; for a connected unit the content is refreshed twice, because a
            // one-item selection also calls DisplayContent.
            Application.Current.Dispatcher.BeginInvoke(new Action(DisplayContent));
        }
        
        
		private void TrexSelectionChangedAction(System.Collections.IList trexViewModels)
		{
			// Cleared first, so the result reflects only the new list; units that drop out keep
			// whatever IsSelected they had, since only added units are set to true.
			SelectedTrexes.Clear();
            if (trexViewModels != null && trexViewModels.Count > 0)
            {
                // Each element is cast to TrexViewModel by foreach, so a list holding another type
                // throws InvalidCastException; null entries are skipped.
                foreach (TrexViewModel tvm in trexViewModels)
                {
                    if (tvm == null)
                    {
                        continue;
                    }

                    TrexViewModel item = tvm;
                    item.IsSelected = true;
                    SelectedTrexes.Add(item);

                }
            }
			// Runs even for a null or empty list, which leads to the "select a unit" message
			// because the count is then 0.
			ShowContentBasedonTrexSelected();
		}

		private void TrexComboBoxSelectionChangedAction()
		{
			// Applies the current SelectedType to every non-null unit; units are hidden or shown
			// in place, and the collection itself is not filtered.
			if(TrexVMs != null && TrexVMs.Count > 0)
			{
				foreach(var tvm in TrexVMs)
				{
					if(tvm == null)
						continue;
					SetTrexVisibility(tvm as TrexViewModel);
				}
			}
		}

		/// <summary>
		/// Decided what to display but passing type of view to display; e.g. Transfer, Activate
		/// </summary>
		public void DisplayContent()
		{
			// The checks are separate ifs, but ParentType holds one value, so at most one branch
			// runs; a type with no branch leaves Body unchanged.
			if(ParentType == ViewType.Landing)
			{
				if (_landingWindow == null)
					_landingWindow = new LandingPageView();
				// The landing view receives no selection, unlike the other views.
				Body = _landingWindow;
                int trexCount = _trexVmManager.TrexViewModels.Count;
            }

			if(ParentType == ViewType.FileTransfer)
			{
				if(_transferWindow == null)
					_transferWindow = new TransferView();
				// The view's own DataContext supplies the view model, so the selection is pushed
				// into the existing instance rather than into a new one each time.
				TransferViewModel viewModel = _transferWindow.DataContext as TransferViewModel;
                
				viewModel.HandleTrexSelection(SelectedTrexes);
				Body = _transferWindow;
			}

			if(ParentType == ViewType.Activate)
			{
				if(_activateWindow == null)
					_activateWindow = new ActivateView();
				ActivateViewModel viewModel = _activateWindow.DataContext as ActivateViewModel;
				// SelectedTrex is set before HandleTrexSelection, so the child sees the
				// single-unit value when it handles the list.
				viewModel.SelectedTrex = SelectedTrex;
                viewModel.HandleTrexSelection(SelectedTrexes);

				Body = _activateWindow;
			}

			if(ParentType == ViewType.Update)
			{
				if(_updateWindow == null)
					_updateWindow = new UpdateView();
				UpdateViewModel viewModel = _updateWindow.DataContext as UpdateViewModel;
				// The update view alone also receives the whole unit collection, assigned before
				// the selection.
				viewModel.TrexVMs = TrexVMs;
				viewModel.SelectedTrex = SelectedTrex;
                viewModel.HandleTrexSelection(SelectedTrexes);
                
				Body = _updateWindow;
			}

			if(ParentType == ViewType.Security)
			{
				if(_securityWindow == null)
					_securityWindow = new SecurityView();
				SecurityViewModel viewModel = _securityWindow.DataContext as SecurityViewModel;
				viewModel.SelectedTrex = SelectedTrex;
                viewModel.HandleTrexSelection(SelectedTrexes);
                
				Body = _securityWindow;
			}
		}

		/// <summary>
		/// Sets the trex visibility base on the combo selection
		/// </summary>
		/// <param name="trex">Trex.</param>
		private void SetTrexVisibility(TrexViewModel trex)
		{
			// SelectedType is compared with the integer values of UpdateTrexCategory, because the
			// combo box index is stored as an int.
			switch(SelectedType)
			{
				case (int)UpdateTrexCategory.ALL:
					// Only collapsed units are switched, which has the same end result as always
					// setting Visible.
					if(trex.IsVisible == Visibility.Collapsed)
						trex.IsVisible = Visibility.Visible;
					break;
				case (int)UpdateTrexCategory.AVAILABLE_UPDATES_VIEW:
                    // In this view activated units are hidden and every other activation state is
                    // shown, so it is the inverse of ACTIVATED_VIEW.
                    if (trex.Model.ActivationState == PlatformActivationState.Activated)
                    {
                        trex.IsVisible = Visibility.Collapsed;
                    }
                    else
                    {
                        trex.IsVisible = Visibility.Visible;
                    }
					break;
				case (int)UpdateTrexCategory.ACTIVATED_VIEW:
					if(trex.Model.ActivationState == PlatformActivationState.Activated)
						trex.IsVisible = Visibility.Visible;
					else
						trex.IsVisible = Visibility.Collapsed;
					break;
				default:
					trex.IsVisible = Visibility.Visible;
					break;
			}
		}

		/// <summary>
		/// Shows the content base on trex selected count
		/// </summary>
		private void ShowContentBasedonTrexSelected()
		{
            // Hidden first, then each case sets the final value; the hidden state holds only until
            // the switch below finishes.
            ContentPaneVisibility = Visibility.Hidden;

            switch (SelectedTrexes.Count)
            {
                // No selection: the content pane is collapsed and the placeholder text asks the
                // user to pick a unit.
                case 0:
                    ContentMessagePlaceholder = MainResources.TrexListSelectActivatedUnit;
                    ContentPaneMessageVisibility = Visibility.Visible;
                    ContentPaneVisibility = Visibility.Collapsed;
                    break;
                // Exactly one unit: it becomes SelectedTrex and the content is rebuilt; for
                // example, a one-item list from OnSetSelectedTvm ends here and reaches
                // DisplayContent.
                case 1:
                    SelectedTrex = SelectedTrexes[0];
                    ContentPaneMessageVisibility = Visibility.Collapsed;
                    ContentPaneVisibility = Visibility.Visible;
                    DisplayContent();
                    break;
                // Two or more units: the pane stays visible but DisplayContent is not called and
                // SelectedTrex keeps its previous value, so the child views keep what they were
                // last given.
                default:
                    ContentPaneMessageVisibility = Visibility.Collapsed;
                    ContentPaneVisibility = Visibility.Visible;
                    break;
            }
		}

		public void HideContentPanel()
		{
			// Collapses the placeholder message and makes the content pane visible.
			ContentPaneMessageVisibility = Visibility.Collapsed;
			ContentPaneVisibility = Visibility.Visible;
		}

        public void HideTrexList()
        {
            // Both the list and the loading/message pane are collapsed, so neither is shown
            // afterwards.
            TrexListLoadingPaneVisibility = Visibility.Collapsed;
            TrexListPaneVisibility = Visibility.Collapsed;
        }

		public void ShowTrexList()
		{
			// An empty or missing collection routes to DisplayNoTrexListView instead of showing an
			// empty list.
			if(TrexVMs != null && TrexVMs.Count > 0)
			{
                IsFilterEnabled = true;
                IsTrexListBusy = false;
                TrexListLoadingPaneVisibility = Visibility.Collapsed;
                TrexListPaneVisibility = Visibility.Visible;
                // Raised explicitly so bindings are notified even when the setters above saw no
                // change and raised nothing.
                RaisePropertyChanged("TrexListPaneVisibility");
                RaisePropertyChanged("TrexListLoadingPaneVisibility");
            }
            else
            {
                DisplayNoTrexListView();
            }
        }

        private void DisplayViewIsBusyState(string message)
        {
            // Sets the application-wide busy flag as well as the local one;
            // DisplayViewGeneralError and DisplayNoTrexListView clear both.
            ApplicationInfo.Instance.IsBusy = true;
            IsTrexListBusy = true;
            // The loading pane doubles as the message pane; here it carries the message with the
            // busy icon and no warning icon.
            TrexListLoadingPaneVisibility = Visibility.Visible;
            TrexListPaneVisibility = Visibility.Collapsed;
            GenericMessagePlaceholder = message;
            GenericMessageIsBusyIconVisibility = Visibility.Visible;
            GenericMessageWarningIconVisibility = Visibility.Collapsed;
            RaisePropertyChanged("TrexListPaneVisibility");
            RaisePropertyChanged("TrexListLoadingPaneVisibility");

            // Filters are disabled while busy, so the category filter cannot change during
            // loading.
            IsFilterEnabled = false;

        }

        private void DisplayViewGeneralError(string message)
        {
            ApplicationInfo.Instance.IsBusy = false;
            IsTrexListBusy = false;
            IsFilterEnabled = true;
            // Uses the same loading pane as the busy state, but with the warning icon in place of
            // the busy icon and with filters enabled again.
            TrexListLoadingPaneVisibility = Visibility.Visible;
            TrexListPaneVisibility = Visibility.Collapsed;
            GenericMessagePlaceholder = message;
            GenericMessageIsBusyIconVisibility = Visibility.Collapsed;
            GenericMessageWarningIconVisibility = Visibility.Visible;
            RaisePropertyChanged("TrexListPaneVisibility");
            RaisePropertyChanged("TrexListLoadingPaneVisibility");
        }

        private void DisplayNoTrexListView()
        {
            ApplicationInfo.Instance.IsBusy = false;
            IsTrexListBusy = false;
            IsFilterEnabled = true;
            TrexListLoadingPaneVisibility = Visibility.Visible;
            TrexListPaneVisibility = Visibility.Collapsed;

            // After the landing view the content pane is shown instead of a warning; the message
            // text is left unchanged in that case.
            if (_navigationManager.LastView == ViewType.Landing)
            {
                ContentPaneVisibility = Visibility.Visible;
            }
            else
            {
                ContentPaneVisibility = Visibility.Collapsed;
                GenericMessagePlaceholder = UpgradeStudioResources.NoConnectedEnrolledTrex;
                GenericMessageIsBusyIconVisibility = Visibility.Collapsed;
                GenericMessageWarningIconVisibility = Visibility.Visible;
            }
        }


		/// <summary>
		/// After login, refresh the view
		/// </summary>
		public async void RefreshViewFromLogin()
		{
            // With no known platforms the full list is fetched; otherwise the existing list is
            // refreshed from the login data.
            if (_platformManager.GetPlatforms().Count == 0)
            {
                await _trexVmManager.GetFreshTrexViewList();
            }
            else
            {
                await _trexVmManager.RefreshTvmListFromLogin();

                // Only the Activate view is rebuilt here, after the refresh has finished; other
                // views are left as they are.
                if (_navigationManager.LastView == ViewType.Activate)
                {
                    DisplayContent();
                }
            }
		}

        /// <summary>
        /// Refreshes the view.
        /// </summary>
        public async void RefreshView(bool allPlatform)
        {
            // True fetches every platform, false only the connected ones; in both cases the
            // default selection is applied after the await completes.
            if (allPlatform)
            {
                await _trexVmManager.GetFreshTrexViewList();
            }
            else
            {
                await _trexVmManager.GetFreshConnectedTrexViewList();
            }

            SetDefaultSelected();
        }

        private void OnSetSelectedTvm(TrexViewModel tvm)
        {
            // Queued on the dispatcher so the selection is rebuilt on the UI thread as a one-item
            // list, which goes through the single-selection path.
            Application.Current.Dispatcher.BeginInvoke(new Action<System.Collections.Generic.List<TrexViewModel>>(TrexSelectionChangedAction), new System.Collections.Generic.List<TrexViewModel>() { tvm } );
        }

        /// <summary>
        /// Refresh the Trex List with new items based on activation type
        /// </summary>
        private void OnRefreshTrexModelList()
        {
            // With units present the list is shown and a connected unit is chosen if the current
            // selection has none.
            if (TrexVMs.Count > 0)
            {
                ShowTrexList();
                SetDefaultSelected();
            }
            else
            {
                ApplicationInfo.Instance.IsBusy = false;
                // Reached only when the unit list is empty; the platform list decides which
                // message to show.
                System.Collections.Generic.List<IPlatform> platforms = _platformManager.GetPlatforms();

                // A null platform list shows the empty-list view only after the landing view;
                // otherwise nothing more is shown.
                if (platforms == null)
                {
                    if (_navigationManager.LastView == ViewType.Landing)
                    {
                        DisplayNoTrexListView();
                    }
                }
                else if (platforms.Count > 0)
                {
                    if (_navigationManager.LastView == ViewType.Landing)
                    {
                        // Platforms exist but no units yet, so after the landing view it is
                        // treated as still loading; elsewhere the no-units warning is shown.
                        DisplayViewIsBusyState(MainResources.LoadingTrexList);
                    }
                    else
                    {
                        DisplayViewGeneralError(UpgradeStudioResources.NoConnectedEnrolledTrex);
                        ApplicationInfo.Instance.IsBusy = false;
                    }
                }
            }

        }

        private void OnRefreshTrexModel(TrexViewModel tvm)
        {
            // The busy flag is cleared even when the list is empty; nothing else changes in that
            // case.
            ApplicationInfo.Instance.IsBusy = false;
            if (TrexVMs.Count > 0)
            { 
                ShowTrexList();
                HideContentPanel();
                // A disconnected unit does not move the selection; a connected one makes
                // SetDefaultSelected run again.
                if (tvm.PlatformIsConnected)
                {
                    SetDefaultSelected();
                }
            }
        }
       
        public void RefreshTvmListFromCache()
        {
            try
            {
                _logger.Info("Update cache loaded.");
                // SetDefaultSelected may queue a selection change, which runs later on the
                // dispatcher, not before the calls below.
                if (_trexVmManager.TrexViewModels.Count > 0)
                {
                    SetDefaultSelected();

                    if (_trexVmManager.TrexViewModels.Count > 0)
                    {
                        // The busy flag is set and cleared around synchronous calls only, so it is
                        // back to false before this method returns.
                        ApplicationInfo.Instance.IsBusy = true;
                        ShowTrexList();
                        // Re-applies the category filter so cached units obey the current combo
                        // selection.
                        TrexComboBoxSelectionChangedAction();
                        ApplicationInfo.Instance.IsBusy = false;
                    }
                }
                else
                {
                    DisplayViewGeneralError(MainResources.NoActivationUnitMessage);
                }
            }
            catch(Exception ex)
            {
                _logger.Exception(ex);
            }
        }

        private void SetDefaultSelected()
        {
            try
            {
                // ToList never returns null, so the null checks below always pass; only connected
                // units can become the default.
                System.Collections.Generic.List<TrexViewModel> connectedTvms = _trexVmManager.TrexViewModels.Where((tvm) => tvm.PlatformIsConnected).ToList<TrexViewModel>();

                if (SelectedTrexes.Count > 0 && connectedTvms != null)
                {
                    // The selection is kept if any selected unit matches a connected one by
                    // Model.Id; for example, selected {A, B} with only B connected keeps both
                    // selected.
                    if (!SelectedTrexes.Any((st) => connectedTvms.Any((ct) => ct.Model.Id == st.Model.Id)))
                    {
                        SelectedTrexes.Clear();
                        TrexViewModel tvm = connectedTvms.OrderBy(t => t.Model.Name).FirstOrDefault();

                        if (tvm != null)
                        {
                            tvm.IsSelected = true;
                            // The selection is applied later on the dispatcher, which clears
                            // SelectedTrexes again and adds this unit, so it ends up as the only
                            // selection.
                            Application.Current.Dispatcher.BeginInvoke(new Action<System.Collections.Generic.List<TrexViewModel>>(TrexSelectionChangedAction), new System.Collections.Generic.List<TrexViewModel>() { tvm } );
                        }
                    }
                }
                else if (SelectedTrexes.Count == 0 && connectedTvms != null)
                {
                    TrexViewModel tvm = connectedTvms.OrderBy(t => t.Model.Name).FirstOrDefault();

                    if (tvm != null)
                    {
                        tvm.IsSelected = true;
                        Application.Current.Dispatcher.BeginInvoke(new Action<System.Collections.Generic.List<TrexViewModel>>(TrexSelectionChangedAction), new System.Collections.Generic.List<TrexViewModel>() { tvm } );
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
            }
        }
	}
}
