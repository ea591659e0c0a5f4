/*
 * Runs a list of operations in order, rescaling each operation's own 0–100 progress into its
 * weighted slice of one overall 0–100 value.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Velledex.Dragon.FileTransferUtility.Plugin.Api.Workflows
{
	using Operations;
	using System.Collections.Generic;

	public abstract class WorkflowBase
	{
		protected WorkflowBase()
		{
			Operations = new List<IOperation>();
		}

		protected List<IOperation> Operations { get; private set; }

		public async Task RunAsync(OperationContext context, IProgress<ProgressResult> progress)
		{
			// Weights are relative. For contributions of 10, 70 and 20 the sum is 100 and the
			// first step spans 10 points; after it, a 50% report from the second step gives 10 +
			// 70*50/100 = 45. An empty list skips the loop, so the zero sum is never divided by.
			var progressDenominator = Operations.Sum(o => o.Contribution);
			double currentValue = 0;
			for(int i = 0; i < Operations.Count; ++i) {
				// Cancellation is checked only between operations, not while one is running.
				context.Token.ThrowIfCancellationRequested();

				var progressStep = ProgressResult.MaxPercentage * Operations[i].Contribution / progressDenominator;

				EventHandler<ProgressResult> progressChanged = delegate(object s, ProgressResult r) {
					var value = currentValue + progressStep * r.TotalProgress / ProgressResult.MaxPercentage;
					// Every forwarded update is marked InProgress, even when the inner operation
					// reports Completed.
					progress.Report(new ProgressResult() {
						Message = r.Message,
						TotalProgress = value,
						AdditionalInformation = r.AdditionalInformation,
						State = State.InProgress
					});
				};

				var innerProgress = new Progress<ProgressResult>();
				innerProgress.ProgressChanged += progressChanged;

				await Operations[i].ExecuteAsync(context, innerProgress).ConfigureAwait(false);

				innerProgress.ProgressChanged -= progressChanged;

				currentValue += progressStep;
			}
		}
	}
}
