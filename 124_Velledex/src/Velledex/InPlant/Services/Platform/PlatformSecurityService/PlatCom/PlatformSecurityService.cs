/*
 * Reads and changes the security type that a platform's security manager holds for the Windows
 * account running this process. Each public call takes the current user's SID and builds a request
 * on one of two topics, addressed to the security manager receiver on the named platform. It sends
 * the request through a sender created and started with each service instance. The reply is mapped
 * into a result whose PlatformSecurityType reports the outcome. The private helpers rethrow errors
 * and the public methods turn any exception into Invalid, so lookup or request errors reach
 * callers as a value, not a throw.
 */
using System;
using System.Security.Principal;
using Velledex.InPlant.Services.Platform.PlatformSecurityService.Interface;
using Velledex.PlatformComm.Interfaces.Requests;
using Velledex.PlatformComm.Requests;
using Velledex.Dragon.Security;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using System.Collections.Generic;
using ApplicationId = Velledex.PlatformComm.Interfaces.Requests.ApplicationId;

namespace Velledex.InPlant.Services.Platform.PlatformSecurityService.PlatCom
{
    public class PlatformSecurityService : IPlatformSecurityService
    {
        /// <summary>
        /// The field initializer builds this, so each service instance gets its own sender, which
        /// starts in its constructor; Dispose releases it.
        /// </summary>
        IRequestSender<SecurityData, SecurityResult> _requestSender = new SecurityManagerRequestSender("SECURITY_MANAGER_REQUEST_RECEIVER");
        /// <summary>
        /// The result always carries the requested platform id; CurrentSecurityType comes from the
        /// helper, or is Invalid when the helper throws.
        /// </summary>
        public GetPlatformSecurityResult GetPlatformSecurity(string platformId)
        {
			GetPlatformSecurityResult getPlatformSecurityResult = new GetPlatformSecurityResult();
			getPlatformSecurityResult.PlatformId = platformId;
            try
            {
                getPlatformSecurityResult.CurrentSecurityType = GetCurrentPlatformSecurity(platformId);
            }
            catch (Exception)
            {
                getPlatformSecurityResult.CurrentSecurityType = PlatformSecurityType.Invalid;
            }
            return getPlatformSecurityResult;
        }
        /// <summary>
        /// Same shape as GetPlatformSecurity: NewSecurityType echoes the requested type on success,
        /// or holds UndefinedOrBuiltInSid, FailedSet or Invalid.
        /// </summary>
        public SetPlatformSecurityResult SetPlatformSecurity(string platformId, PlatformSecurityType newPlatformSecurityType)
        {
			SetPlatformSecurityResult setPlatformSecurityResult = new SetPlatformSecurityResult();
			setPlatformSecurityResult.PlatformId = platformId;
            try
            {
                setPlatformSecurityResult.NewSecurityType = SetCurrentPlatformSecurity(platformId, newPlatformSecurityType);
            }
            catch (Exception)
            {
                setPlatformSecurityResult.NewSecurityType = PlatformSecurityType.Invalid;
            }
            return setPlatformSecurityResult;
        }
        PlatformSecurityType GetCurrentPlatformSecurity(string platformId)
        {
            try
            {
                // The SID of the account running this process decides whose security type is read.
                // When User is null the SID stays null, and the method returns
                // UndefinedOrBuiltInSid without sending a request.
                var currentIdentity = WindowsIdentity.GetCurrent();
                SecurityIdentifier securityIdentifier = currentIdentity.User;
                string sid = null;
                if (securityIdentifier != null)
                {
                    sid = securityIdentifier.ToString();
                }

                if (string.IsNullOrEmpty(sid))
                {
                    return PlatformSecurityType.UndefinedOrBuiltInSid;
                }

                Console.WriteLine("Querying for current security type...");
                // BeginRequest and EndRequest are called back to back, with null for the last two
                // arguments, so the reply is taken straight from the returned handle; 20000 is
                // passed as the request timeout.
                RequestResult<SecurityResult> reply = _requestSender.EndRequest(_requestSender.BeginRequest(BuildGetSecurityDataRequest(sid, new PlatformId(platformId), 20000), null, null));


                // An unsuccessful reply maps to FailedSet even on this read, so callers should
                // test for FailedSet after both operations.
                if (!reply.TopicResultData.Data.Success)
                {
                    return PlatformSecurityType.FailedSet;
                }

                switch (reply.TopicResultData.Data.CurrentSecurityType)
                {
                    case SecurityType.None:
                        return PlatformSecurityType.None;
                    case SecurityType.Administrator:
                        return PlatformSecurityType.Administrator;
                    case SecurityType.Supervisor:
                        return PlatformSecurityType.Supervisor;
                    // Only the three known SecurityType values map across; any other reply value
                    // becomes Invalid.
                    default:
                        {
                            return PlatformSecurityType.Invalid;
                        }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

		PlatformSecurityType SetCurrentPlatformSecurity(string platformId, PlatformSecurityType newPlatformSecurityType)
		{
			try
			{
                var currentIdentity = WindowsIdentity.GetCurrent();
                SecurityIdentifier securityIdentifier = currentIdentity.User;
                string sid = null;
                if (securityIdentifier != null)
                {
                    sid = securityIdentifier.ToString();
                }

                if (string.IsNullOrEmpty(sid))
                {
                    return PlatformSecurityType.UndefinedOrBuiltInSid;
                }

                // Starts at None, so a requested type outside the three handled cases, such as
                // Invalid or FailedSet, is sent as None. The method still returns that requested
                // type if the reply succeeds.
                SecurityType securityType = SecurityType.None;
                switch (newPlatformSecurityType)
                {
                    case PlatformSecurityType.None:
                        securityType = SecurityType.None;
                        break;
                    case PlatformSecurityType.Administrator:
                        securityType = SecurityType.Administrator;
                        break;
                    case PlatformSecurityType.Supervisor:
                        securityType = SecurityType.Supervisor;
                        break;
                }
                // Relies on the builder's default timeout of 20000.
                RequestResult<SecurityResult> reply = _requestSender.EndRequest(_requestSender.BeginRequest(BuildSetAccountDataRequest(securityType, sid, new PlatformId(platformId)), null, null));

				if (!reply.TopicResultData.Data.Success)
				{
					return PlatformSecurityType.FailedSet;
				}

                // On success this echoes the requested type rather than reading it back from the
                // platform.
                return newPlatformSecurityType;
			}
			catch (Exception exp)
			{
				throw exp;
			}
		}
        /// <summary>
        /// The payload holds only the SID, on the SECURITY_GET_TYPE topic, addressed to the
        /// SECURITY_MANAGER_REQUEST_RECEIVER application on the requested platform with a new
        /// UserContext.
        /// </summary>
        RequestSpecifier<SecurityData> BuildGetSecurityDataRequest(string sid,  PlatformId requestPlatformId, int timeout = 20000)
        {
            var topic = new Topic<string>("SECURITY_GET_TYPE");
            var securityData = new SecurityData { Sid = sid };
            var requestSpecifier = new RequestSpecifier<SecurityData>(topic,
                new TopicData<SecurityData>(securityData),
                new EndPoint(requestPlatformId, new ApplicationId("SECURITY_MANAGER_REQUEST_RECEIVER")), new Velledex.PlatformComm.Interfaces.UserContext());

            requestSpecifier.DeliveryType = RequestDeliveryType.GuaranteedP2;
            requestSpecifier.DeliveryTimeout = timeout;
            requestSpecifier.VerificationType = RequestDeliveryVerificationType.Immediate;
            return requestSpecifier;
        }

		/// <summary>
		/// Matches the get builder's delivery type, timeout and immediate verification. It uses the
		/// SECURITY_ACCOUNT_DATA topic and carries both the SID and the mapped SecurityType.
		/// </summary>
		RequestSpecifier<SecurityData> BuildSetAccountDataRequest(SecurityType securityType, string sid, PlatformId requestPlatformId, int timeout = 20000)
		{
			var topic = new Topic<string>("SECURITY_ACCOUNT_DATA");
            var securityData = new SecurityData { Sid = sid, SecurityType = securityType };
			var requestSpecifier = new RequestSpecifier<SecurityData>(topic,
				new TopicData<SecurityData>(securityData),
				new EndPoint(requestPlatformId, new ApplicationId("SECURITY_MANAGER_REQUEST_RECEIVER")), new Velledex.PlatformComm.Interfaces.UserContext());

			requestSpecifier.DeliveryType = RequestDeliveryType.GuaranteedP2;
			requestSpecifier.DeliveryTimeout = timeout;
			requestSpecifier.VerificationType = RequestDeliveryVerificationType.Immediate;
			return requestSpecifier;
		}
        
		/// <summary>
		/// The sender is disposed only if it implements IDisposable; otherwise nothing is released.
		/// </summary>
		public void Dispose()
		{
			var disposableSender = _requestSender as IDisposable;
			if (disposableSender != null)
			{
				disposableSender.Dispose();
			}
		}
	}
    class SecurityManagerRequestSender : RequestSenderBase<SecurityData, SecurityResult>
    {
        /// <summary>
        /// PlatformSecurityService passes SECURITY_MANAGER_REQUEST_RECEIVER, the same application
        /// id its requests target on the remote platform. The endpoint uses the local platform name
        /// and registers both topics the builders send. launchPlatComm defaults to true.
        /// </summary>
        public SecurityManagerRequestSender(string appId, bool launchPlatComm = true)
            : base(new EndPoint(new PlatformId(PlatformManager.LocalPlatformName),
                new ApplicationId(appId)),
                new List<Topic<string>>
                {
                    new Topic<string>("SECURITY_ACCOUNT_DATA"),
                    new Topic<string>("SECURITY_GET_TYPE")    
                },
                launchPlatComm, false)
        {
            // Start runs in the constructor, so merely creating a PlatformSecurityService starts
            // its sender before any request is made.
            Start();
        }
    }
}
