using System.Collections;
using System.Drawing;

namespace EvreRex.TouchList
{
	/// <summary>
	/// Collection of Brushes
	/// </summary>
	internal class Brushes
	{
		private static Hashtable m_htBrushes;

		static Brushes()
		{
			m_htBrushes = new Hashtable();
		}

		/// <summary>
		/// Returns solid brush with the specified aColor, aColor. If aColor isn't exist in Collection, automatically creates it.
		/// </summary>
		public static SolidBrush GetSolidBrush(Color aColor)
		{
			// A color not yet cached reads as null here. Each brush is created once per color and
			// reused on later calls.
			if (m_htBrushes[aColor] != null)
			{
				return (SolidBrush)m_htBrushes[aColor];
			}

			SolidBrush solidBrush = new SolidBrush(aColor);
			m_htBrushes[aColor] = solidBrush;

			return solidBrush;
		}

		public static void Dispose()
		{
			// Only the table is emptied; the next request for a color creates a new brush.
			m_htBrushes.Clear();
		}

	}

	/// <summary>
	/// Collection of Pens and brushes
	/// </summary>
	internal class PenBrushUtils
	{
		/// <summary>
		/// These tables are separate from the Brushes cache, so one color can end up with two brush
		/// instances.
		/// </summary>
		public static Hashtable m_Brushes = new Hashtable();
		public static Hashtable m_Pens = new Hashtable();

		public static SolidBrush GetSolidBrush(Color aColor)
		{
			if (!m_Brushes.ContainsKey(aColor))
			{
				m_Brushes.Add(aColor, new SolidBrush(aColor));
			}

			return m_Brushes[aColor] as SolidBrush;
		}

		public static Pen GetPen(Color aColor)
		{
			if (!m_Pens.ContainsKey(aColor))
			{
				m_Pens.Add(aColor, new Pen(aColor));
			}

			return m_Pens[aColor] as Pen;
		}
	}
}
