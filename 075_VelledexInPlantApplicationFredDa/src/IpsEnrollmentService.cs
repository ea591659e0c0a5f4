/*
 * Lists enrolled platforms as IPlatform objects, each with an id and a friendly name resolved
 * through the enrollment service. The ExcludePcPlatform setting decides whether ids containing the
 * local host name are skipped. The work runs synchronously, and the list is handed back as an
 * already-completed task.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Application.Fred.Common;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Services.IPS.EnrollmentService.Interface;

namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    public class IpsEnrollmentService : IPlatformEnrollmentService
    {
        private readonly IEnrollmentService _enrollmentService;
        private readonly ISettings _settings = new AppConfigSettings(Configuration.Application);
        private ILogger _logger = new FredLog4NetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public IpsEnrollmentService(IEnrollmentService enrollmentService)
        {
            if (enrollmentService == null)
            {
                throw new ArgumentNullException("enrollmentService");
            }

            _enrollmentService = enrollmentService;
        }

        public Task<List<IPlatform>> GetEnrolledPlatformsAsync(CancellationToken cancellationToken, IProgress<FleetEnrollmentProgressResult> progress)
        {
            var tcs = new TaskCompletionSource<List<IPlatform>>();
            // Parsed before the try, so a setting value that bool.Parse rejects throws from this
            // call directly instead of being logged.
            var excludePc = bool.Parse(_settings.GetValue("ExcludePcPlatform"));
            var retVal = new List<IPlatform>();

            try
            {
                var enrolledPlatformIds = _enrollmentService.GetEnrolledPlatforms();

                foreach (var id in enrolledPlatformIds)
                {
                    // With excludePc false every id passes; with true, any id containing
                    // PlatformConstants.HostName is skipped.
                    if (!excludePc || !id.Contains(PlatformConstants.HostName))
                    {
                        var idCol = new List<string> { id };
                        var namesCol = _enrollmentService.Resolve("PLATFORM_ID", id, "PLATFORM_FRIENDLY_NAME");

                        // Ids that resolve to no friendly name are left out; when several names
                        // come back, only the first is used.
                        if (namesCol.Count > 0)
                        {
                            retVal.Add(new DragonProduct { Id = idCol.ToArray()[0], Name = namesCol.ToArray()[0] });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception stops the loop and is logged, and the platforms added before it are
                // still returned.
                _logger.Exception(e);
            }

            tcs.SetResult(retVal);
            return tcs.Task;
        }

    }
}
