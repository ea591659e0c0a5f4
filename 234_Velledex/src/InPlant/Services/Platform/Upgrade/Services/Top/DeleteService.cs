/*
 * Removes one content by running three steps in order: uninstall it through the deployment
 * service, unregister it from the registry, then write a success audit record. The current step
 * index lives in _stateIndex and is exposed through Current and restored through Load together
 * with the progress state. StateChanged fires after each completed step, so an observer can save
 * the state and a later Delete call resumes at the saved step. Any failure writes a failure audit
 * record and rethrows, and the index is reset only after all three steps finish.
 */
using System;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Middle;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
	public class DeleteService : IDeleteService, IProgressSupport, IStateSupport
	{
		#region Constants

		private const string StateIndexField = "StateIndex";
		private const string ProgressNotifierStateField = "ProgressNotifierState";
		/// <summary>
		/// Number of steps in the Delete loop, whose switch handles indexes 0 to 2.
		/// </summary>
		private const int StateCount = 3;
		private const int InitailState = 0;

		#endregion

		#region Fields

		private readonly IDeploymentService _deploymentService;
		private readonly IRegistryService _registryService;
		private readonly IAuditService _auditService;

		/// <summary>
		/// Index of the next step to run. It is kept between calls, so a Delete after a failure or
		/// a Load starts from this step rather than from the beginning.
		/// </summary>
		private int _stateIndex;
		private readonly ProgressSupport _progressSupport = new ProgressSupport();
		private EventHandler _stateChangedEventHandler;

		#endregion

		#region Construction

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
		}

		#endregion

		#region IDeleteService implementation

		public void Delete(string contentId, out bool restartRequired)
		{
			Content content = null;
			restartRequired = false;
			// Linear search over the registry by exact ID, where the first match wins.
			foreach (Content current in _registryService.Enumerate())
			{
				if (current.Id == contentId)
				{
					content = current;
					break;
				}
			}
			
			// An ID missing from the registry is accepted only when IsDd accepts it. A placeholder
			// DdContent is then built from the ID alone so the steps can still run.
			if (content == null)
			{
				if (!IsDd(contentId))
				{
					throw new ArgumentException(string.Format("The content with the specified ID is not found: {0}", contentId), "contentId");
				}

				content = new DdContent
						  {
							  Id = contentId,
							  DevicePackageName = contentId
						  };
			}
			else if (content is ApplicationContent ||
					 content is SwappableFirmwareContent ||
					 content is OsContent)
			{
				// Application, swappable firmware and OS contents need a restart. A placeholder
				// built for an unregistered ID never sets it.
				restartRequired = true;
			}

			try
			{
				// Starts at the saved index, so a resumed run skips steps already done. With an
				// index of 3 or more the loop does nothing and only the reset runs.
				while(_stateIndex < StateCount)
				{
					switch(_stateIndex)
					{
						case 0:
							Undeploy(content);
							break;
						case 1:
							Unregister(content);
							break;
						case 2:
							Audit(contentId, OperationResult.Success, string.Empty);
							break;
					}

					// The index advances only after a step returns, which is what leaves it on the
					// failing step when one throws.
					IncrementStep();
				}
			}
			catch (Exception e)
			{
				// The failure is audited under the same ID, even when the success audit itself
				// threw. The index is not reset, so the next call retries the failed step.
				Audit(contentId, OperationResult.Fail, e.Message);
				throw;
			}

			// Reached only after every step succeeded, which readies the service for a fresh
			// deletion.
			ResetStep();
		}

		#endregion

		#region Auxiliary methods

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
			_auditService.AddRecord(DateTime.Now, contentId, OperationType.Remove, operationResult, details);
		}

		private void IncrementStep()
		{
			_stateIndex++;
			_progressSupport.PerformStep();

			if (_stateChangedEventHandler != null)
			{
				// Raised after the index and progress have moved, so a handler reading Current
				// sees the completed step.
				_stateChangedEventHandler(this, EventArgs.Empty);
			}
		}

		private void ResetStep()
		{
			_stateIndex = InitailState;
			_progressSupport.Reset();
		}

		#endregion
  #region IProgressSupport implementation

		public event EventHandler ProgressChanged
		{
			add
			{
				_progressSupport.ProgressChanged += value;
			}
			remove
			{
				_progressSupport.ProgressChanged -= value;
			}
		}

		public double GetPercentage()
		{
			return _progressSupport.GetPercentage();
		}

		#endregion

		#region IStateSupport implementation

		public State Current
		{
			get
			{
				// Builds a new snapshot on each read. The index goes into ComponentData and the
				// progress state into Substates, under the fixed keys that Load expects.
				var state = new State();
				state.ComponentData[StateIndexField] = _stateIndex;
				state.Substates[ProgressNotifierStateField] = _progressSupport.Current;
				return state;
			}
		}

		public event EventHandler StateChanged
		{
			add
			{
				_stateChangedEventHandler += value;
			}
			remove
			{
				_stateChangedEventHandler -= value;
			}
		}

		public void Load(State state)
		{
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

			// The unboxing cast requires the stored value to be a boxed int.
			_stateIndex = (int)state.ComponentData[StateIndexField];
			_progressSupport.Load(state.Substates[ProgressNotifierStateField]);
		}

		#endregion

		#region PRIVATE methods
		/// <summary>
		/// Uses String.StartsWith with the current culture. The two prefixes are the only IDs
		/// accepted without a registry entry.
		/// </summary>
		private bool IsDd(string contentId)
		{
			return contentId.StartsWith("FF") || contentId.StartsWith("HART");
		}
		
		#endregion

	}
}
