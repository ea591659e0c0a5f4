namespace Velledex.Dragon.Security
{

    /// <summary>
    /// Security common constants.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Current logined user account key.
        /// Must be int-tuned for <see cref="ConstantsPhone"/> 
        /// Common computer implemented by <see cref="SecurityGlobalPc.CurrentUserKey"/>
        /// </summary>
        public const string CurrentUserKeyName = @"HKEY_CURRENT_USER\Comm\Security\CurrentUser\";

        /// <summary>
        /// Local user accounts key.
        /// Must be int-tuned for <see cref="ConstantsPhone"/> 
        /// Common computer implemented by <see cref="SecurityGlobalPc.UserAccountsKey"/>
        /// </summary>
        public const string UserAccountsKeyName = @"HKEY_LOCAL_MACHINE\Comm\Security\UserAccounts\";

        /// <summary>
        /// Local user accounts key.
        /// </summary>
        public const string UserAccountsPcKeyName = @"HKEY_CURRENT_USER\Comm\Security\UserAccounts\";

        /// <summary>
        /// Local groups accounts key.
        /// Must be int-tuned for <see cref="ConstantsPhone"/> 
        /// Common computer implemented by <see cref="SecurityGlobalPc.GroupAccountsKey"/>
        /// </summary>
        public const string GroupAccountsKeyName = @"HKEY_LOCAL_MACHINE\Comm\Security\GroupAccounts\";

        /// <summary>
        /// Local groups accounts key.
        /// </summary>
        public const string GroupAccountsPcKeyName = @"HKEY_CURRENT_USER\Comm\Security\GroupAccounts\";

        /// <summary>
        /// Local resources accounts key.
        /// Must be int-tuned for <see cref="ConstantsPhone"/> 
        /// Common computer implemented by <see cref="SecurityGlobalPc.ResourceAccountsKey"/>
        /// </summary>
        public const string ResourceAccountsKeyName = @"HKEY_LOCAL_MACHINE\Comm\Security\ResourceAccounts\";

        /// <summary>
        /// Local resources accounts key.
        /// </summary>
        public const string ResourceAccountsPcKeyName = @"HKEY_CURRENT_USER\Comm\Security\ResourceAccounts\";

        /// <summary>
        /// Dragon network security tracker.
        /// Must be int-tuned for <see cref="ConstantsPhone"/> 
        /// Common computer implemented by <see cref="SecurityGlobalPc.BrandmauerPoliciesKey"/>
        /// </summary>
        public const string BrandmauerPoliciesKeyName = @"HKEY_CURRENT_USER\Comm\Security\BrandmauerPolicies";

        /// <summary>
        /// Dragon network security tracker.
        /// Must be int-tuned for <see cref="ConstantsPhone"/> 
        /// Common computer implemented by <see cref="SecurityGlobalPc.SecuritySettingsKey"/>
        /// </summary>
        public const string SecuritySettingsKeyName = @"HKEY_CURRENT_USER\Comm\Security\Settings";

        /// <summary>
        /// User id value name.
        /// </summary>
        public const string IdValueName = "Id";

        /// <summary>
        /// User name value name.
        /// </summary>
        public const string NameValueName = "Name";

        /// <summary>
        /// Account access type.
        /// </summary>
        public const string ControlAccesTypeValueName = "AccessType";

        /// <summary>
        /// Login failures count value name.
        /// </summary>
        public const string LoginFailuresCountValueName = "LoginFailuresCount";

        /// <summary>
        /// Login failures max time value name.
        /// </summary>
        public const string LoginFailuresMaxValueName = "LoginFailuresMax";

        /// <summary>
        /// Login inactivity start time value name.
        /// </summary>
        public const string LoginInactivityStartTimeValueName = "LoginInactivityStartTime";

        /// <summary>
        /// Login inactivity period value name.
        /// </summary>
        public const string LoginInactivityPeriodValueName = "LoginInactivityPeriod";

        /// <summary>
        /// Login time value name.
        /// </summary>
        public const string LoginTimeValueName = "LoginTime";

        /// <summary>
        /// Login state value name.
        /// </summary>
        public const string LoginStateValueName = "LoginState";

        /// <summary>
        /// Value name under the security settings key that holds the current SecurityType.
        /// </summary>
        public const string SecurityTypeParameterName = "SecurityType";

        /// <summary>
        /// Value name for the security type used at the latest login, kept apart from the current
        /// SecurityType.
        /// </summary>
        public const string LatestSecurityTypeParameterName = "LatestSecurityType";

        /// <summary>
        /// Lock unlocked mode parameter name for Set security type.
        /// When lock, user can't change security type to <see cref="SecurityType.None"/> .
        /// </summary>
        public const string LockModeParameterName = "LockMode";

        /// <summary>
        /// Value name for the flag read by ISecurityOptionsManager.IsInitialized.
        /// </summary>
        public const string InitializedParameterName = "Initialized";

        /// <summary>
        /// Certificates installed property name.
        /// </summary>
        public const string CertificatesInstalledPropertyName = "CertificatesInstalled";

        /// <summary>
        /// Enterprise domain name property name.
        /// </summary>
        public const string EnterpriseDomainNamePropertyName = "EnterpriseDomainName";

        /// <summary>
        /// Enterprise domain controller name property name.
        /// </summary>
        public const string EnterpriseDomainControllerNamePropertyName = "EnterpriseDomainControllerName";

        /// <summary>
        /// Enterprise domain area property name.
        /// </summary>
        public const string EnterpriseDomainAreaPropertyName = "EnterpriseDomainArea";

        /// <summary>
        /// Enterprise domain error message property name.
        /// </summary>
        public const string ErrorMessagePropertyName = "ErrorMessage";

        /// <summary>
        /// Enterprise domain SSID property name.
        /// </summary>
        public const string EnterpriseSsidPropertyName = "EnterpriseSsid";

        /// <summary>
        /// Enterprise domain SSID security property name.
        /// </summary>
        public const string EnterpriseSsidSecurityPropertyName = "EnterpriseSsidSecurity";

        /// <summary>
        /// Enterprise domain certificate path security property name.
        /// </summary>
        public const string EnterpriseCertificatePathPropertyName = "EnterpriseCertificatePath";

        /// <summary>
        /// Use notification message property name.
        /// </summary>
        public const string EnterpriseUseNotificationMessagePropertyName = "EnterpriseUseNotificationMessage";

        /// <summary>
        /// Initial windows user property name.
        /// </summary>
        public const string InitialWindowsUserPropertyName = "InitialWindowsUser";



        /// <summary>
        /// Brandmauer policies flags name.
        /// </summary>
        public const string BrandmauerEnabledValueName = "BrandmauerEnabled";

        /// <summary>
        /// Brandmauer policies flags name.
        /// </summary>
        public const string LoopbackEnabledValueName = "LoopbackEnabled";

        /// <summary>
        /// Brandmauer policies flags name.
        /// </summary>
        public const string EthernetEnabledValueName = "EthernetEnabled";

        /// <summary>
        /// Brandmauer policies flags name.
        /// </summary>
        public const string WiFiEnabledValueName = "WiFiEnabled";

        /// <summary>
        /// Brandmauer policies flags name.
        /// </summary>
        public const string BluetoothEnabledValueName = "BluetoothEnabled";

        /// <summary>
        /// Brandmauer policies flags name.
        /// </summary>
        public const string UsbEnabledValueName = "UsbEnabled";


        /// <summary>
        /// Welcome message for enterprise domain user.
        /// </summary>
        public const string EnterpriseWellcomeValueName = "EnterpriseWellcome";

        /// <summary>
        /// Dragon local security uses this name for user password salt.
        /// </summary>
        public const string PasswordSaltValueName = "PasswordSalt";

        /// <summary>
        /// Dragon local security uses this name for user password hash.
        /// </summary>
        public const string PasswordHashValueName = "PasswordHash";
        
        /// <summary>
        /// Value name that holds user ids, distinct from the single user Id value name.
        /// </summary>
        public const string UserIdsValueName = "UserIds";


        #region Topic/Queue string constants

        /// <summary>
        /// Queue or topic name; publishers and subscribers must use this exact string or messages
        /// will not meet.
        /// </summary>
        public const string SecurityAccountDataTopicName = "SECURITY_ACCOUNT_DATA";

        /// <summary>
        /// Queue or topic name for security type requests; renaming it on one side only breaks the
        /// exchange.
        /// </summary>
        public const string SecurityGetSecurityTypeTopicName = "SECURITY_GET_TYPE";

        /// <summary>
        /// Phr server paranoid security parameter.
        /// </summary>
        public const string SecurityManagerRequestReceiverName = "SECURITY_MANAGER_REQUEST_RECEIVER";

        #endregion
    }
}
