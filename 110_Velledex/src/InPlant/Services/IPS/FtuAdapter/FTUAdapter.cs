/*
 * Wraps a file-transfer bootstrapper so that its profiles become operators that can be run by id.
 * The constructor loads the profiles once and maps each one to an operator. Process later searches
 * that same profile list and runs the chosen profile's workflow. Progress callbacks from the
 * bootstrapper are relayed to subscribers of OnProgressReported.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velledex.Dragon.FileTransferUtility.App.Api;
using Velledex.Dragon.FileTransferUtility.App.Api.Workflows;
using Velledex.Dragon.FileTransferUtility.Plugin.Api;
using Velledex.InPlant.Common.Status;
using IPSOperators = Velledex.InPlant.Services.IPS.FtuAdapter.Operator;

namespace Velledex.InPlant.Services.IPS.FtuAdapter
{
	public class FTUAdapter : IFTUAdapter
	{
		private Bootstrapper _fileTransferService;
		private List<IPSOperators> _operators;
		private List<Profile> _profiles;
		private EventHandler<ProgressResult> _onProgressReported;

		public event EventHandler<ProgressResult> OnProgressReported
		{
			add => _onProgressReported += value;
			remove => _onProgressReported -= value;
		}

		public FTUAdapter()
		{
			ILog log = new LogMock();
			_fileTransferService = new Bootstrapper("FTU", ProgressNotifier, log);

			_profiles = _fileTransferService.GetProfiles().ToList();
			List<IPSOperators> operatorsList = new List<IPSOperators>();
			foreach (Profile p in _profiles)
			{
				IPSOperators op = new IPSOperators()
				{
					Destination = p.Destination,
					DisplayName = p.ProfileUserFriendlyName,
					Id = p.ProfileGuid
				};
				// Paths that begin with a backslash are left alone. Creation errors are swallowed,
				// so one bad destination cannot stop construction, and its operator is still
				// listed.
				if (p.Destination != null && !p.Destination.StartsWith("\\") && !Directory.Exists(p.Destination))
				{
					try
					{
						Directory.CreateDirectory(p.Destination);
					}
					catch (Exception)
					{
					}
				}

				operatorsList.Add(op);
			}

			_operators = operatorsList;
		}

		public List<IPSOperators> GetOperators()
		{
			// Returns the internal list itself, so changes a caller makes to it change the
			// adapter's operators too.
			return _operators;
		}

		public async Task<InPlant.Common.Status.Status> Process(IPSOperators op, string platformId, EventHandler cancelEvent = null)
		{
			Profile profileToRun = null;

			// There is no break, so if several profiles share a Guid, the last match is the one
			// that runs.
			foreach (Profile p in _profiles)
			{
				if (p.ProfileGuid == op.Id)
				{
					profileToRun = p;
				}
			}

			if (profileToRun == null)
			{
				// An operator id with no matching profile gives a false status with no message.
				return new InPlant.Common.Status.Status(null, StatusType.Error, false);
			}

			WorkflowResult result;
			IWorkflowModel wf = null;
			try
			{
				if (op.FilePath != null)
				{
					// This edits the profile object held in _profiles, so the new path stays for
					// later runs of that profile.
					ProfileUpdater.UpdateFile(profileToRun, op.FilePath);
				}

				wf = _fileTransferService.GetWorkflow(profileToRun);
				wf.Cancel();
				result = await wf.RunAsync(platformId);
			}
			catch (Exception e)
			{
				// wf is still null if the update or GetWorkflow threw, hence the null-conditional
				// call.
				wf?.Cancel();
				return new InPlant.Common.Status.Status(e.Message, StatusType.Error, false);
			}

			// Only Completed sets the flag; any other result is passed back with false.
			if (result == WorkflowResult.Completed)
			{
				return new InPlant.Common.Status.Status(null, StatusType.Error, true);
			}

			return new InPlant.Common.Status.Status(result, StatusType.Error, false);
		}

		private void ProgressNotifier(ProgressResult progressResult)
		{
			OnThresholdReached(progressResult);
		}

		private void OnThresholdReached(ProgressResult e)
		{
			// ?. reads the delegate once, so a handler removed between the check and the call
			// cannot cause a null invocation.
			_onProgressReported?.Invoke(this, e);
		}
	}
}
