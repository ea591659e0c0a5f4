using System.ComponentModel;
using System.Drawing;

namespace EvreRex.LineChart
{
	/// <summary>
	/// One line of the chart: its points, the y axis they are scaled on, and how the line is
	/// drawn.
	/// </summary>
	public class DataSeries : INotifyPropertyChanged
	{
		private string m_Name = Settings.KDefaultDataSeriesName;
		private Color m_Color = Settings.KDefaultDataSeriesColor;
		private float m_Width = Settings.KDefaultDataSeriesWidthLine;
		private bool m_Visible = Settings.KDefaultDataSeriesVisible;
		private bool m_Highlighted;
		private InterpolationMode m_InterpolationMode = Settings.KDefaultDataSeriesInterpolationMode;
		private YAxis m_YAxis;
		private bool[] m_LinePattern;
		private Shape m_Bullet;
		private object m_Tag = Settings.KDefaultDataSeriesTag;
		private readonly DataItemCollection m_DataItems = new DataItemCollection();

		public DataSeries()
		{
		}

		public DataSeries(string aName, Color aColor, YAxis aYAxis) : this()
		{
			m_Name = aName;
			m_Color = aColor;
			m_YAxis = aYAxis;
		}

		public virtual string Name
		{
			get { return m_Name; }
			set { if (m_Name != value) { m_Name = value; OnPropertyChanged("Name"); } }
		}

		public virtual Color Color
		{
			get { return m_Color; }
			set { if (m_Color != value) { m_Color = value; OnPropertyChanged("Color"); } }
		}

		/// <summary>
		/// Pen width of the line in pixels.
		/// </summary>
		public virtual float Width
		{
			get { return m_Width; }
			set { if (m_Width != value) { m_Width = value; OnPropertyChanged("Width"); } }
		}

		public virtual bool Visible
		{
			get { return m_Visible; }
			set { if (m_Visible != value) { m_Visible = value; OnPropertyChanged("Visible"); } }
		}

		/// <summary>
		/// A highlighted series draws its patterned line emphasised.
		/// </summary>
		public virtual bool Highlighted
		{
			get { return m_Highlighted; }
			set { if (m_Highlighted != value) { m_Highlighted = value; OnPropertyChanged("Highlighted"); } }
		}

		public virtual InterpolationMode InterpolationMode
		{
			get { return m_InterpolationMode; }
			set { if (m_InterpolationMode != value) { m_InterpolationMode = value; OnPropertyChanged("InterpolationMode"); } }
		}

		/// <summary>
		/// The y axis that scales this series; a series without one is not drawn.
		/// </summary>
		public virtual YAxis YAxis
		{
			get { return m_YAxis; }
			set { if (m_YAxis != value) { m_YAxis = value; OnPropertyChanged("YAxis"); } }
		}

		/// <summary>
		/// On and off pixels repeated along the line; null or empty draws a solid line.
		/// </summary>
		public virtual bool[] LinePattern
		{
			get { return m_LinePattern; }
			set { if (m_LinePattern != value) { m_LinePattern = value; Pivot = null; OnPropertyChanged("LinePattern"); } }
		}

		/// <summary>
		/// The shape drawn at each point while the chart shows bullets.
		/// </summary>
		public virtual Shape Bullet
		{
			get { return m_Bullet; }
			set { if (m_Bullet != value) { m_Bullet = value; OnPropertyChanged("Bullet"); } }
		}

		public object Tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		public DataItemCollection DataItems
		{
			get { return m_DataItems; }
		}

		/// <summary>
		/// Marks this series as the highlighted one.
		/// </summary>
		public void Highlight()
		{
			Highlighted = true;
		}

		#region Pattern phase kept between drawing passes

		internal DataItem Pivot;
		internal int OldVisibleBegin;
		internal int OldVisibleEnd;

		#endregion

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string aProperty)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(aProperty));
		}
	}
}
