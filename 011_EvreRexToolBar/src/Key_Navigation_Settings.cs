using System;
using EvreRex.Common.Layout;
using System.ComponentModel;

namespace EvreRex.ToolBar
{
	/// <summary>
	/// Information about the keynavigation
	/// </summary>
	public class KeyNavigationSettings : INotifyPropertyChanged
{
	#region Constants
		/// <summary>
		/// Default KeyNavigation behaviour
		/// </summary>
		private const bool KDefaultKeyNavigation = false;
		
		/// <summary>
		/// Default HighlightedToolIndex value
		/// </summary>
		private const int KDefaultHighlightedToolIndex = -1;

	#endregion

	#region Members
		/// <summary>
		/// Specifies whether KeyNavigation is Enabled or not
		/// </summary>
		private bool m_bKeyNavigation;

		/// <summary>
		/// Settings of the cursor
		/// </summary>
		private CursorSettings m_HighlightingCursor;

		/// <summary>
		/// Index of the currently highlighted Tool
		/// </summary>
		private int m_nHighlightedToolIndex;

		/// <summary>
		/// A reference to the parent control
		/// </summary>
		private ToolBar m_Parent;
		
	#endregion

	#region Constructor
		/// <summary>
		/// Initializes the default key navigation settings.
		/// </summary>
		/// <param name="parent">A reference to the parent control</param>
		public KeyNavigationSettings(
			ToolBar parent)
		{
			m_HighlightingCursor = new CursorSettings();
			// Cursor changes are re-raised as "HighlightingCursor" plus the inner name with no
			// separator, e.g. "HighlightingCursorMargins".
			m_HighlightingCursor.PropertyChanged += new PropertyChangedEventHandler(OnCursorSettingsChanged);;
			m_bKeyNavigation = KDefaultKeyNavigation;
			// -1 means no tool is highlighted.
			m_nHighlightedToolIndex = KDefaultHighlightedToolIndex;
			// The HighlightedToolIndex setter dereferences m_Parent, so a null parent makes it
			// throw.
			m_Parent = parent;
		}
	#endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Default handler of the event PropertyChanged
        /// </summary>
        /// <param name="e">Additional information for the event.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, e);
        }
        #endregion
	/// <summary>
	/// A delegate type for hooking up change notifications.
	/// </summary>
	public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);
    
    /// <summary>
    /// Occurs when a property value is changing.
	/// </summary>
    public event PropertyChangingEventHandler PropertyChanging;
        
    /// <summary>
    /// Default handler of the event PropertyChanging.
    /// </summary>
    /// <param name="e">An PropertyChangingEventArgs that contains the event data.</param>
        protected virtual void OnPropertyChanging(PropertyChangingEventArgs e)
        {
        if (PropertyChanging != null)
            PropertyChanging(this, e);
        }

	#region KeyNavigation
		/// <summary>
		/// Specifies whether KeyNavigation is Enabled or not
		/// </summary>
		[
		Category("Key Navigation"),
		Description("Specifies whether KeyNavigation is Enabled or not.")
		]
		public bool KeyNavigation 
		{
			set	
			{
				if (value != m_bKeyNavigation)
				{
					m_bKeyNavigation = value;
					OnPropertyChanged(new PropertyChangedEventArgs("KeyNavigation"));
				}
			}
			get	
			{
				return m_bKeyNavigation;
			}	
		}
		
		/// <summary>
		/// Called to determine if the KeyNavigation property should be serialized. 
		/// </summary>
		/// <returns>true if the property differs from its default value; otherwise false.</returns>
		protected virtual bool ShouldSerializeKeyNavigation()
		{
			// The default is false, so this is the same as comparing with the default.
			return KeyNavigation;
		}

		/// <summary>
		/// Reset the KeyNavigation property.
		/// </summary>
		protected virtual void ResetKeyNavigation()
		{
			KeyNavigation = KDefaultKeyNavigation;
		}
	#endregion
		
	#region HighlightingCursor
		/// <summary>
		/// Settings of the cursor.
		/// </summary>
		[
		Category("Layout"),
		Description("Specifies highlighting cursor settings")
		]
		public CursorSettings HighlightingCursor
		{
			get
			{
				return m_HighlightingCursor;
			}
		}
		
		/// <summary>
		/// Reset the HighlightingCursor property.
		/// </summary>
		protected virtual void ResetHighlightingCursor()
		{
			HighlightingCursor.ResetCursorSettings();
		}
	#endregion
		
	#region HighlightedToolIndex
		/// <summary>
		/// Index of the currently highlighted Tool
		/// </summary>
		public int HighlightedToolIndex
		{
			set
			{
				// Only indexes from 0 to Tools.Count - 1 that differ from the current one are
				// taken. Anything else is ignored without an error or an event. With no tools, no
				// value is accepted.
				if (m_nHighlightedToolIndex != value &&
					value >= 0 && value < m_Parent.Tools.Count)
				{
					// Listeners see the old and new index and can set Cancel to keep the current
					// one.
					PropertyChangingEventArgs changingArgs = new PropertyChangingEventArgs("HighlightedToolIndex");
					changingArgs.OldValue = m_nHighlightedToolIndex;
					changingArgs.NewValue = value;
					OnPropertyChanging(changingArgs);
					if (!changingArgs.Cancel)
					{
						m_nHighlightedToolIndex = value;
						// Page p holds indexes p*ToolsPerPage to (p+1)*ToolsPerPage - 1. With 4
						// per page, page 1 holds 4..7, and index 9 moves to page 9/4 = 2.
						// ToolsPerPage must be above zero, or the division throws.
						if (HighlightedToolIndex > (m_Parent.ActivePage + 1) * m_Parent.ToolsPerPage - 1 ||
							HighlightedToolIndex < (m_Parent.ActivePage) * m_Parent.ToolsPerPage)
						{
							m_Parent.ActivePage = HighlightedToolIndex/m_Parent.ToolsPerPage;
						}
						// Raised after the page switch, so listeners already see the page that
						// holds the tool.
						OnPropertyChanged(new PropertyChangedEventArgs("HighlightedToolIndex"));
					}
				}
			}
			get
			{
				return m_nHighlightedToolIndex;
			}
		}
		
		/// <summary>
		/// Called to determine if the HighlightedToolIndex property should be serialized. 
		/// </summary>
		/// <returns>true if the property differs from its default value; otherwise false.</returns>
		protected virtual bool ShouldSerializeHighlightedToolIndex()
		{
			return HighlightedToolIndex != KDefaultHighlightedToolIndex;
		}

		/// <summary>
		/// Reset the HighlightedToolIndex property.
		/// </summary>
		protected virtual void ResetHighlightedToolIndex()
		{
			if (m_nHighlightedToolIndex != KDefaultHighlightedToolIndex)
			{
				m_nHighlightedToolIndex = KDefaultHighlightedToolIndex;
				OnPropertyChanged(new PropertyChangedEventArgs("HighlightedToolIndex"));
			}
		}
	#endregion
	
		/// <summary>
		/// String represention of KeyNavigationSettings
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "Key Navigation: " 
				+ ((KeyNavigation == true) ? "Enabled" : "Disabled");
		}

		/// <summary>
		/// Resets all the KeyNavigationSettings-properties to it's default values.
		/// </summary>
		public virtual void ResetToDefault()
		{
			ResetHighlightedToolIndex();
			ResetKeyNavigation();
			HighlightingCursor.ResetCursorSettings();
		}

		/// <summary>
		/// The inner property name is appended to "HighlightingCursor".
		/// </summary>
		private void OnCursorSettingsChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(new PropertyChangedEventArgs("HighlightingCursor" + e.PropertyName));
		}
		
	}
}
