using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Services.IPS.EnrollmentService.Interface;
using Velledex.PlatformComm.Enrollment.Shared;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.InPlant.Services.IPS.EnrollmentService.PlatComm
{
    using Velledex.PlatformComm.Enrollment.Local;
    using Velledex.PlatformComm.Enrollment.Local.Management;
    using Velledex.PlatformComm.Interfaces.Requests;

    /// <summary>
    /// Implement the enrollment service for IPS using platform comm enrollment service
    /// </summary>
    public class PlatformEnrollmentService : IEnrollmentService, IEnrollmentResolver, IEnrolledPlatforms
    {
        #region Services and other stuff

        /// <summary>The logger</summary>
        private readonly ILogger _logger;

        /// <summary>
        /// The platform communication enrollment service.
        /// </summary>
        private EnrollmentResolver _enrollmentResolver;

        #endregion

        #region Construction

        /// <summary>PlatformEnrollmentService constructor</summary>
        /// <param name="logger">The Logger.</param>
        /// <param name="appId">Application id.  This can be the VM id or the process name.
        /// If we are running two or more agents in the same executable, this needs to be dynamic per agent.
        /// </param>
        public PlatformEnrollmentService(ILogger logger, string appId)
        {
            // Both arguments are checked before anything is assigned, so a failed construction
            // never creates the resolver below.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (appId == null)
            {
                throw new ArgumentNullException("appId");
            }
            this._logger = logger;

            // Config up the resolver itself and its enrollment request sender.
            _enrollmentResolver = new EnrollmentResolver((new EnrollmentRequestSender(null, true, $"ENROLLMENT_REQUEST_SENDER_{appId}")));

        }

        #endregion

        /// <inheritdoc />
        public List<string> GetEnrolledPlatforms()
        {
            // Materialised once so the resolver's enumeration runs a single time; only the Id of
            // each platform is passed on, in the resolver's order.
            var enrolledPlatforms = _enrollmentResolver.GetEnrolledPlatforms().ToList();
            var enrolledPlatformsId = new List<string>();
            // Each element is cast to PlatformId; an element of another type throws
            // InvalidCastException here.
            foreach (PlatformId platform in enrolledPlatforms)
            {
                enrolledPlatformsId.Add(platform.Id);
            }
            return enrolledPlatformsId;
        }

        /// <inheritdoc />
        public List<string> Resolve(string keyFrom, string valueFrom, string keyTo)
        {
            // Matches on the exact value; the lazy result is copied into a fresh list so callers
            // get a snapshot they can modify.
            return _enrollmentResolver.ResolveData(keyFrom, valueFrom, keyTo).ToList();
        }

        /// <inheritdoc />
        public List<string> ResolveBySubstring(string keyFrom, string valueFromSubstring, string keyTo)
        {
            // Same mapping as Resolve, but valueFromSubstring only has to occur within the stored
            // value, so one call can return values for several entries.
            return _enrollmentResolver.ResolveDataBySubstring(keyFrom, valueFromSubstring, keyTo).ToList();
        }
    }
}
