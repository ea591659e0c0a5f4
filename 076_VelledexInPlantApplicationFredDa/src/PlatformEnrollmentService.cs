/*
 * Exposes the enrolled platform ids from an IEnrollmentService as IPlatform objects; enrolling
 * platforms is not supported and throws. Each id becomes a DragonProduct whose Id and Name are
 * both that id, and the list is built before the already completed task is returned.
 */
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Services.IPS.EnrollmentService.Interface;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks
{
    public class PlatformEnrollmentService : IPlatformEnrollmentService
    {
        private readonly IEnrollmentService _enrollmentService;

        public PlatformEnrollmentService(IEnrollmentService enrollmentService)
        {
            // Rejecting null here lets later calls use the field without checking it.
            if (enrollmentService == null)
            {
                throw new ArgumentNullException("enrollmentService");
            }

            _enrollmentService = enrollmentService;
        }

        public System.Threading.Tasks.Task EnrollPlatformAsync(System.Collections.Generic.List<Velledex.InPlant.Application.Fred.Common.Interfaces.IPlatform> platformList)
        {
            // Throws from the call itself rather than returning a faulted task.
            throw new NotSupportedException();
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.List<Velledex.InPlant.Application.Fred.Common.Interfaces.IPlatform>> GetEnrolledPlatformsAsync(
            System.Threading.CancellationToken cancellationToken,
            System.IProgress<Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress.FleetEnrollmentProgressResult> progress)
        {
            var tcs = new TaskCompletionSource<List<IPlatform>>();
            try
            {
                var enrolledPlatforms = new List<IPlatform>();
                // An exception from the enrollment service is captured into the returned task
                // instead of being thrown; no ids gives an empty list.
                var enrolledPlatformIds = _enrollmentService.GetEnrolledPlatforms();

                foreach (var enrolledPlatformId in enrolledPlatformIds)
                {
                    enrolledPlatforms.Add(new DragonProduct()
                    {
                        Id = enrolledPlatformId,
                        Name = enrolledPlatformId 
                    });        
                }

                tcs.SetResult(enrolledPlatforms);
            }
            catch (Exception e)
            {
                tcs.SetException(e);
            }

            return tcs.Task;
        }
    }
}
