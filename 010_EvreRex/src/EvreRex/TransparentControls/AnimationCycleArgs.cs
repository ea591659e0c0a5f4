/*
 * Event arguments carrying a cycle count, which the animators fill with their running total of
 * completed cycles.
 */
namespace EvreRex.TransparentControls
{
	public class AnimationCycleArgs : System.EventArgs
	{
		private int m_CycleCount = 0;
		public AnimationCycleArgs() {}
		public AnimationCycleArgs(int aCycleCount)
		{
			m_CycleCount = aCycleCount;
		}
		public int CycleCount { get { return m_CycleCount; } }
	} // class AnimationCycleArgs
} // namespace EvreRex.TransparentControls
