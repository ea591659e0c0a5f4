/*
 * Answers a license check from the payload alone: any string payload that is not empty yields
 * ResultContainer true, an empty one yields false. Both outcomes set RequestState to Complete and
 * copy the PlatformId, and the task is completed before it is returned.
 */
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;


namespace Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks
{
    public class PlatformLicenseManager : IPlatformLicenseManager
    {
                
        public Task<ServiceRequestResult> VerifyLicenseAsync(
            ServiceRequestSpecifier specifier, 
            CancellationToken token, 
            IProgress<ServiceRequestProgressResult> progress)
        {
            var tcs = new TaskCompletionSource<ServiceRequestResult>();
            var result = new ServiceRequestResult();
            var cts = new CancellationTokenSource();
            try
            {
                // A payload that is not a string faults the task with InvalidCastException. A null
                // payload is not equal to string.Empty, so it takes the true branch.
                var payloadList = (string)specifier.ServiceRequestPayload;
                if (payloadList != string.Empty)
                {
                    result.PlatformId = specifier.PlatformId;
                    result.RequestState = Common.Interfaces.Models.States.ServiceRequestState.Complete;
                    result.ResultContainer = true;
                }
                else
                {
                    result.PlatformId = specifier.PlatformId;
                    result.RequestState = Common.Interfaces.Models.States.ServiceRequestState.Complete;
                    result.ResultContainer = false;
                }
                tcs.SetResult(result);
            }
            catch (Exception e)
            {
                // The TaskCompletionSource is still unset whenever this catch runs, so
                // TrySetException always faults the task.
                tcs.TrySetException(e);
            }
            return tcs.Task;
        }
    }
}
