using System;

namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models
{
    /// <summary>
    /// One application setting (key and value) of the settings file.
    /// </summary>
    [Serializable]
    public class Setting
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
