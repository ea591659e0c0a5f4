using System.Collections.ObjectModel;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using GalaSoft.MvvmLight;

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// Exposes the settings list to the view for display.
    /// </summary>
    public class AppSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Shows the settings the settings manager holds (those of the settings file).
        /// </summary>
        public AppSettingsViewModel(ISettingsManager settingsManager)
        {
            _settingsMgr = settingsManager;
            AppSettingList = new ObservableCollection<Setting>(_settingsMgr.RetreiveSettings().SettingsList);
        }

        #region _appSettings

        /// <summary>
        /// The <see cref="AppSettingList" /> property's name.
        /// </summary>
        public const string AppSettingListPropertyName = "AppSettingList";

        /// <summary>
        /// Starts as an empty collection, so bindings never see null until another value is set.
        /// </summary>
        private ObservableCollection<Setting> _appSettings = new ObservableCollection<Setting>();


        /// <summary>
        /// Sets and gets the AppSettingList property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ObservableCollection<Setting> AppSettingList
        {
            get
            {
                return _appSettings;
            }
            set
            {
                // Assigning the same collection instance raises no change events.
                if (_appSettings == value)
                {
                    return;
                }
                // Changing is raised before the field changes and Changed after, so listeners see
                // the old value and then the new one.
                RaisePropertyChanging(AppSettingListPropertyName);
                _appSettings = value;
                RaisePropertyChanged(AppSettingListPropertyName);
            }
        }

        #endregion

        #region Services

        /// <summary>
        /// Settings manager.
        /// </summary>
        private ISettingsManager _settingsMgr;
        #endregion
    }
}
