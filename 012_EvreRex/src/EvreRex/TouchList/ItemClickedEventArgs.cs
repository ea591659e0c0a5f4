/*
 * Carries a click on a list item: the item's style, the row index, the row item and the row offset
 * as a point.
 */
using System;
using System.Drawing;

namespace EvreRex.TouchList
{
	/// <summary>
	/// Arguments for Clicking item
	/// </summary>
	public class ItemClickedEventArgs : System.EventArgs
	{
		private ItemStyle m_ItemStyle;
		public ItemStyle ItemStyle
		{
			get
			{
				return m_ItemStyle;
			}
		}

		/// <summary>
		/// The -1 default is always replaced by the constructor's argument.
		/// </summary>
		private int m_RowIndex = -1;
		public int RowIndex
		{
			get
			{
				return m_RowIndex;
			}
		}

		private RowItem m_RowItem;
		public RowItem RowItem
		{
			get
			{
				return m_RowItem;
			}
		}

		/// <summary>
		/// Stored as a Point exactly as passed in; no conversion is done here.
		/// </summary>
		private Point m_RowOffset;
		public Point RowOffset
		{
			get
			{
				return m_RowOffset;
			}
		}

		public ItemClickedEventArgs(ItemStyle anItemStyle, int aRowIndex,RowItem aRowItem,Point aRowOffset)
		{
			m_ItemStyle = anItemStyle;
			m_RowIndex = aRowIndex;
			m_RowItem = aRowItem;
			m_RowOffset = aRowOffset;
		}
	}
}
