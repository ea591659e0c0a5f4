/*
 * Keeps the bindable display state for one platform tile: its connection badge, activation status,
 * busy spinner, update notification, service-contract text and change history. The constructor
 * subscribes to the platform manager's connection-list and busy events. After that,
 * OnPlatformConnectionChanged and OnPlatformBusy react only when the event concerns the platform
 * whose Id matches Model.Id. UpdateTrexViewModelDetails builds a fresh TrexProduct from an
 * IPlatform, then runs the badge, status, history, service-contract and entitlement updates in
 * that order, so later steps can overwrite what earlier ones set. Model is the shared state all
 * methods read and patch; because its fields are mutated in place, methods raise the Model change
 * notification explicitly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.LanguageResources;
using UpgradeStudio.Managers;
using UpgradeStudio.Model;
using UpgradeStudio.Properties;

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// Almost every property here follows one pattern: the setter returns early when the new value
    /// equals the stored one, so bindings hear only real changes, and it raises PropertyChanging
    /// before the write and PropertyChanged after it. The two TrexError properties raise only
    /// PropertyChanged.
    /// </summary>
    public class TrexViewModel : ViewModelBase
	{
	    /// <summary>
	    /// Created in the constructor for this class's type; every catch block in the class that
	    /// records errors writes through it.
	    /// </summary>
	    private readonly ILogger _logger;
		private readonly IPlatformManager _platformManager;
		private readonly IContentManager _contentManager;
		private readonly IPlatformSupportService _scService;
		public event Action<TrexViewModel> RefreshAfterUpdate;
		/// <summary>
		/// Stored by the constructor; no method shown here reads it.
		/// </summary>
		private ITrexVmListManager _trexVmManager;
		/// <summary>
		/// Static, so one lock object is shared by every instance; the constructor hands it to WPF
		/// so bound views lock on it when OperationResultMessage is touched from threads other than
		/// the UI thread.
		/// </summary>
		private static readonly object _lock = new object();
		public const string ModelPropertyName = "Model";
		/// <summary>
		/// Model is non-null from construction, so the event handlers can read Model.Id before
		/// UpdateTrexViewModelDetails has supplied real data.
		/// </summary>
		private TrexProduct _model = new TrexProduct();
		/// <summary>
		/// Equality here is whatever == means for TrexProduct; assigning a new object notifies, but
		/// changing fields of the current Model does not, which is why many methods call
		/// RaisePropertyChanged(ModelPropertyName) themselves.
		/// </summary>
		public TrexProduct Model
		{
			get { return _model; }

			set
			{
				if (_model == value)
					return;

				RaisePropertyChanging(ModelPropertyName);
				_model = value;
				RaisePropertyChanged(ModelPropertyName);
			}
		}

		public const string SerialNumberPropertyName = "SerialNumber";
		private string _serialNumber = string.Empty;
		/// <summary>
		/// Raises only PropertyChanged; UpdateTrexViewModelDetails bypasses this setter, writing
		/// the field and raising the event directly.
		/// </summary>
		public string SerialNumber
		{
			get
			{
				return _serialNumber;
			}

			set
			{
				if (_serialNumber == value)
					return;

				_serialNumber = value;
				RaisePropertyChanged(SerialNumberPropertyName);
			}
		}
		
		/// <summary>
		/// The image is chosen only by UpdateConnectionBadge, from two resource keys depending on
		/// Model.ConnectionState.
		/// </summary>
		public System.Windows.Media.ImageSource ConnectionBadgeImageSource
		{
			get { return _imageSource; }

			set
			{
				if(_imageSource == value)
					return;

				RaisePropertyChanging(ConnectionBadgeImageSourcePropertyName);
				_imageSource = value;
				RaisePropertyChanged(ConnectionBadgeImageSourcePropertyName);
			}
		}
		public const string ConnectionBadgeImageSourcePropertyName = "ConnectionBadgeImageSource";
		/// <summary>
		/// Resolved through Application.Current when the instance is constructed, so construction
		/// needs a running WPF application whose resources define this key; FindResource throws
		/// when the key is missing.
		/// </summary>
		private System.Windows.Media.ImageSource _imageSource = (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("TrexNoConnectionBadge");
		
		/// <summary>
		/// Registered for cross-thread collection access in the constructor; replacing the
		/// collection through this setter gives bindings a new object that was not passed to
		/// EnableCollectionSynchronization.
		/// </summary>
		public ObservableCollection<ValidationResult> OperationResultMessage
		{
			get { return _opMessage; }

			set
			{
				if (_opMessage == value)
					return;

				RaisePropertyChanging(OperationResultMessagePropertyName);
				_opMessage = value;
				RaisePropertyChanged(OperationResultMessagePropertyName);
			}
		}
		public const string OperationResultMessagePropertyName = "OperationResultMessage";
		private ObservableCollection<ValidationResult> _opMessage = new ObservableCollection<ValidationResult>();

		public const string OperationResultMessageVisibilityPropertyName = "OperationResultMessageVisibility";
		/// <summary>
		/// No initializer, so this starts at the enum's default, Visible; the same holds for the
		/// notifications, disconnected-activation and support-detail visibilities below.
		/// </summary>
		private System.Windows.Visibility _opMsgVisibility;
		public System.Windows.Visibility OperationResultMessageVisibility
		{
			get
			{
				return _opMsgVisibility;
			}

			set
			{
				if (_opMsgVisibility == value)
					return;

				RaisePropertyChanging(OperationResultMessageVisibilityPropertyName);
				_opMsgVisibility = value;
				RaisePropertyChanged(OperationResultMessageVisibilityPropertyName);
			}
		}
		public const string NotificationsVisibilityPropertyName = "NotificationsVisibility";
		private System.Windows.Visibility _notificationsVisibility;

		public System.Windows.Visibility NotificationsVisibility
		{
			get { return _notificationsVisibility; }

			set
			{
				if (_notificationsVisibility == value)
					return;

				RaisePropertyChanging(NotificationsVisibilityPropertyName);
				_notificationsVisibility = value;
				RaisePropertyChanged(NotificationsVisibilityPropertyName);
			}
		}

		public const string DisconnectedActivationVisibilityPropertyName = "DisconnectedActivationVisibility";
		private System.Windows.Visibility _disconnectedActivationVisibility;

		/// <summary>
		/// Changed only by UpdateStatus in the Issue state: Collapsed when IsLogged is true,
		/// Visible otherwise.
		/// </summary>
		public System.Windows.Visibility DisconnectedActivationVisibility
		{
			get
			{
				return _disconnectedActivationVisibility;
			}
			set
			{
				if(_disconnectedActivationVisibility == value)
					return;

				RaisePropertyChanging(DisconnectedActivationVisibilityPropertyName);
				_disconnectedActivationVisibility = value;
				RaisePropertyChanged(DisconnectedActivationVisibilityPropertyName);
			}
		}

		public const string ActivationWarningVisibilityPropertyName = "ActivationWarningVisibility";
		/// <summary>
		/// Collapsed until UpdateStatus sees the Issue state; the Activated state and unenrolled
		/// platforms set it back to Collapsed.
		/// </summary>
		private System.Windows.Visibility _activationWarningVisibility = System.Windows.Visibility.Collapsed;
		public System.Windows.Visibility ActivationWarningVisibility
		{
			get
			{
				return _activationWarningVisibility;
			}

			set
			{
				if (_activationWarningVisibility == value)
					return;

				RaisePropertyChanging(ActivationWarningVisibilityPropertyName);
				_activationWarningVisibility = value;
				RaisePropertyChanged(ActivationWarningVisibilityPropertyName);
			}
		}
		public const string PlatformActivationStateStringPropertyName = "PlatformActivationStateString";
		private string _platformActivationStateString ="";
		/// <summary>
		/// Holds localized text from MainResources: activated, not activated or unknown.
		/// </summary>
		public string PlatformActivationStateString
		{
			get { return _platformActivationStateString; }

			set
			{
				if(_platformActivationStateString == value)
					return;

				RaisePropertyChanging(PlatformActivationStateStringPropertyName);
				_platformActivationStateString = value;
				RaisePropertyChanged(PlatformActivationStateStringPropertyName);
			}
		}

		public const string PlatformActivationStatusVisibilityPropertyName = "PlatformActivationStatusVisibility";
		private System.Windows.Visibility _activationVisibility =  System.Windows.Visibility.Collapsed;

		public System.Windows.Visibility PlatformActivationStatusVisibility
		{
			get { return _activationVisibility; }

			set
			{
				if (_activationVisibility == value)
					return;

				RaisePropertyChanging(PlatformActivationStatusVisibilityPropertyName);
				_activationVisibility = value;
				RaisePropertyChanged(PlatformActivationStatusVisibilityPropertyName);
			}
		}
		public const string ActivationKeyStringPropertyName = "ActivationKeyString";
		private string _activationKeyString = string.Empty;
		public string ActivationKeyString
		{
			get { return _activationKeyString;}

			set
			{
				if(_activationKeyString == value)
					return;

				RaisePropertyChanging(ActivationKeyStringPropertyName);
				_activationKeyString = value;
				RaisePropertyChanged(ActivationKeyStringPropertyName);
			}
		}

		public const string ActivationFormVisibilityPropertyName = "ActivationFormVisibility";
		private System.Windows.Visibility _activationFormVisibility = System.Windows.Visibility.Collapsed;
		public System.Windows.Visibility ActivationFormVisibility
		{
			get { return _activationFormVisibility; }

			set
			{
				if(_activationFormVisibility == value)
					return;

				RaisePropertyChanging(ActivationFormVisibilityPropertyName);
				_activationFormVisibility = value;
				RaisePropertyChanged(ActivationFormVisibilityPropertyName);
			}
		}
		public const string PlatformIsConnectedPropertyName = "PlatformIsConnected";
		private bool _platformIsConnected = false;
		/// <summary>
		/// True only when UpdateConnectionBadge sees the SerialNumberConflict state; every other
		/// connection state sets it false.
		/// </summary>
		public bool PlatformIsConnected
		{
			get
			{
				return _platformIsConnected;
			}

			set
			{
				if (_platformIsConnected == value)
					return;

				RaisePropertyChanging(PlatformIsConnectedPropertyName);
				_platformIsConnected = value;
				RaisePropertyChanged(PlatformIsConnectedPropertyName);
			}
		}

		public const string PlatformConnectionTypePropertyName = "PlatformConnectionType";
		private string _platformConnectionType = string.Empty;
		/// <summary>
		/// Stores the name of a PlatformConnectionState value from ToString, either
		/// SerialNumberConflict or NoConnection.
		/// </summary>
		public string PlatformConnectionType
		{
			get
			{
				return _platformConnectionType;
			}

			set
			{
				if (_platformConnectionType == value)
					return;

				RaisePropertyChanging(PlatformConnectionTypePropertyName);
				_platformConnectionType = value;
				RaisePropertyChanged(PlatformConnectionTypePropertyName);
			}
		}

		public const string PlatformIsActivatedPropertyName = "PlatformIsActivated";
		private bool _platformIsActivated = false;
		/// <summary>
		/// Written only by UpdateStatus, for the Activated and Issue states; any other state leaves
		/// the previous value in place.
		/// </summary>
		public bool PlatformIsActivated
		{
			get
			{
				return _platformIsActivated;
			}

			set
			{
				if (_platformIsActivated == value)
					return;

				RaisePropertyChanging(PlatformIsActivatedPropertyName);
				_platformIsActivated = value;
				RaisePropertyChanged(PlatformIsActivatedPropertyName);
			}
		}
		
		public const string IsSelectedPropertyName = "IsSelected";
		private bool _isSelected = false;
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				if (_isSelected == value)
					return;

				RaisePropertyChanging(IsSelectedPropertyName);
				_isSelected = value;
				RaisePropertyChanged(IsSelectedPropertyName);
			}
		}

		public const string IsVisiblePropertyName = "IsVisible";
		private System.Windows.Visibility _isVisible = System.Windows.Visibility.Visible;
		public System.Windows.Visibility IsVisible
		{
			get { return _isVisible; }
			set
			{
				if (_isVisible == value)
					return;

				RaisePropertyChanging(IsVisiblePropertyName);
				_isVisible = value;
				RaisePropertyChanged(IsVisiblePropertyName);
			}
		}

		public const string IsCheckedPropertyName = "IsChecked";
		private bool _isChecked = false;
		public bool IsChecked
		{
			get { return _isChecked; }
			set
			{
				if (_isChecked == value)
					return;

				RaisePropertyChanging(IsCheckedPropertyName);
				_isChecked = value;
				RaisePropertyChanged(IsCheckedPropertyName);
			}
		}

		public const string IsBusyPropertyName = "IsBusy";
		private bool _isBusy = false;
		/// <summary>
		/// Driven through DisplayBusyState together with the spinner icon and the two message
		/// strings.
		/// </summary>
		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				if (_isBusy == value)
					return;

				RaisePropertyChanging(IsBusyPropertyName);
				_isBusy = value;
				RaisePropertyChanged(IsBusyPropertyName);
			}
		}

		/// <summary>
		/// Starts Collapsed; UpdateStatus and UpdateEntitlementCount show it only for an activated
		/// platform with entitled content, and UpdateEntitlementCount hides it with Hidden rather
		/// than Collapsed.
		/// </summary>
		public const string AvailableUpdatesNotificationVisibilityPropertyName = "AvailableUpdatesNotificationVisibility";
		private System.Windows.Visibility _availableUpdatesNotificationVisibility = System.Windows.Visibility.Collapsed;
		public System.Windows.Visibility AvailableUpdatesNotificationVisibility
		{
			get { return _availableUpdatesNotificationVisibility; }
			set
			{
				if (_availableUpdatesNotificationVisibility == value)
					return;

				RaisePropertyChanging(AvailableUpdatesNotificationVisibilityPropertyName);
				_availableUpdatesNotificationVisibility = value;
				RaisePropertyChanged(AvailableUpdatesNotificationVisibilityPropertyName);
			}
		}
		public const string AvailableUpdatesTotalCountPropertyName = "AvailableUpdatesTotalCount";
		private int _availUpdateTotal;
		/// <summary>
		/// Written only when there is entitled content to count; UpdateEntitlementCount also writes
		/// zero.
		/// </summary>
		public int AvailableUpdatesTotalCount
		{
			get { return _availUpdateTotal; }
			set
			{
				if (_availUpdateTotal == value)
					return;

				RaisePropertyChanging(AvailableUpdatesTotalCountPropertyName);
				_availUpdateTotal = value;
				RaisePropertyChanged(AvailableUpdatesTotalCountPropertyName);
			}
		}
		public const string PlatformIsBusyIconVisibilityPropertyName = "PlatformIsBusyIconVisibility";
		private System.Windows.Visibility _platformIsBusyIconVisibility = System.Windows.Visibility.Collapsed;
		public System.Windows.Visibility PlatformIsBusyIconVisibility
		{
			get { return _platformIsBusyIconVisibility; }
			set
			{
				if(_platformIsBusyIconVisibility == value) return;

				RaisePropertyChanging(PlatformIsBusyIconVisibilityPropertyName);
				_platformIsBusyIconVisibility = value;
				RaisePropertyChanged(PlatformIsBusyIconVisibilityPropertyName);
			}
		}
		public const string PlatformIsBusyMessageStringPropertyName = "PlatformIsBusyMessageString";
		private string _platformIsBusyMessage = string.Empty;
		public string PlatformIsBusyMessageString
		{
			get { return _platformIsBusyMessage; }
			set
			{
				if(_platformIsBusyMessage == value)
					return;

				RaisePropertyChanging(PlatformIsBusyMessageStringPropertyName);
				_platformIsBusyMessage = value;
				RaisePropertyChanged(PlatformIsBusyMessageStringPropertyName);
			}
		}
		public const string PlatformIsBusySubMessageStringPropertyName = "PlatformIsBusySubMessageString";
		private string _platformIsBusySubMessage = string.Empty;
		public string PlatformIsBusySubMessageString
		{
			get { return _platformIsBusySubMessage; }
			set
			{
				if(_platformIsBusySubMessage == value)
					return;

				RaisePropertyChanging(PlatformIsBusySubMessageStringPropertyName);
				_platformIsBusySubMessage = value;
				RaisePropertyChanged(PlatformIsBusySubMessageStringPropertyName);
			}
		}
		public const string IsMaskCompletedPropertyName = "IsMaskCompleted";
		private bool _isMaskCompleted = false;

		public bool IsMaskCompleted
		{
			get { return _isMaskCompleted; }

			set
			{
				if (_isMaskCompleted == value)
					return;
				
				RaisePropertyChanging(IsMaskCompletedPropertyName);
				_isMaskCompleted = value;
				RaisePropertyChanged(IsMaskCompletedPropertyName);
			}
		}
		public const string TrexErrorMessageVisibilityPropertyName = "TrexErrorMessageVisibility";
		private System.Windows.Visibility _trexErrorMessageVisibility = System.Windows.Visibility.Collapsed;

		/// <summary>
		/// Raises PropertyChanged only, without the PropertyChanging call the other setters make.
		/// </summary>
		public System.Windows.Visibility TrexErrorMessageVisibility
		{
			get { return _trexErrorMessageVisibility; }

			set
			{
				if (_trexErrorMessageVisibility == value)
					return;
				_trexErrorMessageVisibility = value;
				RaisePropertyChanged(TrexErrorMessageVisibilityPropertyName);
			}
		}
		public const string TrexErrorMessagePropertyName = "TrexErrorMessage";
		private string _trexErrorMessage = string.Empty;
		public string TrexErrorMessage
		{
			get { return _trexErrorMessage; }

			set
			{
				if (_trexErrorMessage == value)
					return;
				_trexErrorMessage = value;
				RaisePropertyChanged(TrexErrorMessagePropertyName);
			}
		}		

        /// <summary>
        /// Subscribing to the manager's events here means the manager keeps references to this
        /// instance through the two handlers.
        /// </summary>
        public TrexViewModel(
            IPlatform model,
			IPlatformManager platformManager,
			IPlatformSupportService scService,
			IContentManager contentManager,
			ITrexVmListManager trexVmManager
		)
        {
	        _platformManager = platformManager;
	        _scService = scService;
            _contentManager = contentManager;
			_trexVmManager = trexVmManager;
	        // Must run before any background work touches OperationResultMessage, since WPF only
	        // synchronizes collections registered this way.
	        System.Windows.Data.BindingOperations.EnableCollectionSynchronization(OperationResultMessage, _lock);
	        _logger = new FredLog4NetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
			
			_platformManager.ConnectedPlatformsListChanged += OnPlatformConnectionChanged;
			_platformManager.PlatformBusy += OnPlatformBusy;

			// With a null model, the badge keeps the no-connection image from the field
			// initializer.
			if (model != null) UpdateConnectionBadge(model);
        }

	    /// <summary>
	    /// condition which will display a spinner
	    /// </summary>
	    /// <param name="platform"></param>
	    /// <param name="msg"></param>
	    private void OnPlatformBusy(IPlatform platform, string msg)
	    {
		    // Busy events for other platforms are ignored. The spinner stays up until
		    // DisplayBusyState(false) runs, for example in the finally of
		    // OnPlatformConnectionChanged.
		    if (Model.Id == platform.Id)
		    {
				DisplayBusyState(true, msg);
			}
	    }
        
        /// <summary>
        /// Declared async void but contains no await, so it runs synchronously on the caller's
        /// thread. One event can report both connects and disconnects; this instance reacts only to
        /// entries whose Id matches Model.Id.
        /// </summary>
        public async void OnPlatformConnectionChanged(IList<IPlatform> newlyConnectedPlatforms, IList<IPlatform> disconnectedPlatforms)
        {

            // Stays true throughout the method, so the finally block clears the busy state on
            // every path.
            bool lockReleased = true;

            try
            {
                //used for disconnection count to prevent the fire to happen more than once for the initial platform
                //when multiple platform are either connected or disconnected at the same time
	            string tempPlatformId = string.Empty;
                // The spinner appears before any processing; the finally block removes it on every
                // exit, including swallowed exceptions.
                DisplayBusyState(true, MainResources.PleaseWait, MainResources.TrexListPopulatingTrexInfo);

                //platform is conncected condition
                if (newlyConnectedPlatforms != null && newlyConnectedPlatforms.Count > 0)
                {
                    // A connect batch that does not contain this platform leaves Model untouched.
                    if (newlyConnectedPlatforms.Any(p => p.Id == Model.Id))
                    {
						//update the platform of interest with the connected platform list
                        var connectedPlatform = newlyConnectedPlatforms.SingleOrDefault(p => p.Id == Model.Id);

						//update the trex model to be the connected one to bind the data
						//only update when the data is different to prevent unnecessary platform data bombard in the UI
						if (Model.AvailableConnectionTypes != connectedPlatform.AvailableConnectionTypes)
						{
							Model.AvailableConnectionTypes = connectedPlatform.AvailableConnectionTypes;
							Model.ConnectionState = connectedPlatform.ConnectionState;
							RaisePropertyChanged(ModelPropertyName);
							//Set the connection badge -- for SerialNumber Conflict
							UpdateConnectionBadge(Model);

                            // Re-displays the same busy messages after the update; the finally
                            // block still clears them at the end.
                            DisplayBusyState(true, MainResources.PleaseWait, MainResources.TrexListPopulatingTrexInfo);
						}
	                }                    
                }

                //disconnect condition
                if (disconnectedPlatforms != null && disconnectedPlatforms.Count > 0)
                {
                    // On disconnect, Model is reset to a single NoConnection type and the
                    // NoConnection state before the badge and status are refreshed.
                    if (disconnectedPlatforms.Any(p => p.Id == Model.Id))
                    {
                        //set default or "no connection state"
                        Model.AvailableConnectionTypes = new List<Velledex.InPlant.Application.Fred.Common.Interfaces.Types.PlatformConnectionType> { Velledex.InPlant.Application.Fred.Common.Interfaces.Types.PlatformConnectionType.NoConnection };
                        Model.ConnectionState = Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States.PlatformConnectionState.NoConnection;
	                    // Remembered so the disconnection counter below advances only for the
	                    // platform actually removed.
	                    tempPlatformId = Model.Id;
						//update UI
						RaisePropertyChanged(ModelPropertyName);

                        //Set the connection badge -- for SerialNumber Conflict
                        UpdateConnectionBadge(Model);

						//Set the activation state
						UpdateStatus(Model);//update the UI fields only as the Model is already updated above
                    }
                }

                //reset platform window content - for the case where there are no connected platform
				if (!IsLoadedCorrectly())
				{
					TrexErrorMessageVisibility = System.Windows.Visibility.Visible;
					TrexErrorMessage = MainResources.TrexListLoadingFailed;
					PlatformActivationStateString = MainResources.StatusUnknown;
				}
				else
				{
					TrexErrorMessageVisibility = System.Windows.Visibility.Collapsed;
					TrexErrorMessage = string.Empty;
				}

				//track disconnecton count
	            if (newlyConnectedPlatforms.Count == 0 && disconnectedPlatforms.Count > 0)
	            {
		            if (tempPlatformId == Model.Id)//avoiding multiple firing when two platforms are disconnected
			            Model.DisconnectionCount += 1;
				}

            }
            catch (Exception)
            {
                //while the ui is refreshing just continue work
            }
            finally
            {
                if(lockReleased)
                    DisplayBusyState(false);
            }
        }

        /// <summary>
        /// Async void with no await, so it finishes before returning to the caller. A null argument
        /// falls back to Model, which copies Model's entitled contents onto itself. A null
        /// EntitledContents throws on Count; that is logged, and the Model notification below still
        /// runs.
        /// </summary>
        public async void UpdateEntitlementCount(IPlatform platform)
        {
            bool lockReleased = true;


            try
            {
                if (platform == null)
                {
                    platform = Model;
                }

                Model.EntitledContents = platform.EntitledContents;
                
                AvailableUpdatesTotalCount = Model.EntitledContents.Count;

                // Example: three entitled items on an Activated platform gives a count of 3 and a
                // visible badge; the same three items on a platform in the Issue state still set
                // the count to 3, but the badge is Hidden.
                if (AvailableUpdatesTotalCount > 0 && platform.ActivationState == PlatformActivationState.Activated)
                {
                    AvailableUpdatesNotificationVisibility = System.Windows.Visibility.Visible;

                }
                else
                {
                    // Hidden keeps the badge's layout space, unlike the Collapsed value used
                    // elsewhere for the same property.
                    AvailableUpdatesNotificationVisibility = System.Windows.Visibility.Hidden;
                }

            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
            }

            RaisePropertyChanged(ModelPropertyName);
        }

		/// <summary>
		/// Runs synchronously and returns an already completed Task. Each exception is logged and
		/// swallowed, so callers never see a faulted Task. The steps after the Model swap depend on
		/// the new Model being in place.
		/// </summary>
		public Task UpdateTrexViewModelDetails(IPlatform platform)
        {
            TrexProduct newModel = new TrexProduct();

            try
            {
                #region Attribute copying

                newModel.Id = platform.Id;
                newModel.AvailableConnectionTypes = platform.AvailableConnectionTypes;
                newModel.ConnectionState = platform.ConnectionState;
                newModel.EnrollmentState = platform.EnrollmentState;
                newModel.Name = platform.Name;
                newModel.Model = platform.Model;
                newModel.Processor = platform.Processor;
                newModel.DiskDrive = platform.DiskDrive;
                newModel.OsName = platform.OsName;
                newModel.OsBuild = platform.OsBuild;
                newModel.ActivationState = platform.ActivationState;
                newModel.IpAddress = platform.IpAddress;
                newModel.AvailableMemoryStorage = platform.AvailableMemoryStorage;
                newModel.MaxMemoryStorage = platform.MaxMemoryStorage;
                newModel.InstalledContents = platform.InstalledContents;
                newModel.EntitledContents = platform.EntitledContents;
                newModel.Swappables = platform.Swappables;
                newModel.ServiceContractDetails = platform.ServiceContractDetails;

                #endregion Attribute copying

	            // Unenrolled platforms display their Id in place of a name.
	            if (platform.EnrollmentState == PlatformFleetEnrollmentState.Unenrolled)
					newModel.Name = platform.Id;//Use GUID if the platform is new and not enrolled
                
				// A new object always differs from the old one, so the setter raises both Model
				// notifications here.
				Model = newModel;

	            // The serial number is derived from the platform Id by IpsDataResolver; the
	            // backing field is written directly, so the notification is raised by hand.
	            _serialNumber = IpsDataResolver.ResolveToSerialNumber(newModel.Id);
				RaisePropertyChanged(SerialNumberPropertyName);

                // Reset before the checks below so a stale badge from the previous Model does not
                // linger.
                AvailableUpdatesNotificationVisibility = System.Windows.Visibility.Collapsed;

                // A connection-type list without USB is treated as no connection at all; a null
                // list skips this block and keeps whatever was copied from the platform.
                if (platform.AvailableConnectionTypes != null && !platform.AvailableConnectionTypes.Contains(Velledex.InPlant.Application.Fred.Common.Interfaces.Types.PlatformConnectionType.USB))
                {
                    Model.AvailableConnectionTypes = new List<Velledex.InPlant.Application.Fred.Common.Interfaces.Types.PlatformConnectionType> { Velledex.InPlant.Application.Fred.Common.Interfaces.Types.PlatformConnectionType.NoConnection };
                    Model.ConnectionState = Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States.PlatformConnectionState.NoConnection;
                }

				// An unenrolled platform is shown as a loading failure, and its activation is
				// forced to Unknown. UpdateStatus then leaves PlatformIsActivated unchanged,
				// because it handles only the Activated and Issue states.
				if (platform.EnrollmentState == PlatformFleetEnrollmentState.Unenrolled)
				{
					TrexErrorMessageVisibility = System.Windows.Visibility.Visible;
					TrexErrorMessage = MainResources.TrexListLoadingFailed;
					Model.ActivationState = PlatformActivationState.Unknown;
					ActivationWarningVisibility = System.Windows.Visibility.Collapsed;
					PlatformActivationStateString = MainResources.StatusUnknown;
				}

				//Refresh notification numbers
				if (Model.ActivationState == PlatformActivationState.Activated && Model.EntitledContents != null)
				{
					AvailableUpdatesTotalCount = Model.EntitledContents.Count;
					if (Model.EntitledContents.Count > 0)
					{
						AvailableUpdatesNotificationVisibility = System.Windows.Visibility.Visible;
						AvailableUpdatesTotalCount = Model.EntitledContents.Count;
					}
				}

				// Order matters: UpdateStatus resets and recomputes the update notification, and
				// UpdateEntitlementCount runs last, so its Visible or Hidden choice is the one
				// left on screen.
				UpdateConnectionBadge(Model);
				UpdateStatus(Model);
				PopulatePlatformHistory(Model);
				SetServiceContractText(Model);
				// Completes synchronously despite being async void, so the entitlement state is
				// final by the time this method returns.
				UpdateEntitlementCount(Model);


            }
            catch (OperationCanceledException ocex)
            {
				// Logged the same way as every other exception; the method still returns a
				// completed Task.
				_logger.Exception(ocex);
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
            }

            return Task.FromResult(0);
        }

		//Platform support detail
		public const string PlatformSupportDetailStringPropertyName = "PlatformSupportDetailString";
		private string _platformSupportDetailString = string.Empty;

		public string PlatformSupportDetailString
		{
			get { return _platformSupportDetailString; }

			set
			{
				if (_platformSupportDetailString == value)
					return;

				RaisePropertyChanging(PlatformSupportDetailStringPropertyName);
				_platformSupportDetailString = value;
				RaisePropertyChanged(PlatformSupportDetailStringPropertyName);
			}
		}

		public const string PlatformSupportDetailStringVisibilityPropertyName = "PlatformSupportDetailStringVisibility";
		private System.Windows.Visibility _platformSupportDetailStringVisibility;

		public System.Windows.Visibility PlatformSupportDetailStringVisibility
		{
			get { return _platformSupportDetailStringVisibility; }

			set
			{
				if (_platformSupportDetailStringVisibility == value)
					return;

				RaisePropertyChanging(PlatformSupportDetailStringVisibilityPropertyName);
				_platformSupportDetailStringVisibility = value;
				RaisePropertyChanged(PlatformSupportDetailStringVisibilityPropertyName);
			}
		}

		/// <summary>
		/// Clears the support text only when the Id matches this tile, so callers can broadcast the
		/// platform Id to every tile.
		/// </summary>
		public void SetServiceContractTextBlank(string platformId)
		{
			if(Model.Id == platformId)
			{
				PlatformSupportDetailString = string.Empty;
				PlatformSupportDetailStringVisibility = System.Windows.Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Does nothing for a null platform or for a platform other than this tile's. The text
		/// comes from the support service; if it throws, the text area is collapsed and the error
		/// is logged.
		/// </summary>
		public void SetServiceContractText(IPlatform platform)
        {
            try
	        {
				string serviceContractText = string.Empty;
				// Replaced by the platform's own details whenever the Id matches, and used only
				// inside that branch.
				ServiceContractDetails sc = new ServiceContractDetails();
				if (platform != null && Model.Id == platform.Id)
				{
					serviceContractText = _scService.SetServiceContractText(platform.ServiceContractDetails);
					sc = platform.ServiceContractDetails;
					PlatformSupportDetailString = serviceContractText;
					PlatformSupportDetailStringVisibility = System.Windows.Visibility.Visible;
			        SetPlatformSupportDetailStyle(sc);
				}

			}
			catch (Exception ex)
	        {
		        PlatformSupportDetailStringVisibility = System.Windows.Visibility.Collapsed;
		        _logger.Exception(ex);
	        }            
        }

		public string PlatformSupportDetailStylePropertyName = "PlatformSupportDetailStyle";
		/// <summary>
		/// Resolved from application resources when the instance is constructed, like the badge
		/// image, and replaced by SetPlatformSupportDetailStyle once contract details arrive.
		/// </summary>
		public System.Windows.Style _platformSupportDetailStyle = (System.Windows.Style)System.Windows.Application.Current.FindResource("TrexInfoDefaultFontStyle");

		public System.Windows.Style PlatformSupportDetailStyle
		{
			get
			{
				return _platformSupportDetailStyle;
			}
			set
			{
				if (_platformSupportDetailStyle == value)
					return;

				RaisePropertyChanging(PlatformSupportDetailStylePropertyName);
				_platformSupportDetailStyle = value;
				RaisePropertyChanged(PlatformSupportDetailStylePropertyName);
			}
		}

		/// <summary>
		/// Picks the bold alert style when the support service's IsAlertExpiration returns true for
		/// these details and the argument 30; otherwise it picks the normal style. The extra
		/// RaisePropertyChanged calls notify even when the style was already set, because the
		/// setter raises nothing for an equal value.
		/// </summary>
		private void SetPlatformSupportDetailStyle(ServiceContractDetails sc)
		{
			if(_scService.IsAlertExpiration(sc, 30))
			{
				PlatformSupportDetailStyle = (System.Windows.Style)System.Windows.Application.Current.FindResource("TrexInfoAlertBoldFontStyle");
				RaisePropertyChanged(PlatformSupportDetailStylePropertyName);
				return;
			}

			PlatformSupportDetailStyle = (System.Windows.Style)System.Windows.Application.Current.FindResource("TrexInfoNormalFontStyle");
			RaisePropertyChanged(PlatformSupportDetailStylePropertyName);
		}

		//SWitch between the CurrentPlatformSecurityType where user still on same Trex but entered Logged out state
		public const string CurrentPlatformSecurityTypePropertyName = "CurrentPlatformSecurityType";
		private Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces.TrexSecurityType _currentPlatformSecurityType;

		/// <summary>
		/// Each assignment of a different security type raises both change notifications; no method
		/// shown here writes it.
		/// </summary>
		public Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces.TrexSecurityType CurrentPlatformSecurityType
		{
			get { return _currentPlatformSecurityType; }

			set
			{
				if (_currentPlatformSecurityType == value)
					return;

				RaisePropertyChanging(CurrentPlatformSecurityTypePropertyName);
				_currentPlatformSecurityType = value;
				RaisePropertyChanged(CurrentPlatformSecurityTypePropertyName);
			}
		}

		/// <summary>
		/// Turning busy off always blanks both messages. Turning it on with the default arguments
		/// sets both messages to null.
		/// </summary>
		public void DisplayBusyState(bool isBusy, string message = null, string subMessage = null)
		{
			if(isBusy)
			{
				IsBusy = true;
				PlatformIsBusyIconVisibility = System.Windows.Visibility.Visible;
				PlatformIsBusyMessageString = message;
				PlatformIsBusySubMessageString = subMessage;
			}
			else
			{
				IsBusy = false;
				PlatformIsBusyIconVisibility = System.Windows.Visibility.Collapsed;
				PlatformIsBusyMessageString = string.Empty;
				PlatformIsBusySubMessageString = string.Empty;
			}
		}
        /// <summary>
        /// Updates Trex connection information.
        /// </summary>
        public void UpdateConnectionBadge(IPlatform model)
	    {
			if (model != null)
			{
				_platformManager.GetPlatformById(model.Id);

				//Update ModelViewModel to current model
				Model.AvailableConnectionTypes = model.AvailableConnectionTypes;
				Model.ConnectionState = model.ConnectionState;
				
			}
	        var connectionState = Model.ConnectionState;
            if (connectionState == PlatformConnectionState.SerialNumberConflict)
			{
				PlatformIsConnected = true;
				PlatformConnectionType = PlatformConnectionState.SerialNumberConflict.ToString();
				ConnectionBadgeImageSource = (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("TrexUsbConnectionBadge");
			}
			else
            {
				PlatformIsConnected = false;
				PlatformConnectionType = PlatformConnectionState.NoConnection.ToString();
				ConnectionBadgeImageSource = (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("TrexNoConnectionBadge");
			}

			// Raised unconditionally because Model's connection fields were changed in place
			// above.
			RaisePropertyChanged(ModelPropertyName);
        }

	    /// <summary>
	    /// A user counts as logged in only when an DORDANOR user exists and its user name is not blank
	    /// or whitespace.
	    /// </summary>
	    private bool IsLogged()
	    {
		    if (DordanorConnectionInfo.DORDANORUser == null)
			    return false;//not logged

			// Reads the static DordanorConnectionInfo, so the result reflects the application-wide
			// user, not anything stored on this view model.
			return !string.IsNullOrWhiteSpace(DordanorConnectionInfo.DORDANORUser.UserName);
		}
		

		/// <summary>
		/// Determines if platform content were loaded correctly
		/// - Fact content must be loaded as bare minimum
		/// </summary>
		/// <returns>true is Fact content were deteced otherwise false</returns>
	    public bool IsLoadedCorrectly()
	    {
		    // Both a null and an empty installed-content list count as not loaded.
		    if (Model.InstalledContents == null)
			    return false;

			return Model.InstalledContents.Count > 0;
	    }

        /// <summary>
        /// Handles only the Activated and Issue states; Unknown or any other state leaves the
        /// activation fields as they were. In the Issue state, the disconnected-activation hint
        /// shows only when IsLogged returns false.
        /// </summary>
        public void UpdateStatus(TrexProduct trexModel)
        {
			if (trexModel.ActivationState == PlatformActivationState.Activated)
			{
				PlatformIsActivated = true;
				PlatformActivationStateString = MainResources.TrexStatusActivated;
				ActivationWarningVisibility = System.Windows.Visibility.Collapsed;
			}
			else if (trexModel.ActivationState == PlatformActivationState.Issue)
			{
				PlatformIsActivated = false;
				PlatformActivationStateString = MainResources.TrexStatusNotActivated;
				ActivationWarningVisibility = System.Windows.Visibility.Visible;
				bool isLogged = IsLogged();
				DisconnectedActivationVisibility = isLogged ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
			}

			//reset notifications
			AvailableUpdatesNotificationVisibility = System.Windows.Visibility.Collapsed;
			//Refresh notification numbers
			if (trexModel.EntitledContents != null)
			{
				// The count is written only when it is above zero, so a drop to zero hides the
				// notification but leaves the old number in AvailableUpdatesTotalCount.
				if (trexModel.EntitledContents.Count > 0)
				{
					AvailableUpdatesNotificationVisibility = System.Windows.Visibility.Visible;
					AvailableUpdatesTotalCount = trexModel.EntitledContents != null ? trexModel.EntitledContents.Count : 0;
				}

				//Only shown if the platform is activated
				if (trexModel.ActivationState != PlatformActivationState.Activated)
				{
					AvailableUpdatesNotificationVisibility = System.Windows.Visibility.Collapsed;
				}
			}
			RaisePropertyChanged(ModelPropertyName);
		}

		/// <summary>
		/// Rebuilds model.History from the change logs saved in user settings for this platform Id,
		/// newest first. When none exist, it records and persists a starting entry instead. Any
		/// exception is logged, and the Model notification is still raised.
		/// </summary>
		public void PopulatePlatformHistory(IPlatform model)
        {
            try
            {
                List<ChangeLog> changeLogs = new List<ChangeLog>();
				bool hasTrexChangeLogs = false;

				// The filter runs only when saved logs exist; a null container or an empty list
				// goes straight to the starting-entry branch.
				if (Settings.Default.PlatformChangeLogs != null && Settings.Default.PlatformChangeLogs.ChangeLogs.Count > 0)
				{
					changeLogs = Settings.Default.PlatformChangeLogs.ChangeLogs
						.Where(trexChangeLog => trexChangeLog.PlatformId == model.Id).ToList();
					if (changeLogs.Count > 0)
					{
						// Cleared only once matching logs are found, so a failure before this
						// point leaves the existing history intact.
						model.History.Clear();
						changeLogs = changeLogs.OrderByDescending(o => o.LogDateTime).ToList();


						foreach (ChangeLog changeLog in changeLogs)
						{
							// Each entry is rebuilt with a localized description, and its
							// timestamp is round-tripped through the sortable "s" format and
							// IpsDataResolver. The saved entries themselves are not modified.
							model.History.Add(new ChangeLog
							{
								ChangeDescription = ChangeLogMapper.MapToLocalDescription(changeLog.ChangeDescription),
								LogDateTime = IpsDataResolver.ParseToDateTime(changeLog.LogDateTime.ToString("s")),
								PlatformId = model.Id,
								PlatformType = Velledex.InPlant.Application.Fred.Common.Interfaces.Types.PlatformType.Trex
							});
						} 
						// Set after the loop, so an exception while mapping an entry skips the
						// starting-entry branch and leaves History partly filled.
						hasTrexChangeLogs = true;
					}
				}

				if (!hasTrexChangeLogs)
				{
					// Cleared before the timestamp is built, so if creating the CultureInfo from
					// SavedCulture throws, History stays empty and the error is logged.
					model.History.Clear();

					var newChange = new ChangeLog
					{
						ChangeDescription = ChangeLogMapper.MapToLocalDescription("History tracking started."),
						LogDateTime = IpsDataResolver.ParseToDateTime(DateTime.Now.ToString("g", new System.Globalization.CultureInfo(Settings.Default.SavedCulture))),
						PlatformId = model.Id,
						PlatformType = Velledex.InPlant.Application.Fred.Common.Interfaces.Types.PlatformType.Trex
					};

					// Creates the settings container on first use so the starting entry has a list
					// to be saved into.
					if (Settings.Default.PlatformChangeLogs == null)
					{
						Settings.Default.PlatformChangeLogs = new TrexChangeLogs();
						Settings.Default.PlatformChangeLogs.ChangeLogs = new List<ChangeLog>();
					}
					Settings.Default.PlatformChangeLogs.ChangeLogs.Add(newChange);
					// Persists user settings to disk, so later calls for this platform find a
					// saved log and take the first branch instead of adding another starting
					// entry.
					Settings.Default.Save();

					model.History.Add(newChange);
				}

            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
            }

            // Raised even after an exception, so views re-read History whether or not the rebuild
            // succeeded.
            RaisePropertyChanged(ModelPropertyName);
        }
    }
}
