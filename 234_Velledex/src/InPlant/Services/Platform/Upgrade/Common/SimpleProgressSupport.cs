namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    using System;

    /// <summary>
    /// This class provides all the operations for a simple progress bar
    /// </summary>
    public class SimpleProgressSupport : IProgressSupport
    {
        public const double MaxPercentage = 100;
        /// <summary>
        /// Occurs when the progress changes
        /// </summary>
        public event EventHandler ProgressChanged;

        private int indexStep = 0; // The index of the current step.
        private double step;       // The value of the step.
        private double progress;   // The current progress value

        /// <summary>
        /// Constructor.
        /// </summary>
        public SimpleProgressSupport()
        {
            indexStep = 0;
            step = MaxPercentage;
        }
       
        /// <summary>
        /// Gets the percentage of the progress
        /// </summary>
        /// <returns>The percentage</returns>
        public double GetPercentage()
        {
            return progress;
        }

        /// <summary>
        /// Initializes a step of the progress
        /// </summary>
        /// <param name="newStep">The weight of the step</param>
        public void Initialize(double newStep)
        {
            // Also starts again from the first step, but the last reported progress is kept until
            // the next call to AddProgressOfStep.
            step = newStep;
            indexStep = 0;
        }

        /// <summary>
        /// Adds the progress of the step.
        /// </summary>
        /// <param name="relativeProgress">The progress of the step</param>
        public void AddProgressOfStep(double relativeProgress)
        {
            // For example, a step size of 25 at index 2 with a relative progress of 40 gives 50 +
            // 10 = 60; the result is capped at 100.
            double currentProgress = (indexStep * step) + (step * relativeProgress / MaxPercentage);
            if (currentProgress > MaxPercentage)
            {
                currentProgress = MaxPercentage;
            }
            progress = currentProgress;

            // The event is raised on every call, even when the value has not changed.
            if (ProgressChanged != null)
            {
                ProgressChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// To next step.
        /// </summary>
        public void NextStep()
        {
            // The displayed progress does not change until AddProgressOfStep is called again.
            indexStep++;
        }
    }
}
