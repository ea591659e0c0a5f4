using System.Drawing;

namespace EvreRex.LineChart
{
	/// <summary>
	/// Arrows at the edges of the plot area that show there is data beyond the visible range in
	/// that direction.
	/// </summary>
	internal class Indicators
	{
		private readonly Rectangle m_Bounds;

		public Indicators(Rectangle aBounds)
		{
			m_Bounds = aBounds;
		}

		public bool Left { get; set; }
		public bool Right { get; set; }
		public bool Up { get; set; }
		public bool Down { get; set; }

		public void Reset()
		{
			Left = Right = Up = Down = false;
		}

		/// <summary>
		/// Each set arrow points out of the plot from the middle of its edge, KDefaultIndicatorsSpacer
		/// pixels inside it.
		/// </summary>
		public void Draw(Graphics gx)
		{
			int size = Settings.KDefaultIndicatorsSize;
			int spacer = Settings.KDefaultIndicatorsSpacer;
			int midX = m_Bounds.X + m_Bounds.Width / 2;
			int midY = m_Bounds.Y + m_Bounds.Height / 2;
			using (SolidBrush brush = new SolidBrush(Settings.KDefaultIndicatorsColor))
			{
				if (Left)
				{
					int x = m_Bounds.Left + spacer;
					gx.FillPolygon(brush, new Point[] { new Point(x, midY), new Point(x + size, midY - size), new Point(x + size, midY + size) });
				}
				if (Right)
				{
					int x = m_Bounds.Right - spacer;
					gx.FillPolygon(brush, new Point[] { new Point(x, midY), new Point(x - size, midY - size), new Point(x - size, midY + size) });
				}
				if (Up)
				{
					int y = m_Bounds.Top + spacer;
					gx.FillPolygon(brush, new Point[] { new Point(midX, y), new Point(midX - size, y + size), new Point(midX + size, y + size) });
				}
				if (Down)
				{
					int y = m_Bounds.Bottom - spacer;
					gx.FillPolygon(brush, new Point[] { new Point(midX, y), new Point(midX - size, y - size), new Point(midX + size, y - size) });
				}
			}
		}
	}
}
