/*
 * A double-buffered control that draws one legend entry per series of a DataSeriesCollection.
 * Setting LineChart subscribes to the chart's PropertyChanged event and adopts its ChartData.
 * Setting DataSeries subscribes to that collection. Those events, margin changes and the layout
 * and font setters all funnel into GenerateLegendShapes, which rebuilds m_LegendItems and requests
 * a foreground redraw. Draw then calls Render, which clips to the area inside Margins, has the
 * shape collection wrap items into that area and renders them. Outside Windows CE the constructor
 * attaches a placeholder chart with three series.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using EvreRex.Common.Layout;
using EvreRex.Common;

namespace EvreRex.LineChart
{
	public class TLegendPanel : DoubleBufferingControl
	{
        #region Fields
        #region Default Values
        /// <summary>
        /// These defaults feed the constructor and the ShouldSerializeX/ResetX pairs, so the
        /// designer persists only values that differ from them.
        /// </summary>
        private const string m_DefaultFontName = "Tahoma";
        private const float m_DefaultFontSize = 10f;
        private readonly Color m_DefaultFontColor = Color.Black;
        private readonly FontStyle m_DefaultFontStyle = FontStyle.Regular;
        private readonly Size m_DefaultBulletSize = new Size(10, 10);
        private readonly Size m_DefaultItemSize = new Size(100, 12);
        private const int m_DefaultBulletPlaceWidth = 20;
        private readonly Margins m_DefaultMargins = new Margins(0, 0, 0, 0);
        #endregion Default Values

        private Font m_Font;
        private Color m_FontColor;
        private Size m_BulletSize;
        private Size m_ItemSize;
        private int m_BulletPlaceWidth;
        /// <summary>
        /// Created once and then cleared and refilled in place by GenerateLegendShapes.
        /// </summary>
        private ShapeCollection m_LegendItems = new ShapeCollection();
        /// <summary>
        /// Created here so the constructor can copy the default sides into it and subscribe to its
        /// changes.
        /// </summary>
        private Margins m_Margins = new Margins();
        private DataSeriesCollection m_DataSeries;
        private LineChart m_LineChart;
        #endregion Fields

        /// <summary>
        /// Fields are assigned directly, not through the property setters, so no shapes are
        /// generated until every layout value is in place.
        /// </summary>
        public TLegendPanel()
		{
			// Default settings

            this.m_Font = new Font(m_DefaultFontName, m_DefaultFontSize, m_DefaultFontStyle);
            this.m_ItemSize = m_DefaultItemSize;
            this.m_FontColor = m_DefaultFontColor;
			this.m_BulletSize = m_DefaultBulletSize;
			this.m_BulletPlaceWidth = m_DefaultBulletPlaceWidth;
            if (this.m_Margins != null)
            {
                this.m_Margins.Left = m_DefaultMargins.Left;
                this.m_Margins.Top = m_DefaultMargins.Top;
                this.m_Margins.Right = m_DefaultMargins.Right;
                this.m_Margins.Bottom = m_DefaultMargins.Bottom;
                this.m_Margins.PropertyChanged += new PropertyChangedEventHandler(Margins_PropertyChanged);
            }

            // The LineChart assignment inside AddDummyChart already regenerates shapes through the
            // DataSeries setter. The explicit call after it covers Windows CE, where no chart is
            // attached and the empty item list is cleared and redrawn.
            AddDummyChart();
			GenerateLegendShapes();
		}

        public TLegendPanel(DataSeriesCollection aDataSeries) : this()
        {
            this.DataSeries = aDataSeries;
        }

        #region Overrides
        /// <summary>
        /// The empty override paints nothing behind the legend items.
        /// </summary>
        protected override void DrawBackGround(Graphics gxBack)
        {
        }

        protected override void Draw(Graphics gxOff)
        {
            Render(gxOff, this.Size);
        }
        #endregion Overrides


        private void AddDummyChart()
        {
            // The placeholder is attached only when no chart is set yet, giving three coloured
            // series (blue, red, green) to lay out.
            if (IsDesignMode && this.LineChart == null)
            {
                EvreRex.LineChart.LineChart anLineChart = new EvreRex.LineChart.LineChart();

                EvreRex.LineChart.DataSeries aDataSeries1 = new EvreRex.LineChart.DataSeries();
                aDataSeries1.Color = Color.Blue;
                aDataSeries1.Name = "Dummy1";

                EvreRex.LineChart.DataSeries aDataSeries2 = new EvreRex.LineChart.DataSeries();
                aDataSeries2.Color = Color.Red;
                aDataSeries2.Name = "Dummy2";

                EvreRex.LineChart.DataSeries aDataSeries3 = new EvreRex.LineChart.DataSeries();
                aDataSeries3.Color = Color.Green;
                aDataSeries3.Name = "Dummy3";

                anLineChart.ChartData = new DataSeriesCollection(anLineChart);
                anLineChart.ChartData.Add(aDataSeries1);
                anLineChart.ChartData.Add(aDataSeries2);
                anLineChart.ChartData.Add(aDataSeries3);

                LineChart = anLineChart;
            }
        }

        /// <summary>
        /// Returns true whenever the OS platform is not Windows CE; it does not consult a designer
        /// host.
        /// </summary>
        private bool IsDesignMode
        {
            get
            {
                return (Environment.OSVersion.Platform != PlatformID.WinCE);
            }
        }

        /// <summary>
        /// When disposing managed resources, the control releases the font it holds. Finalization
        /// (disposing false) only runs the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            //if we're currently in dispose
            if (disposing)
            {
                //free disposable properties
                if (this.Font != null)
                {
                    Font.Dispose();
                    Font = null;
                }
            }

            base.Dispose(disposing);
        }

        #region Properties
        #region Design Properties
        public Margins Margins
        {
            get
            {
                return m_Margins;
            }
        }

        /// <summary>
        /// Each of the four sides is compared separately, so any single non-zero side causes
        /// Margins to be persisted.
        /// </summary>
        protected virtual bool ShouldSerializeMargins()
        {
            return (Margins.Top != m_DefaultMargins.Top ||
                Margins.Bottom != m_DefaultMargins.Bottom ||
                Margins.Left != m_DefaultMargins.Left ||
                Margins.Right != m_DefaultMargins.Right);
        }

        protected virtual void ResetMargins()
        {
            m_Margins.Left = m_DefaultMargins.Left;
            m_Margins.Top = m_DefaultMargins.Top;
            m_Margins.Right = m_DefaultMargins.Right;
            m_Margins.Bottom = m_DefaultMargins.Bottom;
        }

        public LineChart LineChart
        {
            get
            {
                return m_LineChart;
            }

            set
            {
                // Reassigning the same chart returns early, which avoids a second subscription to
                // its events.
                if (value == m_LineChart)
                    return;

                if (m_LineChart != null)
                {
                    // A freshly created delegate unsubscribes the existing handler, because
                    // delegate removal matches on target and method.
                    m_LineChart.PropertyChanged -= new PropertyChangedEventHandler(LineChart_Changed);
                }
                m_LineChart = value;
                if (value != null)
                {
                    m_LineChart.PropertyChanged += new PropertyChangedEventHandler(LineChart_Changed);
                    // Adopting the chart's ChartData regenerates the legend through the DataSeries
                    // setter, unless it is already the current collection.
                    this.DataSeries = value.ChartData;
                }
                else
                {
                    this.DataSeries = null;
                }
                RedrawForeground();
            }
        }

        protected virtual bool ShouldSerializeLineChart()
        {
            return !(this.LineChart == null);
        }

        public int BulletPlaceWidth
        {
            get
            {
                return m_BulletPlaceWidth;
            }
            set
            {
                if (value != m_BulletPlaceWidth)
                {
                    m_BulletPlaceWidth = value;
                    GenerateLegendShapes();
                }
            }
        }

        protected virtual bool ShouldSerializeBulletPlaceWidth()
        {
            return BulletPlaceWidth != m_DefaultBulletPlaceWidth;
        }

        protected virtual void ResetBulletPlaceWidth()
        {
            this.BulletPlaceWidth = m_DefaultBulletPlaceWidth;
        }

        public Size ItemSize
        {
            get
            {
                return m_ItemSize;
            }
            set
            {
                if (value != m_ItemSize)
                {
                    m_ItemSize = value;
                    GenerateLegendShapes();
                }
            }
        }

        protected virtual bool ShouldSerializeItemSize()
        {
            return this.ItemSize != m_DefaultItemSize;
        }

        protected virtual void ResetItemSize()
        {
            this.ItemSize = m_DefaultItemSize;
        }


        public Size BulletSize
        {
            get
            {
                return m_BulletSize;
            }
            set
            {
                if (value != m_BulletSize)
                {
                    m_BulletSize = value;
                    GenerateLegendShapes();
                }
            }
        }

        protected virtual bool ShouldSerializeBulletSize()
        {
            return this.BulletSize != m_DefaultBulletSize;
        }

        protected virtual void ResetBulletSize()
        {
            this.BulletSize = m_DefaultBulletSize;
        }

        public Color FontColor
        {
            get
            {
                return m_FontColor;
            }
            set
            {
                if (m_FontColor != value)
                {
                    m_FontColor = value;
                    GenerateLegendShapes();
                }
            }
        }

        protected virtual bool ShouldSerializeFontColor()
        {
            return this.FontColor != m_DefaultFontColor;
        }

        protected virtual void ResetFontColor()
        {
            this.FontColor = m_DefaultFontColor;
        }

        public override Font Font
        {
            get
            {
                return m_Font;
            }
            // A null current font simply adopts the new value, and a null new value disposes the
            // old font. Otherwise the font is replaced only when name, size or style differ; an
            // equal-looking Font object is ignored and not taken over. A replaced font is disposed
            // here, so callers must not reuse a Font after assigning another.
            set
            {
                if (this.m_Font == null)
                {
                    m_Font = value;
                    GenerateLegendShapes();
                }
                else
                {
                    if (value == null)
                    {
                        this.m_Font.Dispose();
                        m_Font = value;
                        GenerateLegendShapes();
                    }
                    else if (m_Font.Name != value.Name ||
                             m_Font.Size != value.Size ||
                             m_Font.Style != value.Style)
                    {
                        this.m_Font.Dispose();
                        m_Font = null;
                        m_Font = value;
                        GenerateLegendShapes();
                    }
                }
            }
        }

        /// <summary>
        /// Only name, size and style are compared with the defaults; other Font attributes such as
        /// Unit are not considered.
        /// </summary>
        protected virtual bool ShouldSerializeFont()
        {
            Font aFont = this.Font;

            if (aFont.Name != m_DefaultFontName)
                return true;
            if (aFont.Size != m_DefaultFontSize)
                return true;
            if (aFont.Style != m_DefaultFontStyle)
                return true;
            return false;
        }

        protected virtual void ResetFont()
        {
            this.Font = new Font(m_DefaultFontName, m_DefaultFontSize, m_DefaultFontStyle);
        }


        public DataSeriesCollection DataSeries
        {
            get
            {
                return m_DataSeries;
            }
            set
            {
                // Setting the same collection is a no-op. Otherwise the handler moves from the old
                // collection to the new one, and the legend is always rebuilt, including when the
                // value is null.
                if (m_DataSeries == value)
                    return;
                if (m_DataSeries != null)
                {
                    m_DataSeries.PropertyChanged -= new PropertyChangedEventHandler(OnDataSeriesChanged);
                }
                m_DataSeries = value;
                if (m_DataSeries != null)
                {
                    m_DataSeries.PropertyChanged += new PropertyChangedEventHandler(OnDataSeriesChanged);
                }
                GenerateLegendShapes();
            }
        }
        #endregion Design Properties
        #endregion Properties

        #region Render Helper Methods
        /// <summary>
        /// The clip and wrap area is the control's size inset by Margins. For example, a 200×50
        /// size with left and right margins of 5 and top and bottom margins of 2 gives
        /// (5,2,190,46).
        /// </summary>
        private void Render(Graphics gr, Size aSize)
        {
            // Clipping
            gr.Clip = new System.Drawing.Region(new Rectangle(this.Margins.Left,
                                                this.Margins.Top,
                                                aSize.Width - this.Margins.Left - this.Margins.Right,
                                                aSize.Height - this.Margins.Top - this.Margins.Bottom));

            if (m_LegendItems != null && m_LegendItems.Count > 0)
            {
                // Wrapping happens on every draw, so the item layout follows the control's current
                // size without regenerating the shapes.
                m_LegendItems.WrapItems(new Rectangle(this.Margins.Left,
                                                this.Margins.Top,
                                                aSize.Width - this.Margins.Left - this.Margins.Right,
                                                aSize.Height - this.Margins.Top - this.Margins.Bottom));
                m_LegendItems.Render(gr);
            }
        }
        #endregion Render Helper Methods

        #region Event Handlers
        private void OnDataSeriesChanged(object sender, PropertyChangedEventArgs e)
        {
            GenerateLegendShapes();
        }

        private void Margins_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GenerateLegendShapes();
        }
        #endregion Event Handlers

        #region Auxilliary Methods
        private void GenerateLegendShapes()
        {
            // A null or empty series collection falls through to the else branch, which clears the
            // items; a redraw is still requested.
            if (this.DataSeries != null && this.DataSeries.Count > 0)
            {
                m_LegendItems.Clear();

                LegendItemShape legendItem;

                foreach (DataSeries aSeries in this.DataSeries)
                {
                    legendItem = new LegendItemShape(this.ItemSize,
                                                     this.BulletPlaceWidth,
                                                     this.Font,
                                                     this.FontColor,
                                                     aSeries.Color,
                                                     aSeries.Name);

                    // The series' own bullet is used only when a chart is attached, its bullets
                    // are visible and the series has a bullet. Otherwise a BulletRectangleShape of
                    // BulletSize at the origin, in the series colour, is used.
                    if (this.LineChart != null && this.LineChart.BulletsVisible && aSeries.Bullet != null)
                    {
                        legendItem.Bullet = aSeries.Bullet;
                    }
                    else
                    {
                        legendItem.Bullet = new BulletRectangleShape();
                        legendItem.Bullet.Bounds = new Rectangle(0, 0, BulletSize.Width, BulletSize.Height);
                        legendItem.Bullet.ShapeColor = aSeries.Color;
                    }
                    m_LegendItems.Add(legendItem);
                }
            }
            else
            {
                m_LegendItems.Clear();
            }
            // A redraw is requested after every rebuild, whether or not any items were produced.
            RedrawForeground();
        }
        #endregion Auxilliary Methods

        private void LineChart_Changed(object sender, EventArgs e)
        {
            // Any property change on the chart rebuilds the whole legend, whatever the property
            // was, so BulletsVisible and the series bullets are read again.
            this.GenerateLegendShapes();
        }
	}
}
