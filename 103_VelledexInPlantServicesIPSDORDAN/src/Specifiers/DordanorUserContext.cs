using System;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of DORDANOR User Context.
    /// </summary>
    [Serializable]
    public class DordanorUserContext
    {
        /// <summary>
        /// Gets or sets Client IP Address
        /// </summary>
        public String ClientIPAddress { get; set; }

        /// <summary>
        /// Gets or sets Client Machine Mac Address
        /// </summary>
        public String ClientMachineMacAddress { get; set; }

        /// <summary>
        /// Gets or sets clinet Machine Time Zone
        /// </summary>
        public String ClientMachineTimeZone { get; set; }

        /// <summary>
        /// Gets or sets Client Machine Operating System
        /// </summary>
        public String ClientMachineOperatingSystem { get; set; }

        /// <summary>
        /// Gets or sets User Name
        /// </summary>
        public String UserName { get; set; }

        /// <summary>
        /// Gets or sets Password
        /// </summary>
        public String Password { get; set; }

        /// <summary>
        /// Gets or sets Client Machine Language
        /// </summary>
        public String ClientMachineLanguage { get; set; }
    }
}
