using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Unity;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.InformationModel.Platform;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// RetrievePlatformsSwappablesWorkItem
    /// </summary>
    public class RetrievePlatformsSwappablesWorkItem : OrchestratorWorkItemBase
    {
        /// <summary>
        /// Container to resolve external dependencies and instances of the objects
        /// </summary>
        /// <param name="container">Container Instance</param>
        /// <param name="logger">Logging Instance</param>
        public RetrievePlatformsSwappablesWorkItem(IUnityContainer container, ILogger logger)
            : base(container, logger)
        {
        }

        /// <summary>
        /// Process Request Asynchronously
        /// </summary>
        /// <param name="specifier">Source Parameter</param>
        /// <param name="userContext">UserContext for DORDANOR Authentication</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="progress">Progress Notification Instance</param>
        /// <returns>Work item result with the registration files</returns>
        public async override Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // A specifier of another type arrives as null; only its RegistrationFile member is
            // touched, and that throws.
            return await ProcessInternalAsync(specifier as RetrievePlatformsSwappablesWorkItemSpecifier, userContext, cancellationToken, progress).ConfigureAwait(false);
        }

        /// <summary>
        /// Process Request Asynchronously
        /// </summary>
        /// <param name="specifier">Source Parameter</param>
        /// <param name="userContext">UserContext for DORDANOR Authentication</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="progress">Progress Notification Instance</param>
        /// <returns>Work item result with the registration files</returns>
        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(RetrievePlatformsSwappablesWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // A zero delay finishes at once; its only effect is to throw if the token is already
            // cancelled, since the method has nothing else to await.
            await Task.Delay(0, cancellationToken);

            this.WorkItemProgress = progress;

            cancellationToken.ThrowIfCancellationRequested();

            // The original registration always comes first, followed by one registration per
            // swappable in the order the list gives them.
            List<RegistrationFile> registrationFiles = new List<RegistrationFile>();
            // With no registration file the result is an empty array, still with this non-failure
            // status.
            if (specifier.RegistrationFile != null)
            {
                var rf = specifier.RegistrationFile;
                registrationFiles.Add(rf);

                if (rf.Swappables != null && rf.Swappables.Count > 0)
                {
                    foreach (var sw in rf.Swappables)
                    {
                        // Each swappable registration is built with the parent registration as its
                        // source.
                        RegistrationFile swapRegRF = sw.MapSwappableToRegistrationFile(rf);
                        registrationFiles.Add(swapRegRF);
                    }
                }
            }
                        
            // This work item does no remote call, so it reports StatusType.None instead of success
            // or failure.
            Status status = new Status(null, StatusType.None, true);

            return new RetrievePlatformsSwappablesWorkItemResult
            {
                Status = status,
                RegistrationFiles = registrationFiles.ToArray()
            };
        }
    }

    /// <summary>
    /// RetrievePlatformsSwappablesWorkItemResult
    /// </summary>
    public class RetrievePlatformsSwappablesWorkItemResult : OrchestratorWorkItemResultBase
    {
        /// <summary>
        /// List of platforms
        /// </summary>
        public RegistrationFile[] RegistrationFiles { get; set; }
    }

    /// <summary>
    /// RetrievePlatformsSwappablesWorkItemSpecifier
    /// </summary>
    public class RetrievePlatformsSwappablesWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        /// <summary>
        /// Registration File
        /// </summary>
        public RegistrationFile RegistrationFile { get; set; }
    }
}
