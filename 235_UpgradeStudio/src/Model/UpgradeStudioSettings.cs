using System;
using System.Collections.Generic;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;

namespace UpgradeStudio.Model
{
    /// <summary>
    /// The application settings file (UpgradeStudio.xml): a list of key and value settings.
    /// </summary>
    [Serializable]
    public class UpgradeStudioSettings : ISettings
    {
        public UpgradeStudioSettings()
        {
            SettingsList = new List<Setting>();
        }

        public List<Setting> SettingsList { get; set; }
    }
}
