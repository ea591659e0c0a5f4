/*
 * Authorizes operations on platform targets by combining several independent checks: user
 * authorization, device activation, licensing, content dependencies and whether the target is
 * core. The special target id ACTIVATION only reports activation state. For every other target all
 * checks run first, and the response is then chosen by precedence, with the first failure in a
 * fixed order winning. Activation and license failures, including thrown exceptions, become false
 * flags, while any other exception in the checks turns the response into Failed instead of
 * propagating.
 */
namespace Velledex.Dragon.TOA.Implementation
{
    using System;
    using Velledex.Dragon.Licensing;
    using Velledex.Dragon.Licensing.Interface;
    using Velledex.Dragon.Security;
    using Velledex.Dragon.TOA.Interface;
    using Velledex.Dragon.Utility.Log;

    public class PlatformRuntimeAuthority : ITargetOperationAuthority
    {
        /// <summary>
        /// Gate for all checks; when false, every operation is answered with Success without
        /// running any check.
        /// </summary>
        private readonly bool _toaIsEnabled = true;
        /// <summary>
        /// Passed unchanged into the activation and license check requests; it is not validated, so
        /// null reaches those checks.
        /// </summary>
        private readonly string _platformId;                           // platform id
        private readonly IAuthorization _authorization;
        private readonly IDeviceActivationChecking _deviceActivationChecking;
        private readonly IDependencyChecking _dependencyChecking;
        private readonly ILicenseChecking2 _licenseChecking;
        private readonly IContentMetadataAccessor _contentMetadataAccessor;
        private readonly ILog _log;

        /// <summary>
        /// Every collaborator must be non-null; they are checked in parameter order, so the first
        /// null one is logged and named in the exception.
        /// </summary>
        public PlatformRuntimeAuthority(string platformId, IAuthorization authorization, IDeviceActivationChecking deviceActivationChecking, 
                                       IDependencyChecking dependencyChecking, ILicenseChecking2 licenseChecking, 
                                       IContentMetadataAccessor contentMetadataAccessor)
        {
            _log = LogManager.Logger;

            if(authorization == null)
            {
                _log.Error("The authorization is null");
                throw new ArgumentNullException("authorization");
            }

            if(deviceActivationChecking == null)
            {
                _log.Error("The device activation checker is null");
                throw new ArgumentNullException("deviceActivationChecking");
            }

            if(dependencyChecking == null)
            {
                _log.Error("The dependency checking is null");
                throw new ArgumentNullException("dependencyChecking");
            }

            if(licenseChecking == null)
            {
                _log.Error("The license checking is null");
                throw new ArgumentNullException("licenseChecking");
            }

            if (contentMetadataAccessor == null)
            {
                _log.Error("The content metadata accessor is null");
                throw new ArgumentNullException("contentMetadataAccessor");
            }

            _platformId = platformId;
            _authorization = authorization;
            _deviceActivationChecking = deviceActivationChecking;
            _dependencyChecking = dependencyChecking;
            _licenseChecking = licenseChecking;
            _contentMetadataAccessor = contentMetadataAccessor;
        }

        public AuthorizeTargetOperationResponse AuthorizeTargetOperation(TargetOperation targetOperation, object userContext)
        {
            // validate arguments
            if (targetOperation == null)
            {
                _log.Error("The target operation is null");
                throw new ArgumentNullException("targetOperation");    
            }

            if (userContext == null)
            {
                _log.Error("The target operation is null");
                throw new ArgumentNullException("userContext");
            }

            _log.Trace("Authorize target operation. Target ID: {0}", targetOperation.TargetReference.TargetId);

            var response = new AuthorizeTargetOperationResponse();

            // Query and Read map to Read access and Write to Write access; any other operation
            // type keeps NoAccess and is still passed to authorization.
            var access = AccessType.NoAccess;

            switch (targetOperation.OperationType)
            {
                case OperationType.Query:
                case OperationType.Read:
                     access = AccessType.Read;
                    break;
                case OperationType.Write:
                    access = AccessType.Write;
                    break;
            }

            if (_toaIsEnabled)
            {
                try
                {
                    var resource = new Resource(targetOperation.TargetReference.TargetId, targetOperation.TargetReference.TargetId);

                    // Flags start true; in the ACTIVATION branch only the activation flag is ever
                    // changed.
                    var isUserAuthorized = true;
                    var isDeviceActivated = true;
                    var isApplicationLicensed = true;
                    var isApplicationDependencyPresent = true;
                    var isCore = true;

                    try
                    {
                        // Activation is checked before branching because both branches need it;
                        // anything but ValidActivation, or an exception, marks the device as not
                        // activated.
                        var result = _deviceActivationChecking.ActivationCheck(new ActivationCheckRequest(_platformId));

                        if (result.ActivationCheckStatus != ActivationCheckStatus.ValidActivation)
                        {
                            isDeviceActivated = false;    
                        }
                    }
                    catch (Exception)
                    {
                        isDeviceActivated = false;
                    }

                    // Exact, case-sensitive match: the ACTIVATION target skips authorization,
                    // license, dependency and core checks and reports only activation state.
                    if("ACTIVATION" == targetOperation.TargetReference.TargetId)
                    {
                        if(!isDeviceActivated)
                        {
                            response.Status = StatusValue.PlatformNotActivated;
                            response.Message = Velledex.Dragon.TOA.Implementation.TOA_Implemntation.BootActivationWarning;
                        }
                        else
                        {
                            response.Status = StatusValue.Success;
                            response.Message = "Success";
                        }
                    }
                    else
                    {
                        // Authorization is asked about this fixed user, not about userContext,
                        // which is only null-checked.
                        var userInfo = new UserInfo(new Guid(), "user1", null);

                        isUserAuthorized = _authorization.IsAuthorized(userInfo, resource, access);

                        try
                        {
                            // Any license status other than ValidLicense, or an exception from the
                            // check, counts as unlicensed.
                            var result = _licenseChecking.LicenseCheck(new LicenseCheckRequest(_platformId, targetOperation.TargetReference.TargetId));

                            isApplicationLicensed = result.LicenseCheckStatus == LicenseCheckStatus.ValidLicense;
                        }
                        catch (Exception)
                        {
                            isApplicationLicensed = false;
                        }

                        // Dependency and core checks are not wrapped individually, so an exception
                        // here, such as an unparseable module name during dependency checking,
                        // reaches the outer catch and yields Failed. All checks run even when an
                        // earlier one already failed.
                        isApplicationDependencyPresent = _dependencyChecking.CheckDependencies(targetOperation.TargetReference.TargetId);
                        isCore = _contentMetadataAccessor.IsCore(targetOperation.TargetReference);

                        // Success is the default, overwritten by the first failing check in the
                        // order user, activation, license, dependency. Example: an unauthorized
                        // user with an expired license gets UserNotAuthorized; an authorized user
                        // on an unactivated device whose target is core skips the activation case
                        // and goes on to the license check.
                        response.Status = StatusValue.Success;
                        response.Message = "Success";

                        if (!isUserAuthorized)
                        {
                            response.Status = StatusValue.UserNotAuthorized;
                            response.Message = Velledex.Dragon.TOA.Implementation.TOA_Implemntation.UserNotAuthorized;
                        }
                        else if (!isDeviceActivated && false == isCore)
                        {
                            // Lack of activation blocks only non-core targets; a core target still
                            // passes on an unactivated device.
                            response.Status = StatusValue.PlatformNotActivatedAndNonCore;
                            response.Message = Velledex.Dragon.TOA.Implementation.TOA_Implemntation.DeviceNotActivatedApplication;
                        }
                        else if (!isApplicationLicensed)
                        {
                            response.Status = StatusValue.LicenseExpired;
                            response.Message = Velledex.Dragon.TOA.Implementation.TOA_Implemntation.ApplicationNotLicensed;                
                        }
                        else if (!isApplicationDependencyPresent)
                        {
                            response.Status = StatusValue.DependencyCheckFailed;
                            response.Message = Velledex.Dragon.TOA.Implementation.TOA_Implemntation.ApplicationDependencyNotPresent;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // The exception message is appended to the response message so the caller can
                    // see the reason.
                    response.Status = StatusValue.Failed;
                    response.Message = string.Format("Exception in TOA- reason- {0}", exception.Message);
                }   
            }
            else
            {
                // Disabled mode grants everything regardless of operation type.
                _log.Trace("TOA disabled");
                response.Status = StatusValue.Success;
                response.Message = "Success";
            }

            _log.Trace("The authorization for target Id:{0} has been complete", targetOperation.TargetReference.TargetId);
            _log.Trace("Authorization result: {0}", response.Message);

            return response;
        }
    }
}
