/*
 * Backs a WPF view that shows the security type of a selected Trex unit and lets the user change
 * it. A selection command fills SelectedTrexes and, for a unit connected by USB, starts a
 * background query through the platform security service. The query result sets the current-type
 * text and one of the three SelectedSecType flags, whose setters write TrexSecurityUiOption. The
 * change command maps that option to a TrexSecurityType, asks the user to confirm, calls the
 * service and runs a progress dialog through a fixed timed sequence. When the service later raises
 * PlatformSecurityChanged, the matching unit's busy state is cleared. Many of the other members
 * are notifying properties bound by the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using CustomUserControls;
using Velledex.InPlant.Application.Fred.LanguageResources;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.CustomUserControls;
using Velledex.InPlant.Application.Fred.CustomUserControls.ViewModels;
using UpgradeStudio.Managers;
using System.Runtime.Remoting.Contexts;
using Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks;

namespace UpgradeStudio.ViewModel
{
    public class SecurityViewModel : ViewModelBase
    {
        /// <summary>
        /// Choices the user can make for a unit's security. ChangeSecuritySingleTrex maps each
        /// value to the TrexSecurityType of the same name, and SecurityTypeText turns each back
        /// into display text.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "StyleCop.CSharp.MaintainabilityRules",
            "SA1401:FieldsMustBePrivate",
            Justification = "Reviewed. Suppression is OK here.")]

        public enum TrexSecurityUiOptions
        {
            None,
            Local,
            Enterprise
        }

        /// <summary>
        /// Backing field of TrexSecurityUiOption. It is public, so a direct write skips the change
        /// notification that the property raises.
        /// </summary>
        public TrexSecurityUiOptions trexSecurityUiOption;

        /// <summary>
        /// Backing field of SelectedSecTypeNone. A direct write leaves TrexSecurityUiOption and the
        /// bindings untouched.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "StyleCop.CSharp.MaintainabilityRules",
            "SA1401:FieldsMustBePrivate",
            Justification = "Reviewed. Suppression is OK here.")]
        public bool st_none;

        /// <summary>
        /// Backing field of SelectedSecTypeLocal. Like st_none, it is public, and a direct write
        /// skips the setter's side effects.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "StyleCop.CSharp.MaintainabilityRules",
            "SA1401:FieldsMustBePrivate",
            Justification = "Reviewed. Suppression is OK here.")]
        public bool st_local;

        /// <summary>
        /// The name passed to RaisePropertyChanged is this property's name, so bindings to
        /// TrexSecurityUiOption receive this notification.
        /// </summary>
        public TrexSecurityUiOptions TrexSecurityUiOption
        {
            get
            {
                return trexSecurityUiOption;
            }

            set
            {
                trexSecurityUiOption = value;
                this.RaisePropertyChanged("TrexSecurityUiOption");
            }
        }

        /// <summary>
        /// Backing field of SelectedSecTypeEnterprise. Unlike the other two flags, it is private.
        /// </summary>
        private bool st_enterprise;
        

        public const string SelectedSecTypeNonePropertyName = "SelectedSecTypeNone";
        

        /// <summary>
        /// Setting true also selects None in TrexSecurityUiOption, which ChangeSecuritySingleTrex
        /// reads. Setting false leaves the option as it is. There is no equality check, so every
        /// set raises notifications.
        /// </summary>
        public bool SelectedSecTypeNone
        {
            get
            {
                return st_none;
            }

            set
            {
                st_none = value;

                

                if(st_none)
                    this.TrexSecurityUiOption = SecurityViewModel.TrexSecurityUiOptions.None;

                        // Only the assignment above is guarded by the if. These two notifications
                        // are raised whether the value is true or false.
                        this.RaisePropertyChanging(
                            SelectedSecTypeNonePropertyName);
                        this.RaisePropertyChanged(
                            SelectedSecTypeNonePropertyName);
                
            }
        }

        public const string SelectedSecTypeLocalPropertyName = "SelectedSecTypeLocal";
        

        

        /// <summary>
        /// Setting true selects Local in TrexSecurityUiOption. Unlike the None and Enterprise
        /// flags, both notifications sit inside the braces, so setting false updates the field
        /// without notifying the view.
        /// </summary>
        public bool SelectedSecTypeLocal
        {
            get
            {
                return st_local;
            }

            set
            {
                st_local = value;
                if(st_local)
                {
                    this.TrexSecurityUiOption = SecurityViewModel.TrexSecurityUiOptions.Local;
                        this.RaisePropertyChanging(
                            SelectedSecTypeLocalPropertyName);
                        this.RaisePropertyChanged(
                            SelectedSecTypeLocalPropertyName);
                }
            }
        }

        public const string SelectedSecTypeEnterprisePropertyName = "SelectedSecTypeEnterprise";
        

        

        /// <summary>
        /// Setting true selects Enterprise in TrexSecurityUiOption. As with SelectedSecTypeNone,
        /// the notifications after the unbraced if run for both true and false.
        /// </summary>
        public bool SelectedSecTypeEnterprise
        {
            get
            {
                return st_enterprise;
            }

            set
            {              
                st_enterprise = value;

                if (st_enterprise)
                    this.TrexSecurityUiOption = SecurityViewModel.TrexSecurityUiOptions.Enterprise;

                        this.RaisePropertyChanging(
                            SelectedSecTypeEnterprisePropertyName);
                        this.RaisePropertyChanged(
                            SelectedSecTypeEnterprisePropertyName);
            }
        }

        public const string NotSupportedMessagePropertyName = "NotSupportedMessage";
        

        string _notSupportedMessage = "Loading Trex list...";

        /// <summary>
        /// Like the other guarded setters in this class, an equal value returns early and raises
        /// nothing. Code that needs the view to refresh anyway raises PropertyChanged itself, as
        /// ShowTrexList and GetConnectedTrexSecurity do.
        /// </summary>
        public string NotSupportedMessage
        {
            get
            {
                return _notSupportedMessage;
            }

            set
            {
                if (_notSupportedMessage == value)
                {
                    return;
                }

                RaisePropertyChanging(NotSupportedMessagePropertyName);
                _notSupportedMessage = value;
                RaisePropertyChanged(NotSupportedMessagePropertyName);
            }
        }

        public const string ChangeTypePaneVisibilityPropertyName = "ChangeTypePaneVisibility";
        

        System.Windows.Visibility _changeTypePaneVisibility
            = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Shows the pane for choosing a new security type. It starts collapsed, is collapsed again
        /// on every new selection, and is opened by GetConnectedTrexSecurity only when the unit
        /// reports None, Local or Enterprise.
        /// </summary>
        public System.Windows.Visibility ChangeTypePaneVisibility
        {
            get
            {
                return _changeTypePaneVisibility;
            }

            set
            {
                if (_changeTypePaneVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(ChangeTypePaneVisibilityPropertyName);
                _changeTypePaneVisibility = value;
                RaisePropertyChanged(ChangeTypePaneVisibilityPropertyName);
            }
        }

        public const string NoOptionTextVisibilityPropertyName = "NoOptionTextVisibility";

        System.Windows.Visibility _noOptionTextVisibility
            = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Visibility of NoOptionText. HandleTrexSelection and ShowTrexList make it visible, and a
        /// successful type query hides it.
        /// </summary>
        public System.Windows.Visibility NoOptionTextVisibility
        {
            get
            {
                return _noOptionTextVisibility;
            }

            set
            {
                if (_noOptionTextVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(NoOptionTextVisibilityPropertyName);
                _noOptionTextVisibility = value;
                RaisePropertyChanged(NoOptionTextVisibilityPropertyName);
            }
        }

        public const string NoOptionTextPropertyName = "NoOptionText";
        

        string _noOptionText = string.Empty;

        /// <summary>
        /// Status text shown in place of the change pane. It holds the USB connection prompt, the
        /// TrexSecurityGetCurrentSecType text formatted by DisplaytrexBusy, or the reason a unit's
        /// type cannot be shown.
        /// </summary>
        public string NoOptionText
        {
            get
            {
                return _noOptionText;
            }

            set
            {
                if (_noOptionText == value)
                {
                    return;
                }

                RaisePropertyChanging(NoOptionTextPropertyName);
                _noOptionText = value;
                RaisePropertyChanged(NoOptionTextPropertyName);
            }
        }

        public const string TrexListLoadingPaneVisibilityPropertyName = "TrexListLoadingPaneVisibility";

        /// <summary>
        /// Has no initializer, so it starts at the enum default, Visibility.Visible (value 0).
        /// DisplayViewIsBusyState and DisplayViewGeneralError both show GenericMessagePlaceholder
        /// in this pane.
        /// </summary>
        System.Windows.Visibility _trexListLoadingPaneVisibility;

        public System.Windows.Visibility TrexListLoadingPaneVisibility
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

                RaisePropertyChanging(TrexListLoadingPaneVisibilityPropertyName);
                _trexListLoadingPaneVisibility = value;
                RaisePropertyChanged(TrexListLoadingPaneVisibilityPropertyName);
            }
        }


        public const string GenericMessagePlaceholderPropertyName = "GenericMessagePlaceholder";
        

        /// <summary>
        /// Starts with a loading text. DisplayViewIsBusyState and DisplayViewGeneralError replace
        /// it with their own message.
        /// </summary>
        string _genericMessagePlaceholder = "Loading Trex list...";

        public string GenericMessagePlaceholder
        {
            get
            {
                return _genericMessagePlaceholder;
            }

            set
            {
                if (_genericMessagePlaceholder == value)
                {
                    return;
                }

                RaisePropertyChanging(GenericMessagePlaceholderPropertyName);
                _genericMessagePlaceholder = value;
                RaisePropertyChanged(GenericMessagePlaceholderPropertyName);
            }
        }

        public const string ContentMessagePlaceholderPropertyName = "ContentMessagePlaceholder";
        

        /// <summary>
        /// Set to the not-activated selection text by HandleTrexSelection on an empty selection and
        /// by SetTrexVisibility for each non-activated unit.
        /// </summary>
        string _contentMessagePlaceholder = "";

        public string ContentMessagePlaceholder
        {
            get
            {
                return _contentMessagePlaceholder;
            }

            set
            {
                if (_contentMessagePlaceholder == value)
                {
                    return;
                }

                RaisePropertyChanging(ContentMessagePlaceholderPropertyName);
                _contentMessagePlaceholder = value;
                RaisePropertyChanged(ContentMessagePlaceholderPropertyName);
            }
        }

        

        public const string GenericMessageIsBusyIconVisibilityPropertyName = "GenericMessageIsBusyIconVisibility";

        /// <summary>
        /// DisplayViewIsBusyState shows this icon and hides the warning icon, and
        /// DisplayViewGeneralError does the reverse. DisplaytrexBusy toggles only this one.
        /// </summary>
        System.Windows.Visibility _genericMessageIsBusyIconVisibility
            = System.Windows.Visibility.Collapsed;

        public System.Windows.Visibility GenericMessageIsBusyIconVisibility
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

                RaisePropertyChanging(GenericMessageIsBusyIconVisibilityPropertyName);
                _genericMessageIsBusyIconVisibility = value;
                RaisePropertyChanged(GenericMessageIsBusyIconVisibilityPropertyName);
            }
        }

        public const string GenericMessageWarningIconVisibilityPropertyName = "GenericMessageWarningIconVisibility";

        /// <summary>
        /// Shown together with GenericMessagePlaceholder when DisplayViewGeneralError reports a
        /// message as a warning.
        /// </summary>
        System.Windows.Visibility _genericMessageWarningIconVisibility
            = System.Windows.Visibility.Collapsed;

        public System.Windows.Visibility GenericMessageWarningIconVisibility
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

                RaisePropertyChanging(GenericMessageWarningIconVisibilityPropertyName);
                _genericMessageWarningIconVisibility = value;
                RaisePropertyChanged(GenericMessageWarningIconVisibilityPropertyName);
            }
        }

        public const string TrexListPaneVisibilityPropertyName = "TrexListPaneVisibility";

        /// <summary>
        /// Also starts as Visible by default. ShowTrexList shows it and the busy and error displays
        /// collapse it, swapping it with the loading pane.
        /// </summary>
        System.Windows.Visibility _trexListPaneVisibility;

        public System.Windows.Visibility TrexListPaneVisibility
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

                RaisePropertyChanging(TrexListPaneVisibilityPropertyName);
                _trexListPaneVisibility = value;
                RaisePropertyChanged(TrexListPaneVisibilityPropertyName);
            }
        }

        public const string TrexSecurityPaneVisibilityPropertyName = "TrexSecurityPaneVisibility";

        /// <summary>
        /// Starts collapsed. The shown code only ever collapses it again, on an empty selection or
        /// a failed query.
        /// </summary>
        System.Windows.Visibility _trexSecurityPaneVisibility
            = System.Windows.Visibility.Collapsed;

        public System.Windows.Visibility TrexSecurityPaneVisibility
        {
            get
            {
                return _trexSecurityPaneVisibility;
            }

            set
            {
                if (_trexSecurityPaneVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(TrexSecurityPaneVisibilityPropertyName);
                _trexSecurityPaneVisibility = value;
                RaisePropertyChanged(TrexSecurityPaneVisibilityPropertyName);
            }
        }

        public const string SelectedTrexPropertyName = "SelectedTrex";

        TrexViewModel _selectedTrexViewModel = null;


        /// <summary>
        /// The unit that the security query and change act on. The setter compares by reference.
        /// GetConnectedTrexSecurity compares model ids with it to drop results for a unit that is
        /// no longer selected. HandleTrexSelection does not set it.
        /// </summary>
        public TrexViewModel SelectedTrex
        {
            get
            {
                return _selectedTrexViewModel;
            }

            set
            {
                if (_selectedTrexViewModel == value)
                {
                    return;
                }

                RaisePropertyChanging(SelectedTrexPropertyName);
                _selectedTrexViewModel = value;
                RaisePropertyChanged(SelectedTrexPropertyName);
            }
        }

        public const string SelectedTrexesPropertyName = "SelectedTrexes";
        

        private ObservableCollection<TrexViewModel> _selectedTrexesVMs = new ObservableCollection<TrexViewModel>();

        /// <summary>
        /// Cleared and refilled by HandleTrexSelection on each selection change. The same
        /// collection instance is kept unless this setter replaces it, which raises the
        /// notification.
        /// </summary>
        public ObservableCollection<TrexViewModel> SelectedTrexes
        {
            get
            {
                return _selectedTrexesVMs;
            }

            set
            {
                if (_selectedTrexesVMs == value)
                {
                    return;
                }

                RaisePropertyChanging(SelectedTrexesPropertyName);
                _selectedTrexesVMs = value;
                RaisePropertyChanged(SelectedTrexesPropertyName);
            }
        }


        

        

        public const string IsFilterEnabledName = "IsFilterEnabled";

        private bool _isFilterEnabled = true;

        /// <summary>
        /// Has no equality check, so every set raises both notifications. ShowTrexList and
        /// DisplayViewGeneralError enable the filter, and DisplayViewIsBusyState disables it.
        /// </summary>
        public bool IsFilterEnabled
        {
            get
            {
                return this._isFilterEnabled;
            }

            set
            {
                this.RaisePropertyChanging(IsFilterEnabledName);
                this._isFilterEnabled = value;
                this.RaisePropertyChanged(IsFilterEnabledName);
            }
        }

        public const string SelectedTypePropertyName = "SelectedType";
        

        int _selectedType = -1;

        /// <summary>
        /// Filter index read by SetTrexVisibility: 0 shows all units, 1 only non-activated ones and
        /// 2 only activated ones. The initial -1, like any other value, falls to the default
        /// branch, which shows each unit.
        /// </summary>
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

                RaisePropertyChanging(SelectedTypePropertyName);
                _selectedType = value;
                RaisePropertyChanged(SelectedTypePropertyName);
            }
        }

        public const string TrexSecurityVisibilityPropertyName = "TrexSecurityVisibility";


        /// <summary>
        /// Has no initializer, so it starts as Visibility.Visible.
        /// </summary>
        System.Windows.Visibility _trexSecurityVisibility;

        public System.Windows.Visibility TrexSecurityVisibility
        {
            get
            {
                return _trexSecurityVisibility;
            }

            set
            {
                if (_trexSecurityVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(TrexSecurityVisibilityPropertyName);
                _trexSecurityVisibility = value;
                RaisePropertyChanged(TrexSecurityVisibilityPropertyName);
            }
        }
        
        public const string AvailableUpdatesNotificationVisibilityPropertyName = "AvailableUpdatesNotificationVisibility";
        

        System.Windows.Visibility _availableUpdatesNotificationVisibility
            = System.Windows.Visibility.Collapsed;

        public System.Windows.Visibility AvailableUpdatesNotificationVisibility
        {
            get
            {
                return _availableUpdatesNotificationVisibility;
            }

            set
            {
                if (_availableUpdatesNotificationVisibility == value)
                {
                    return;
                }

                RaisePropertyChanging(AvailableUpdatesNotificationVisibilityPropertyName);
                _availableUpdatesNotificationVisibility = value;
                RaisePropertyChanged(AvailableUpdatesNotificationVisibilityPropertyName);
            }
        }

        public const string AvailableUpdatesTotalCountPropertyName = "AvailableUpdatesTotalCount";
        

        int _availUpdateTotal;

        public int AvailableUpdatesTotalCount
        {
            get
            {
                return _availUpdateTotal;
            }

            set
            {
                if (_availUpdateTotal == value)
                {
                    return;
                }

                RaisePropertyChanging(AvailableUpdatesTotalCountPropertyName);
                _availUpdateTotal = value;
                RaisePropertyChanged(AvailableUpdatesTotalCountPropertyName);
            }
        }

        public const string HasUnactivatedPropertyName = "HasUnactivated";
        

        bool _hasUnactivated = false;

        /// <summary>
        /// SetTrexVisibility sets this to true when it meets a non-activated unit. No shown code
        /// sets it back to false.
        /// </summary>
        public bool HasUnactivated
        {
            get
            {
                return _hasUnactivated;
            }

            set
            {
                if (_hasUnactivated == value)
                {
                    return;
                }

                RaisePropertyChanging(HasUnactivatedPropertyName);
                _hasUnactivated = value;
                RaisePropertyChanged(HasUnactivatedPropertyName);
            }
        }

        public const string FirstTrexIsLoadedPropertyName = "FirstTrexIsLoaded";
        

        bool _firstTrexIsLoaded = false;

        public bool FirstTrexIsLoaded
        {
            get
            {
                return _firstTrexIsLoaded;
            }

            set
            {
                if (_firstTrexIsLoaded == value)
                {
                    return;
                }

                RaisePropertyChanging(FirstTrexIsLoadedPropertyName);
                _firstTrexIsLoaded = value;
                RaisePropertyChanged(FirstTrexIsLoadedPropertyName);
            }
        }

        public const string IsActivateAllEnabledPropertyName = "IsActivateAllEnabled";
        

        bool _isActivateAllEnabled;

        public bool IsActivateAllEnabled
        {
            get
            {
                return _isActivateAllEnabled;
            }

            set
            {
                if (_isActivateAllEnabled == value)
                {
                    return;
                }

                RaisePropertyChanging(IsActivateAllEnabledPropertyName);
                _isActivateAllEnabled = value;
                RaisePropertyChanged(IsActivateAllEnabledPropertyName);
            }
        }

        public const string IsTrexListBusyPropertyName = "IsTrexListBusy";

        bool _isTrexListBusy;

        /// <summary>
        /// Set true by both DisplayViewIsBusyState and DisplayViewGeneralError, and set false only
        /// by ShowTrexList.
        /// </summary>
        public bool IsTrexListBusy
        {
            get
            {
                return _isTrexListBusy;
            }

            set
            {
                if (_isTrexListBusy == value)
                {
                    return;
                }

                RaisePropertyChanging(IsTrexListBusyPropertyName);
                _isTrexListBusy = value;
                RaisePropertyChanged(IsTrexListBusyPropertyName);
            }
        }

        public const string BusyTrexCountPropertyName = "BusyTrexCount";

        int _busyTrexCount = 0;

        public int BusyTrexCount
        {
            get
            {
                return _busyTrexCount;
            }

            set
            {
                if (_busyTrexCount == value)
                {
                    return;
                }

                RaisePropertyChanging(BusyTrexCountPropertyName);
                _busyTrexCount = value;
                RaisePropertyChanged(BusyTrexCountPropertyName);
            }
        }

        public const string ActivationPaneMessagePropertyName = "ActivationPaneMessage";
        

        string _activationPaneMessage = string.Empty;

        public string ActivationPaneMessage
        {
            get
            {
                return _activationPaneMessage;
            }

            set
            {
                if (_activationPaneMessage == value)
                {
                    return;
                }

                RaisePropertyChanging(ActivationPaneMessagePropertyName);
                _activationPaneMessage = value;
                RaisePropertyChanged(ActivationPaneMessagePropertyName);
            }
        }

        public const string IsLoggedPropertyName = "IsLogged";
        
        bool _isLogged = false;

        public bool IsLogged
        {
            get
            {
                return _isLogged;
            }

            set
            {
                if (_isLogged == value)
                {
                    return;
                }

                RaisePropertyChanging(IsLoggedPropertyName);
                _isLogged = value;
                RaisePropertyChanged(IsLoggedPropertyName);
            }
        }

        public const string SerialNumberTextPropertyName = "SerialNumberText";

        string _serialNumberText = string.Empty;

        /// <summary>
        /// This setter and the SelectedTrexList setter raise only PropertyChanged, not
        /// PropertyChanging.
        /// </summary>
        public string SerialNumberText
        {
            get
            {
                return _serialNumberText;
            }

            set
            {
                if (_serialNumberText == value)
                {
                    return;
                }
                _serialNumberText = value;
                this.RaisePropertyChanged(SerialNumberTextPropertyName);
            }
        }

        public const string SelectedTrexListPropertyName = "SelectedTrexList";

        string _selectedTrexList = string.Empty;

        public string SelectedTrexList
        {
            get
            {
                return _selectedTrexList;
            }

            set
            {
                if (_selectedTrexList == value)
                {
                    return;
                }
                _selectedTrexList = value;
                this.RaisePropertyChanged(SelectedTrexListPropertyName);
            }
        }

        public const string TrexSecurityCurrentTypePropertyName = "TrexSecurityCurrentType";

        string _trexSecurityCurrentType = string.Empty;

        /// <summary>
        /// Holds the unit name followed by its current type text. It is cleared on each new
        /// selection and whenever the unit reports a type other than None, Local or Enterprise.
        /// </summary>
        public string TrexSecurityCurrentType
        {
            get
            {
                return _trexSecurityCurrentType;
            }

            set
            {
                if (_trexSecurityCurrentType == value)
                {
                    return;
                }

                RaisePropertyChanging(TrexSecurityCurrentTypePropertyName);
                _trexSecurityCurrentType = value;
                RaisePropertyChanged(TrexSecurityCurrentTypePropertyName);                
            }
        }

        public const string SelectedTrexSecurityTypePropertyName = "SelectedTrexSecurityType";

        TrexSecurityUiOptions _selectedTrexSecurityType = SecurityViewModel.TrexSecurityUiOptions.None;

        public TrexSecurityUiOptions SelectedTrexSecurityType
        {
            get
            {
                return _selectedTrexSecurityType;
            }

            set
            {
                if (_selectedTrexSecurityType == value)
                {
                    return;
                }

                RaisePropertyChanging(SelectedTrexSecurityTypePropertyName);
                _selectedTrexSecurityType = value;
                RaisePropertyChanged(SelectedTrexSecurityTypePropertyName);
            }
        }

        /// <summary>
        /// LaunchProgressDialog sets this each time it has shown the dialog. As an AutoResetEvent,
        /// it releases one waiter and then returns to the non-signalled state.
        /// </summary>
        private AutoResetEvent _launchProgDialogResetEvt = new AutoResetEvent(false);

        private static object _lock = new object();

        public event Action<IPlatform> PlatformSecurityLoaded;

        /// <summary>
        /// Runs ChangeSecuritySingleTrex, which acts on SelectedTrex using the type chosen in
        /// TrexSecurityUiOption.
        /// </summary>
        public RelayCommand ChangeSecurityCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Receives the view's current selection as an IList and passes it to HandleTrexSelection.
        /// </summary>
        public RelayCommand<IList> ChangeTrexSelectionCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Re-applies the SelectedType filter to every unit through
        /// HandleTrexTypeComboBoxSelection.
        /// </summary>
        public RelayCommand ChangeTrexTypeSelectionCommand
        {
            get;
            private set;
        }

        public RelayCommand<object[]> ChangeTextCommand
        {
            get;
            private set;
        }
        


        private UpgradeStudio.Managers.IPlatformManager _platformManager;

        private UpgradeStudio.Managers.ITrexVmListManager _trexVmManager;

        /// <summary>
        /// _progressDialog and _progressDialogVm are created together by LaunchProgressDialog and
        /// set back to null together by CloseDialog.
        /// </summary>
        private CustomUserControls.ProgressReportDialog2 _progressDialog;

        private Velledex.InPlant.Application.Fred.CustomUserControls.ViewModels.ProgressReportDialogViewModel _progressDialogVm;

        private Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces.IPlatformSecurityManager _secService;

        private ILogger _logger;
        private List<IPlatform> _enrolledPlatforms;
        private List<IPlatform> _connectedPlatforms;
        private int _ddTabIndex = 0;
        private int _appTabIndex;
        private int _firmwareTabIndex;
        private int _osTabIndex;
        private int nonUsbConnectionCount = 0;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SecurityViewModel"/> class.
        /// </summary>
        public SecurityViewModel(
            IPlatformManager platformManager,
            IContentManager contentManager,
            IPlatformSupportService scService,
            ITrexVmListManager trexVmListManager,
            IPlatformSecurityManager secService)
        {
            // Only the platform manager, the Trex list manager and the security service are kept.
            // The content manager and support service arguments are not stored.
            _platformManager = platformManager;
            // The logger is named after the declaring type of the current method, which is
            // SecurityViewModel.
            _logger =
                new Velledex.InPlant.Application.Fred.DataAccessServices.FredLog4NetLogger(
                    MethodInfo.GetCurrentMethod().DeclaringType);
                _platformManager = platformManager;

            _trexVmManager = trexVmListManager;

            _secService = secService;
            
            this.ChangeSecurityCommand = new RelayCommand(this.ChangeSecuritySingleTrex);
            this.ChangeTrexSelectionCommand = new RelayCommand<IList>(this.HandleTrexSelection);
            this.ChangeTrexTypeSelectionCommand = new RelayCommand(this.HandleTrexTypeComboBoxSelection);

            // The handler clears a unit's busy state after a change. Through this subscription,
            // the service holds a reference to this view model.
            _secService.PlatformSecurityChanged += this.OnPlatformSecurityChanged;
            
        }

        /// <summary>
        /// Pairs with the DisplayBusyState(true, ...) call made after a successful change. When the
        /// service reports that a platform's security changed, the matching unit leaves its busy
        /// state.
        /// </summary>
        private void OnPlatformSecurityChanged(string platformId)
        {
            TrexViewModel trex = _trexVmManager.GetTrexViewModel(platformId);

            trex.DisplayBusyState(false);
        }
        

        /// <summary>
        /// Walks all units held by the list manager and re-applies the SelectedType filter to each
        /// non-null one. An empty list does nothing.
        /// </summary>
        public void HandleTrexTypeComboBoxSelection()
        {
            int total = this._trexVmManager.TrexViewModels.Count;

            if (_trexVmManager.TrexViewModels.Count > 0)
            {
                foreach (TrexViewModel trex in _trexVmManager.TrexViewModels)
                {
                    if (trex != null)
                    {
                        this.SetTrexVisibility(trex);
                    }
                }
            }
        }

       
        /// <summary>
        /// First resets the security pane, so no text, current type or busy icon from the previous
        /// selection remains. It then adds each non-null item to SelectedTrexes and marks it
        /// selected. foreach casts each item to TrexViewModel, so the list must hold only such
        /// items or nulls. A null or empty list shows the not-activated selection text and
        /// collapses the security pane.
        /// </summary>
        public void HandleTrexSelection(IList trexViewModels)
        {
            SelectedTrexes.Clear();

            this.ChangeTypePaneVisibility = System.Windows.Visibility.Collapsed;
            this.NoOptionTextVisibility = System.Windows.Visibility.Visible;
            this.NoOptionText = string.Empty;
            this.TrexSecurityCurrentType = string.Empty;
            this.GenericMessageIsBusyIconVisibility = System.Windows.Visibility.Collapsed;



            if(trexViewModels != null && trexViewModels.Count > 0)
            {
                TrexViewModel selectedTvm = null;
                foreach (TrexViewModel trex in trexViewModels)
                {
                    if (trex != null)
                    {
                        SelectedTrexes.Add(trex);
                        trex.IsSelected = true;
                        selectedTvm = trex;
                        // A unit that offers no USB connection type, or is not connected now, only
                        // gets the connect-by-USB prompt. Otherwise its current security is read
                        // on a thread-pool thread, so this handler returns at once.
                        if (!trex.Model.AvailableConnectionTypes.Contains(PlatformConnectionType.Usb) || !trex.PlatformIsConnected)
                        {
                            NoOptionText = MainResources.SelectConnectTrexToUSB;
                        }
                        else
                        {
                            Task.Run(
                                () =>
                                    DisplaSecurityChangeTypePane(selectedTvm)).
                                ConfigureAwait(false);
                        }
                    }
                }
            }
            else
            {
                this.ContentMessagePlaceholder = MainResources.TrexListNotActivatedSelection;
                this.TrexSecurityPaneVisibility = System.Windows.Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Posts the busy display to the UI dispatcher without waiting for it. It then starts the
        /// query for SelectedTrex as read when the task runs, not for the tvm argument; tvm only
        /// supplies the unit name for the busy text.
        /// </summary>
        private void DisplaSecurityChangeTypePane(TrexViewModel tvm)
        {
            Application.Current.Dispatcher.BeginInvoke(
                new Action<TrexViewModel, bool>(DisplaytrexBusy), tvm, true);
            
            Task.Run(() => this.GetConnectedTrexSecurity(this.SelectedTrex)).ConfigureAwait(false);
            
        }


        /// <summary>
        /// Runs on the UI thread through the dispatcher. When isBusy is true, it shows the
        /// TrexSecurityGetCurrentSecType text formatted with the unit name, plus the busy icon.
        /// When false, it hides only the icon. Both branches clear the application-wide busy flag.
        /// </summary>
        private void DisplaytrexBusy(TrexViewModel tvm, bool isBusy)
        {
            if (isBusy)
            {                
                this.NoOptionText = string.Format(MainResources.TrexSecurityGetCurrentSecType, tvm.Model.Name);
                this.GenericMessageIsBusyIconVisibility = System.Windows.Visibility.Visible;
            }
            else
            {                
                GenericMessageIsBusyIconVisibility = System.Windows.Visibility.Collapsed;
            }
            ApplicationInfo.Instance.IsBusy = false;
        }



        /// <summary>
        /// Resolves the id the service knows the unit by, awaits the unit's security type and fills
        /// the pane from the result. Because of ConfigureAwait(false), the code after the await may
        /// run on a thread-pool thread. Only the busy-off call is routed through the dispatcher;
        /// the property sets below happen on that thread. Any exception, including one from the
        /// service, lands in the catch, which shows the failure text.
        /// </summary>
        private async Task GetConnectedTrexSecurity(TrexViewModel tvm)
        {
            try
            {
                string platformId = this.SetPlatformId(tvm.Model.Id);

                TrexSecurityType securityType;
                
                securityType = await this._secService.GetPlatformSecurity(platformId).ConfigureAwait(false);

                // Posted before the result is applied, so the busy icon goes away whether or not
                // the result still belongs to the selected unit.
                Application.Current.Dispatcher.BeginInvoke(
                new Action<TrexViewModel, bool>(DisplaytrexBusy), tvm, false);

                // Drops the result if another unit became selected while the query ran. For
                // example, a query for unit A that returns after the user picked unit B changes
                // nothing except the busy icon.
                if(tvm.Model.Id == this.SelectedTrex.Model.Id)
                {
                    // These three types are exactly the TrexSecurityUiOptions values, so only they
                    // open the change pane.
                    if (securityType
                        == TrexSecurityType.None
                        || securityType
                        == TrexSecurityType.Local
                        || securityType
                        == TrexSecurityType.Enterprise)
                    {                      
                        // set the security option
                        this.ChangeTypePaneVisibility = System.Windows.Visibility.Visible;
                        // This explicit notification reaches the view even when the pane was
                        // already visible, because the setter returns early on an equal value.
                        this.RaisePropertyChanged(ChangeTypePaneVisibilityPropertyName);

                        this.TrexSecurityCurrentType = this.SelectedTrex.Model.Name + " "
                            + string.Format(MainResources.TrexSecurityCurrentType, SecurityTypeText(securityType));
                        this.SelectedTrex.CurrentPlatformSecurityType = securityType;
                        // Sets the matching SelectedSecType flag. That also moves
                        // TrexSecurityUiOption to the unit's current type, so a later change
                        // request starts from it.
                        SetCurrentSecType(securityType);
                        this.ChangeTypePaneVisibility = System.Windows.Visibility.Visible;
                        this.NoOptionTextVisibility = System.Windows.Visibility.Hidden;
                        this.NoOptionText = string.Empty;

                        this.RaisePropertyChanged(ChangeTypePaneVisibilityPropertyName);
                    }
                    else
                    {
                        // Any other reported type hides the change pane. The current-type text set
                        // here is cleared again below, so the view ends with it empty.
                        this.TrexSecurityCurrentType = this.SelectedTrex.Model.Name + " " + MainResources.Unit;
                        this.ChangeTypePaneVisibility = System.Windows.Visibility.Collapsed;

                        this.NoOptionTextVisibility = System.Windows.Visibility.Visible;
                        this.TrexSecurityCurrentType = string.Empty;

                        // Only the not-supported, not-authorized, and exception or error results
                        // get a message. Any other value leaves NoOptionText unchanged.
                        if (securityType == TrexSecurityType.UpuRXNotSupported)
                        {
                            this.NoOptionText = MainResources.TrexSecurityNotSupported;
                        }
                        else if (securityType == TrexSecurityType.NotAuthorized)
                        {
                            this.NoOptionText = MainResources.TrexSecurityNotAuthorized;
                        }
                        else if (securityType == TrexSecurityType.Exception || securityType == TrexSecurityType.Error)
                        {
                            this.NoOptionText = MainResources.TrexSecurityFailedGet;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                _logger.Info("Failed to get security type.");
                // Shows the same failure text as an Exception or Error result, and also collapses
                // the security pane.
                this.TrexSecurityPaneVisibility = System.Windows.Visibility.Collapsed;
                this.NoOptionTextVisibility = System.Windows.Visibility.Visible;
                this.NoOptionText = MainResources.TrexSecurityFailedGet;
                this.TrexSecurityCurrentType = this.SelectedTrex.Model.Name + "\t" + MainResources.TrexSecurityFailedGet;
            }
        }

        
        

        /// <summary>
        /// Sets only the flag that matches securityType to true; the other two flags keep their
        /// values. A type other than None, Local or Enterprise changes nothing. Each flag's setter
        /// also updates TrexSecurityUiOption, and the extra RaisePropertyChanged calls repeat the
        /// setter's own notification.
        /// </summary>
        private void SetCurrentSecType(TrexSecurityType securityType)
        {
            if(securityType == TrexSecurityType.None)
            {               
                this.SelectedSecTypeNone = true;
                this.RaisePropertyChanged(SelectedSecTypeNonePropertyName);
            }
            if(securityType == TrexSecurityType.Local)
            {
                this.SelectedSecTypeLocal = true;
                this.RaisePropertyChanged(SelectedSecTypeLocalPropertyName);
            }
            if (securityType == TrexSecurityType.Enterprise)
            {
                this.SelectedSecTypeEnterprise = true;
                this.RaisePropertyChanged(SelectedSecTypeEnterprisePropertyName);
            }
        }



        /// <summary>
        /// Maps a device security type to its localized name. Any other value gives an empty
        /// string, which then shows up as an empty name in the formatted current-type text.
        /// </summary>
        private string SecurityTypeText(TrexSecurityType secType)
        {
            if (secType == TrexSecurityType.None)
            {
                return MainResources.TrexSecurityNone;
            }
            if (secType == TrexSecurityType.Local)
            {
                return MainResources.TrexSecurityLocal;
            }
            if (secType == TrexSecurityType.Enterprise)
            {
                return MainResources.TrexSecurityEnterprise;
            }

            return string.Empty;
        }

        /// <summary>
        /// The same mapping for the UI option. After a change, it names the type the user asked
        /// for.
        /// </summary>
        private string SecurityTypeText(TrexSecurityUiOptions secType)
        {
            if (secType == TrexSecurityUiOptions.None)
            {
                return MainResources.TrexSecurityNone;
            }
            if (secType == TrexSecurityUiOptions.Local)
            {
                return MainResources.TrexSecurityLocal;
            }
            if (secType == TrexSecurityUiOptions.Enterprise)
            {
                return MainResources.TrexSecurityEnterprise;
            }

            return string.Empty;
        }

        /// <summary>
        /// This method is async void, so callers cannot await it, and the try/catch around the body
        /// handles its exceptions. In order, it resolves the platform id, maps TrexSecurityUiOption
        /// to a TrexSecurityType, and stops with a notice if that equals the unit's current type.
        /// Otherwise it asks for confirmation, shows the progress dialog, calls the service, runs
        /// the timed progress sequence and shows the outcome.
        /// </summary>
        private async void ChangeSecuritySingleTrex()
        {
            try
            {
                // Resolved before any dialog appears, from the unit selected at this moment.
                string platformId = this.SetPlatformId(this.SelectedTrex.Model.Id);

                ServiceRequestSpecifier svcRequest = new ServiceRequestSpecifier();

                List<ProgressReportItem> items = new List<ProgressReportItem>();

                ProgressReportItem pri = new ProgressReportItem();
                // The progress item takes its id from the request. Both are set again after
                // confirmation, with a fresh Guid.
                pri.Id = svcRequest.ServiceRequestId.ToString();
                pri.Status = ProgressStatus.Queued;
                pri.TrexId = this.SelectedTrex.Model.Id;
                pri.Name = this.SelectedTrex.Model.Name;

                items.Add(pri);

                // None is the default, and each option maps to the TrexSecurityType of the same
                // name. For example, with SelectedSecTypeLocal set, TrexSecurityUiOption is Local
                // and pst becomes Local.
                TrexSecurityType pst = TrexSecurityType.None;
                if (TrexSecurityUiOption
                    == TrexSecurityUiOptions.None)
                {
                    pst = TrexSecurityType.None;
                }


                if (TrexSecurityUiOption
                    == TrexSecurityUiOptions.Local)
                {
                    pst = TrexSecurityType.Local;
                }


                if (TrexSecurityUiOption
                    == TrexSecurityUiOptions.Enterprise)
                {
                    pst = TrexSecurityType.Enterprise;
                }

                // Choosing the unit's current type only shows a notice. No progress dialog is
                // launched and the service is not called.
                if(SelectedTrex.CurrentPlatformSecurityType == pst)
                {
                    MessageBox.Show(
                        string.Format(MainResources.TrexSecurityChangeSameType, SecurityTypeText(pst)),
                        MainResources.TrexSecurityChangeButtonText,
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);                    
                }
                else
                {
                    MessageBoxResult result =
                     System.Windows.MessageBox.Show(
                         MainResources.TrexSecurityRestartNotice
                         + "\n\n" + MainResources.WouldYouLikeToContinue, MainResources.TrexSecurityChangeButtonText,
                         System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

                    // On No, the flags are set back from the stored current type, which also
                    // resets TrexSecurityUiOption, so the view shows the unit's real type again.
                    if (result == MessageBoxResult.No)
                    {
                        // set the selection back to current security type 
                        this.SetCurrentSecType(this.SelectedTrex.CurrentPlatformSecurityType);
                        return;
                    }
                    else
                    {
                       
                        TrexViewModel tvm = this.SelectedTrex;
                        // A new Guid replaces the request id. pri is refreshed from the unit
                        // captured in tvm, so later changes to SelectedTrex do not affect these
                        // values.
                        svcRequest.ServiceRequestId = Guid.NewGuid();
                        svcRequest.PlatformId = tvm.Model.Id;

                        pri.Id = svcRequest.ServiceRequestId.ToString();
                        pri.Status = ProgressStatus.Queued;
                        pri.TrexId = tvm.Model.Id;
                        pri.Name = tvm.Model.Name;

                        items.Add(pri);

                        // Called before the first await, so the dialog is created on the thread
                        // that ran the command. After the awaits below, which use
                        // ConfigureAwait(false), the view-model updates may run on a thread-pool
                        // thread.
                        this.LaunchProgressDialog();
               

                        this._progressDialogVm.PercentageCompletion = 10;

                        // pst is passed by ref, so the service can write a value back into it, and
                        // that value is what gets stored below on success. The call runs on a
                        // thread-pool thread while this method waits asynchronously.
                        bool succeeded = await Task.Run(() => _secService.SetPlatformSecurityType(platformId, ref pst)).ConfigureAwait(false);

                        this._progressDialogVm.PercentageCompletion = 20;

                        // After the call returns, the bar moves from 50 to 100 in steps of 2, with
                        // a 2-second delay before each step: 26 steps, about 52 seconds, whatever
                        // the outcome. If CloseDialog runs meanwhile, _progressDialogVm becomes
                        // null and the next access here throws a NullReferenceException into the
                        // catch.
                        int i = 50;

                        while (i <= 100)
                        {
                            await Task.Delay(new TimeSpan(0, 0, 2)).ConfigureAwait(false);

                            this._progressDialogVm.PercentageCompletion = i;
                            i += 2;
                        }

                        // Ends the dialog's progress without report items before the result is
                        // shown, for success and failure alike.
                        this._progressDialogVm.EndProcessNoReportItems(string.Empty, string.Empty);

                        // On success, the stored current type is updated, the texts name the
                        // option the user chose, and the unit enters a busy state.
                        // OnPlatformSecurityChanged clears that state when the service reports the
                        // change.
                        if (succeeded)
                        {
                           
                            this.SelectedTrex.CurrentPlatformSecurityType = pst;
                            this.TrexSecurityCurrentType = this.SelectedTrex.Model.Name + " "
                                + string.Format(MainResources.TrexSecurityCurrentType, SecurityTypeText(TrexSecurityUiOption));
                            // The description is formatted with the resolved platform id, which
                            // may be the host name rather than the model id.
                            this._progressDialogVm.ProgressDescription = string.Format(MainResources.TrexSecurityChangeSuccessfulMessage1, platformId, SecurityTypeText(TrexSecurityUiOption));
                            this._progressDialogVm.ProgressStatus = MainResources.TrexSecurityChangeSuccessfulMessage2;

                            // set busy state for trex
                            this.SelectedTrex.DisplayBusyState(true, MainResources.PleaseWait, MainResources.TrexListPopulatingTrexInfo);
                        }
                        else
                        {
                            // set progress report item to indicate failure
                            pri.Status = ProgressStatus.CannotComplete;
                            // On failure, the unit's stored type stays as it was, so a later
                            // attempt compares against the old type.
                            this._progressDialogVm.SetInstallReportToCompleteFailed(MainResources.TrexSecurityChangeFailedMessage);
                            this._progressDialogVm.ProgressStatus = string.Empty;
                        }
                    }
                }            
                
            }
            catch (Exception e)
            {
                // The failure is shown in the progress dialog only when LaunchProgressDialog has
                // made it; an exception before that, e.g. with no unit selected, is only logged.
                _logger.Info("Failed to change Trex Security type!");

                if (this._progressDialogVm != null)
                {
                    this._progressDialogVm.SetInstallReportToCompleteFailed(MainResources.TrexSecurityChangeFailedMessage);
                    this._progressDialogVm.ProgressStatus = string.Empty;
                }
            }
        }

        

        

        /// <summary>
        /// When the list manager holds any units, switches from the loading pane to the list and
        /// prompts for a USB connection. With no units, it shows the same prompt as a warning in
        /// the loading pane. The explicit notifications after the setters make the view refresh
        /// even when a value was already set, since the guarded setters stay silent then.
        /// </summary>
        private void ShowTrexList()
        {
            
            var total = this._trexVmManager.TrexViewModels.Count;

            if (_trexVmManager.TrexViewModels.Count > 0)
            {                
                this.IsFilterEnabled = true;
                this.IsTrexListBusy = false;
                this.TrexListLoadingPaneVisibility = System.Windows.Visibility.Collapsed;
                this.TrexListPaneVisibility = System.Windows.Visibility.Visible;
                this.RaisePropertyChanged(TrexListPaneVisibilityPropertyName);
                this.RaisePropertyChanged(TrexListLoadingPaneVisibilityPropertyName);
                this.NoOptionTextVisibility = System.Windows.Visibility.Visible;
                this.NoOptionText = MainResources.SelectConnectTrexToUSB;
                this.RaisePropertyChanged(NoOptionTextVisibilityPropertyName);
                this.RaisePropertyChanged(NoOptionTextPropertyName);

            }
            else
            {
                DisplayViewGeneralError(MainResources.SelectConnectTrexToUSB);
            }

        }


        /// <summary>
        /// Puts the view into loading mode. It turns the global busy flag on, hides the list, shows
        /// the loading pane with the message and the busy icon, and disables the filter.
        /// </summary>
        private void DisplayViewIsBusyState(string message)
        {
            ApplicationInfo.Instance.IsBusy = true;
            this.IsTrexListBusy = true;
            this.TrexListLoadingPaneVisibility = System.Windows.Visibility.Visible;
            this.TrexListPaneVisibility = System.Windows.Visibility.Collapsed;
            this.GenericMessagePlaceholder = message;
            this.GenericMessageIsBusyIconVisibility = System.Windows.Visibility.Visible;
            this.GenericMessageWarningIconVisibility = System.Windows.Visibility.Collapsed;
            this.RaisePropertyChanged(TrexListPaneVisibilityPropertyName);
            this.RaisePropertyChanged(TrexListLoadingPaneVisibilityPropertyName);
            this.IsFilterEnabled = false;

            
        }

        /// <summary>
        /// Reuses the loading pane to show message with the warning icon instead of the busy icon.
        /// It clears the global busy flag but sets IsTrexListBusy to true, and it re-enables the
        /// filter.
        /// </summary>
        private void DisplayViewGeneralError(string message)
        {
            ApplicationInfo.Instance.IsBusy = false;
            this.IsTrexListBusy = true;            
            this.IsFilterEnabled = true;

            this.TrexListLoadingPaneVisibility = System.Windows.Visibility.Visible;
            this.TrexListPaneVisibility = System.Windows.Visibility.Collapsed;
            this.GenericMessagePlaceholder = message;
            this.GenericMessageIsBusyIconVisibility = System.Windows.Visibility.Collapsed;
            this.GenericMessageWarningIconVisibility = System.Windows.Visibility.Visible;
            this.RaisePropertyChanged(TrexListPaneVisibilityPropertyName);
            this.RaisePropertyChanged(TrexListLoadingPaneVisibilityPropertyName);
        }

        

        /// <summary>
        /// Applies the SelectedType filter to one unit, then records whether the unit is not
        /// activated. In case 0, only Collapsed is turned to Visible, so a unit that is Hidden
        /// stays Hidden.
        /// </summary>
        private void SetTrexVisibility(TrexViewModel trex)
        {
            switch (this.SelectedType)
            {
                case 0:
                    if (trex.IsVisible == System.Windows.Visibility.Collapsed)
                    {
                        trex.IsVisible = System.Windows.Visibility.Visible;
                    }

                    break;
                // Case 1 shows non-activated units only, and case 2 below is its inverse. For
                // example, an Activated unit is collapsed here but shown in case 2.
                case 1:
                    {
                        if (trex.Model.ActivationState
                            == PlatformActivationState.Activated)
                        {
                            trex.IsVisible = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            trex.IsVisible = System.Windows.Visibility.Visible;
                        }

                        break;
                    }

                case 2:
                    {
                        if (trex.Model.ActivationState
                            == PlatformActivationState.Activated)
                        {
                            trex.IsVisible = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            trex.IsVisible = System.Windows.Visibility.Collapsed;
                        }

                        break;
                    }

                // Any other value, including the initial -1, shows the unit.
                default:
                    trex.IsVisible = System.Windows.Visibility.Visible;
                    break;
            }

            // This check runs for every unit whatever the filter, so HasUnactivated becomes true
            // as soon as one non-activated unit passes through, even if that unit is hidden.
            if (trex.Model.ActivationState != PlatformActivationState.Activated)
            {
                this.HasUnactivated = true;
                this.ContentMessagePlaceholder = MainResources.TrexListNotActivatedSelection;
            }
        }

        /// <summary>
        /// Despite its name, this sets nothing and returns an id. It returns the host name that
        /// IpsDataResolver derives from modelId when a connected platform has that id, and
        /// otherwise modelId unchanged. For example, if the resolved name matches a platform in any
        /// state other than Connected, modelId is returned. GetPlatforms is called on each use.
        /// </summary>
        private string SetPlatformId(string modelId)
        {
            string platformHostName = IpsDataResolver.ResolveToPlatformId(modelId);

            var platforms = _platformManager.GetPlatforms();
            if (platforms.Any(
                x =>
                    x.Id == platformHostName
                    && x.ConnectionState
                    == PlatformConnectionState.Connected))
            {
                return platformHostName;
            }

            return modelId;
        }


        /// <summary>
        /// Builds a new dialog and view model for each change, wires OnProgressReportDialogClose as
        /// the close callback, makes the application's parent window the owner and shows the
        /// progress background. Show returns at once, so the caller continues while the dialog is
        /// open. Because it creates a WPF window, it has to run on a UI thread.
        /// </summary>
        private void LaunchProgressDialog()
        {
            this._progressDialog = new CustomUserControls.ProgressReportDialog2();

            this._progressDialogVm =
                new Velledex.InPlant.Application.Fred.CustomUserControls.ViewModels.ProgressReportDialogViewModel(null, this.OnProgressReportDialogClose);

            this._progressDialog.DataContext = this._progressDialogVm;
            this._progressDialog.Owner = ApplicationHandler.ParentWindow;
            _progressDialogVm.Title = MainResources.TrexSecurityChangeButtonText;
            _progressDialogVm.ProgressStatus = MainResources.DoNotUnplugUnit;
            _progressDialogVm.IsDetailsVisible = false;
            // The background turned on here is turned off again in CloseDialog.
            ApplicationHandler.SetProgressBackgroundVisbility(System.Windows.Visibility.Visible);
            this._progressDialog.Show();

            this._launchProgDialogResetEvt.Set();
        }

        private void OnProgressReportDialogClose()
        {
            // Close the progress report dialog
            // This event handler is being called by another thread so we need to use the dispatcher here.
            Application.Current.Dispatcher.BeginInvoke(new Action(this.CloseDialog));
        }

        /// <summary>
        /// Closing the dialog and clearing both references lets the next change build a fresh
        /// dialog. The catch in ChangeSecuritySingleTrex checks _progressDialogVm for null because
        /// of this. When _progressDialog is already null, only the Close call is skipped.
        /// </summary>
        private void CloseDialog()
        {
            if (this._progressDialog != null)
            {
                this._progressDialog.Close();
            }
            ApplicationHandler.SetProgressBackgroundVisbility(Visibility.Collapsed);
            this._progressDialog = null;
            this._progressDialogVm = null;
        }

    }
}
