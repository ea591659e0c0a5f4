using System.Drawing;

namespace EvreRex.TransparentControls
{
	/// <summary>
	/// Moves the text 3 pixels left per call.
	/// </summary>
	internal class RightToLeft : IAnimator
	{
		private int m_Step = -3;
		private int m_LastAnimCount = 0;

		public Point ChangeTextLocation(TLabelAnimated tLabelAnimated)
		{
			Point newLoc;
			// Example: with bounds X 4, Right 96 and text width 50, the restart fires once X is -50
			// or less. The text restarts at TextBounds.Right and a cycle is counted.
			if (m_Step < 0 //  moving left AND
				&& (tLabelAnimated.TextLocation.X + tLabelAnimated.TextSize.Width)
					<= 0)
			{
				// text end past left bounds: locate it right
				newLoc = new Point(tLabelAnimated.TextBounds.Right, tLabelAnimated.TextLocation.Y);
				OnAnimationCycleCompleted();
			}
			else if (tLabelAnimated.TextLocation.X > tLabelAnimated.Width)
			{
				newLoc = new Point(-tLabelAnimated.TextSize.Width, tLabelAnimated.TextLocation.Y);
			}
			else
			{
				newLoc = tLabelAnimated.TextLocation;
			}
			newLoc.Offset(m_Step, 0);
			return newLoc;
		}

		public event AnimationCycleCompletedHandler AnimationCycleCompleted;

		protected void OnAnimationCycleCompleted()
		{
			m_LastAnimCount++;
			AnimationCycleArgs args = new AnimationCycleArgs(m_LastAnimCount);
			if (null != AnimationCycleCompleted)
				AnimationCycleCompleted(this, args);
		}
	}
}
