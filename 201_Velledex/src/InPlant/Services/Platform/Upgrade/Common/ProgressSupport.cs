using System;
using System.Collections.Generic;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
	/// <summary>
	/// Defines behavior of a simple progress support.
	/// Allows to add some steps with weight or sub-IProgressSupport and approximately calculate current progress.
	/// </summary>
	public class ProgressSupport : IProgressSupport, IStateSupport
	{
		#region -- Class definition ----------------------------------------------------------

		private const string StepsKey        = "STEPS";
		private const string CurrentStepKey  = "CURRENT_STEP";

		private readonly List<ProgressStep> _steps;
		private readonly object _lockObject;

		private int _currentStep;

		/// <summary>
		/// Create empty instance.
		/// </summary>
		public ProgressSupport()
		{
			_steps = new List<ProgressStep>();
			_lockObject = new object();
		}
		#endregion

		#region Progress

		public int CurrentStep
		{
			get => _currentStep;
            set
			{
				// Setting the same value raises no events.
				if (_currentStep != value)
				{
					lock (_lockObject)
						_currentStep = value;

					OnProgressChanged(EventArgs.Empty);
					OnStateChanged(EventArgs.Empty);
				}
			}
		}

		public double GetPercentage()
		{
			lock (_lockObject)
			{
				var result = 0.0;

				// Example: weights 30, 50, 20 at step 2 give 80 before the current step's share.
				for (var i = 0; i < CurrentStep && i < _steps.Count; i++)
					result += _steps[i].Weight;

				// Only the current step adds partial weight, scaled by its sub-progress from 0 to
				// 100; a step without sub-progress adds nothing until it is performed.
				if (_steps.Count > CurrentStep && _steps[CurrentStep].SubProgress != null)
					result += _steps[CurrentStep].Weight * _steps[CurrentStep].SubProgress.GetPercentage() / 100d;

				// Weights are not checked to sum to 100, so the total is capped here.
				if (result > 100d)
					result = 100d;

				return result;
			}
		}

		/// <summary>
		/// Reset progress data.
		/// </summary>
		public void Reset()
		{
			// Runs first so the step change raises its events while the old steps still exist.
			CurrentStep = 0;

			lock (_lockObject)
			{
				foreach (var step in _steps)
				{
					if (step.SubProgress != null)
						step.SubProgress.ProgressChanged -= SubProgressProgressChanged;
				}

				_steps.Clear();
			}
		}

		/// <summary>
		/// Perform step.
		/// </summary>
		public void PerformStep()
		{
			++CurrentStep;
		}

		/// <summary>
		/// Create cycle of similar steps, for example verification of a list.
		/// </summary>
		/// <param name="weight">Relative weight of cycle steps.</param>
		/// <param name="iterationCount">Count of list items.</param>
		/// <param name="step">Progress of cycle step. Its Weight should be between 0-100 and it should include progress of sub progresses too.</param>
		public void AddCycle(double weight, int iterationCount, ProgressStep step)
		{
			AddCycle(weight, iterationCount, new List<ProgressStep> { step });
		}

		/// <summary>
		/// Create cycle of similar steps, for example verification of a list.
		/// </summary>
		/// <param name="weight">Relative weight of cycle steps.</param>
		/// <param name="iterationCount">Count of list items.</param>
		/// <param name="steps">Progress of cycle step. Its Weight should be between 0-100 and it should include progress of sub progresses too.</param>
		public void AddCycle(double weight, int iterationCount, List<ProgressStep> steps)
		{
			lock (_lockObject)
			{
				// Each iteration appends every template step once, so 3 iterations of 2 steps add
				// 6 steps.
				for (var i = 0; i < iterationCount; i++)
				{
					foreach (var step in steps)
						AddStep(new ProgressStep(weight / iterationCount * step.Weight / 100d, step.SubProgress));
				}
			}
		}

		/// <summary>
		/// Add step to ProgressSupport.
		/// </summary>
		/// <param name="weight">Relative weight of step.</param>
		public void AddStep(double weight)
		{
			AddStep(weight, null);
		}

		/// <summary>
		/// Add step to ProgressSupport.
		/// </summary>
		/// <param name="weight">Relative weight of step.</param>
		/// <param name="subProgress">Progress of step.</param>
		public void AddStep(double weight, IProgressSupport subProgress)
		{
			AddStep(new ProgressStep(weight, subProgress));
		}

		/// <summary>
		/// Add ProgressStep to ProgressSupport.
		/// </summary>
		/// <param name="step">Step to be added.</param> 
		public void AddStep(ProgressStep step)
		{
			lock (_lockObject)
			{
				// Stores a copy of the step, so the caller's instance is not kept in the list.
				_steps.Add(new ProgressStep(step.Weight, step.SubProgress));
				if (step.SubProgress != null)
					step.SubProgress.ProgressChanged += SubProgressProgressChanged;
			}
		}

		private void SubProgressProgressChanged(object sender, EventArgs e)
		{
			OnProgressChanged(e);
		}

		/// <summary>
		/// Event which occurs when the progress changes.
		/// </summary>
		public event EventHandler ProgressChanged;

		private double _previousValue = double.NegativeInfinity;
		private void OnProgressChanged(EventArgs e)
		{
			var value = GetPercentage();
			// Events fire only when the value moves by more than 0.1; the starting negative
			// infinity makes the first call always fire.
			if (Math.Abs(value - _previousValue) > .1)
			{
				_previousValue = value;
				if (ProgressChanged != null)
					ProgressChanged(this, e);
			}
		}
		#endregion

		#region State
		public event EventHandler StateChanged;

		private void OnStateChanged(EventArgs e)
		{
			if (StateChanged != null)
				StateChanged(this, e);
		}
		#endregion

		#region IStateSupport Members

		public State Current
		{
			get
			{
				var result = new State();

				result.ComponentData.Add(CurrentStepKey, CurrentStep);
				// Stores a copy of the list, so later changes to this tracker do not alter the saved state.
				lock (_lockObject)
					result.ComponentData.Add(StepsKey, new List<ProgressStep>(_steps));

				return result;
			}
		}

		public void Load(State state)
		{
			if (state == null)
				throw new ArgumentNullException("state");

			if (state.ComponentData == null)
				throw new ArgumentException("state.ComponentData is null");

			if (!state.ComponentData.ContainsKey(StepsKey))
				throw new ArgumentException("state.ComponentData does not have STEPS key");

			if (!state.ComponentData.ContainsKey(CurrentStepKey))
				throw new ArgumentException("state.ComponentData does not have CURRENT_STEP key");


			var steps = state.ComponentData[StepsKey];
			if(steps is List<ProgressStep>)
				foreach (var step in steps as List<ProgressStep>)
					AddStep(step);

			// Throws if the stored value is not a boxed int.
			CurrentStep = (int)state.ComponentData[CurrentStepKey];

			// StateChanged may already have fired from the CurrentStep setter, so listeners can
			// see it twice.
			OnStateChanged(EventArgs.Empty);
		}

		#endregion
	}
}
