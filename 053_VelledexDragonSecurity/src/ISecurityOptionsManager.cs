using System;

namespace Velledex.Dragon.Security
{
    /// <summary>
    /// Persisted security settings, covering the login mode, lockout limits and enterprise domain
    /// and Wi-Fi options.
    /// </summary>
    public interface ISecurityOptionsManager
    {
        /// <summary>
        /// Current login mode; while LockMode is set it cannot be changed to SecurityType.None.
        /// </summary>
        SecurityType SecurityType { get; set; }

        /// <summary>
        /// When true, the security type cannot be switched back to SecurityType.None.
        /// </summary>
        bool LockMode { get; set; }

        /// <summary>
        /// Read only; reports whether the Initialized value is set.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Gets or sets a flag which showes if key certificates has been installed in the system.
        /// </summary>
        bool CertificatesInstalled { get; set; }
        
        /// <summary>
        /// Gets or sets enterprise error message.
        /// If it has any error during enterprise login process, 
        /// than error message should be set this property.
        /// </summary>
        string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets enterprise security domain name.
        /// </summary>
        string EnterpriseDomainName { get; set; }

        /// <summary>
        /// Gets or sets enterprise security domain server name.
        /// </summary>
        string EnterpriseDomainControllerName { get; set; }
        
        /// <summary>
        /// Gets or sets enterprise domain area.
        /// </summary>
        string EnterpriseDomainArea { get; set; }

        /// <summary>
        /// Gets or sets WIFI SSID.
        /// </summary>
        string EnterpriseSsid { get; set; }

        /// <summary>
        /// Gets or sets SSID security type.
        /// </summary>
        WiFiSecurityAccessType EnterpriseSsidSecurity { get; set; }

        /// <summary>
        /// Gets or sets certifcate path in operate system.
        /// </summary>
        string EnterpriseCertificatePath { get; set; }

        /// <summary>
        /// Gets or sets notification message when logging in.
        /// </summary>
        string EnterpriseUseNotificationMessage { get; set; }
        
        /// <summary>
        /// Name of the user from the latest login; read only here, since it is set through
        /// ILoginTracker.
        /// </summary>
        string LatestLogginedUserName { get; }

        /// <summary>
        /// Security type used at the latest login; read only here, since it is set through
        /// ILoginTracker.
        /// </summary>
        SecurityType LatestSecurityType { get; }

        /// <summary>
        /// Number of failed logins allowed before the inactivity period starts.
        /// </summary>
        int LoginFailuresMax { get; set; }

        /// <summary>
        /// How long login stays blocked, measured from the inactivity start time.
        /// </summary>
        TimeSpan LoginInactivityPeriod { get; set; }

        /// <summary>
        /// Windows user name which will be logined after loading dragon security.
        /// </summary>
        string InitialWindowsUser { get; set; }


    }
}
