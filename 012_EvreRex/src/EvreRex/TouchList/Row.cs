using System;
using System.Collections.Generic;

namespace EvreRex.TouchList
{
	/// <summary>
	/// Represents each row in TouchList
	/// </summary>
	public class Row
	{
		/// <summary>
		/// Default index of Normal style in ItemStyles Dictionary
		/// </summary>
		public static int DefaultNormalRowStyle = 0;

		/// <summary>
		/// Default index of Selected style in ItemStyles Dictionary
		/// </summary>
		public static int DefaultSelectedRowStyle = 1;

		/// <summary>
		/// Style indexes are copied from the static defaults here, so changing a default later
		/// affects only rows created afterward.
		/// </summary>
		public Row()
		{
			NormalRowStyle = DefaultNormalRowStyle;
			SelectedRowStyle = DefaultSelectedRowStyle;
		}

		public Row(int aNormalRowStyle , int aSelectedRowStyle)
		{
			this.NormalRowStyle = aNormalRowStyle;
			this.SelectedRowStyle = aSelectedRowStyle;
		}


		public int NormalRowStyle;
		public int SelectedRowStyle;

		/// <summary>
		/// Every row gets its own empty dictionary of items keyed by string.
		/// </summary>
		public Dictionary<String, RowItem> Items = new Dictionary<string, RowItem>();

		public Object Tag;

		/// <summary>
		/// Sets as true when user set bad Item (in Items Collection)
		/// </summary>
		internal Boolean IsEmpty = true;

		public Boolean IsSelectable = true;

		
	}
}
