using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using EvreRex.Common.Layout;

namespace EvreRex.LineChart
{
	/// <summary>
	/// Base of the chart's axes: the geometry the chart lays out, the look of line, labels and
	/// grid, the tick marks, the limit lines and regions, and the value to pixel mapping each
	/// axis type supplies.
	/// </summary>
	public abstract class Axis : INotifyPropertyChanged, IDisposable
	{
		private ChartBase m_Parent;
		private bool m_Visible = Settings.KDefaultAxisVisible;
		private string m_Description = Settings.KDefaultAxisDescription;
		private Point m_StartingPoint = Settings.KDefaultAxisStartingPoint;
		private int m_Length = Settings.KDefaultAxisLength;
		private int m_PerpendicularLineLength = Settings.KDefaultAxisLength;
		private Point m_ChartRightBottom;
		private Color m_Color = Settings.KDefaultAxisColor;
		private Color m_GridColor = Settings.KDefaultAxisGridColor;
		private bool m_GridLinesVisible = Settings.KDefaultAxisGridLinesVisible;
		private bool m_LabelsVisible = Settings.KDefaultAxisLabelsVisible;
		private bool m_LimitLinesVisible = Settings.KDefaultAxisLimitLinesVisible;
		private bool m_RegionsVisible = Settings.KDefaultAxisRegionsVisible;
		private Orientation m_LabelsOrientation = Settings.KDefaultAxisLabelsOrientation;
		private Font m_Font = new Font(Settings.KDefaultAxisFontName, Settings.KDefaultAxisFontSize, Settings.KDefaultAxisFontFontStyle);
		private Font m_RotatedFont;
		private StringFormat m_RotatedFontStringFormat;
		private string m_StringFormat = Settings.KDefaultAxisStringFormat;
		private int m_MinorTickCount = Settings.KDefaultAxisMinorTickCount;
		private int m_MajorTickCount = Settings.KDefaultAxisMajorTickCount;
		private int m_MinorTickLength = Settings.KDefaultAxisMinorTickLength;
		private int m_MajorTickLength = Settings.KDefaultAxisMajorTickLength;
		private bool m_AutoMajorTickIntervals;
		private int m_AutoMtiTriggerFactor = 10;
		private List<TickMark> m_MajorTickMarks = new List<TickMark>();
		private List<int> m_MinorTickMarks = new List<int>();
		private readonly LimitLineCollection m_LimitLines = new LimitLineCollection();
		private readonly RegionCollection m_Regions = new RegionCollection();

		#region Constructors

		public Axis()
		{
			m_LimitLines.PropertyChanged += new PropertyChangedEventHandler(Items_PropertyChanged);
			m_Regions.PropertyChanged += new PropertyChangedEventHandler(Items_PropertyChanged);
		}

		internal Axis(ChartBase aParent) : this()
		{
			m_Parent = aParent;
		}

		internal Axis(int aX, int aY, int aLength, ChartBase aParent) : this(aParent)
		{
			m_StartingPoint = new Point(aX, aY);
			m_Length = aLength;
		}

		#endregion

		#region Values (each axis type)

		public abstract object MinValue { get; set; }

		public abstract object MaxValue { get; set; }

		internal abstract object ZoomStart { get; set; }

		internal abstract object ZoomEnd { get; set; }

		/// <summary>
		/// Centers the axis on the region with the given name; false when there is none.
		/// </summary>
		public abstract bool SelectRegion(string sName);

		internal abstract object Min(object aValueA, object aValueB);

		internal abstract object Max(object aValueA, object aValueB);

		internal abstract object GetValue(int aCoordinate);

		internal abstract string GetValueString(int aCoordinate);

		internal abstract string GetValueString(object aValue);

		internal abstract int GetCoordinate(object aValue);

		internal abstract void CalculateMajorTickMarks();

		internal abstract void CalculateTickMarks();

		internal abstract void Move(int anOffset);

		internal abstract void SetInterval(object aMinValue, object aMaxValue);

		#endregion

		#region Layout, set by the chart

		public ChartBase Parent
		{
			get { return m_Parent; }
			set
			{
				if (m_Parent != value)
				{
					m_Parent = value;
					CalculateTickMarks();
				}
			}
		}

		/// <summary>
		/// The origin of the axis: its left end for an x axis, its bottom end for a y axis.
		/// </summary>
		public Point StartingPoint
		{
			get { return m_StartingPoint; }
			set
			{
				if (m_StartingPoint != value)
				{
					m_StartingPoint = value;
					CalculateTickMarks();
				}
			}
		}

		public int Length
		{
			get { return m_Length; }
			set
			{
				if (m_Length != value && value > 0)
				{
					m_Length = value;
					CalculateTickMarks();
				}
			}
		}

		/// <summary>
		/// The extent of the plot across the axis, which grid lines, limit lines and regions span.
		/// </summary>
		public int PerpendicularLineLength
		{
			get { return m_PerpendicularLineLength; }
			set { m_PerpendicularLineLength = value; }
		}

		public Point ChartRightBottom
		{
			get { return m_ChartRightBottom; }
			set { m_ChartRightBottom = value; }
		}

		#endregion

		#region Appearance

		public virtual bool Visible
		{
			get { return m_Visible; }
			set
			{
				if (m_Visible != value)
				{
					m_Visible = value;
					OnPropertyChanged("Visible");
				}
			}
		}

		public virtual string Description
		{
			get { return m_Description; }
			set
			{
				if (m_Description != value)
				{
					m_Description = value;
					OnPropertyChanged("Description");
				}
			}
		}

		public virtual Color Color
		{
			get { return m_Color; }
			set
			{
				if (m_Color != value)
				{
					m_Color = value;
					OnPropertyChanged("Color");
				}
			}
		}

		public virtual Color GridColor
		{
			get { return m_GridColor; }
			set
			{
				if (m_GridColor != value)
				{
					m_GridColor = value;
					OnPropertyChanged("GridColor");
				}
			}
		}

		public virtual bool GridLinesVisible
		{
			get { return m_GridLinesVisible; }
			set
			{
				if (m_GridLinesVisible != value)
				{
					m_GridLinesVisible = value;
					OnPropertyChanged("GridLinesVisible");
				}
			}
		}

		public virtual bool LabelsVisible
		{
			get { return m_LabelsVisible; }
			set
			{
				if (m_LabelsVisible != value)
				{
					m_LabelsVisible = value;
					OnPropertyChanged("LabelsVisible");
				}
			}
		}

		public virtual bool LimitLinesVisible
		{
			get { return m_LimitLinesVisible; }
			set
			{
				if (m_LimitLinesVisible != value)
				{
					m_LimitLinesVisible = value;
					OnPropertyChanged("LimitLinesVisible");
				}
			}
		}

		public virtual bool RegionsVisible
		{
			get { return m_RegionsVisible; }
			set
			{
				if (m_RegionsVisible != value)
				{
					m_RegionsVisible = value;
					OnPropertyChanged("RegionsVisible");
				}
			}
		}

		public virtual Orientation LabelsOrientation
		{
			get { return m_LabelsOrientation; }
			set
			{
				if (m_LabelsOrientation != value)
				{
					m_LabelsOrientation = value;
					OnPropertyChanged("LabelsOrientation");
				}
			}
		}

		public virtual Font Font
		{
			get { return m_Font; }
			set
			{
				if (m_Font != value && value != null)
				{
					m_Font = value;
					DisposeRotatedFont();
					OnPropertyChanged("Font");
				}
			}
		}

		/// <summary>
		/// Format string for the value labels, as the value type's ToString takes it.
		/// </summary>
		public virtual string StringFormat
		{
			get { return m_StringFormat; }
			set
			{
				if (m_StringFormat != value)
				{
					m_StringFormat = value;
					OnPropertyChanged("StringFormat");
				}
			}
		}

		/// <summary>
		/// The font for labels turned by 90 degrees: on the device a rotated font, elsewhere the
		/// axis font drawn in vertical direction.
		/// </summary>
		internal Font RotatedFont
		{
			get
			{
				if (m_RotatedFont == null)
				{
					if (Environment.OSVersion.Platform == PlatformID.WinCE)
						m_RotatedFont = StaticMethods.CreateRotatedFont(Font.Name, Font.Height, Settings.KDefaultAxisLabelsOrientationVerticalAngle);
					else
						m_RotatedFont = (Font)Font.Clone();
				}
				return m_RotatedFont;
			}
		}

		internal StringFormat RotatedFontStringFormat
		{
			get
			{
				if (m_RotatedFontStringFormat == null)
				{
					m_RotatedFontStringFormat = new StringFormat();
					if (Environment.OSVersion.Platform != PlatformID.WinCE)
						m_RotatedFontStringFormat.FormatFlags = StringFormatFlags.DirectionVertical;
				}
				return m_RotatedFontStringFormat;
			}
		}

		#endregion

		#region Tick marks

		public virtual int MinorTickCount
		{
			get { return m_MinorTickCount; }
			set
			{
				if (value < Settings.KDefaultAxisMinorTickCountMin)
					value = Settings.KDefaultAxisMinorTickCountMin;
				if (m_MinorTickCount != value)
				{
					m_MinorTickCount = value;
					CalculateTickMarks();
					OnPropertyChanged("MinorTickCount");
				}
			}
		}

		public virtual int MajorTickCount
		{
			get { return m_MajorTickCount; }
			set
			{
				if (value < Settings.KDefaultAxisMajorTickCountMin)
					value = Settings.KDefaultAxisMajorTickCountMin;
				if (m_MajorTickCount != value)
				{
					m_MajorTickCount = value;
					OnPropertyChanged("MajorTickCount");
				}
			}
		}

		public virtual int MinorTickLength
		{
			get { return m_MinorTickLength; }
			set
			{
				if (m_MinorTickLength != value)
				{
					m_MinorTickLength = value;
					OnPropertyChanged("MinorTickLength");
				}
			}
		}

		public virtual int MajorTickLength
		{
			get { return m_MajorTickLength; }
			set
			{
				if (m_MajorTickLength != value)
				{
					m_MajorTickLength = value;
					OnPropertyChanged("MajorTickLength");
				}
			}
		}

		/// <summary>
		/// When set, the chart doubles or halves the major tick interval after a zoom, until the
		/// visible span holds between half of AutoMtiTriggerFactor and AutoMtiTriggerFactor ticks.
		/// </summary>
		public virtual bool AutoMajorTickIntervals
		{
			get { return m_AutoMajorTickIntervals; }
			set
			{
				if (m_AutoMajorTickIntervals != value)
				{
					m_AutoMajorTickIntervals = value;
					OnPropertyChanged("AutoMajorTickIntervals");
				}
			}
		}

		public virtual int AutoMtiTriggerFactor
		{
			get { return m_AutoMtiTriggerFactor; }
			set
			{
				if (m_AutoMtiTriggerFactor != value && value > 1)
				{
					m_AutoMtiTriggerFactor = value;
					OnPropertyChanged("AutoMtiTriggerFactor");
				}
			}
		}

		internal List<TickMark> MajorTickMarks
		{
			get { return m_MajorTickMarks; }
			set { m_MajorTickMarks = value ?? new List<TickMark>(); }
		}

		internal List<int> MinorTickMarks
		{
			get { return m_MinorTickMarks; }
			set { m_MinorTickMarks = value ?? new List<int>(); }
		}

		#endregion

		#region Limit lines and regions

		public LimitLineCollection LimitLines
		{
			get { return m_LimitLines; }
		}

		public RegionCollection Regions
		{
			get { return m_Regions; }
		}

		/// <summary>
		/// Where a region's name starts inside the region's rectangle, placed by the alignment and
		/// kept KDefaultAxisRegionTextOffset pixels from the edges it is aligned to.
		/// </summary>
		internal Point GetRegionNamePosition(SizeF aTextSize, Alignment anAlignment, Rectangle aRegion)
		{
			Rectangle r = aRegion;
			if (r.Width < 0) { r.X += r.Width; r.Width = -r.Width; }
			if (r.Height < 0) { r.Y += r.Height; r.Height = -r.Height; }
			int offset = Settings.KDefaultAxisRegionTextOffset;
			int w = (int)aTextSize.Width;
			int h = (int)aTextSize.Height;
			int x, y;
			switch (anAlignment)
			{
				case Alignment.TopLeft:
				case Alignment.MiddleLeft:
				case Alignment.BottomLeft:
					x = r.X + offset;
					break;
				case Alignment.TopRight:
				case Alignment.MiddleRight:
				case Alignment.BottomRight:
					x = r.Right - offset - w;
					break;
				default:
					x = r.X + (r.Width - w) / 2;
					break;
			}
			switch (anAlignment)
			{
				case Alignment.TopLeft:
				case Alignment.TopCenter:
				case Alignment.TopRight:
					y = r.Y + offset;
					break;
				case Alignment.BottomLeft:
				case Alignment.BottomCenter:
				case Alignment.BottomRight:
					y = r.Bottom - offset - h;
					break;
				default:
					y = r.Y + (r.Height - h) / 2;
					break;
			}
			return new Point(x, y);
		}

		#endregion

		#region Drawing

		internal abstract void DrawLineAndTickMarks(Graphics gx);
		internal abstract void DrawGridLines(Graphics gx);
		internal abstract void DrawLimitLines(Graphics gx);
		internal abstract void DrawRegions(Graphics gx);
		internal abstract void DrawLabels(Graphics gx);
		internal abstract void DrawLabel(Graphics gx, int aCoordinate, Color aColor, Color aBgColor);
		internal abstract void DrawDescription(Graphics gx);

		/// <summary>
		/// The axis itself, over the data: line and ticks, labels, then the description.
		/// </summary>
		internal void Draw(Graphics gx)
		{
			DrawLineAndTickMarks(gx);
			if (LabelsVisible)
				DrawLabels(gx);
			if (!string.IsNullOrEmpty(Description))
				DrawDescription(gx);
		}

		/// <summary>
		/// Regions, grid and limit lines go under the data; a hidden axis draws none of them.
		/// </summary>
		internal void DrawBackRegions(Graphics gx)
		{
			if (Visible && RegionsVisible)
				DrawRegions(gx);
		}

		internal void DrawBackGridLines(Graphics gx)
		{
			if (Visible && GridLinesVisible)
				DrawGridLines(gx);
		}

		internal void DrawBackLimitLines(Graphics gx)
		{
			if (Visible && LimitLinesVisible)
				DrawLimitLines(gx);
		}

		#endregion

		#region INotifyPropertyChanged, IDisposable

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string aProperty)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(aProperty));
		}

		private void Items_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(sender == m_LimitLines ? "LimitLines" : "Regions");
		}

		private void DisposeRotatedFont()
		{
			if (m_RotatedFont != null)
			{
				m_RotatedFont.Dispose();
				m_RotatedFont = null;
			}
		}

		public void Dispose()
		{
			DisposeRotatedFont();
			if (m_RotatedFontStringFormat != null)
			{
				m_RotatedFontStringFormat.Dispose();
				m_RotatedFontStringFormat = null;
			}
			foreach (Region region in m_Regions)
				region.Dispose();
		}

		#endregion
	}
}
