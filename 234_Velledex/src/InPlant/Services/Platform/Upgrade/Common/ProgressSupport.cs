namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The class which represents the data of a step of the progress
    /// </summary>
    public class ProgressStep
    {
        /// <summary>
        /// Gets the weight of the step
        /// </summary>
        public double Weight { get; private set; }

        /// <summary>
        /// Gets the sub progress support of the step
        /// </summary>
        public IProgressSupport SubProgress { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="weight">The weight of the step</param>
        public ProgressStep(double weight)
        {
            Weight = weight;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="weight">The weight of the step</param>
        /// <param name="subProgress">The sub progress of the step</param>
        public ProgressStep(double weight, IProgressSupport subProgress)
        {
            Weight = weight;
            SubProgress = subProgress;
        }
    }

    /// <summary>
    /// This class provides all the operations for an advanced progress bar
    /// </summary>
    public class ProgressSupport : IProgressSupport, IStateSupport
    {
        #region Constants

        private const string StepsKey = "STEPS";

        private const string CurrentStepKey = "CURRENT_STEP";

        #endregion

        #region Fields

        private readonly List<ProgressStep> _steps;

        private readonly object _lockObject;

        private int _currentStep;

        /// <summary>
        /// Negative infinity makes the first change always differ by more than 0.1, so the first
        /// notification is always raised.
        /// </summary>
        private double _previousValue = Double.NegativeInfinity;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ProgressSupport()
        {
            _steps = new List<ProgressStep>();
            _lockObject = new object();
        }

        /// <summary>
        /// Gets or sets the current step
        /// </summary>
        public int CurrentStep
        {
            get
            {
                return _currentStep;
            }

            set
            {
                if (_currentStep != value)
                {
                    // The lock covers only the assignment; the events are raised outside it, and
                    // GetPercentage takes the lock again.
                    lock (_lockObject)
                    {
                        _currentStep = value;
                    }

                    OnProgressChanged(EventArgs.Empty);
                    OnStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the progress changes
        /// </summary>
        public event EventHandler ProgressChanged;

        /// <summary>
        /// Gets the percentage of the progress
        /// </summary>
        /// <returns>The percentage</returns>
        public double GetPercentage()
        {
            lock (_lockObject)
            {
                double percentage = 0;

                // Completed steps count in full. For example, weights 20, 30 and 50 with
                // CurrentStep 2 give 50, and a half-done sub progress on the third step adds 25,
                // giving 75.
                for (int i = 0; i < CurrentStep && i < _steps.Count; i++)
                {
                    percentage = percentage + _steps[i].Weight;
                }

                if ((_steps.Count > CurrentStep) && (_steps[CurrentStep].SubProgress != null))
                {
                    percentage = percentage + _steps[CurrentStep].Weight * _steps[CurrentStep].SubProgress.GetPercentage() / 100;
                }

                // The result is capped at 100 when weights add up to more than that; there is no
                // lower bound.
                if (percentage > 100)
                {
                    percentage = 100;
                }

                return percentage;
            }
        }

        /// <summary>
        /// Resets the progress
        /// </summary>
        public void Reset()
        {
            // CurrentStep is reset before the steps are cleared, so the events it raises still see
            // the old steps.
            CurrentStep = 0;

            lock (_lockObject)
            {
                foreach (var step in _steps)
                {
                    if (step.SubProgress != null)
                    {
                        // Sub progress handlers are detached so that an old sub progress can no
                        // longer raise events here after the reset.
                        step.SubProgress.ProgressChanged -= SubProgressProgressChanged;
                    }
                }
                _steps.Clear();
            }
        }

        /// <summary>
        /// Performs the next step
        /// </summary>
        public void PerformStep()
        {
            CurrentStep++;
        }

        /// <summary>
        /// Adds a step to the progress
        /// </summary>
        /// <param name="weight">The weight of the step</param>
        public void AddStep(double weight)
        {
            AddStep(weight, null);
        }

        /// <summary>
        /// Adds a step to the progress
        /// </summary>
        /// <param name="weight">The weight of the step</param>
        /// <param name="subProgress">The sub progress of the step</param>
        public void AddStep(double weight, IProgressSupport subProgress)
        {
            AddStep(new ProgressStep(weight, subProgress));
        }

        /// <summary>
        /// Adds a step to the progress
        /// </summary>
        /// <param name="step">The step data</param>
        public void AddStep(ProgressStep step)
        {
            lock (_lockObject)
            {
                // The step is copied, but the same sub progress object stays shared with the
                // caller.
                _steps.Add(new ProgressStep(step.Weight, step.SubProgress));

                if (step.SubProgress != null)
                {
                    step.SubProgress.ProgressChanged += SubProgressProgressChanged;
                }
            }
        }

        /// <summary>
        /// This method fires the progress changed event
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event args</param>
        private void SubProgressProgressChanged(object sender, EventArgs e)
        {
            OnProgressChanged(e);
        }

        /// <summary>
        /// Adds a cycle to the steps
        /// </summary>
        /// <param name="weight">The cycle weight</param>
        /// <param name="iterationCount">The number of the iterations</param>
        /// <param name="step">The step which is added in the cycle</param>
        public void AddCycle(double weight, int iterationCount, ProgressStep step)
        {
            AddCycle(weight, iterationCount, new List<ProgressStep> { step });
        }

        /// <summary>
        /// Adds a cycle to the steps
        /// </summary>
        /// <param name="weight">The cycle weight</param>
        /// <param name="iterationCount">The number of the iterations</param>
        /// <param name="steps">The steps which are added in the cycle</param>
        public void AddCycle(double weight, int iterationCount, List<ProgressStep> steps)
        {
            lock (_lockObject)
            {
                for (int i = 0; i < iterationCount; i++)
                {
                    foreach (var step in steps)
                    {
                        // Each iteration gets an equal share of the cycle weight, split by the
                        // inner weights as percentages; a weight of 40 over 4 iterations with an
                        // inner weight of 50 gives 40/4*50/100 = 5 per step. An iterationCount of
                        // 0 adds nothing.
                        AddStep(new ProgressStep(weight / iterationCount * step.Weight / 100, step.SubProgress));
                    }
                }
            }
        }

        /// <summary>
        /// Raises the progress changed event
        /// </summary>
        /// <param name="e">The event args</param>
        private void OnProgressChanged(EventArgs e)
        {
            double value = GetPercentage();

            // we have to inform about the changes
            if (Math.Abs(value - _previousValue) > 0.1)
            {
                _previousValue = value;

                if (ProgressChanged != null)
                {
                    ProgressChanged(this, e);
                }
            }
        }

        /// <summary>
        /// Raises the state changed event
        /// </summary>
        /// <param name="e">The event args</param>
        private void OnStateChanged(EventArgs e)
        {
            if (StateChanged != null)
            {
                StateChanged(this, e);
            }
        }

        /// <summary>
        /// Occurs when the state of the component changes
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// Gets the current state of the component
        /// </summary>
        public State Current
        {
            get
            {
                State state = new State();
                state.ComponentData.Add(CurrentStepKey, CurrentStep);
                // A copy of the step list is stored, so later changes to the steps do not show up
                // in the saved state.
                lock (_lockObject)
                {
                    state.ComponentData.Add(StepsKey, new List<ProgressStep>(_steps));
                }

                return state;
            }
        }

        /// <summary>
        /// Loads the state of the component
        /// </summary>
        /// <param name="state">The state which is loaded</param>
        public void Load(State state)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            if (state.ComponentData == null)
            {
                throw new ArgumentException("state.ComponentData is null");
            }

            if (!state.ComponentData.ContainsKey(StepsKey))
            {
                throw new ArgumentException("state.ComponentData does not have " + StepsKey + " key");
            }

            if (!state.ComponentData.ContainsKey(CurrentStepKey))
            {
                throw new ArgumentException("state.ComponentData does not have " + CurrentStepKey + " key");
            }

            var steps = state.ComponentData[StepsKey];

            // Steps stored as anything other than List<ProgressStep> are skipped without an error,
            // but the current step is still restored.
            if (steps is List<ProgressStep>)
            {
                var progressSteps = steps as List<ProgressStep>;

                foreach (var step in progressSteps)
                {
                    // The loaded steps are appended to any steps that already exist, so Load is
                    // normally called on an empty instance.
                    AddStep(step);
                }
            }

            // The stored value must be a boxed int, or the cast throws InvalidCastException.
            CurrentStep = (int)state.ComponentData[CurrentStepKey];

            OnStateChanged(EventArgs.Empty);
        }
    }
}
