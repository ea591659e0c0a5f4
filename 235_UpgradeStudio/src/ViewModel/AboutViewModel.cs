using System;
using GalaSoft.MvvmLight;

using Velledex.InPlant.Application.Fred.LanguageResources;
using UpgradeStudio.Model;
using System.Reflection;
using UpgradeStudio.Properties;

namespace UpgradeStudio.ViewModel
{
    public class AboutViewModel : ViewModelBase
    {
        #region Constructor

        public AboutViewModel()
        {
            try
            {
                AssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                CopyrightText = String.Format(MainResources.VelledexCopyright, Settings.Default.CopyrightYear);
            }
            catch 
            {
                AssemblyVersion = "NA";
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Plain auto-properties raise no change notification.
        /// </summary>
        public string AssemblyVersion { get; set; }
        public string CopyrightText { get; set; }
        #endregion

    }
}
