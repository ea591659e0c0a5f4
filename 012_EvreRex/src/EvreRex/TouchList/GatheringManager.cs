/*
 * Turns strings in the form "int|string|string|int" into parsed rows and serves their fields to
 * the list on request. Setting Items rebuilds the row list at once. GatheringItem then picks one
 * field of a row by the style's DisplayMember.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using EvreRex.Common;

namespace EvreRex.TouchList
{
	/// <summary>
	/// Collects Items Display
	/// </summary>
	internal class GatheringManager : IGatheringItem
	{
		public GatheringManager()
		{

		}

		private String[] m_Items;
		internal String[] Items
		{
			get
			{
				return m_Items;
			}
			// Each assignment discards every parsed row and reparses the whole array.
			set
			{
				m_Items = value;
				UpdateRows();
			}
		}

		internal PngImageList m_ImageList;


		internal List<LiteRowItem> m_Rows = new List<LiteRowItem>();

		private void UpdateRows()
		{
			m_Rows.Clear();
			for (int i = 0; i < m_Items.Length; i++)
			{
				LiteRowItem row=ConvertItemToRow(m_Items[i]);
				Boolean acceptable = !row.IsEmpty;
				// A rejected string is skipped, so later rows move up. For Items {"1|a|b|2",
				// "bad", "3|c|d|4"}, m_Rows holds two rows and row index 1 is "3|c|d|4".
				if (!acceptable)
				{
					MessageBox.Show("Warning: Bad format in Items collection! (Row number: " + i.ToString() + ") [Row format should be: int | string | string | int]", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
					continue;
				}

				m_Rows.Add(row);
			}
		}

		private LiteRowItem ConvertItemToRow(String anItem)
		{
			String[] splitedItem=anItem.Split('|');
			LiteRowItem row=new LiteRowItem();
			// With fewer than four fields the row keeps IsEmpty true and is rejected by
			// UpdateRows; fields past the fourth are ignored.
			if (splitedItem.Length < 4)
				return row;

			// A first or fourth field that is not an integer makes Convert.ToInt32 throw, and the
			// exception leaves the Items setter. For "5|Name|Detail|7" the row gets 5, "Name",
			// "Detail" and 7.
			row.LeftImageIndex = Convert.ToInt32(splitedItem[0]);
			row.Text1 = splitedItem[1];
			row.Text2 = splitedItem[2];
			row.RightImageIndex = Convert.ToInt32(splitedItem[3]);
			row.IsEmpty = false;

			return row;

		}

		public void GatheringItem(out RowItem anItem, int aRowIndex, ItemStyle aRowItemStyle, bool anIsSelectedRow)
		{
			// A fresh RowItem is always returned; an out-of-range index or an unlisted
			// DisplayMember leaves its Data unassigned.
			anItem = new RowItem();
			if (aRowIndex < 0 || aRowIndex >= m_Rows.Count) return;
			switch (aRowItemStyle.DisplayMember)
			{
				case "LeftImageIndex":
					anItem.Data = m_Rows[aRowIndex].LeftImageIndex;
					break;
				case "Text1":
					anItem.Data = m_Rows[aRowIndex].Text1;
					break;
				case "Text2":
					anItem.Data = m_Rows[aRowIndex].Text2;
					break;
				case "RightImageIndex":
					anItem.Data = m_Rows[aRowIndex].RightImageIndex;
					break;
			}
		}

		
	}

	/// <summary>
	/// Row Inline Items Crationals
	/// </summary>
	internal  class LiteRowItem
	{

		/// <summary>
		/// Sets as true when user set bad Item (in Items Collection)
		/// </summary>
		public Boolean IsEmpty = true;

		/// <summary>
		/// -1 and empty strings stand for an unfilled row; the four-argument constructor clears
		/// IsEmpty, the empty one does not.
		/// </summary>
		public int LeftImageIndex = -1;
		public String Text1 = String.Empty;
		public String Text2 = String.Empty;
		public int RightImageIndex = -1;


		public LiteRowItem() { }
		public LiteRowItem(int aLeftImageIndex, String aText1, String aText2, int aRightImageIndex)
		{
			LeftImageIndex = aLeftImageIndex;
			Text1 = aText1;
			Text2 = aText2;
			RightImageIndex = aRightImageIndex;
			IsEmpty = false;
		}
	}

}
