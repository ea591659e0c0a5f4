/*
 * Event argument classes for the list's editing and gathering events. The begin and end editing
 * arguments carry the item style and edited row item, plus a writable flag that defaults to true,
 * so a handler only has to act to veto. EditingBegunEventArgs only reports which style and row
 * item went into editing. GatheringItemEventArgs works the other way round: the list fills in the
 * row index, style and selection state, and the handler hands back the row's content through Item.
 */
using System;
using System.Windows.Forms;

namespace EvreRex.TouchList
{
	/// <summary>
	/// Arguments for strating editor in AutoEditable item
	/// </summary>
	public class AutoEditingBeginEventArgs
	{
		private AutoEditableItemStyle m_AutoEditableItemStyle;
		public AutoEditableItemStyle AutoEditableItemStyle
		{
			get
			{
				return m_AutoEditableItemStyle;
			}
		}

		private RowItem m_EditedRowItem;
		public RowItem EditedRowItem
		{
			get
			{
				return m_EditedRowItem;
			}
		}

		/// <summary>
		/// if set to false, editor won't show
		/// </summary>
		private Boolean m_ShouldEditingBegin=true;
		/// <summary>
		/// Style and row item are set only here; their properties have no setters, so a handler
		/// cannot swap which item is being edited.
		/// </summary>
		public AutoEditingBeginEventArgs(AutoEditableItemStyle anAutoEditableItemStyle , RowItem aRowItem)
		{
			m_AutoEditableItemStyle = anAutoEditableItemStyle;
			m_EditedRowItem = aRowItem;
		}

		public Boolean ShouldEditingBegin
		{
			get
			{
				return m_ShouldEditingBegin;
			}
			set
			{
				m_ShouldEditingBegin = value;
			}
		}
	}

	/// <summary>
	/// Argument for ending editor
	/// </summary>
	public class AutoEditingEndEventArgs
	{
		private AutoEditableItemStyle m_AutoEditableItemStyle;
		public AutoEditableItemStyle AutoEditableItemStyle
		{
			get
			{
				return m_AutoEditableItemStyle;
			}
		}

		private RowItem m_EditedRowItem;
		public RowItem EditedRowItem
		{
			get
			{
				return m_EditedRowItem;
			}
		}

		/// <summary>
		/// Starts as true, so edits are kept unless a handler sets SaveChanges to false.
		/// </summary>
		private Boolean m_SaveChanges=true;
		public AutoEditingEndEventArgs(AutoEditableItemStyle anAutoEditableItemStyle , RowItem aRowItem)
		{
			m_AutoEditableItemStyle = anAutoEditableItemStyle;
			m_EditedRowItem = aRowItem;
		}

		public Boolean SaveChanges
		{
			get
			{
				return m_SaveChanges;
			}
			set
			{
				m_SaveChanges = value;
			}
		}
	}

	/// <summary>
	/// Arguments for begun editing in Editable item
	/// </summary>
	public class EditingBegunEventArgs
	{
		private EditableItemStyle m_EditableItemStyle;
		public EditableItemStyle EditableItemStyle
		{
			get
			{
				return m_EditableItemStyle;
			}
		}

		private RowItem m_EditedRowItem;
		public RowItem EditedRowItem
		{
			get
			{
				return m_EditedRowItem;
			}
		}

		/// <summary>
		/// Unlike the two classes above, this one has no flag a handler can change.
		/// </summary>
		public EditingBegunEventArgs(EditableItemStyle anEditableItemStyle, RowItem aRowItem)
		{
			m_EditableItemStyle = anEditableItemStyle;
			m_EditedRowItem = aRowItem;
		}
	}

	/// <summary>
	///  Arguments for Gathering item event
	/// </summary>
	public class GatheringItemEventArgs : System.EventArgs
	{
		/// <summary>
		/// Item is left null by the constructor and stays null unless a handler assigns it.
		/// </summary>
		public GatheringItemEventArgs(int aRowIndex,ItemStyle aRowItemStyle,Boolean anIsSelectedRow)
		{
			m_RowIndex=aRowIndex;
			m_RowItemStyle = aRowItemStyle;
			m_IsSelectedRow = anIsSelectedRow;
		}

		private int m_RowIndex;
		public int RowIndex
		{
			get
			{
				return m_RowIndex;
			}
		}

		private ItemStyle m_RowItemStyle;
		public ItemStyle RowItemStyle
		{
			get
			{
				return m_RowItemStyle;
			}
		}

		private Boolean m_IsSelectedRow = false;
		public Boolean IsSelectedRow
		{
			get
			{
				return m_IsSelectedRow;
			}
		}

		/// <summary>
		/// The only writable member, through which the handler returns the row's content.
		/// </summary>
		private RowItem m_Item;
		public RowItem Item
		{
			get
			{
				return m_Item;
			}
			set
			{
				m_Item = value;
			}
		}
	}

}
