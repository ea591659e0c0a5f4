/*
 * Moves an animated label's text right by 3 pixels per call and wraps it around. Once the text's X
 * passes the text bounds width, the text restarts one text width left of zero, and a completed
 * cycle is raised with a running count.
 */
using System.Drawing;

namespace EvreRex.TransparentControls
{
	internal class LeftToRight : IAnimator
	{
		private int m_Step = 3;
		private int m_LastAnimCount = 0;

		public Point ChangeTextLocation(TLabelAnimated tLabelAnimated)
		{
			Point newLoc;
			if (m_Step < 0 //  moving left AND
				&& (tLabelAnimated.TextLocation.X + tLabelAnimated.TextSize.Width) <= 0)
			{
				// text fully over left edge: locate it right
				newLoc = new Point(tLabelAnimated.Width, tLabelAnimated.TextLocation.Y);
			}
			else if (tLabelAnimated.TextLocation.X > tLabelAnimated.TextBounds.Width)
			{
				// Example: with a bounds width of 92 and a text width of 50, an X of 93 restarts
				// at -50, and the offset below makes it -47.
				newLoc = new Point(-tLabelAnimated.TextSize.Width, tLabelAnimated.TextLocation.Y);
				OnAnimationCycleCompleted();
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
