using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;

namespace EvreRex.LineChart
{
	/// <summary>
	/// A list that reports a change when an item is added, removed or replaced, and when an item
	/// that notifies changes one of its properties.
	/// </summary>
	public class NotifyingCollection<T> : Collection<T>, INotifyPropertyChanged where T : class
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			Hook(item, true);
			OnPropertyChanged("Items");
		}

		protected override void RemoveItem(int index)
		{
			Hook(this[index], false);
			base.RemoveItem(index);
			OnPropertyChanged("Items");
		}

		protected override void SetItem(int index, T item)
		{
			Hook(this[index], false);
			base.SetItem(index, item);
			Hook(item, true);
			OnPropertyChanged("Items");
		}

		protected override void ClearItems()
		{
			foreach (T item in this)
				Hook(item, false);
			base.ClearItems();
			OnPropertyChanged("Items");
		}

		private void Hook(T item, bool aSubscribe)
		{
			INotifyPropertyChanged notifying = item as INotifyPropertyChanged;
			if (notifying == null)
				return;
			if (aSubscribe)
				notifying.PropertyChanged += new PropertyChangedEventHandler(Item_PropertyChanged);
			else
				notifying.PropertyChanged -= new PropertyChangedEventHandler(Item_PropertyChanged);
		}

		private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(e.PropertyName);
		}

		protected virtual void OnPropertyChanged(string aProperty)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(aProperty));
		}
	}

	public class LimitLineCollection : NotifyingCollection<LimitLine>
	{
	}

	public class RegionCollection : NotifyingCollection<Region>
	{
		/// <summary>
		/// The region with the given name, or null.
		/// </summary>
		public Region this[string aName]
		{
			get
			{
				foreach (Region region in this)
				{
					if (region.Name == aName)
						return region;
				}
				return null;
			}
		}
	}

	/// <summary>
	/// The y axes of a chart; an axis added here is given the chart as parent and laid out.
	/// </summary>
	public class YAxisCollection : NotifyingCollection<YAxis>
	{
		private readonly ChartBase m_Parent;

		public YAxisCollection(ChartBase aParent)
		{
			m_Parent = aParent;
		}

		protected override void InsertItem(int index, YAxis item)
		{
			base.InsertItem(index, item);
			LineChart chart = m_Parent as LineChart;
			if (chart != null && object.ReferenceEquals(chart.YAxis, this))
				chart.RefreshYAxis();
		}
	}

	/// <summary>
	/// The data series of a chart.
	/// </summary>
	public class DataSeriesCollection : NotifyingCollection<DataSeries>
	{
		private readonly ChartBase m_Parent;

		public DataSeriesCollection(ChartBase aParent)
		{
			m_Parent = aParent;
		}

		public ChartBase Parent
		{
			get { return m_Parent; }
		}
	}

	/// <summary>
	/// The points of one series, kept in the order of their x values.
	/// </summary>
	public class DataItemCollection : Collection<DataItem>
	{
		/// <summary>
		/// The newest point, or null when there is none.
		/// </summary>
		public DataItem Last
		{
			get { return Count > 0 ? this[Count - 1] : null; }
		}
	}

	/// <summary>
	/// Shapes laid out in rows, as a legend lists its items.
	/// </summary>
	public class ShapeCollection : Collection<Shape>
	{
		private int m_FittingCount;

		/// <summary>
		/// Places the shapes left to right in rows inside aBounds; those after the first that does
		/// not fit are not rendered.
		/// </summary>
		public void WrapItems(Rectangle aBounds)
		{
			ShapeWrapper wrapper = new ShapeWrapper(aBounds);
			m_FittingCount = 0;
			foreach (Shape shape in this)
			{
				if (!wrapper.Wrap(shape))
					break;
				m_FittingCount++;
			}
		}

		public void Render(Graphics gx)
		{
			for (int i = 0; i < m_FittingCount && i < Count; i++)
				this[i].Draw(gx);
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			m_FittingCount = 0;
		}
	}
}
