namespace Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces
{
    /// <summary>
    /// A TREX's security type as the security screen shows it: None, Ssl or All can be set; the
    /// others are states the platform or the request reports.
    /// </summary>
    public enum TrexSecurityType
    {
        Unknown,
        None,
        Ssl,
        All,
        Local,
        Enterprise,
        NoTrexCertificate,
        NoSecurityEnforced,
        NotAuthorized,
        UpuRXNotSupported,
        Exception,
        Error
    }
}
