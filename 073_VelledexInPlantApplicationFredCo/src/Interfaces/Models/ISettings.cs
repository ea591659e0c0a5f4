using System.Collections.Generic;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models
{
    /// <summary>
    /// The application settings list the settings manager loads and saves.
    /// </summary>
    public interface ISettings
    {
        List<Setting> SettingsList { get; set; }
    }
}
