/*
 * Decides license verification from the request payload alone. A string payload other than the
 * empty string gives true, and an empty string gives false. Both outcomes are marked Complete for
 * the request's platform. No other service is contacted, and the task is already finished when
 * returned.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Application.Fred.Common;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Services.IPS.EnrollmentService.Interface;
using Velledex.InPlant.Services.IPS.ConnectionService.Interface;

namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    public class IpsLicenseManager : IPlatformLicenseManager
    {
        public Task<ServiceRequestResult> VerifyLicenseAsync(ServiceRequestSpecifier specifier, CancellationToken token, IProgress<ServiceRequestProgressResult> progress)
        {
            var tcs = new TaskCompletionSource<ServiceRequestResult>();
            ServiceRequestResult verifyResult = new ServiceRequestResult();
            CancellationTokenSource cts = new CancellationTokenSource();
            try
            {
                // The payload must be a string or null; any other type makes this cast throw, and
                // the catch turns that into a faulted task.
                string cti = (string)specifier.ServiceRequestPayload; 
                
                if (cti != string.Empty)
                {
                    verifyResult.PlatformId = specifier.PlatformId;
                    verifyResult.RequestState = ServiceRequestState.Complete;
                    verifyResult.ResultContainer = true;
                }
                else
                {
                    verifyResult.PlatformId = specifier.PlatformId;
                    verifyResult.RequestState = ServiceRequestState.Complete;
                    verifyResult.ResultContainer = false;
                }
                tcs.SetResult(verifyResult);
            }
            catch (Exception e)
            {
                // Errors are reported through the task rather than thrown, so callers see them
                // when awaiting the result.
                tcs.TrySetException(e);
            }

            return tcs.Task;
        }
    }
}
