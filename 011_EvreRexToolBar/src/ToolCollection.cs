using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace EvreRex.ToolBar
{
	/// <summary>
	/// A strongly typed collection of ToolBarButton objects.
	/// </summary>
	public class ToolCollection : CollectionBase, INotifyPropertyChanged, IDisposable
	{
		#region Variable Declarations

		/// <summary>
		/// Whether the collection has already been disposed.
		/// </summary>
		private bool m_bDisposed;

		#endregion

		/// <summary>
		/// Initializes a new instance of the ToolBarButtonCollection class.
		/// </summary>
		public ToolCollection()
		{
			this.m_bDisposed = false;
		}

		/// <summary>
		/// Adds a ToolBarButton to the end of the ToolBarButtonCollection.
		/// </summary>
		/// <param name="value">The ToolBarButton to be added to the end of the ToolBarButtonCollection. </param>
		/// <returns>The zero-based index of the newly added item. </returns>
		public int Add(Tool value)
		{
			// CollectionBase validation rejects null with ArgumentNullException before
			// OnInsertComplete runs.
			return (base.List.Add(value));
		}

		/// <summary>
		/// The OnInsertComplete function.
		/// </summary>
		/// <param name="index">The Index value.</param>
		/// <param name="value">The Value.</param>
		protected override void OnInsertComplete(int index, object value) {
			base.OnInsertComplete(index, value);
			// Each inserted tool is hooked so its own changes come back out through this
			// collection's PropertyChanged; OnRemove and OnClear undo this.
			this[index].PropertyChanged += new PropertyChangedEventHandler(OnToolPropertyChanged);
			this.OnPropertyChanged(new PropertyChangedEventArgs("AddTool"));
		}

		/// <summary>
		/// The OnRemoveComplete function.
		/// </summary>
		/// <param name="index">The Index value.</param>
		/// <param name="value">The Value.</param>
		protected override void OnRemoveComplete(int index, object value) {
			base.OnRemoveComplete(index, value);
			this.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
		}

		void 
			OnToolPropertyChanged(object sender, PropertyChangedEventArgs e) {
			// A tool raising "Text" is passed on as "Tool.Text", so listeners can tell tool
			// changes from the collection's own "AddTool" and "Count".
			this.OnPropertyChanged(
				new PropertyChangedEventArgs("Tool." + e.PropertyName));
		}

		/// <summary>
		/// Determines the index of a specific item in the ToolBarButtonCollection.
		/// </summary>
		/// <param name="value">The ToolBarButton to locate in the ToolBarButtonCollection. </param>
		/// <returns>The zero-based index of value if found in the ToolBarButtonCollection; otherwise, -1.</returns>
		public int IndexOf(Tool value)
		{
			return base.List.IndexOf(value);
		}

		/// <summary>
		/// Inserts a ToolBarButton into the ToolBarButtonCollection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index where value should be inserted.</param>
		/// <param name="value">The ToolBarButton to insert into the ToolBarButtonCollection.</param>
		public void Insert(int index, Tool value)
		{
			base.List.Insert(index, value);
		}

		/// <summary>
		/// Removes a specific ToolBarButton from the ToolBarButtonCollection.
		/// </summary>
		/// <param name="value">The ToolBarButton to remove from the ToolBarButtonCollection.</param>
		public void Remove(Tool value)
		{
			base.List.Remove(value);
		}

		
		/// <summary>
		/// Removes a ToolBarButton at the specific index.
		/// </summary>
		/// <param name="index">The zero-based index of the ToolBarButton to remove.</param>
		public void RemoveAt(int index)
		{
			// The indexer checks the range first, then removal goes through OnRemove. If the same
			// tool is held twice, its first occurrence is removed, which may lie before index.
			this.Remove(this[index]);
		}

		/// <summary>
		/// The OnClear function.
		/// </summary>
		protected override void OnClear() {
			base.OnClear();

			// OnClear runs before the list is emptied, so every tool can still be enumerated here
			// and unhooked; after the clear, no handler would remain reachable.
			foreach (Tool oT in this) 
			{
				oT.PropertyChanged -= new PropertyChangedEventHandler(OnToolPropertyChanged);

			}
		}
    
		/// <summary>
		/// The OnClearComplete function.
		/// </summary>
		protected override void OnClearComplete() {
			base.OnClearComplete();
			
			this.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
		}
       
		/// <summary>
		/// The OnRemove function.
		/// </summary>
		/// <param name="index">The Index value.</param>
		/// <param name="value">The Value.</param>
		protected override void OnRemove(int index, object value) {
			((Tool)value).PropertyChanged -= new PropertyChangedEventHandler(OnToolPropertyChanged);
			// The handler is detached before the base removal, while the tool is still held, so a
			// removed tool no longer notifies the toolbar.
			base.OnRemove(index, value);
		}

		/// <summary>
		/// Determines whether the ToolBarButtonCollection contains a specific ToolBarButton.
		/// </summary>
		/// <param name="value">The ToolBarButton to locate in the ToolBarButtonCollection.</param>
		/// <returns>true if value is found in the ToolBarButtonCollection; otherwise, false.</returns>
		public bool Contains(Tool value)
		{
			return base.List.Contains(value);
		}

		// Represents the indexer, allowing specified ToolBarButton objects to be accessed by using the [] syntax.
		/// <summary>
		/// Represents the indexer, allowing specified Tool objects to be accessed by using the [] syntax.
		/// </summary>
		public Tool this[int index]
		{
			get
			{
				// The appropriate item is retrieved from the underlying List object.
				if ((index >= 0) && (index < base.List.Count))
					return ((Tool)(base.List[index]));
				else
					throw new ArgumentOutOfRangeException();
			}
      
			set
			{
				// The appropriate item is set in the underlying List object.
				if ((index >= 0) && (index < base.List.Count))
				{
					((Tool)base.List[index]).PropertyChanged -= new PropertyChangedEventHandler(OnToolPropertyChanged);
					((Tool)base.List[index]).Dispose();
					// The tool being replaced is disposed before the slot takes the new value.
					base.List[index] = value;
					value.PropertyChanged += new PropertyChangedEventHandler(OnToolPropertyChanged);
				}
				else
					throw new ArgumentOutOfRangeException();
			}
		}

		#region Event Handling

		/// <summary>
		/// A mechanism to inform a ToolBar that a property of a conatined ToolBarButton has changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the PropertyChanged event.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e) {
			if(PropertyChanged != null)
				PropertyChanged(this, e);
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Be a good citizen.
		/// </summary>
		public void Dispose() 
		{
			// Clean up base Objects
			Dispose(true);
			// The finalizer would only call Dispose(false) again, so it is skipped.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Helper function.
		/// </summary>
		/// <param name="bDisposing">The bDisposing value.</param>
		protected virtual void Dispose(bool bDisposing) 
		{
			if(!m_bDisposed) 
			{
				// Clear runs only on explicit disposal, so tools are unhooked and listeners get
				// "Count"; the finalizer path leaves other managed objects alone.
				if (bDisposing) 
				{
					// Clean up mgd GC object
					this.Clear();
				}
			} 
			// Set on both paths, so a later Dispose call does nothing.
			m_bDisposed = true;
		}

		/// <summary>
		/// Use C# destructor syntax for finalization code. This destructor (finalizer) will run only
		/// if the Dispose method does not get called. It gives your base class the opportunity to
		/// finalize.
		/// </summary>
		~ToolCollection() 
		{
			Dispose(false);
		}

		#endregion
	}

}
