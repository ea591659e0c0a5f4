/*
 * Keeps an ordered list of DataValue items on top of CollectionBase and turns changes to the list
 * or its items into its own PropertyChanged events. Each item is subscribed when inserted or
 * assigned and unsubscribed when removed, replaced or cleared. Size changes report "Count",
 * replacements report an empty name, and item changes report the item's property name prefixed
 * with "DataValue". Between BeginInit and EndInit all events are suppressed, and EndInit raises
 * one empty-name event.
 */
using System;
using System.ComponentModel;
using System.Collections;

namespace EvreRex.Charts
{
	/// <summary>
	/// Collection of data values.
	/// </summary>
	public class DataValueCollection : CollectionBase, INotifyPropertyChanged, ISupportInitialize
	{
		#region Members

		/// <summary>
		/// True between BeginInit and EndInit; while true, OnPropertyChanged raises nothing.
		/// </summary>
		private bool m_bIsInitialized;

		#endregion

		#region INotifyPropertyChanged members

		/// <summary>
		/// Occurs when the collection has beed modified.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the PropertyChanged event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// Notifications made during initialization are dropped, not queued; EndInit stands in
			// for them with a single event.
			if(!m_bIsInitialized && PropertyChanged != null)
				PropertyChanged(this, e);
		}

		/// <summary>
		/// Handles the DataValue.PropertyChanged event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">A System.ComponentModel.PropertyChangedEventArgs that contains the event data.</param>
		private void DataValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// No separator is added, so an item's "Value" change is raised as "DataValueValue" and
			// a fill change as "DataValueFillColor.Color1".
			OnPropertyChanged(new PropertyChangedEventArgs("DataValue" + e.PropertyName));
		}
		
		#endregion

		#region Constructors

		public DataValueCollection() : base()
		{
			m_bIsInitialized = false;
		}

		public DataValueCollection(int capacity) : base(capacity)
		{
		}

		#endregion

		#region Properties

		public DataValue this[int index]
		{
			get
			{
				// An out-of-range index returns null instead of throwing; the setter below has no
				// such check.
				if(index < 0 || index >= List.Count)
					return null;
				else
					return List[index] as DataValue;
			}
			set { List[index] = value; }
		}

		#endregion

		#region Methods

		public int Add(DataValue anItem)
		{
			return List.Add(anItem);
		}

		public virtual bool Contains(DataValue anItem)
		{
			return List.Contains(anItem);
		}

		public virtual int IndexOf(DataValue anItem)
		{
			return List.IndexOf(anItem);
		}

		public virtual void Insert(int index, DataValue anItem)
		{
			List.Insert(index, anItem);
		}

		public virtual void Remove(DataValue anItem)
		{
			List.Remove(anItem);
		}

		protected override void OnClear()
		{
			base.OnClear();

			// OnClear runs before CollectionBase empties the list, so the items are still present
			// here to have their handlers detached.
			foreach(object item in List)
			{
				DataValue dataValue = item as DataValue;
				if(dataValue != null)
					dataValue.PropertyChanged -= new PropertyChangedEventHandler(DataValue_PropertyChanged);
			}

		}

		protected override void OnClearComplete()
		{
			base.OnClearComplete();

			OnPropertyChanged(new PropertyChangedEventArgs("Count"));
		}

		/// <summary>
		/// One handler is added per insertion, so an item inserted twice forwards each of its
		/// changes twice.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);

			DataValue dataValue = value as DataValue;
			if(dataValue != null)
				dataValue.PropertyChanged += new PropertyChangedEventHandler(DataValue_PropertyChanged);

			OnPropertyChanged(new PropertyChangedEventArgs("Count"));
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);

			DataValue oldDataValue = oldValue as DataValue;
			if(oldDataValue != null)
				oldDataValue.PropertyChanged -= new PropertyChangedEventHandler(DataValue_PropertyChanged);

			DataValue newDataValue = newValue as DataValue;
			if(newDataValue != null)
				newDataValue.PropertyChanged += new PropertyChangedEventHandler(DataValue_PropertyChanged);

			// An empty property name conventionally tells listeners that any property may have
			// changed.
			OnPropertyChanged(new PropertyChangedEventArgs(string.Empty));
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);

			DataValue dataValue = value as DataValue;
			if(dataValue != null)
				dataValue.PropertyChanged -= new PropertyChangedEventHandler(DataValue_PropertyChanged);

			OnPropertyChanged(new PropertyChangedEventArgs("Count"));
		}

		/// <summary>
		/// Signals the object that initialization is starting.
		/// </summary>
		public void BeginInit()
		{
			// Suppression is one boolean rather than a counter, so nested BeginInit calls end at
			// the first EndInit.
			m_bIsInitialized = true;
		}

		/// <summary>
		/// Signals the object that initialization is complete.
		/// </summary>
		public void EndInit()
		{
			m_bIsInitialized = false;

			OnPropertyChanged(new PropertyChangedEventArgs(string.Empty));
		}
		#endregion
	}
}
