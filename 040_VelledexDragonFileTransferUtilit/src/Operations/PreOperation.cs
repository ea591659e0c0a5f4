/*
 * A pre-step that does no work: it reports itself completed at 100% at once and returns a finished
 * task.
 */
using System;
using System.Threading.Tasks;

namespace Velledex.Dragon.FileTransferUtility.Plugin.Api.Operations
{
	public class PreOperation : IOperation
	{
		/// <summary>
		/// Default weight of 10 in WorkflowBase's progress split, half that of the default
		/// PostOperation.
		/// </summary>
		public PreOperation()
			: this(10.0)
		{
		}

		protected PreOperation(double contribution)
		{
			this.Contribution = contribution;
		}

		public virtual Task ExecuteAsync(OperationContext context, IProgress<ProgressResult> progress)
		{
			progress.Report(new ProgressResult {
				Message = "Pre operation is completed",
				State = State.Completed,
				TotalProgress = ProgressResult.MaxPercentage
			});
			return Task.FromResult(true);
		}

		public double Contribution { get; private set; }
	}
}
