using System.Drawing;

namespace EvreRex.TransparentControls
{
	/// <summary>
	/// Moves the text 3 pixels per call and reverses at the edges. Each round trip raises
	/// AnimationCycleCompleted once.
	/// </summary>
	internal class BackAndForth : IAnimator
	{
		private int m_Step = 3;
		private int m_LastAnimCount = 0;

		public Point ChangeTextLocation(TLabelAnimated tLabelAnimated)
		{
			// The direction is settled before the offset, so the step taken at an edge already
			// points back inward.
			SetDirection(tLabelAnimated);

			Point newLoc = tLabelAnimated.TextLocation;
			newLoc.Offset(m_Step, 0);
			return newLoc;
		}

		public event AnimationCycleCompletedHandler AnimationCycleCompleted;

		private void SetDirection(TLabelAnimated tLabelAnimated)
		{

			if (m_Step > 0)
			{
				// Wide text runs left until its right end reaches the bounds width, then back
				// until X is 0 or more. Narrow text runs right until its right end reaches the
				// bounds width, then back to X 0.
				if (tLabelAnimated.TextSize.Width > tLabelAnimated.TextBounds.Width)
				{ // text size is bigger then Bounds
					if (tLabelAnimated.TextLocation.X >= 0)
						m_Step = -3;
				}
				else
				{ // text is smaller then bounds. 
					if (tLabelAnimated.TextLocation.X + tLabelAnimated.TextSize.Width
						>= tLabelAnimated.TextBounds.Width)
					{
						m_Step = -3;
						OnAnimationCycleCompleted();
					}
				}
			}
			else
			{
				if (tLabelAnimated.TextSize.Width > tLabelAnimated.TextBounds.Width)
				{ // text size is bigger then Bounds
					if (tLabelAnimated.TextLocation.X + tLabelAnimated.TextSize.Width
						<= tLabelAnimated.TextBounds.Width)
					{
						m_Step = 3;
						// Only the leftward-to-rightward reversal counts for wide text; for narrow
						// text only the rightward-to-leftward one counts.
						OnAnimationCycleCompleted();
					}
				}
				else
				{ // text is smaller then bounds. 
					if (tLabelAnimated.TextLocation.X <= 0)
						m_Step = 3;
				}
			}
		}

		protected void OnAnimationCycleCompleted()
		{
			// The count rises even with no subscriber, so a late handler can first see a value
			// above 1.
			m_LastAnimCount++;
			AnimationCycleArgs args = new AnimationCycleArgs(m_LastAnimCount);
			if (null != AnimationCycleCompleted)
				AnimationCycleCompleted(this, args);
		}
	}
}
