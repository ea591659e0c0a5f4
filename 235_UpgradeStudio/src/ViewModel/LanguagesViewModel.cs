using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using UpgradeStudio.Properties;

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// The language choice: the culture is saved in the user settings (SavedCulture) and taken at
    /// the next start.
    /// </summary>
    public class LanguagesViewModel : ViewModelBase
    {
        private CultureInfo _selectedLanguage;

        public LanguagesViewModel()
        {
            Languages = new[] { "en-US", "de-DE", "fr-FR", "es-ES", "it-IT", "pt-BR", "ru-RU", "zh-CN", "ja-JP" }
                .Select(CultureInfo.GetCultureInfo).ToList();
            var saved = Settings.Default.SavedCulture;
            _selectedLanguage = Languages.FirstOrDefault(c => c.Name == saved) ?? Languages[0];
            SaveCommand = new RelayCommand(Save);
        }

        public List<CultureInfo> Languages { get; private set; }

        public CultureInfo SelectedLanguage
        {
            get { return _selectedLanguage; }
            set { _selectedLanguage = value; RaisePropertyChanged("SelectedLanguage"); }
        }

        public RelayCommand SaveCommand { get; private set; }

        public void Save()
        {
            Settings.Default.SavedCulture = SelectedLanguage.Name;
            Settings.Default.Save();
        }
    }
}
