/*
 * Translates security types in both directions between the platform security service and the
 * application's TrexSecurityType, so callers never see service enums or exceptions. Reads map each
 * known service value to its counterpart. Writes accept only None, Ssl or All, call the service,
 * and report a rejection as a false return plus a revised value in the ref parameter. A successful
 * write raises PlatformSecurityChanged with the platform id. Failures are logged through a
 * per-class Log4Net logger and come back as TrexSecurityType.Error.
 */
using System;
using System.Threading.Tasks;

using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Services.Platform.PlatformSecurityService.Interface;

namespace Velledex.InPlant.Application.Fred.DataAccessServices
{    
    /// <summary>
    /// This class ensures a clear boundary between the interfaces of third party services and the Fred application.
    /// This class wraps the calls to the security service and handles any external types.
    /// </summary>
    public class IpsPlatformSecurityManager : IPlatformSecurityManager
    {
        /// <summary>
        /// Raised synchronously after a successful SetPlatformSecurityType, with the platform id. A
        /// handler that throws is caught there, and the call then returns false with Error.
        /// </summary>
        public event Action<string> PlatformSecurityChanged;

        private Velledex.InPlant.Common.Logging.Interfaces.ILogger _logger;
        private IPlatformSecurityService _security;

        public IpsPlatformSecurityManager(IPlatformSecurityService security)
        {
            _logger = new Velledex.InPlant.Common.Logging.Log4Net.Log4NetLogger(typeof(IpsPlatformSecurityManager));

            _security = security;
        }

        /// <summary>
        /// The method contains no await, so the service call runs on the caller's thread and the
        /// returned task is already complete.
        /// </summary>
        public async Task<TrexSecurityType> GetPlatformSecurity(string platformId)
        {
            Log("Getting " + platformId + " current security type...");

            TrexSecurityType securityType = TrexSecurityType.Unknown;            
            try
            {
                GetPlatformSecurityResult result = _security.GetPlatformSecurity(platformId);                

                switch (result.CurrentSecurityType)
                {
                    case PlatformSecurityType.None:
                        securityType = TrexSecurityType.None;
                        break;
                    case PlatformSecurityType.Ssl:
                        securityType = TrexSecurityType.Ssl;
                        break;
                    case PlatformSecurityType.All:
                        securityType = TrexSecurityType.All;
                        break;
                    case PlatformSecurityType.NoPlatformCertificate:
                        securityType = TrexSecurityType.NoTrexCertificate;
                        break;
                    case PlatformSecurityType.NoSecurityEnforced:
                        securityType = TrexSecurityType.NoSecurityEnforced;
                        break;
                    // Values without a counterpart, including the service's Error value, come back
                    // as Unknown. This differs from the Error returned when the call throws.
                    default:
                        securityType = TrexSecurityType.Unknown;
                        break;
                }
            }
            catch (Exception e)
            {
                Log(e.Message + e.StackTrace);
                securityType = TrexSecurityType.Error;
            }
            return securityType;
        }

        /// <summary>
        /// Sets the platform security.
        /// </summary>
        /// <param name="platformId">The platform identifier.</param>
        /// <param name="securityType">Type of the security as now (new value) set.</param>
        public bool SetPlatformSecurityType(string platformId, ref TrexSecurityType securityType)
        {
            Log("Setting " + platformId + " security type to " + securityType.ToString());

            try
            {
                PlatformSecurityType requestedSecurityType;
                // Only None, Ssl and All can be requested. For anything else the service is not
                // called, the ref value becomes Unknown and false is returned.
                switch (securityType)
                {
                    case TrexSecurityType.None:
                        requestedSecurityType = PlatformSecurityType.None;
                        break;
                    case TrexSecurityType.Ssl:
                        requestedSecurityType = PlatformSecurityType.Ssl;
                        break;
                    case TrexSecurityType.All:
                        requestedSecurityType = PlatformSecurityType.All;
                        break;
                    case TrexSecurityType.NoTrexCertificate:
                    case TrexSecurityType.NoSecurityEnforced:
                    default:
                        securityType = TrexSecurityType.Unknown;
                        return false;
                }

                SetPlatformSecurityResult result = _security.SetPlatformSecurity(platformId, requestedSecurityType);
                // Only rejection states are handled here. For any other returned value the ref
                // parameter keeps the requested type, so a request for Ssl answered with Ssl
                // leaves Ssl and returns true.
                switch (result.NewSecurityType)
                {
                    case PlatformSecurityType.NoPlatformCertificate:
                        securityType = TrexSecurityType.NoTrexCertificate;
                        return false;

                    case PlatformSecurityType.NoSecurityEnforced:
                        securityType = TrexSecurityType.NoSecurityEnforced;
                        return false;

                    case PlatformSecurityType.Error:
                        securityType = TrexSecurityType.Unknown;
                        return false;
                }

                if (PlatformSecurityChanged != null)
                {
                    PlatformSecurityChanged(platformId);
                }

                return true;
            }
            catch (Exception e)
            {
                // Exceptions from the service or from event handlers end here, setting the ref
                // value to Error and returning false.
                Log(e.Message + e.StackTrace);
                securityType = TrexSecurityType.Error;
                return false;
            }
        }

        void Log(string logMessage)
        {
            // No severity is passed, so each entry is built from the message alone.
            _logger.Log(new Velledex.InPlant.Common.Logging.Interfaces.LogEntry(logMessage));
        }
    }
}
