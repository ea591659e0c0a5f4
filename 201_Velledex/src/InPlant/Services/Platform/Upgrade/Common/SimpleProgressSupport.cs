/*
 * Reports progress of one task on a 0–100 scale split into equal steps: Initialize sets the step
 * size and restarts counting, NextStep advances, and AddProgressOfStep stores the value and raises
 * ProgressChanged.
 */
using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
	/// <summary>
	/// Simple implementation. 
	/// It can be used for progress really only of one step, internally uses values from 0 to 100
	/// </summary>
	public class SimpleProgressSupport : IProgressSupport
	{
		public const double MaxPercentage = 100;

		private int indexStep = 0;
		private double step;

		private double progress;

		public SimpleProgressSupport()
		{
			indexStep = 0;
			// By default one step spans the whole range.
			step = MaxPercentage;
		}

		#region IProgressSupport Members

		public event EventHandler ProgressChanged = null;

		public double GetPercentage()
		{
			return progress;
		}

		#endregion

		#region ISimpleProgressSupport Members

		public void Initialize(double newStep)
		{
			step = newStep;
			indexStep = 0;
		}

		public void AddProgressOfStep(double relativeProgress)
		{
			// With step 25, indexStep 2 and relativeProgress 40, this gives 50 + 10 = 60.
			var currentProgress = indexStep * step + (step * relativeProgress) / MaxPercentage;
			if (currentProgress > MaxPercentage)
				currentProgress = MaxPercentage;
			progress = currentProgress;

			if (ProgressChanged != null)
				ProgressChanged(this, EventArgs.Empty);
		}

		public void NextStep()
		{ ++indexStep; }

		#endregion
	}
}
