using System;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of DORDANOR Authentication Credentials.
    /// </summary>
    [Serializable]
    public class DordanorAuthenticationCredentials
    {
        /// <summary>
        /// Gets or sets user name.
        /// </summary>
        public String UserName { get; set; }

        /// <summary>
        /// Gets or sets password.
        /// </summary>
        public String Password { get; set; }
    }
}
