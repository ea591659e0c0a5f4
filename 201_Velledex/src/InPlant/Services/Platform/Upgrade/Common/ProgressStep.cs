namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
	/// <summary>
	/// Progress step 
	/// </summary>
	public class ProgressStep
	{
		/// <summary>
		/// Relative weight of step. Intervals 0-100.
		/// </summary>
		public double Weight { get; private set; }

		/// <summary>
		/// Sub progress
		/// </summary>
		public IProgressSupport SubProgress { get; private set; }

		/// <summary>
		/// Create step.
		/// </summary>
		/// <param name="weight">Relative weight of step. Intervals 0-100.</param>
		public ProgressStep(double weight)
		{
			// SubProgress stays null, so this step counts only after it is performed.
			Weight = weight;
		}

		/// <summary>
		/// Create step.
		/// </summary>
		/// <param name="weight">Relative weight of step. Intervals 0-100. </param>
		/// <param name="subProgress">Sub progress</param>
		public ProgressStep(double weight, IProgressSupport subProgress)
		{
			Weight = weight;
			// Subscription to the sub-progress events is done by ProgressSupport.AddStep, not
			// here.
			SubProgress = subProgress;
		}
	}
}
