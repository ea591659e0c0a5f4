/*
 * Draws dashed or dotted straight lines onto a Bitmap, using a repeating on/off bool pattern to
 * decide which pixels are set. DrawPatternLine clips the segment to the bitmap and walks it with
 * an integer Bresenham loop. For each step it reads the pattern at NextPatternIndex. The index is
 * kept between calls, so consecutive segments continue the dash phase instead of restarting it.
 * Assigning a new LinePattern resets the index to zero.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace EvreRex.LineChart
{
	public class PatternedLine : INotifyPropertyChanged
	{
		private bool[] m_LinePattern;
		private int m_NextPatternIndex;
		/// <summary>
		/// Default pattern: eight pixels on, then eight off.
		/// </summary>
		private bool[] m_DefaultLinePattern = new bool[] { true, true, true, true, true, true, true, true, false, false, false, false, false, false, false, false };

		public PatternedLine(bool[] linePattern)
			: this()
		{
			LinePattern = linePattern;
		}

		public PatternedLine()
		{
			m_LinePattern = m_DefaultLinePattern;
			m_NextPatternIndex = 0;
		}

		public bool[] LinePattern
		{
			get
			{
				return m_LinePattern;
			}

			set
			{
				if (value != m_LinePattern)
				{
					m_LinePattern = value;
					m_NextPatternIndex = 0;
					OnPropertyChanged("LinePattern");
				}
			}
		}

		public int NextPatternIndex
		{
			get { return m_NextPatternIndex; }
			set
			{
				if (m_LinePattern == null)
					return;
				// Wraps any value into 0..Length-1. With 16 entries, 18 becomes 2 and -3 becomes
				// 13, because C# % keeps the sign of the dividend.
				int i = value % m_LinePattern.Length;
				if (i != m_NextPatternIndex)
				{
					if (i < 0)
						m_NextPatternIndex = m_LinePattern.Length + i;
					else
						m_NextPatternIndex = i;
				}
			}
		}

		/// <summary>
		/// Chebyshev length of a segment, which is the number of Bresenham steps after the first
		/// pixel: (0,0)-(5,3) gives 5. A coordinate at an int extreme returns int.MinValue instead,
		/// since the subtraction could overflow.
		/// </summary>
		public static int GetPointCount(int x0, int y0, int x1, int y1)
		{
			if (x0 == int.MinValue || x0 == int.MaxValue ||
				y0 == int.MinValue || y0 == int.MaxValue ||
				x1 == int.MinValue || x1 == int.MaxValue ||
				y1 == int.MinValue || y1 == int.MaxValue) return int.MinValue;

			return Math.Max(Math.Abs(x1 - x0), Math.Abs(y1 - y0));
		}

		public void DrawPatternLine(Bitmap bmp, Color color,
			int x0o, int y0o, int x1o, int y1o, bool highlighted)
		{
			int x0, y0, x1, y1, xt, yt;
			x0 = x0o;
			y0 = y0o;
			x1 = x1o;
			y1 = y1o;

			int pointCount = GetPointCount(x0, y0, x1, y1);

			Point start_point = new Point(x0o, y0o);
			Point end_point = new Point(x1o, y1o);
			if (!CohenSutherland.ClipLine(new Rectangle(0, 0, bmp.Width - 1, bmp.Height - 1), ref start_point, ref end_point))
				return;

			x0 = start_point.X;
			y0 = start_point.Y;
			x1 = end_point.X;
			y1 = end_point.Y;

			int patternIndex = 0;
			bool steep = Math.Abs(y1 - y0) > Math.Abs(x1 - x0);
			patternIndex = NextPatternIndex;

			if (steep)
			{
				// For steep lines drawn upward, the swap below makes the loop start from the
				// original end. So the index starts a full segment ahead, minus any part clipped
				// off that end, and then counts down.
				if (y0o > y1o)
				{
					NextPatternIndex += (LinePattern == null ? 0 : pointCount % LinePattern.Length);
					if (x1 != x1o || y1 != y1o)
					{
						NextPatternIndex -= GetPointCount(x1, y1, x1o, y1o);
					}
				}
				else
				{
					if (x0 != x0o || y0 != y0o)
						NextPatternIndex += GetPointCount(x0, y0, x0o, y0o);
				}
				xt = x0;
				x0 = y0;
				y0 = xt;
				xt = x1;
				x1 = y1;
				y1 = xt;
			}
			else
			{
				// Skips the pattern positions of any part clipped off before the start, so
				// clipping does not shift the dashes.
				if (x0 != x0o || y0 != y0o)
					NextPatternIndex += GetPointCount(x0, y0, x0o, y0o);
			}

			if (x0 > x1)
			{
				xt = x0;
				x0 = x1;
				x1 = xt;
				yt = y0;
				y0 = y1;
				y1 = yt;
			}

			int dx = x1 - x0;
			int dy = Math.Abs(y1 - y0);

			int error = dx / 2;
			int ystep = (y0 < y1) ? 1 : -1;

			int y = y0;
			int x;
			int pX;
			int pY;
			for (x = x0; x <= x1; ++x)
			{
				pX = steep ? y : x;
				pY = steep ? x : y;

				if (pX < 0 || pX > bmp.Width - 1 || pY < 0 || pY > bmp.Height - 1)
					continue;

				if (LinePattern != null && LinePattern[NextPatternIndex])
				{
					bmp.SetPixel(pX, pY, color);

					// Highlighting thickens the line by one pixel across its direction: to the
					// left of a steep line, above a shallow one.
					if (highlighted)
					{
						if (steep)
						{
							if (pX - 1 >= 0)
								bmp.SetPixel(pX - 1, pY, color);
						}
						else
						{
							if (pY - 1 >= 0)
								bmp.SetPixel(pX, pY - 1, color);
						}
					}
				}

				error = error - dy;
				if (error < 0)
				{
					y += ystep;
					error += dx;
				}

				if (steep && y0o > y1o)
					NextPatternIndex--;
				else
					NextPatternIndex++;
			}

			// Leaves the index at the end of the whole unclipped segment, so the next call
			// continues the phase whatever was clipped.
			NextPatternIndex = patternIndex + pointCount;

			return;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (null != PropertyChanged)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
