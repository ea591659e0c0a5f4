using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces
{
    /// <summary>
    /// Loads, reads, writes and saves the application settings file.
    /// </summary>
    public interface ISettingsManager
    {
        ISettings LoadSettings(string xmlSettingsRootPath);
        void WriteSetting(Setting setting);
        void UpdateSettingsFile();
        void ClearSettings();
        Setting ReadSettingByKey(string key);
        ISettings RetreiveSettings();
    }
}
