using System;

namespace Velledex.InPlant.Services.IPS.Orchestrator.Common
{
    /// <summary>
    /// Event data of the orchestrator progress.
    /// </summary>
    public class OrchestratorProgressInfo
    {
        /// <summary>
        /// Orchestrator ID.
        /// </summary>
        public string OrchestratorId { get; set; }

        /// <summary>
        /// Service Request ID.
        /// </summary>
        public Guid ServiceRequestId { get; set; }

        /// <summary>
        /// Percent completed value of the orchestrator progress.
        /// </summary>
        public double PercentCompletedValue { get; set; }

        /// <summary>
        /// Current work item that is being executed
        /// </summary>
        public string CurrentWorkItem { get; set; }

        /// <summary>
        /// Dynamic percent completed value of the current work item.
        /// </summary>
        public double WorkItemPercentCompletedValue { get; set; }

        /// <summary>
        /// The state of the orchestration; whether in Starts, InProgress, Completed, or Cancelled state.
        /// </summary>
        public OrchestratorState OrchestratorState { get; set; }

        /// <summary>
        /// The state of the WorkItem; whether in Starts, InProgress, Completed, or Cancelled state.
        /// </summary>
        public OrchestratorWorkItemState WorkItemState { get; set; }

        /// <summary>
        /// Check if the progress info is retrieved from the orchestrator progress event
        /// </summary>
        public bool IsOrchestratorProgress { get; set; }

        /// <summary>
        /// Constructor of the Orchestrator progress info. 
        /// </summary>
        /// <param name="percentCompletedValue">Percent completed value of the orchestrator progress.</param>
        /// <param name="currentWorkItem">Current work item that is being executed</param>
        /// <param name="orchestratorState">Orchestrator State</param>
        /// <param name="workItemState">Current Work Item State</param>
        public OrchestratorProgressInfo(Guid serviceRequestId, double percentCompletedValue, string currentWorkItem, OrchestratorState orchestratorState, OrchestratorWorkItemState workItemState, bool isOrchestratorProgress)
        {
            // OrchestratorId is never set by any constructor, so it stays null unless assigned
            // afterwards.
            this.ServiceRequestId = serviceRequestId;
            this.PercentCompletedValue = percentCompletedValue;
            this.CurrentWorkItem = currentWorkItem;
            this.OrchestratorState = orchestratorState;
            this.WorkItemState = workItemState;
            this.IsOrchestratorProgress = isOrchestratorProgress;
        }

        /// <summary>
        /// Overall-progress constructor: ServiceRequestId stays Guid.Empty and WorkItemState stays
        /// at its default.
        /// </summary>
        public OrchestratorProgressInfo(double percentCompletedValue, string currentWorkItem, OrchestratorState orchestratorState)
        {
            this.PercentCompletedValue = percentCompletedValue;
            this.CurrentWorkItem = currentWorkItem;
            this.OrchestratorState = orchestratorState;
            this.IsOrchestratorProgress = true;
        }

        /// <summary>
        /// Work-item progress: PercentCompletedValue stays 0, and IsOrchestratorProgress is false
        /// to separate this from overall progress.
        /// </summary>
        public OrchestratorProgressInfo(Guid serviceRequestId, string currentWorkItem, OrchestratorWorkItemState workItemState, double workItemPercentCompletedValue)
        {
            this.ServiceRequestId = serviceRequestId;
            this.CurrentWorkItem = currentWorkItem;
            this.WorkItemState = workItemState;
            this.WorkItemPercentCompletedValue = workItemPercentCompletedValue;
            this.IsOrchestratorProgress = false;
        }

        /// <summary>
        /// Like the previous constructor, but WorkItemState is left at its default value.
        /// </summary>
        public OrchestratorProgressInfo(Guid serviceRequestId, string currentWorkItem, double workItemPercentCompletedValue)
        {
            this.ServiceRequestId = serviceRequestId;
            this.CurrentWorkItem = currentWorkItem;
            this.WorkItemPercentCompletedValue = workItemPercentCompletedValue;
            this.IsOrchestratorProgress = false;
        }
    }
}
