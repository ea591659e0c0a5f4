using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Unity;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// Reduces common clutter in the orchestrator work item class implementations
    /// </summary>
    public abstract class OrchestratorWorkItemBase : IOrchestratorWorkItem
    {
        #region properties
        /// <summary>
        /// Gets or sets the work item progress.
        /// </summary>
        protected IProgress<OrchestratorProgressInfo> WorkItemProgress
        {
            // Set by the subclass at the start of processing so that progress callbacks raised
            // during the request can forward to the caller's reporter; it may stay null, so
            // readers must check before use.
            get;
            set;
        }

        /// <summary>
        /// Container to resolve injected services
        /// </summary>
        protected IUnityContainer Container
        {
            // Only the injecting constructor assigns this, so an instance built with the
            // parameterless constructor has a null container and resolving services through it
            // fails.
            get;
            private set;
        }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>The logger.</value>
        protected ILogger Logger
        {
            // Like the container, this stays null when the parameterless constructor is used.
            get;
            private set;
        }
        #endregion

        #region constructors
        /// <summary>
        /// Work item constructor with parameters (for injection)
        /// </summary>
        /// <param name="container"></param>
        /// <param name="logger"></param>
        protected OrchestratorWorkItemBase(IUnityContainer container, ILogger logger)
        {
            // Both dependencies are stored as given, with no null check, so failures surface later
            // when a subclass uses them.
            Container = container;
            Logger = logger;
        }

        /// <summary>
        /// empty constructor.
        /// </summary>
        protected OrchestratorWorkItemBase() { }
        #endregion
        #region IOrchestratorWorkItem

        /// <summary>
        /// Gets the Serice Request identifier.
        /// </summary>
        /// <value>
        /// The ServiceRequestId instance.
        /// </value>
        public Guid ServiceRequestId
        {
            // Used to tag progress reports so the caller can tell which service request a
            // percentage belongs to.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>The work item'ss state.</value>
        public OrchestratorWorkItemState State
        {
            get;
            set;
        }

        /// <summary>
        /// Process work item
        /// </summary>
        /// <param name="specifier"></param>
        /// <param name="userContext"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public abstract Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken,
            IProgress<OrchestratorProgressInfo> progress);

        #endregion
    }
}
