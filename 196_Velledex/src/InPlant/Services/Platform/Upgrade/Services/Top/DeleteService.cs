/*
 * Deletes one installed content item in three resumable phases: uninstall it through the
 * deployment service, unregister it from the registry service, then write a success audit record.
 * A phase counter and the progress helper are exposed through Current and restored through Load.
 * StateChanged fires after each finished phase, so a caller can snapshot state and later resume
 * Delete from the phase that had not completed. An exception is audited as a failure and rethrown
 * without resetting the counter; only a run that completes every phase resets it to zero.
 */
using System;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Middle;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    public class DeleteService : IDeleteService
    {
        #region Constants

        private const string StateIndexField = "StateIndex";
        private const string ProgressNotifierStateField = "ProgressNotifierState";

        /// <summary>
        /// Number of phases; the loop in Delete runs while the counter is below this.
        /// </summary>
        private const int StateCount = 3;
        private const int InitailState = 0;

        #endregion

        #region Private Fields

        private readonly IDeploymentService _deploymentService;
        private readonly IRegistryService _registryService;
        private readonly IAuditService _auditService;
        /// <summary>
        /// Index of the next phase to run, from 0 to StateCount. It keeps its value after a failed
        /// Delete, so the next call on this instance resumes there.
        /// </summary>
        private int _stateIndex;
        private readonly ProgressSupport _progressSupport;

        #endregion

        #region IStateSupport

        /// <summary>
        /// Builds a fresh snapshot on every read. Its two keys are exactly the ones Load requires.
        /// </summary>
        public State Current
        {
            get
            {
                var state = new State();
                state.ComponentData[StateIndexField] = _stateIndex;

                state.Substates[ProgressNotifierStateField] = _progressSupport.Current;

                return state;
            }
        }

        public event EventHandler StateChanged;

        #endregion

        #region IProgressSupport

        /// <summary>
        /// Subscriptions are forwarded to the helper, so progress events are raised by it and not
        /// by this class.
        /// </summary>
        public event EventHandler ProgressChanged
        {
            add { _progressSupport.ProgressChanged += value; }
            remove { _progressSupport.ProgressChanged -= value; }
        }

        #endregion

        #region Constructors

        public DeleteService(IDeploymentService deploymentService, IRegistryService registryService, IAuditService auditService)
        {
            if (deploymentService == null)
            {
                throw new ArgumentNullException("deploymentService");
            }
            if (registryService == null)
            {
                throw new ArgumentNullException("registryService");
            }
            if (auditService == null)
            {
                throw new ArgumentNullException("auditService");
            }

            _deploymentService = deploymentService;
            _registryService = registryService;
            _auditService = auditService;

            _progressSupport = new ProgressSupport();
        }

        #endregion

        #region IDeleteService

        /// <summary>
        /// Finds the first registry entry whose Id matches. If none matches, an ID with a DD prefix
        /// gets a synthesized DdContent that uses the ID as its package name; any other ID throws.
        /// restartRequired is set only for registered application, swappable firmware or OS
        /// content, never for a synthesized DD item.
        /// </summary>
        public void Delete(string contentId, out bool restartRequired)
        {
            Content content = null;
            restartRequired = false;

            foreach (var entry in _registryService.Enumerate())
            {
                if (entry.Id == contentId)
                {
                    content = entry;
                    break;
                }
            }
            if (content == null)
            {
                if (!IsDd(contentId))
                {
                    throw new ArgumentException("The content with the specified ID is not found: " + contentId, "contentId");
                }
                content = new DdContent { Id = contentId, DevicePackageName = contentId };
            }
            else if (content is ApplicationContent || content is SwappableFirmwareContent || content is OsContent)
            {
                restartRequired = true;
            }
            try
            {
                // The loop starts from the current counter. After Load with StateIndex 2, only the
                // audit phase runs and the counter is then reset.
                while (_stateIndex < StateCount)
                {
                    switch (_stateIndex)
                    {
                        case 0: // Phase 1
                            Undeploy(content);
                            break;
                        case 1: // Phase 2
                            Unregister(content);
                            break;
                        case 2: // Phase 3
                            // The success audit is itself a phase. If it throws, the catch writes
                            // a Failure record for the same ID.
                            Audit(contentId, OperationResult.Success, string.Empty);
                            break;
                    }

                    // The counter advances only after a phase returns, so a phase that threw is
                    // run again on resume.
                    IncrementStep();
                }
            }
            catch (Exception ex)
            {
                Audit(contentId, OperationResult.Failure, ex.Message);
                throw;
            }

            // Reached only when all three phases finished.
            ResetStep();
        }

        private void Undeploy(Content content)
        {
            _deploymentService.Uninstall(content);
        }

        private void Unregister(Content content)
        {
            _registryService.Unregister(content);
        }

        private void Audit(string contentId, OperationResult operationResult, string details)
        {
            _auditService.AddRecord(DateTime.Now, contentId, OperationType.Delete, operationResult, details);
        }

        private void IncrementStep()
        {
            // Advanced before StateChanged is raised, so handlers that read Current record the
            // next phase to run.
            _stateIndex++;

            _progressSupport.PerformStep();

            if (StateChanged != null)
            {
                StateChanged(this, EventArgs.Empty);
            }
        }

        private void ResetStep()
        {
            _stateIndex = InitailState;

            _progressSupport.Reset();
        }

        #endregion

        #region Private Methods

        public double GetPercentage()
        {
            return _progressSupport.GetPercentage();
        }

        public void Load(State state)
        {
            // Both keys are checked before any field changes, so a rejected state leaves the
            // service as it was.
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }
            if (!state.ComponentData.ContainsKey(StateIndexField))
            {
                throw new ArgumentException("The required field StateIndex is missing in the state dictionary", "state");
            }
            if (!state.Substates.ContainsKey(ProgressNotifierStateField))
            {
                throw new ArgumentException("The required field ProgressNotifierStateField is missing in the state dictionary", "state");
            }

            // The stored value must be a boxed int, or the cast throws. An index of 3 or more
            // skips every phase, and Delete then only resets.
            _stateIndex = (int)state.ComponentData[StateIndexField];

            _progressSupport.Load(state.Substates[ProgressNotifierStateField]);
        }

        private bool IsDd(string contentId)
        {
            // Case-sensitive prefix test, so "HART-x" matches and "hart-x" does not. A null ID
            // throws here when no registry entry matched it.
            return contentId.StartsWith("FF") || contentId.StartsWith("HART");
        }

        #endregion
    }
}
