/*
 * A post-step that does no work: it reports itself completed at 100% at once and returns a
 * finished task.
 */
using System;
using System.Threading.Tasks;

namespace Velledex.Dragon.FileTransferUtility.Plugin.Api.Operations
{
	public class PostOperation : IOperation
	{
		/// <summary>
		/// Default weight of 20 in WorkflowBase's progress split, twice that of the default
		/// PreOperation.
		/// </summary>
		public PostOperation()
			: this(20.0)
		{
		}

		protected PostOperation(double contribution)
		{
			this.Contribution = contribution;
		}

		public virtual Task ExecuteAsync(OperationContext context, IProgress<ProgressResult> progress)
		{
			progress.Report(new ProgressResult {
				Message = "Post operation is completed",
				State = State.Completed,
				TotalProgress = ProgressResult.MaxPercentage
			});
			return Task.FromResult(true);
		}

		public double Contribution { get; private set; }
	}
}
