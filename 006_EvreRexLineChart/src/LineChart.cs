/*
 * Draws one or more data series as connected lines, steps, points or bullets against an X axis and
 * a collection of Y axes, and lets the mouse and arrow keys scroll, zoom and highlight the chart.
 * DrawData turns every visible data item into pixel coordinates and caches them in m_VisibleData,
 * keyed by pixel x, and the highlight and series-selection helpers later search that cache instead
 * of the data. Each change of view (resize, axis property change, scroll, zoom, animation) sets
 * m_bVisibleDataChanged so the next DrawData rebuilds the cache before it is read again. OnResize
 * must run with Margins set before anything is drawn, because it lays out the axes and creates
 * InternalRect, the clip region and the Indicators object that DrawData requires. The Scope, Strip
 * and Sweep animation modes shift the X axis by the pixel distance to the newest data item.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using EvreRex.Common.Layout;

namespace EvreRex.LineChart
{
    /// <summary>
    /// Paints in layers: DrawBackGround clears to BackColor, Draw paints axis back regions, grid
    /// lines and limit lines before calling base.Draw, and the DrawData and DrawAxis overrides
    /// supply the series and the axes with their overlays.
    /// </summary>
    public class LineChart : ChartBase
    {
        public int TimeGeneratePointIndexes;
        public int TimeDrawaAllLines;
        public int TimeDrawBulelts;
        #region Events

        /// <summary>
        /// Handler type for ChartAreaClick; the event data carries a pixel position inside the
        /// control, not data values.
        /// </summary>
        public delegate void ChartAreaClickEventHandler(object sender, ChartAreaClickEventArgs e);
        public delegate void ChartScrolledEventHandler(object sender, ChartScrolledEventArgs e);

        /// <summary>
        /// Raised by OnMouseScrollMode on each drag step in Scroll mode, before the axes move, with
        /// the press point and the current cursor point of that step.
        /// </summary>
        public event ChartScrolledEventHandler ChartScrolled;
        protected virtual void OnChartScrolled(Point aStartPoint, Point anEndPoint)
        {
            if (ChartScrolled != null)
            {
                ChartScrolled(this, new ChartScrolledEventArgs(aStartPoint, anEndPoint));
            }
        }

        /// <summary>
        /// Raised by OnMouseHighlightMode when a HighlightNearest or HighlightPrecise search finds
        /// a point, on both mouse down and mouse move; the point is the pixel position of the
        /// cached or interpolated data point, not of the cursor.
        /// </summary>
        public event ChartAreaClickEventHandler ChartAreaClick;
        protected virtual void OnChartAreaClick(Point aPoint)
        {
            if (ChartAreaClick != null)
            {
                ChartAreaClick(this, new ChartAreaClickEventArgs(aPoint));
            }
        }

        #endregion

        #region Members

        //****** UI Properties
        private XAxis m_XAxis = null;
        /// <summary>
        /// Subscribed to through the YAxis setter, so any axis property change marks the cache
        /// dirty and redraws; the constructor assigns it first so it is never null during normal
        /// use.
        /// </summary>
        private YAxisCollection m_YAxis = null;
        /// <summary>
        /// Chosen mode decides how OnMouseDown, OnMouseMove and OnMouseUp interpret a left-button
        /// drag; changing it has no immediate effect beyond the next mouse event.
        /// </summary>
        private MouseMode m_MouseMode = MouseMode.None;
        /// <summary>
        /// Changing it goes through ResetAnimation, which realigns the X axis; None leaves the view
        /// untouched.
        /// </summary>
        private AnimationMode m_AnimationMode = AnimationMode.None;
        /// <summary>
        /// Limits only mouse-drag scrolling in OnMouseScrollMode; arrow keys and the zoom
        /// auto-scroll timer move both axes regardless.
        /// </summary>
        private ScrollDirection m_ScrollDirection = ScrollDirection.Both;
        private Color m_SweepLineColor = Settings.KDefaultLineChartSweepLineColor;

        //******* Operational Properties

        private Point m_MouseDownPoint = Point.Empty;
        /// <summary>
        /// Current drag position; together with m_MouseDownPoint, Point.Empty acts as the "no drag
        /// in progress" marker that OnMouseMove and OnMouseUp check.
        /// </summary>
        private Point m_MouseMovePoint = Point.Empty;
        /// <summary>
        /// Pixel position of the crosshair drawn by DrawHighlightedPoint, set only when a highlight
        /// search succeeds.
        /// </summary>
        private Point m_HighlightedPoint = Point.Empty;
        /// <summary>
        /// True only while a left-button drag in Zoom mode is under way, which is when
        /// DrawMouseSelectRect paints the rubber band.
        /// </summary>
        private bool m_Zooming = false;
        /// <summary>
        /// Set by OnMouseHighlightMode on a hit and cleared at each left press, move and release
        /// inside the plot area, so the crosshair disappears as soon as a new search misses.
        /// </summary>
        private bool m_bDrawHighlightedPoint = false;
        private Rectangle m_MouseSelectRect = Rectangle.Empty;
        /// <summary>
        /// Recreated from InternalRect on every resize; DrawData resets it and sets its Left,
        /// Right, Up and Down flags whenever a series continues beyond the corresponding plot edge.
        /// </summary>
        private Indicators m_Indicators = null;
        private bool m_IndicatorsVisible = false;
        /// <summary>
        /// Each list holds one entry per series point that landed in that pixel column; a series
        /// can have more than one entry in the same column when neighbouring items map to the same
        /// x pixel.
        /// </summary>
        Dictionary<int, List<VisibleData>> m_VisibleData = null; //associating x values, with the visible data Y and datseries indexes
        /// <summary>
        /// Starts true so the first DrawData builds the cache; while it is false DrawData keeps the
        /// existing dictionary and adds nothing to it.
        /// </summary>
        bool m_bVisibleDataChanged = true;
        /// <summary>
        /// Holds the reference taken from m_VisibleData by ResetSweepAnimation, not a copy; it
        /// keeps the old frame's points because DrawData replaces m_VisibleData with a new
        /// dictionary rather than clearing it.
        /// </summary>
        Dictionary<int, List<VisibleData>> m_SweepData = null;
        /// <summary>
        /// Updated on every mouse move, whatever the button state, so ScrollTimer_Tick can read
        /// where the cursor is while it sits outside the plot area.
        /// </summary>
        private Point m_CursorPosition = Point.Empty;
        /// <summary>
        /// Enabled by OnMouseZoomMode when a zoom drag leaves the plot area, ticking every 50 ms,
        /// and disabled when the cursor comes back in or the button is released.
        /// </summary>
        private Timer m_scrollTimer = new Timer();

        //******* Optional Properties

        bool m_BulletsVisible = false;

        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// 
        /// </summary>
        public LineChart()
        {
            // Assigned through the setter so the collection's PropertyChanged is hooked and
            // RefreshYAxis runs; with Margins still null the layout step inside it returns early.
            this.YAxis = new YAxisCollection(this);
            // On desktop platforms the factor is 1 by 1, so the next line leaves the selection
            // threshold unchanged; on Windows CE it grows with the screen DPI so line selection
            // stays as easy on a denser display.
            Settings.s_ScaleFactor = DetectResolutionSize();
            Settings.s_ThressholdForChartLineSelection *= Settings.s_ScaleFactor.Width;          
            // The same handler serves the whole lifetime of the control; the timer only ticks
            // while a zoom drag holds it enabled.
            m_scrollTimer.Tick += new EventHandler(ScrollTimer_Tick);
            BackColor = Settings.KDefaultBackColor;
        }

        #endregion

        #region Properties

        /// <summary>
        /// 
        /// </summary>
        public override System.Drawing.Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                // Skips the background repaint when the color is unchanged, which also keeps the
                // constructor's assignment cheap when the default is already in place.
                if (base.BackColor != value)
                {
                    base.BackColor = value;
                    RedrawBackground();
                }
            }
        }
        /// <summary>
        /// The Windows Forms designer finds ShouldSerialize and Reset methods by name, so the
        /// property is written to designer code only when it differs from the default.
        /// </summary>
        protected virtual bool ShouldSerializeBackColor() { return BackColor != Settings.KDefaultBackColor; }
        protected virtual void ResetBackColor() { BackColor = Settings.KDefaultBackColor; }

        Color m_HighlightPointColor = Settings.KDefaultLineChartHighlightPointColor;
        /// <summary>
        /// Only raises PropertyChanged on change; the new color shows the next time the crosshair
        /// is drawn, since the setter does not redraw by itself.
        /// </summary>
        public Color HighlightPointColor
        {
            get { return m_HighlightPointColor; }
            set
            {
                if (m_HighlightPointColor != value)
                {
                    m_HighlightPointColor = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("HighlightPointColor"));
                }
            }
        }
        protected virtual bool ShouldSerializeHighlightPointColor() { return m_HighlightPointColor != Settings.KDefaultLineChartHighlightPointColor; }
        protected virtual void ResetHighlightPointColor() { this.HighlightPointColor = Settings.KDefaultLineChartHighlightPointColor; }

        //******** HighlightPointFontColor Property

        Color m_HighlightPointFontColor = Settings.KDefaultLineChartHighlightPointFontColor;
        /// <summary>
        /// Text color handed to each axis's DrawLabel when the crosshair labels its position; like
        /// the point color it takes effect on the next redraw.
        /// </summary>
        public Color HighlightPointFontColor
        {
            get { return m_HighlightPointFontColor; }
            set
            {
                if (m_HighlightPointFontColor != value)
                {
                    m_HighlightPointFontColor = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("HighlightPointFontColor"));
                }
            }
        }
        protected virtual bool ShouldSerializeHighlightPointFontColor() { return m_HighlightPointFontColor != Settings.KDefaultLineChartHighlightPointFontColor; }
        protected virtual void ResetHighlightPointFontColor() { this.HighlightPointFontColor = Settings.KDefaultLineChartHighlightPointFontColor; }

        //******** HighlightPointBackgroundColor Property

        Color m_HighlightPointBackgroundColor = Settings.KDefaultLineChartHighlightPointBackgroundColor;
        /// <summary>
        /// Background color for the crosshair labels, passed with the font color to DrawLabel on
        /// every visible axis.
        /// </summary>
        public Color HighlightPointBackgroundColor
        {
            get { return m_HighlightPointBackgroundColor; }
            set
            {
                if (m_HighlightPointBackgroundColor != value)
                {
                    m_HighlightPointBackgroundColor = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("HighlightPointBackgroundColor"));
                }
            }
        }
        protected virtual bool ShouldSerializeHighlightPointBackgroundColor() { return m_HighlightPointBackgroundColor != Settings.KDefaultLineChartHighlightPointBackgroundColor; }
        protected virtual void ResetHighlightPointBackgroundColor() { this.HighlightPointBackgroundColor = Settings.KDefaultLineChartHighlightPointBackgroundColor; }

        //******** BulletVisible Property

        public bool BulletsVisible
        {
            get { return m_BulletsVisible; }
            // Bullets are drawn by DrawData only when this is true and the series has a Bullet;
            // otherwise Point mode falls back to single pixels.
            set
            {
                if (value != m_BulletsVisible)
                {
                    m_BulletsVisible = value;
                    RedrawBackground();
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("BulletsVisible"));
                }
            }
        }
        protected virtual bool ShouldSerializeBulletsVisible() { return BulletsVisible; }
        protected virtual void ResetBulletsVisible() { BulletsVisible = false; }

        //******* XAxis Property

        public virtual XAxis XAxis
        {
            get { return m_XAxis; }
            set
            {
                // The old axis is unhooked before the field changes so it no longer triggers
                // redraws; the new one is laid out by OnResize and then given this control as
                // Parent, and a null value just removes the X axis.
                if (m_XAxis != value)
                {
                    if (m_XAxis != null) m_XAxis.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Axis_PropertyChanged);
                    m_XAxis = value;
                    if (value != null)
                    {
                        m_XAxis.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Axis_PropertyChanged);
                        OnResize(EventArgs.Empty);
                        value.Parent = this;
                    }
                    RedrawForeground();
                }
            }
        }
        /// <summary>
        /// The designer serializes the X axis only when one is set, and Reset removes it, which
        /// brings back the welcome screen if no Y axes exist either.
        /// </summary>
        protected virtual bool ShouldSerializeXAxis() { return this.XAxis != null; }
        protected virtual void ResetXAxis() { this.XAxis = null; }




        //******** YAxis Property

        public virtual YAxisCollection YAxis
        {
            get { return m_YAxis; }
            set
            {
                // The new collection is hooked unconditionally, so the value must be non-null;
                // RefreshYAxis then sets each axis's Parent and reruns the layout.
                if (!object.ReferenceEquals(this.m_YAxis, value))
                {
                    if (m_YAxis != null) m_YAxis.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Axis_PropertyChanged);
                    m_YAxis = value;
                    m_YAxis.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Axis_PropertyChanged);
                    RefreshYAxis();
                }
            }
        }
        /// <summary>
        /// Reads Count on the collection, so it also relies on the collection never being null.
        /// </summary>
        protected virtual bool ShouldSerializeYAxis() { return this.YAxis.Count > 0; }
        protected virtual void ResetYAxis() { this.YAxis = new YAxisCollection(this); }


        //******** MouseMode Property

        public virtual MouseMode MouseMode
        {
            get { return m_MouseMode; }
            set
            {
                // Stored only; the mode is read afresh by each mouse handler.
                if (m_MouseMode != value)
                {
                    m_MouseMode = value;
                }
            }
        }
        protected virtual bool ShouldSerializeMouseMode() { return MouseMode != MouseMode.None; }
        protected virtual void ResetMouseMode() { this.MouseMode = MouseMode.None; }

        //******** AnimationMode Property

        public virtual AnimationMode AnimationMode
        {
            get { return m_AnimationMode; }
            set
            {
                // ResetAnimation runs even when switching to None, but for None it returns without
                // redrawing.
                if (m_AnimationMode != value)
                {
                    m_AnimationMode = value;
                    ResetAnimation();
                }
            }
        }
        protected virtual bool ShouldSerializeAnimationMode() { return AnimationMode != AnimationMode.None; }
        protected virtual void ResetAnimationMode() { AnimationMode = AnimationMode.None; }






        //******** ScrollDirection Property

        public virtual ScrollDirection ScrollDirection
        {
            get { return m_ScrollDirection; }
            set
            {
                // Read only by OnMouseScrollMode at each drag step.
                if (m_ScrollDirection != value)
                {
                    m_ScrollDirection = value;
                }
            }
        }
        protected virtual bool ShouldSerializeScrollDirection() { return ScrollDirection != ScrollDirection.Both; }
        protected virtual void ResetScrollDirection() { ScrollDirection = ScrollDirection.Both; }



        //******** IndicatorsVisible Property

        public virtual bool IndicatorsVisible
        {
            get { return m_IndicatorsVisible; }
            set
            {
                // The flags are computed in every DrawData pass regardless; this only decides
                // whether they are painted at the end.
                if (m_IndicatorsVisible != value)
                {
                    m_IndicatorsVisible = value;
                    RedrawForeground();
                }
            }
        }
        protected virtual bool ShouldSerializeIndicatorsVisible() { return IndicatorsVisible; }
        protected virtual void ResetIndicatorsVisible() { IndicatorsVisible = false; }



        //******** SweepLineColor Property

        public virtual Color SweepLineColor
        {
            get { return m_SweepLineColor; }
            set
            {
                // Both notifies and redraws, since the line is painted by DrawSweepLine during
                // DrawData in Sweep mode.
                if (m_SweepLineColor != value)
                {
                    m_SweepLineColor = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("SweepLineColor"));
                    RedrawForeground();
                }
            }
        }
        protected virtual bool ShouldSerializeSweepLineColor() { return SweepLineColor != Settings.KDefaultLineChartSweepLineColor; }
        protected virtual void ResetSweepLineColor() { SweepLineColor = Settings.KDefaultLineChartSweepLineColor; }
        #endregion

        #region Methods

        /// <summary>
        /// Scope and Sweep align the newest data item with the start of the X axis, Strip aligns it
        /// with the right edge of the plot area, and None returns without redrawing.
        /// </summary>
        public void ResetAnimation()
        {
            switch (this.AnimationMode)
            {
                case AnimationMode.Scope:
                    ResetScopeAnimation();
                    break;
                case AnimationMode.Strip:
                    ResetStripAnimation();
                    break;
                case AnimationMode.Sweep:
                    ResetSweepAnimation();
                    break;
                default:
                    return;
            }
            RedrawForeground();
        }


        /// <summary>
        /// Unlike ResetAnimation, only Strip mode is realigned so the newest item stays pinned to
        /// the right edge; Scope and Sweep keep their position until DrawData wraps them.
        /// </summary>
        public void UpdateChart()
        {
            switch (this.AnimationMode)
            {
                case AnimationMode.Strip:
                    ResetStripAnimation();
                    break;
            }
            RedrawForeground();
        }

        //regulates the xaxis and yaxis' length
        public void Zoom(float zoomFactorX, float zoomFactorY)
        {
            // Each axis keeps its centre and is scaled by the factor: a factor below 1 zooms in
            // and above 1 zooms out. Example: X range 0..100 with factor 0.5 gives an adjustment
            // of 25 and a new range 25..75; factor 2 gives -50 and a range -50..150. All targets
            // are computed first and applied only at the end, so a range that fails its span check
            // leaves every axis unchanged.
            object xMinValue = 0;
            object xMaxValue = 0;
            List<object> yaxisMinValues = new List<object>();
            List<object> yaxisMaxValues = new List<object>();
            if (this.XAxis is LinearXAxisFloat)
            {
                
                float axisMin = (float)this.XAxis.MinValue;
                float axisMax = (float)this.XAxis.MaxValue;
                // half of the length that is cut off is added to the min and taken from the max to keep the chart centered
                float adjustment = ((axisMax-axisMin)*(1f-zoomFactorX))/2.0f;
                xMinValue = axisMin+adjustment;
                xMaxValue = axisMax - adjustment;
                
               
                // A resulting span under 0.001 or over 1e12 abandons the whole zoom.
                if (((float)xMaxValue - (float)xMinValue) < 0.001f || ((float)xMaxValue-(float)xMinValue)>1000000000000.0f)
                    return;
            }
            else if (this.XAxis is LinearXAxisLong)
            {
                
                long axisMin = (long)this.XAxis.MinValue;
                long axisMax = (long)this.XAxis.MaxValue;
                // The difference is taken in double so that a span close to the limits of long
                // does not overflow before rounding.
                long adjustment = (long)Math.Round(((double)axisMax - (double)axisMin) * (1f - zoomFactorX) / 2.0);
                
                xMinValue = axisMin + adjustment;
                xMaxValue = axisMax - adjustment;
                // A span under one unit or beyond this upper limit abandons the zoom, as for the
                // float axis.
                if (((long)xMaxValue - (long)xMinValue) < 1 || ((long)xMaxValue - (long)xMinValue) > 2305843009213693951)
                    return;
                xMinValue = (long)xMinValue;
                xMaxValue = (long)xMaxValue;
            }
            else if (this.XAxis is LinearXAxisDateTime)
            {
                // DateTime bounds are zoomed in ticks and converted back, so the same rounding and
                // span limits as the long axis apply.
                long axisMin = ((DateTime)this.XAxis.MinValue).Ticks;
                long axisMax = ((DateTime)this.XAxis.MaxValue).Ticks;
                long adjustment = (long)Math.Round(((double)axisMax - (double)axisMin) * (1f - zoomFactorX) / 2.0);
                if (axisMax -adjustment - (axisMin+adjustment) < 1 || axisMax -adjustment -(axisMin+adjustment) > 2305843009213693951)
                    return;
                xMinValue = new DateTime(axisMin+adjustment);
                xMaxValue = new DateTime(axisMax-adjustment);
               
            }

            // Targets are collected in collection order and later applied by index to the same
            // YAxis positions.
            foreach (YAxis yAxis in this.YAxis)
            {

                if (yAxis is LinearYAxisFloat)
                {
                    float axisMin = (float)yAxis.MinValue;
                    float axisMax = (float)yAxis.MaxValue;
                    float adjustment = ((axisMax - axisMin) * (1f - zoomFactorY)) / 2.0f;
                    float targMin = axisMin+adjustment;
                    float targMax = axisMax - adjustment;


                    if (targMax - targMin < 0.001f || targMax - targMin > 1000000000000.0f)
                        return;
                    else
                    {
                        yaxisMinValues.Add(targMin);
                        yaxisMaxValues.Add(targMax);
                    }
                }
                else if (yAxis is LogarithmicYAxisFloat)
                {
                    // Logarithmic axes are zoomed in log10 space so each end loses the same number
                    // of decades. Example: 1..10000 gives logs 0..4; factor 0.5 gives adjustment
                    // 1, logs 1..3, and a new range 10..1000.
                    float axisMin = (float)Math.Log10((float)yAxis.MinValue);
                    float axisMax = (float)Math.Log10((float)yAxis.MaxValue);
                    float adjustment = ((axisMax - axisMin) * (1f - zoomFactorY)) / 2.0f;
                    
                    float shortMin = (axisMin + adjustment);
                    float shortMax = (axisMax - adjustment);
                    float targMin = (float)Math.Pow(10, shortMin);
                    
                    float targMax =(float)Math.Pow(10,shortMax);
                    

                    // The span check is made on the linear values, not on the logarithms.
                    if (targMax-targMin < 0.001f || targMax-targMin > 1000000000000.0f)
                        return;
                    else
                    {
                        yaxisMinValues.Add(targMin);
                        yaxisMaxValues.Add(targMax);
                    }
                }
            }
            
            // Applied only after every axis passed its check; RecalculateTickIntervals then adapts
            // the tick spacing to the new ranges.
            this.XAxis.MinValue = xMinValue;
            this.XAxis.MaxValue = xMaxValue;
            for (int i = 0; i <this.YAxis.Count; i++)
            {
                this.YAxis[i].MinValue = yaxisMinValues[i];
                this.YAxis[i].MaxValue = yaxisMaxValues[i];
            }
           
            RecalculateTickIntervals();
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Axes are drawn over the data, then the zoom rubber band and finally the crosshair, so
        /// the highlight stays on top of everything.
        /// </summary>
        internal override void DrawAxis(Graphics gx)
        {
            XAxis xAxis = this.XAxis;
            if (xAxis != null && xAxis.Visible) xAxis.Draw(gx);

            foreach (YAxis yAxis in this.YAxis)
                if (yAxis != null && yAxis.Visible) yAxis.Draw(gx);

            if (this.MouseMode == MouseMode.Zoom) DrawMouseSelectRect(gx);

            if (m_bDrawHighlightedPoint)
            {
                DrawHighlightedPoint(gx);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="gxOff"></param>
        protected virtual void DrawWelcomeScreen(Graphics gxOff)
        {
            // Used by Draw when neither an X axis nor any Y axis exists; the text is centred over
            // the whole control.
            RectangleF r = new RectangleF(0, 0, Width, Height);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            Font fnt = new Font("Times New Roman", 9, FontStyle.Regular);

            const string strAxisIsNull = "There are no Axes defined. Start by clicking the \"YAxis\" property and add axis to the \"YAxis\" collection and then click on \"XAxis\" and select the type of the X axis.";
            const string strWelcomeMessage = "There is no data to display.";

            // At design time the text tells how to set up axes; at run time it only reports that
            // there is nothing to show.
            if (this.Site != null && this.Site.DesignMode)
                gxOff.DrawString(strAxisIsNull, fnt, BrushesAndPens.GetSolidBrush(this.ForeColor), r, format);
            else
                gxOff.DrawString(strWelcomeMessage, fnt, BrushesAndPens.GetSolidBrush(this.ForeColor), r, format);

            // The font and string format are created on every call, so both are disposed before
            // returning.
            if (fnt != null) { fnt.Dispose(); fnt = null; }
            if (format != null) { format.Dispose(); format = null; }
        }

        //------------------------------------------------------------------
        protected override void DrawBackGround(Graphics gxBack)
        {
            // With a transparent BackColor the buffer is left as it is rather than cleared.
            if (BackColor != Color.Transparent) gxBack.Clear(BackColor);
        }
        //------------------------------------------------------------------
        protected override void Draw(Graphics gx)
        {
            // The welcome screen needs both axes missing; with only one kind present the chart
            // still draws, and the null checks below skip the missing X axis.
            if (this.XAxis == null && (this.YAxis == null || this.YAxis.Count == 0))
            {
                DrawWelcomeScreen(gx);
                return;
            }

            // first draw the whole things background and only then the bacground for each item in the row and column
            List<Axis> rowColumnAxisCollection = new List<Axis>();
            // The X axis is added last, so its regions, grid lines and limit lines are painted
            // over those of the Y axes within each pass.
            foreach (YAxis yAxis in YAxis)
            {
                rowColumnAxisCollection.Add(yAxis);
            }
            rowColumnAxisCollection.Add(XAxis);

            // Three separate passes ensure every axis's back regions lie under every grid line,
            // and every grid line under every limit line.
            foreach (Axis rowColumnAxis in rowColumnAxisCollection)
            {
                if (rowColumnAxis != null) rowColumnAxis.DrawBackRegions(gx);
            }
            foreach (Axis rowColumnAxis in rowColumnAxisCollection)
            {
                if (rowColumnAxis != null) rowColumnAxis.DrawBackGridLines(gx);
            }
            foreach (Axis rowColumnAxis in rowColumnAxisCollection)
            {
                if (rowColumnAxis != null) rowColumnAxis.DrawBackLimitLines(gx);
            }

            base.Draw(gx);
        }

        internal override void DrawData(Graphics gx)
        {
            // Tracks the largest x pixel reached by any series' last drawn item; the animation
            // modes use it to place the sweep line and decide when to wrap.
            int xMax = Int32.MinValue;
            
            XAxis xAxis = this.XAxis;
            // No data is drawn until an X axis, data and the Indicators object exist; the last
            // only appears after OnResize has run with margins set.
            if (xAxis == null) return;
            if (ChartData == null) return;
            if (m_Indicators == null) return;

            // Indicator flags are cleared every pass, but the coordinate cache is replaced only
            // when the view has changed; otherwise hit testing keeps using the old dictionary.
            m_Indicators.Reset();
            if (m_bVisibleDataChanged)
                m_VisibleData = new Dictionary<int, List<VisibleData>>();

            // Pixel bounds of the X axis used to decide the left and right indicators and the
            // animation wrap.
            int xAxisMin = xAxis.StartingPoint.X;
            int xAxisMax = xAxisMin + xAxis.Length;
            TimeDrawData = 0;
            foreach (DataSeries e in ChartData)
            {
                YAxis yAxis = e.YAxis;
                DataItemCollection dc = e.DataItems;

                // A series is skipped when it has no items, no Y axis or is hidden; dc.Last being
                // null is treated as an empty collection.
                if (dc == null || dc.Last == null || yAxis == null || !e.Visible) continue;
                Point bullet = new Point();
                // One plotter per series carries the dash pattern across all of that series'
                // segments in this pass.
                PatternedLine plotter = new PatternedLine(e.LinePattern);
                // The series position in ChartData is what identifies a series in the cache and in
                // all the hit-test helpers.
                int dsIndex = ChartData.IndexOf(e);

                // create a bruch and a pen to use
                using (SolidBrush solidBrush = new SolidBrush(e.Color))
                using (Pen solidPen = new Pen(e.Color, e.Width))
                {
                    int xCoordPrev = 0;
                    int yCoordPrev = 0;
                    int xCoord = 0;
                    int yCoord = 0;
                    int startingIndex;
                    int endingIndex;
                    // Gives the first and last item indexes to draw; segments are drawn between
                    // consecutive items in that range.
                    xAxis.GetIndexInterval(dc, out startingIndex, out endingIndex);
                    int yAxisBottom = yAxis.StartingPoint.Y;
                    int yAxisTop = yAxisBottom - yAxis.Length;

                    // Left means data exists to the left of the view, either as earlier items or
                    // because the first drawn item lies before the axis start.
                    if (startingIndex > 0 || xAxis.GetCoordinate(dc[startingIndex].X) < xAxisMin)
                        m_Indicators.Left = true;
                    // The right test uses >=, so an item exactly at the axis end also counts as
                    // lying beyond it.
                    if (endingIndex < dc.Count - 1 || xAxis.GetCoordinate(dc[endingIndex].X) >= xAxisMax)
                        m_Indicators.Right = true;
                   
                        //start from the very first item in the collection
                        if (startingIndex >= 0)
                        {
                            // The first visible item seeds the previous point, so the loop below
                            // draws the segment ending at each following item.
                            DataItem diPrev = dc[startingIndex];
                            xCoordPrev = xAxis.GetCoordinate(diPrev.X);
                            yCoordPrev = yAxis.GetCoordinate(diPrev.Y);
                        }

                        //Pattern code
                        if (e.LinePattern != null && e.LinePattern.Length > 0)
                        {


                            //reset the pivot if we need to draw a new area 
                            if (e.Pivot == null || e.OldVisibleBegin > endingIndex
                                || e.OldVisibleEnd < startingIndex)
                            {
                                // The dash phase is stored on a data item, the pivot, so the
                                // pattern stays attached to the data while scrolling. When there
                                // is no pivot or the new visible range does not overlap the
                                // previous one, the pattern simply restarts at phase 0 on the
                                // first visible item.
                                e.Pivot = dc[startingIndex];
                                e.Pivot.PatternIndex = 0;
                            }
                            //else calculate the previous index in the direction of our new visible begin 
                            else if (dc[startingIndex] != e.Pivot)
                            {
                                // The view moved but still overlaps, so the phase is carried from
                                // the old pivot to the new first visible item by walking the
                                // segments between them and using the same pixel length the
                                // drawing loop uses: the longer of dx and dy for Straight, dx plus
                                // dy for Angled.
                                int pivotIndex = dc.IndexOf(e.Pivot);
                                int resultIndex = e.Pivot.PatternIndex;
                                e.Pivot = dc[startingIndex];
                                if (pivotIndex < startingIndex)//the items got removed
                                {
                                    // Walking forward adds each segment length. Example: pattern
                                    // length 8, phase 3, a Straight segment with dx 10 and dy 4
                                    // gives (3 + 10) % 8 = 5.
                                    for (int i = pivotIndex; i < startingIndex; i++)
                                    {
                                        int deltaX = Math.Abs(xAxis.GetCoordinate(dc[i].X) - xAxis.GetCoordinate(dc[i + 1].X));
                                        int deltaY = Math.Abs(yAxis.GetCoordinate(dc[i].Y) - yAxis.GetCoordinate(dc[i + 1].Y));
                                        if (e.InterpolationMode == InterpolationMode.Straight)
                                        {
                                            resultIndex = (resultIndex + Math.Max(deltaX, deltaY)) % e.LinePattern.Length;
                                        }
                                        else if (e.InterpolationMode == InterpolationMode.Angled)
                                        {
                                            resultIndex = (resultIndex + deltaX + deltaY) % e.LinePattern.Length;
                                        }

                                    }
                                }
                                else//the items got added
                                {
                                    // Walking backward subtracts each segment length; the % binds
                                    // to the length only, and a negative result is wrapped by
                                    // adding the pattern length. Example: phase 2, length 8,
                                    // segment length 13: 13 % 8 = 5, 2 - 5 = -3, wrapped to 5.
                                    for (int i = pivotIndex; i > startingIndex; i--)
                                    {                                       

                                        int xCoordCurr = xAxis.GetCoordinate(dc[i].X);
                                        int xCoordNext = xAxis.GetCoordinate(dc[i - 1].X);
                                        int yCoordCurr = yAxis.GetCoordinate(dc[i].Y);
                                        int yCoordNext = yAxis.GetCoordinate(dc[i - 1].Y);
                                        int deltaX;
                                        int deltaY;

                                        // Coordinates at int.MinValue or int.MaxValue mark values
                                        // that could not be mapped to pixels; their distance is
                                        // taken as int.MaxValue instead of subtracting them.
                                        if (xCoordCurr == Int32.MaxValue || xCoordCurr == Int32.MinValue ||
                                            xCoordNext == Int32.MinValue || xCoordNext == Int32.MaxValue)
                                            deltaX = Int32.MaxValue;
                                        else
                                            deltaX = Math.Abs(xCoordCurr - xCoordNext);

                                        if (yCoordCurr == Int32.MaxValue || yCoordCurr == Int32.MinValue ||
                                            yCoordNext == Int32.MinValue || yCoordNext == Int32.MaxValue)
                                            deltaY = Int32.MaxValue;
                                        else
                                            deltaY = Math.Abs(yCoordCurr - yCoordNext);

                                        int newIndex= 0 ;
                                        if (e.InterpolationMode == InterpolationMode.Straight)
                                        {
                                            newIndex = resultIndex - Math.Max(deltaX, deltaY) % e.LinePattern.Length;
                                        }
                                        else if (e.InterpolationMode == InterpolationMode.Angled)
                                        {
                                            newIndex = resultIndex - (deltaX + deltaY) % e.LinePattern.Length;
                                        }
                                        if (newIndex < 0)
                                        {
                                            resultIndex = e.LinePattern.Length + newIndex;
                                        }
                                        else
                                        {
                                            resultIndex = newIndex;
                                        }
                                    }
                                }

                                // The new first visible item becomes the pivot with the carried
                                // phase, and the visible range is remembered for the next overlap
                                // test.
                                e.Pivot.PatternIndex = resultIndex;
                            }
                            e.OldVisibleBegin = startingIndex;
                            e.OldVisibleEnd = endingIndex;
                        }


                        // Phase at the start of the first visible segment; it advances by each
                        // segment's pixel length as the loop draws.
                        int plotterLocation = dc[startingIndex].PatternIndex;
                       
                        //draw the visible data
                        for (int i = startingIndex + 1; i <= endingIndex; i++)
                        {

                            //get next data item and its X and Y coordinates
                            DataItem diCurr = dc[i];
                            // The next item's pixels; the segment runs from the previous item's
                            // coordinates to these.
                            xCoord = xAxis.GetCoordinate(diCurr.X);
                              
                            yCoord = yAxis.GetCoordinate(diCurr.Y);

                            //if the coordinates are out of int limits then don't draw this value
                            //(and start next draw from next coordinates if any).
                            if (yCoordPrev == Int32.MaxValue || yCoord == Int32.MaxValue)
                            {
                                //start the following drawing from the next point
                                xCoordPrev = xCoord;
                                // A segment touching an unmappable y is not drawn; the next
                                // segment starts from this item instead.
                                yCoordPrev = yCoord;
                            }
                            else
                            {
                                // Only each segment's start point is cached here; the last visible
                                // item is added after the loop.
                                if (m_bVisibleDataChanged)
                                {
                                    if (!m_VisibleData.ContainsKey(xCoordPrev))
                                    {
                                        m_VisibleData.Add(xCoordPrev, new List<VisibleData>());
                                    }
                                    m_VisibleData[xCoordPrev].Add(new VisibleData(xCoordPrev, yCoordPrev, dsIndex));
                                }


                                // now draw a line between the indexes
                                switch (e.InterpolationMode)
                                {
                                    // Angled draws a horizontal leg at the previous y, then a
                                    // vertical leg at the new x.
                                    case InterpolationMode.Angled:
                                        if (e.LinePattern == null || e.LinePattern.Length < 1)
                                        {
                                            gx.DrawLine(solidPen, xCoordPrev, yCoordPrev, xCoord, yCoordPrev);
                                            gx.DrawLine(solidPen, xCoord, yCoordPrev, xCoord, yCoord);

                                        }
                                        else
                                        {
                                            //if we're using patternLines

                                            plotter.NextPatternIndex = (plotterLocation + Math.Abs(xCoordPrev - xCoord) + Math.Abs(yCoordPrev - yCoord)) % e.LinePattern.Length;
                                            // For Angled, the plotter's next index is set to the
                                            // phase after both legs before they are drawn, and
                                            // that phase is also carried to the next segment.
                                            plotterLocation = plotter.NextPatternIndex;
                                            // Patterned lines are painted into the foreground
                                            // bitmap rather than through gx.
                                            plotter.DrawPatternLine(m_BmpForeground, e.Color, xCoordPrev, yCoordPrev, xCoord, yCoordPrev, e.Highlighted);
                                            plotter.DrawPatternLine(m_BmpForeground, e.Color, xCoord, yCoordPrev, xCoord, yCoord, e.Highlighted);
                                        }
                                        break;
                                    case InterpolationMode.Straight:
                                        if (e.LinePattern == null || e.LinePattern.Length < 1)
                                        {
                                            gx.DrawLine(solidPen, xCoordPrev, yCoordPrev, xCoord, yCoord);
                                        }
                                        else
                                        {
                                            // For Straight, the plotter starts at the current
                                            // phase and the phase for the next segment is advanced
                                            // by the longer of the two pixel distances.
                                            plotter.NextPatternIndex = plotterLocation;
                                            plotterLocation = (plotterLocation + Math.Max(Math.Abs(xCoordPrev - xCoord), Math.Abs(yCoordPrev - yCoord))) % e.LinePattern.Length;
                                            plotter.DrawPatternLine(m_BmpForeground, e.Color, xCoordPrev, yCoordPrev, xCoord, yCoord, e.Highlighted);
                                        }
                                        break;
                                    // Point mode marks only the segment's start pixel; the final
                                    // item is marked after the loop.
                                    case InterpolationMode.Point:
                                        if (e.Bullet == null || !BulletsVisible)
                                            gx.FillRectangle(solidBrush, xCoordPrev, yCoordPrev, 1, 1);
                                        //if we have bullet and showing bullets is on, we'll draw that elsewhere (see condition a little bit below
                                        break;
                                }

                                // A series bullet replaces the Point-mode pixel and is also drawn
                                // at each start point in Angled and Straight modes.
                                if (e.Bullet != null && BulletsVisible)
                                {
                                    bullet.X = xCoordPrev;
                                    bullet.Y = yCoordPrev;
                                    e.Bullet.Center = bullet;
                                    e.Bullet.Draw(gx);
                                }

                                // Screen y grows downward, so a y above the top of the Y axis
                                // means data lies above the view and a y at or below its bottom
                                // means data lies beneath it.
                                if (yCoordPrev < yAxisTop || yCoord < yAxisTop)
                                    m_Indicators.Up = true;
                                if (yCoordPrev >= yAxisBottom || yCoord >= yAxisBottom)
                                    m_Indicators.Down = true;

                                //the next coordinate is the starting point of the following drawing
                                xCoordPrev = xCoord;
                                yCoordPrev = yCoord;
                                
                            }
                        }//for
                        // Marks the last visible item, which the loop only reached as a segment
                        // end, unless its y could not be mapped.
                        if (yCoordPrev != Int32.MaxValue)
                        {
                            if (e.InterpolationMode == InterpolationMode.Point && (e.Bullet == null || !BulletsVisible))
                                gx.FillRectangle(solidBrush, xCoordPrev, yCoordPrev, 1, 1);
                            if (e.Bullet != null && BulletsVisible)
                            {
                                bullet.X = xCoordPrev;
                                bullet.Y = yCoordPrev;
                                e.Bullet.Center = bullet;
                                e.Bullet.Draw(gx);
                            }
                        }
                        if (m_bVisibleDataChanged)
                        {
                            // The last visible item is recomputed from endingIndex and added to
                            // the cache so hit testing can reach the right end of each series.
                            DataItem dataItem = dc[endingIndex];
                            yCoordPrev = yAxis.GetCoordinate(dataItem.Y);
                            if (yCoordPrev != Int32.MaxValue)
                            {
                                xCoordPrev = xAxis.GetCoordinate(dataItem.X);

                                if (!m_VisibleData.ContainsKey(xCoordPrev))
                                {
                                    m_VisibleData.Add(xCoordPrev, new List<VisibleData>());
                                }
                                m_VisibleData[xCoordPrev].Add(new VisibleData(xCoordPrev, yCoordPrev, dsIndex));
                            }
                        }

                        if (this.AnimationMode == AnimationMode.Sweep)
                        {
                            // In Sweep mode the previous frame's snapshot is drawn to the right of
                            // this series' newest point, so old data stays visible ahead of the
                            // sweep.
                            DrawSweepData(gx, solidPen, xCoord, e.InterpolationMode, dsIndex);
                        }

                        // xCoord holds the pixel x of the last item handled by the loop, or 0 when
                        // the loop drew nothing.
                        if (xMax < xCoord)
                            xMax = xCoord;
                    
                }//using pen & brush
            }//foreach

            // Scope wraps when the newest point reaches the axis end: the axis jumps so the newest
            // point is at its start and the chart redraws, returning before the indicators are
            // painted. Strip hides the right indicator and keeps the cache dirty because the view
            // moves with each update. Sweep draws its vertical line and wraps like Scope after
            // snapshotting the cache. None marks the cache as current so later draws reuse it.
            switch (this.AnimationMode)
            {
                case AnimationMode.Scope:
                    if (xMax >= xAxisMax)
                    {
                        ResetScopeAnimation();
                        m_bVisibleDataChanged = true;
                        RedrawForeground();
                        return;
                    }
                    break;
                case AnimationMode.Strip:
                    m_Indicators.Right = false;
                    m_bVisibleDataChanged = true;
                    break;
                case AnimationMode.Sweep:
                    DrawSweepLine(gx, xMax);
                    if (xMax >= xAxisMax)
                    {
                        ResetSweepAnimation();
                        m_bVisibleDataChanged = true;
                        RedrawForeground();
                        return;
                    }
                    break;
                case AnimationMode.None:
                default:
                    m_bVisibleDataChanged = false;
                    break;
            }

            if (IndicatorsVisible)
                m_Indicators.Draw(gx);
        }

        /// <summary>
        /// 
        /// </summary>
        internal void RefreshYAxis()
        {
            // Every Y axis in the collection gets this control as Parent before the layout pass
            // sizes them.
            if (this.YAxis == null) return;
            foreach (YAxis a in this.YAxis)
                a.Parent = this;
            OnResize(EventArgs.Empty);
        }

        /// <summary>
        /// 
        /// </summary>
        public override void Refresh()
        {
            // Besides the base refresh, the foreground is redrawn so data changes show.
            base.Refresh();
            RedrawForeground();
        }

        // Assigns to internal variables the proper values
        protected override void OnResize(EventArgs e)
        {
            // Lays out all axes from the margins. Example: a 400 by 300 control with margins left
            // 40, right 10, top 10, bottom 30 gives a drawing area of 350 by 260, an origin at
            // (40, 270) for all axes, and InternalRect (40, 10, 351, 261).
            base.OnResize(e);

            // Without margins nothing is laid out and no Indicators object exists, so DrawData
            // keeps returning early.
            if (Margins == null)
                return;

            Margins m = Margins;
            int iWidth = Size.Width;
            int iHeight = Size.Height;
            int iDrawingWidth = iWidth - m.Left - m.Right;
            int iDrawingHeight = iHeight - m.Bottom - m.Top;
            Point chartRightBottom = new Point(iWidth, iHeight);

            if (XAxis != null)
            {
                // The X axis runs along the bottom margin; its perpendicular length is the drawing
                // height, used for grid lines across the plot.
                XAxis.StartingPoint = new Point(m.Left, iHeight - m.Bottom);
                XAxis.Length = iDrawingWidth;
                XAxis.PerpendicularLineLength = iDrawingHeight;
                XAxis.ChartRightBottom = chartRightBottom;
            }
            if (YAxis != null)
            {
                foreach (YAxis y in YAxis)
                {
                    // Every Y axis shares the same origin and length, so they overlay each other
                    // rather than stacking.
                    y.StartingPoint = new Point(m.Left, iHeight - m.Bottom);
                    y.Length = iDrawingHeight;
                    y.PerpendicularLineLength = iDrawingWidth;
                    y.ChartRightBottom = chartRightBottom;
                }
            }

            // The +1 makes the rectangle include the last pixel column and row, matching axis
            // lengths measured from the origin.
            InternalRect = new Rectangle(m.Left, m.Top, iDrawingWidth + 1, iDrawingHeight + 1);
            // The previous clip region is disposed before a new one is made for the new rectangle.
            if (InternalClip != null)
            {
                InternalClip.Dispose();
                InternalClip = null;
            }
            InternalClip = new System.Drawing.Region(InternalRect);

            // A fresh Indicators object for the new rectangle, and a dirty cache because every
            // pixel coordinate has changed.
            m_Indicators = new Indicators(InternalRect);
            m_bVisibleDataChanged = true;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Unhooks both axis subscriptions before releasing the axes so they no longer call back
        /// into this control, then empties both coordinate caches.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_XAxis != null)
                {
                    m_XAxis.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Axis_PropertyChanged);
                    m_XAxis.Dispose();
                    m_XAxis = null;
                }
                if (m_YAxis != null)
                {
                    m_YAxis.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Axis_PropertyChanged);
                    m_YAxis.Clear();
                    m_YAxis = null;
                }
                if (m_VisibleData != null)
                {
                    foreach (List<VisibleData> lvd in m_VisibleData.Values)
                        lvd.Clear();
                    m_VisibleData.Clear();
                    m_VisibleData = null;
                }
                if (m_SweepData != null)
                {
                    foreach (List<VisibleData> lvd in m_SweepData.Values)
                        lvd.Clear();
                    m_SweepData.Clear();
                    m_SweepData = null;
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Events Handling

        //************************************************************

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button starts a gesture; a press outside the plot area clears the
            // press point, so the following move and release do nothing.
            base.OnMouseDown(e);

            if (e.Button != System.Windows.Forms.MouseButtons.Left) return;

            this.m_MouseDownPoint = new Point(e.X, e.Y);

            if (!InternalRect.Contains(this.m_MouseDownPoint))
            {
                this.m_MouseDownPoint = Point.Empty;
                return;
            }

            // The move point starts at the press point so a highlight search on press uses the
            // pressed position.
            this.m_MouseMovePoint = this.m_MouseDownPoint;

            // Any previous crosshair is dropped; a highlight search below may turn it back on.
            this.m_bDrawHighlightedPoint = false;

            switch (this.MouseMode)
            {
                // The press is stored as axis values rather than pixels, so the zoom start stays
                // on the same data even when the auto-scroll timer moves the axes during the drag.
                case MouseMode.Scroll:
                case MouseMode.Zoom:
                    this.XAxis.ZoomStart = this.XAxis.GetValue(this.m_MouseDownPoint.X);
                    foreach (YAxis yAxis in this.YAxis)
                    {
                        yAxis.ZoomStart = yAxis.GetValue(this.m_MouseDownPoint.Y);
                    }
                    break;
                case MouseMode.HighlightPrecise:
                case MouseMode.HighlightNearest:
                    OnMouseHighlightMode();
                    break;
                // Series selection happens once on press; mouse moves in this mode do nothing.
                case MouseMode.HighlightSeries:
                    OnMouseHighlightSeriesMode();
                    break;
                default: break;
            }
        }

        /// <summary>
        /// The cursor position is stored before the button check so the zoom auto-scroll timer
        /// always has it.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            m_CursorPosition = new Point(e.X, e.Y);

            if (e.Button != System.Windows.Forms.MouseButtons.Left) return;

            if (this.m_MouseDownPoint == Point.Empty) return;

            this.m_MouseMovePoint = new Point(e.X, e.Y);

            // Zoom handling runs before the bounds check, because leaving the plot area is exactly
            // what starts auto-scrolling.
            if (this.MouseMode == MouseMode.Zoom && this.m_MouseDownPoint != Point.Empty)
            {
                m_Zooming = true;
                OnMouseZoomMode(e.X, e.Y, false);
                RedrawForeground();                
            }

            // Outside the plot area the move point is cleared and neither scrolling nor
            // highlighting happens.
            if (!InternalRect.Contains(this.m_MouseMovePoint))
            {
                this.m_MouseMovePoint = Point.Empty;                
                return;
            }

            this.m_bDrawHighlightedPoint = false;

            switch (this.MouseMode)
            {
                // Each move scrolls by the distance from the previous move point, which
                // OnMouseScrollMode then makes the new press point.
                case MouseMode.Scroll:
                     OnMouseScrollMode();
                    break;
                case MouseMode.HighlightPrecise:
                case MouseMode.HighlightNearest:
                    OnMouseHighlightMode();
                    break;
                case MouseMode.HighlightSeries:
                    break;
                default: break;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (e.Button != System.Windows.Forms.MouseButtons.Left) return;

            if (this.m_MouseDownPoint == Point.Empty) return;

            // The zoom is applied on release even when the cursor is outside the plot area; the
            // rubber band is turned off first so it is not drawn again.
            if (this.MouseMode == MouseMode.Zoom)
            {                                
                m_Zooming = false;
                OnMouseZoomMode(e.X, e.Y, true);
                RedrawForeground();
            }

            this.m_MouseMovePoint = new Point(e.X, e.Y);

            if (!InternalRect.Contains(this.m_MouseMovePoint))
            {
                this.m_MouseMovePoint = Point.Empty;
                return;
            }

            this.m_bDrawHighlightedPoint = false;

            switch (this.MouseMode)
            {
                case MouseMode.Scroll:
                    break;
                case MouseMode.Zoom:
                    break;
                case MouseMode.HighlightPrecise:
                case MouseMode.HighlightNearest:
                    // Highlight modes redraw on release so the crosshair state set during the drag
                    // is painted.
                    RedrawForeground();
                    break;
                case MouseMode.HighlightSeries:
                    break;
                default: break;
            }

            // Both points return to the no-drag marker, ending the gesture.
            this.m_MouseDownPoint = Point.Empty;
            this.m_MouseMovePoint = Point.Empty;


        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // A KeyDown handler that sets Handled suppresses the built-in arrow-key scrolling.
            if (e.Handled) return;

            // Arrow keys scroll by one pixel per press, whatever MouseMode and ScrollDirection are
            // set to.
            int iOffset = 1;

            switch (e.KeyCode)
            {
                case Keys.Up: OnKeyScrollMode(0, -iOffset); break;
                case Keys.Down: OnKeyScrollMode(0, iOffset); break;
                case Keys.Left: OnKeyScrollMode(-iOffset, 0); break;
                case Keys.Right: OnKeyScrollMode(iOffset, 0); break;
            }
        }
        //************************************************************
        #endregion

        #region Auxiliary Private Methods

        //******************************************************
        private void RecalculateTickIntervals()
        {
            // Doubles the major tick interval while the range exceeds interval times the trigger
            // factor, then halves it while the range is below half of that. Example: range 100,
            // interval 5, factor 10: 100 > 50 doubles to 10, 100 > 100 fails, and 100 < 50 fails,
            // so 10 stays.
            if (this.XAxis != null && this.XAxis.AutoMajorTickIntervals)
            {
                if (this.XAxis is LinearXAxisFloat)
                {
                    LinearXAxisFloat xa = this.XAxis as LinearXAxisFloat;
                    while (((float)xa.MaxValue - (float)xa.MinValue) > (float)xa.MajorTickInterval * xa.AutoMtiTriggerFactor)
                    {
                        // Rounding to six decimals keeps repeated doubling and halving of floats
                        // from piling up binary noise in the interval.
                        xa.MajorTickInterval = (float)Math.Round((xa.MajorTickInterval * 2), 6);
                    }
                    while (((float)xa.MaxValue - (float)xa.MinValue) < (float)xa.MajorTickInterval * xa.AutoMtiTriggerFactor / 2)
                    {
                        // Halving stops once the interval would drop below 0.05; the return leaves
                        // the whole method, so the Y axes are not adjusted in that call.
                        if ((float)xa.MajorTickInterval / 2.0 < 0.05) return;//incase it's so high that it'll be too small to make out any single digits
                        xa.MajorTickInterval = (float)Math.Round((xa.MajorTickInterval / 2), 6);
                    }
                }
                else if (this.XAxis is LinearXAxisLong)
                {
                    LinearXAxisLong xa = this.XAxis as LinearXAxisLong;
                    while ((long)xa.MaxValue - (long)xa.MinValue > xa.MajorTickInterval * xa.AutoMtiTriggerFactor)
                    {
                        xa.MajorTickInterval = xa.MajorTickInterval * 2;
                    }
                    while ((long)xa.MaxValue - (long)xa.MinValue < xa.MajorTickInterval * xa.AutoMtiTriggerFactor / 2)
                    {
                        // Integer halving; once the interval reaches 0 the loop condition fails
                        // and it stops.
                        xa.MajorTickInterval = xa.MajorTickInterval / 2;
                    }
                }
                else if (this.XAxis is LinearXAxisDateTime)
                {
                    LinearXAxisDateTime xa = this.XAxis as LinearXAxisDateTime;
                    // DateTime axes are compared in ticks and the interval is rebuilt as a
                    // TimeSpan from ticks.
                    while (((DateTime)xa.MaxValue).Ticks - ((DateTime)xa.MinValue).Ticks > xa.MajorTickInterval.Ticks * xa.AutoMtiTriggerFactor)
                    {
                        xa.MajorTickInterval = new TimeSpan(xa.MajorTickInterval.Ticks * 2);
                    }
                    while (((DateTime)xa.MaxValue).Ticks - ((DateTime)xa.MinValue).Ticks < xa.MajorTickInterval.Ticks * xa.AutoMtiTriggerFactor / 2)
                    {
                        xa.MajorTickInterval = new TimeSpan(xa.MajorTickInterval.Ticks / 2);
                    }
                }
            }

            if (this.YAxis != null && this.YAxis.Count > 0)
            {
                foreach (YAxis y in this.YAxis)
                {
                    if (y.AutoMajorTickIntervals)
                    {
                        if (y is LinearYAxisFloat)
                        {
                            // Same doubling and halving as the float X axis, with the same 0.05
                            // floor and early return.
                            LinearYAxisFloat ya = y as LinearYAxisFloat;
                            while ((float)ya.MaxValue - (float)ya.MinValue > ya.MajorTickInterval * ya.AutoMtiTriggerFactor)
                            {
                                ya.MajorTickInterval = (float)Math.Round((ya.MajorTickInterval * 2), 6);
                            }
                            while ((float)ya.MaxValue - (float)ya.MinValue < ya.MajorTickInterval * ya.AutoMtiTriggerFactor / 2)
                            {
                                if ((float)ya.MajorTickInterval / 2.0 < 0.05) return;//incase it's so high that it'll be too small to make out any single digits
                                ya.MajorTickInterval = (float)Math.Round((ya.MajorTickInterval / 2), 6);
                            }
                        }
                        else if (y is LogarithmicYAxisFloat)
                        {                            
                           
                        }

                    }
                }
            }
        }

        private void Axis_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any axis change can move every point, so the cache is marked stale and the chart
            // redrawn.
            m_bVisibleDataChanged = true;
            RedrawForeground();
        }

        private void StopAnimation()
        {
            // Goes through the property so ResetAnimation runs; with None it returns without
            // redrawing.
            AnimationMode = AnimationMode.None;
        }

        //******************************************************
        private void OnMouseScrollMode()
        {
            // Animation stops first so the next frame does not jump the X axis back after a manual
            // scroll.
            StopAnimation();

            OnChartScrolled(this.m_MouseDownPoint, this.m_MouseMovePoint);

            // Find out the horizontal and vertical offsets according to mouse movement and the scroll direction.
            int iHorizontalOffset;
            int iVerticalOffset;

            // The direction setting zeroes the offset that scrolling must not follow; Both uses
            // the full mouse movement.
            switch (ScrollDirection)
            {
                case ScrollDirection.Horizontal:
                    iHorizontalOffset = this.m_MouseMovePoint.X - this.m_MouseDownPoint.X;
                    iVerticalOffset = 0;
                    break;
                case ScrollDirection.Vertical:
                    iHorizontalOffset = 0;
                    iVerticalOffset = this.m_MouseMovePoint.Y - this.m_MouseDownPoint.Y;
                    break;
                default:
                    iHorizontalOffset = this.m_MouseMovePoint.X - this.m_MouseDownPoint.X;
                    iVerticalOffset = this.m_MouseMovePoint.Y - this.m_MouseDownPoint.Y;
                    break;
            }

            // This will make in order the mouse postion is the same (scrolling view)
            // Otherwise scrolling begins as soon as the mouse down appears
            this.m_MouseDownPoint = this.m_MouseMovePoint;

            XAxis xAxis = this.XAxis;
            if (xAxis != null)
            {
                // Offsets are negated before Move, so a drag 20 pixels to the right calls
                // Move(-20) on the X axis.
                xAxis.Move(-iHorizontalOffset);
            }
            foreach (YAxis yAxis in this.YAxis)
            {
                if (yAxis != null)
                {
                    yAxis.Move(-iVerticalOffset);
                }
            }

            // After moving the axes every cached coordinate is stale, so the cache is rebuilt on
            // this redraw.
            m_bVisibleDataChanged = true;            
            RedrawForeground();                        
        }

        //******************************************************
        private void OnMouseZoomMode(int x, int y, bool aSelected)
        {
            // With aSelected false this tracks the drag, updating the zoom end or starting
            // auto-scroll; with aSelected true it applies the selection as the new axis ranges.
            StopAnimation();

            int pixelDistanceX;
            int pixelDistanceY;

            if (aSelected)
            {
                if(m_scrollTimer.Enabled)
                    m_scrollTimer.Enabled = false;

                // Pixel size of the selection on the X axis and on the first Y axis only.
                pixelDistanceX = Math.Abs(this.XAxis.GetCoordinate(this.XAxis.ZoomStart) - this.XAxis.GetCoordinate(this.XAxis.ZoomEnd));
                pixelDistanceY = Math.Abs(this.YAxis[0].GetCoordinate(this.YAxis[0].ZoomStart) - this.YAxis[0].GetCoordinate(this.YAxis[0].ZoomEnd));

                // A selection thinner than the minimum on either axis is treated as a click and
                // only redraws.
                if (pixelDistanceX < Settings.KDefaultLineChartMouseSelectMinLength || pixelDistanceY < Settings.KDefaultLineChartMouseSelectMinLength)//then we don't need to adjust it at all.
                {
                    m_bVisibleDataChanged = true;
                    RedrawForeground();
                    return;
                }
                object xMin = 0;
                object xMax = 0;
                List<object> yaxisMins = new List<object>();
                List<object> yaxisMaxs = new List<object>();

                //sort out the xaxis zoom ends
                if (this.XAxis is LinearXAxisFloat)
                {
                    // Min and Max order the two ends, so the drag works in any direction.
                    float axisMin = (float)this.XAxis.Min(this.XAxis.ZoomStart, this.XAxis.ZoomEnd);
                    float axisMax = (float)this.XAxis.Max(this.XAxis.ZoomStart, this.XAxis.ZoomEnd);
                    if (axisMax - axisMin > 1000000000000.0f || axisMax - axisMin < 0.001f)//they're too close. we'll be losing data points when we zoom in that much.
                    {
                        m_Zooming = false;
                        return;
                    }

                    xMin = axisMin;
                    xMax = axisMax;
                }
                else if (this.XAxis is LinearXAxisDateTime)
                {
                    long axisMin = ((DateTime)this.XAxis.Min(this.XAxis.ZoomStart, this.XAxis.ZoomEnd)).Ticks;
                    long axisMax = ((DateTime)this.XAxis.Max(this.XAxis.ZoomStart, this.XAxis.ZoomEnd)).Ticks;

                    // The span limits match Zoom: too narrow or too wide and the selection is
                    // dropped without changing any axis.
                    if (axisMax - axisMin > 2305843009213693951 || axisMax - axisMin < 1)//they're too close. we'll be losing data points when we zoom in that much.
                    {
                        m_Zooming = false;
                        return;
                    }
                    xMin = axisMin;
                    xMax = axisMax;
                }
                else if (this.XAxis is LinearXAxisLong)
                {
                    long axisMin = (long)this.XAxis.Min(this.XAxis.ZoomStart, this.XAxis.ZoomEnd);
                    long axisMax = (long)this.XAxis.Max(this.XAxis.ZoomStart, this.XAxis.ZoomEnd);
                    if (axisMax - axisMin > 1000000000000.0f || axisMax - axisMin < 1)//they're too close. we'll be losing data points when we zoom in that much.
                    {
                        m_Zooming = false;
                        return;
                    }
                    xMin = axisMin;
                    xMax = axisMax;
                }

                //sort out the yaxis zoom ends
                foreach (YAxis yAxis in this.YAxis)
                {

                    // Both linear and logarithmic float axes take their selected ends directly;
                    // any other Y axis type adds no entry.
                    if (yAxis is LinearYAxisFloat || yAxis is LogarithmicYAxisFloat)
                    {
                        float axisMin = (float)yAxis.Min(yAxis.ZoomStart, yAxis.ZoomEnd);
                        float axisMax = (float)yAxis.Max(yAxis.ZoomStart, yAxis.ZoomEnd);
                        if (axisMax - axisMin > 1000000000000.0f || axisMax - axisMin < 0.001f)//they're too close. we'll be losing data points when we zoom in that much.
                        {
                            m_Zooming = false;
                            return;
                        }

                        yaxisMins.Add(axisMin);
                        yaxisMaxs.Add(axisMax);
                    }
                }

                // Applied only after every axis passed its span check; RecalculateTickIntervals
                // then adapts the ticks.
                this.XAxis.MinValue = this.XAxis.Min(this.XAxis.ZoomStart, this.XAxis.ZoomEnd);
                this.XAxis.MaxValue = this.XAxis.Max(this.XAxis.ZoomStart, this.XAxis.ZoomEnd);

                for (int i = 0; i < this.YAxis.Count; i++)
                {
                    this.YAxis[i].MinValue = yaxisMins[i];
                    this.YAxis[i].MaxValue = yaxisMaxs[i];
                }
                RecalculateTickIntervals();
            }
            else
            {
                // With the cursor outside the plot area the timer takes over, scrolling the chart
                // and pinning the zoom end to the edge on each tick.
                if (x < this.InternalRect.Left || x > this.InternalRect.Right ||
                    y < this.InternalRect.Top || y > this.InternalRect.Bottom)
                {//Start Timer to automatically scroll the chart until the user stops.
                    if (!m_scrollTimer.Enabled)
                    {
                        m_scrollTimer.Interval = 50;
                        m_scrollTimer.Enabled = true;
                    }
                }
                else
                {
                    if (m_scrollTimer.Enabled)
                        m_scrollTimer.Enabled = false;

                    // Inside the plot area the zoom end follows the cursor directly, again as axis
                    // values.
                    this.XAxis.ZoomEnd = this.XAxis.GetValue(x);
                    foreach (YAxis yAxis in this.YAxis)
                    {
                        yAxis.ZoomEnd = yAxis.GetValue(y);
                    }
                }
                
            }
            m_bVisibleDataChanged = true;
            RedrawForeground();
        }
        //******************************************************

        private void DrawMouseSelectRect(Graphics gx)
        {
            // Both ends are converted from stored values on every draw, so the rectangle stays
            // attached to the data while auto-scroll moves the axes.
            if (!m_Zooming) return;

            if (this.XAxis.ZoomStart == null || this.YAxis[0].ZoomStart == null ||
                this.XAxis.ZoomEnd == null || this.YAxis[0].ZoomEnd == null)
                return;

            int iXStart = this.XAxis.GetCoordinate(this.XAxis.ZoomStart);
            int iXend = this.XAxis.GetCoordinate(this.XAxis.ZoomEnd);
            int iYStart = this.YAxis[0].GetCoordinate(this.YAxis[0].ZoomStart);
            int iYEnd = this.YAxis[0].GetCoordinate(this.YAxis[0].ZoomEnd);

            // The start can scroll out of view during auto-scroll, so it is clamped to the plot
            // area; the end needs no clamp because the timer pins it to an edge value.
            if (iXStart < InternalRect.Left)
            {
                iXStart = InternalRect.Left;
            }
            else if (iXStart > InternalRect.Right)
            {
                iXStart = InternalRect.Right;
            }

            if (iYStart < InternalRect.Top)
            {
                iYStart = InternalRect.Top;
            }
            else if (iYStart > InternalRect.Bottom)
            {
                iYStart = InternalRect.Bottom;
            }

            using (Pen pen = new Pen(Settings.KDefaultLineChartMouseSelectColor, Settings.KDefaultLineChartMouseSelectWidth))
            {
                gx.DrawLine(pen, iXStart, iYStart, iXStart, iYEnd);
                gx.DrawLine(pen, iXend, iYStart, iXend, iYEnd);
                gx.DrawLine(pen, iXStart, iYStart, iXend, iYStart);
                gx.DrawLine(pen, iXStart, iYEnd, iXend, iYEnd);
            }
        }

        //***************************************************************
        private void SetAxisDispValues(int aXMin, int aXMax, int aYMin, int aYMax)
        {
            // Converts four pixel positions into axis values and sets them as the X range and the
            // range of each Y axis.
            XAxis xAxis = this.XAxis;
            if (xAxis != null)
            {
                xAxis.MinValue = xAxis.GetValue(aXMin);
                xAxis.MaxValue = xAxis.GetValue(aXMax);
            }

            foreach (YAxis yAxis in this.YAxis)
            {
                if (yAxis != null)
                {
                    yAxis.MinValue = yAxis.GetValue(aYMin);
                    yAxis.MaxValue = yAxis.GetValue(aYMax);
                }
            }
        }

        //***************************************************************
        private void OnMouseHighlightMode()
        {
            // Nearest snaps to a cached data point; Precise interpolates along each series at the
            // cursor's x.
            VisibleData visibleData;
            switch (MouseMode)
            {
                case MouseMode.HighlightNearest:
                    {
                        visibleData = GetNearestNeighbor(m_MouseMovePoint.X, m_MouseMovePoint.Y); 
                        break;
                    }      
                case MouseMode.HighlightPrecise:
                    {
                        visibleData = GetPrecise(m_MouseMovePoint.X, m_MouseMovePoint.Y); 
                        break; 
                    }
                default :
                    visibleData = null ;  
                    break;
            }

            // On a hit the crosshair is stored and ChartAreaClick raised; the redraw runs either
            // way, so a miss removes the crosshair cleared earlier by the mouse handler.
            if (visibleData != null)
            {
                m_HighlightedPoint = new Point(visibleData.X, visibleData.Y);
                m_bDrawHighlightedPoint = true;
                OnChartAreaClick(m_HighlightedPoint);
            }
            RedrawForeground();
        }

        //****************************************************

        private VisibleData GetNearestNeighbor(int x, int y)
        {
            // Scans pixel columns outward from x, checking the left column before the right one at
            // each distance, and takes the first column with any cached point even if another
            // series is vertically closer a little farther away. Example: columns 100 and 104
            // cached, x = 102: distances 0 and 1 find nothing, distance 2 finds 100 first. Returns
            // null when no column within the plot width has data.
            int INTERNAL_RECT_WIDTH = InternalRect.Width;
            for (int i = 0; i < INTERNAL_RECT_WIDTH; i++)
            {
                List<VisibleData> lvd = null;

                if (m_VisibleData.ContainsKey(x - i))
                {
                    lvd = m_VisibleData[x - i];
                }
                else if (m_VisibleData.ContainsKey(x + i))
                {
                    lvd = m_VisibleData[x + i];
                }

                if (lvd == null) continue;
                int iMinDiffInY = int.MaxValue;
                VisibleData vd = null;
                // Within the chosen column the point with the smallest vertical distance to the
                // cursor wins.
                foreach (VisibleData curr in lvd)
                {
                    int tmp = Math.Abs(y - curr.Y);
                    if (tmp < iMinDiffInY)
                    {
                        iMinDiffInY = tmp;
                        vd = curr;
                    }
                }
                return vd;
            }
            return null;
        }

        //********************************************************

        private VisibleData GetPrecise(int x, int y)
        {
            // Each visible series is interpolated at the cursor's x, and the series whose value is
            // vertically closest wins; on a tie the earlier series is kept.
            double dSmallestDist = Double.MaxValue;
            VisibleData vdForY = null;
            
            DataSeriesCollection dataSeriesCollection = ChartData;
            foreach (DataSeries ds in dataSeriesCollection)
            {
                if (!ds.Visible)       continue;

                VisibleData vdInterpolated = GetInterpolatedData(x, dataSeriesCollection.IndexOf(ds));
                if (vdInterpolated == null) continue;
                
                double dCurrDist = Math.Abs(y - vdInterpolated.Y);

                if (dCurrDist < dSmallestDist)
                {
                    dSmallestDist = dCurrDist;
                    vdForY = vdInterpolated;
                }
            }

            return vdForY;
        }

        private VisibleData GetInterpolatedData(int x, int aiDataSeries)
        {
            // Looks for this series' nearest cached point at or left of x and at or right of x,
            // both searches bounded by the plot width.
            int INTERNAL_RECT_WIDTH = InternalRect.Width;

            VisibleData vdLeft;
            VisibleData vdRight;
            vdRight = vdLeft = null;

            int i = 0;
            while (i < INTERNAL_RECT_WIDTH)
            {
                if (m_VisibleData.ContainsKey(x - i))
                {
                    int index = ListVisibleDataContainsDS(m_VisibleData[x - i], aiDataSeries);
                    if (index >= 0)
                    {
                        vdLeft = m_VisibleData[x - i][index];
                        break;
                    }
                }
                i++;
            }
            i = 0;
            while (i < INTERNAL_RECT_WIDTH)
            {
                if (m_VisibleData.ContainsKey(x + i))
                {
                    int index = ListVisibleDataContainsDS(m_VisibleData[x + i], aiDataSeries);
                    if (index >= 0)
                    {
                        vdRight = m_VisibleData[x + i][index];
                        break;
                    }
                }
                i++;
            }

            //we did not find a point near X, because there are no points in this area, so we'll return null.
            if (vdLeft == null)
            {
                // With a point on only one side, that cached point is returned unchanged, at its
                // own x rather than the cursor's.
                return vdRight;
            }
            if (vdRight == null)
            {
                return vdLeft;
            }
            // here we've got solution, we can calculate desired point.
            int iTargetY;
            // When both searches land on the same column, the cursor is exactly on a cached point.
            if (vdLeft.X == vdRight.X)
            {
                return vdLeft;
            }
            switch (ChartData[aiDataSeries].InterpolationMode)
            {
                // Angled lines stay at the left point's height until the vertical leg at the right
                // point, so the left y is the value under the cursor.
                case InterpolationMode.Angled:
                    iTargetY = vdLeft.Y;
                    break;
                case InterpolationMode.Straight:
                default:
                    // Linear interpolation in pixels with integer division. Example: left (100,
                    // 50), right (110, 30), x = 104: 50 + 4 * -20 / 10 = 42.
                    iTargetY = vdLeft.Y + (x - vdLeft.X) * (vdRight.Y - vdLeft.Y) / (vdRight.X - vdLeft.X);
                    break;
            }
            return new VisibleData(x, iTargetY, aiDataSeries);
        }

        private int GetNearestSeriesIndex(Point aPoint)
        {
            // Uses full Euclidean distance, though the interpolated point normally shares the
            // cursor's x, so it is usually the vertical distance; returns -1 when no visible
            // series has cached points.
            double dSmallestDist = Double.MaxValue;
            VisibleData vdForY = null;
            DataSeriesCollection dataSeriesCollection = ChartData;
            foreach (DataSeries ds in dataSeriesCollection)
            {
                if (!ds.Visible) continue;

                VisibleData vdInterpolated = GetInterpolatedData(aPoint.X, dataSeriesCollection.IndexOf(ds));
                if (vdInterpolated == null) continue;

                double dCurrDist = Math.Sqrt(Math.Pow((aPoint.Y - vdInterpolated.Y), 2) + Math.Pow((aPoint.X - vdInterpolated.X), 2));
                if (dCurrDist < dSmallestDist)
                {
                    dSmallestDist = dCurrDist;
                    vdForY = vdInterpolated;
                }
            }
            if (vdForY == null) return -1;
            return vdForY.DataSeriesIndex;
        }



        private bool IsPointNearDataSeries(Point aPoint, int aiDataSeries)
        {
            // Cached points are walked in ascending x order, and each consecutive pair
            // in one series is treated as a segment.
            List<List<VisibleData>>.Enumerator currentList = GetValuesSortedByX(m_VisibleData).GetEnumerator();
            int prevX = 0;
            int nextX;
            int prevY = 0;
            int nextY;

            List<VisibleData> currentListItem;
            int index;
            // The first cached point of the series becomes the start of the first segment; if
            // there is none the enumerator is exhausted and the segment loop below runs no more
            // steps.
            while (currentList.MoveNext())
            {
                currentListItem = currentList.Current;
                index = ListVisibleDataContainsDS(currentListItem, aiDataSeries);
                if (index < 0) continue;
                prevX = currentListItem[index].X;
                prevY = currentListItem[index].Y;                
                break;
            }

            // Each following cached point closes a segment from the previous one; Angled tests
            // both of its legs, and Point mode tests nothing, so it never matches.
            InterpolationMode interpolationMode = ChartData[aiDataSeries].InterpolationMode;
            while (currentList.MoveNext())
            {
                currentListItem = currentList.Current;
                index = ListVisibleDataContainsDS(currentListItem, aiDataSeries);
                if (index < 0) continue;
                nextX = currentListItem[index].X;
                nextY = currentListItem[index].Y;
                
                switch (interpolationMode)
                {
                    case InterpolationMode.Angled:
                        if (IsPointInEllipse(aPoint, new Point(prevX, prevY), new Point(nextX, prevY))) return true;
                        if (IsPointInEllipse(aPoint, new Point(nextX, prevY), new Point(nextX, nextY))) return true;
                        break;
                    case InterpolationMode.Straight:
                        if (IsPointInEllipse(aPoint, new Point(prevX, prevY), new Point(nextX, nextY))) return true;
                        break;
                }

                prevX = nextX;
                prevY = nextY;

            }
            return false;
        }

        /**
         * Checks whether P lies inside an ellipse laid over the segment AB.
         * The point is rotated around the center of AB and then tested against
         * (Xp/R)^2 + (Yp/r)^2 <= 1, the equation of the ellipse.
         */
        private bool IsPointInEllipse(Point P, Point A, Point B)
        {
            /**
             * Note: the selection threshold widens the ellipse, so that a point close
             * to the line is selected as well ("fat selection").
             */

            //translate axis to zero
            int C_X = A.X + ((B.X - A.X) / 2);
            // Midpoint of AB with integer division.
            int C_Y = A.Y + ((B.Y - A.Y) / 2);

            // R is half the segment length rounded up, which also keeps |B.X - C_X| / R at or
            // below 1 so Acos stays defined. The ellipse's long semi-axis extends R by the
            // threshold and its short semi-axis equals the threshold.
            double R = Math.Ceiling(Math.Sqrt(Math.Pow(B.X - A.X, 2) + Math.Pow(B.Y - A.Y, 2)) / 2);
            double RWide = R + Settings.s_ThressholdForChartLineSelection;
            double r = Settings.s_ThressholdForChartLineSelection;


            // A zero-length segment has no direction and is never matched.
            if (R == 0) return false;

            // Acos gives an angle between 0 and pi only, so the sign is taken from the segment's
            // vertical direction.
            double dAngle = Math.Acos((B.X - C_X) / R);//will return answer in radians
            if (B.Y > A.Y) dAngle = -dAngle;
            // The point is rotated about the midpoint by the segment's angle so the segment lies
            // along the x axis. Example: A (0, 0), B (10, 0), threshold 3 gives R 5, RWide 8, r 3,
            // angle 0; P (12, 1) scores (7/8)² + (1/3)² ≈ 0.88 and is inside, while P (5, 4)
            // scores 16/9 and is outside.
            Point tmp = GetRotatedPoint(new Point(P.X - C_X, P.Y - C_Y), dAngle);
            Point PRot = new Point(tmp.X + C_X, tmp.Y + C_Y);

            if (Math.Pow((PRot.X - C_X) / RWide, 2) + Math.Pow((PRot.Y - C_Y) / r, 2) <= 1) return true;

            return false;
        }

        private Point GetRotatedPoint(Point aPoint, double anAngle)
        {
            // Standard 2D rotation; the result is truncated to whole pixels.
            double x = aPoint.X * Math.Cos(anAngle) - aPoint.Y * Math.Sin(anAngle);
            double y = aPoint.X * Math.Sin(anAngle) + aPoint.Y * Math.Cos(anAngle);

            return new Point((int)x, (int)y);
        }

        //******************************************************
        //returns VisibleData index, or (-1), if is not found.
        private int ListVisibleDataContainsDS(List<VisibleData> lvd, int index)
        {
            // Returns the position of the first entry for that series, so when a series has
            // several entries in one column the earlier one is used.
            foreach (VisibleData curr in lvd)
                if (curr.DataSeriesIndex == index) return lvd.IndexOf(curr);
            return -1;
        }

        private static List<List<VisibleData>> GetValuesSortedByX(Dictionary<int, List<VisibleData>> aData)
        {
            // Dictionary enumeration order is not defined, so the keys are sorted to walk the
            // columns from left to right.
            List<int> keys = new List<int>(aData.Keys);
            keys.Sort();
            List<List<VisibleData>> values = new List<List<VisibleData>>(keys.Count);
            foreach (int key in keys)
                values.Add(aData[key]);
            return values;
        }


        //***************************************************************
        private void DrawHighlightedPoint(Graphics gx)
        {
            // The crosshair spans the plot area in both directions, and each visible axis draws a
            // label at the crosshair position in the highlight colors.
            using (Pen p = new Pen(HighlightPointColor, Settings.KDefaultLineChartHighlightPointWidth))
            {
                Rectangle inner = this.InternalRect;
                int iXMin = inner.X;
                int iXMax = iXMin + inner.Width;
                int iYMin = inner.Y;
                int iYMax = iYMin + inner.Height;

                gx.DrawLine(p, iXMin, m_HighlightedPoint.Y, iXMax, m_HighlightedPoint.Y);

                foreach (YAxis Y in this.YAxis)
                {
                    if (Y != null && Y.Visible)
                        Y.DrawLabel(gx, m_HighlightedPoint.Y, HighlightPointFontColor, HighlightPointBackgroundColor);
                }

                gx.DrawLine(p, m_HighlightedPoint.X, iYMin, m_HighlightedPoint.X, iYMax);

                Axis X = this.XAxis;
                if (X != null && X.Visible)
                    X.DrawLabel(gx, m_HighlightedPoint.X, HighlightPointFontColor, HighlightPointBackgroundColor);
            }
        }
        //***************************************************************

        private void OnMouseHighlightSeriesMode()
        {
            // The nearest series is chosen by interpolated distance, then confirmed with the
            // ellipse test along its segments before it is highlighted, so a click far from every
            // line highlights nothing.
            int dsIndex = GetNearestSeriesIndex(m_MouseMovePoint);
            if (dsIndex < 0) return;
            if (IsPointNearDataSeries(m_MouseMovePoint, dsIndex))
                ChartData[dsIndex].Highlight();
        }

        //******************************************************
        private void OnKeyScrollMode(int aHorizontalOffset, int aVerticalOffset)
        {
            // Shared by the arrow keys and the auto-scroll timer; unlike mouse dragging it ignores
            // ScrollDirection.
            StopAnimation();
            
            XAxis xAxis = this.XAxis;
            if (xAxis != null)
            {
                xAxis.Move(-aHorizontalOffset);
            }

            foreach (YAxis yAxis in this.YAxis)
            {
                if (yAxis != null)
                {
                    yAxis.Move(-aVerticalOffset);
                }
            }

            m_bVisibleDataChanged = true;
            RedrawForeground();
           
        }        

        //******************************************************
        private void ResetScopeAnimation()
        {
            // Moves the X axis by the pixel gap between the newest item and the axis start.
            // Example: axis start at 40, newest item at 390, so Move(350). Int32.MinValue means
            // there is nothing to align.
            int iMaxX = GetLastDataItemX();
            if (iMaxX == Int32.MinValue)
                return;

            XAxis xAxis = this.XAxis;
            xAxis.Move(iMaxX - xAxis.StartingPoint.X);
        }

        //******************************************************
        private void ResetStripAnimation()
        {

            int iMaxX = GetLastDataItemX();
            if (iMaxX == Int32.MinValue)
                return;

            XAxis xAxis = this.XAxis;
            // Same as Scope, but it aligns the newest item with the right edge of the plot area.
            xAxis.Move(iMaxX - InternalRect.Right);
        }

        //******************************************************
        private void ResetSweepAnimation()
        {
            // The current cache is kept as the sweep background before the axis jumps; the next
            // DrawData builds a fresh dictionary for the new frame.
            m_SweepData = m_VisibleData;
            ResetScopeAnimation();
        }

        //******************************************************
        private int GetLastDataItemX()
        {
            // Pixel x of the last item of each visible series, taking the largest; Int32.MinValue
            // when there is no X axis, no data, or no visible item.
            int xMax = Int32.MinValue;
            XAxis xAxis = this.XAxis;
            if (xAxis == null)
                return Int32.MinValue;
            if (ChartData == null)
                return Int32.MinValue;
            foreach (DataSeries ds in ChartData)
            {
                if (!ds.Visible) continue;
                DataItem diLast = ds.DataItems.Last;
                if (diLast != null)
                {
                    xMax = Math.Max(xMax, xAxis.GetCoordinate(diLast.X));
                }
            }
            return xMax;
        }

        //******************************************************
        private void DrawSweepData(Graphics gx, Pen aPen, int aLastX, InterpolationMode anInterpMode, int aiDataSeries)
        {
            // Draws the part of the previous frame's snapshot that lies at or right of aLastX for
            // one series, so the new sweep overwrites the old data from the left.
            if (m_SweepData == null) return;

            List<List<VisibleData>>.Enumerator currentList = GetValuesSortedByX(m_SweepData).GetEnumerator();
            int prevX = 0;
            int nextX;
            int prevY = 0;
            int nextY;

            List<VisibleData> currentListItem;
            int index;
            while (currentList.MoveNext())
            {
                currentListItem = currentList.Current;
                index = ListVisibleDataContainsDS(currentListItem, aiDataSeries);
                if (index < 0) continue;
                prevX = currentListItem[index].X;
                // Points left of the current sweep position are skipped until the first one at or
                // beyond it starts the old trace.
                if (prevX < aLastX) continue;
                prevY = currentListItem[index].Y;
                break;
            }

            while (currentList.MoveNext())
            {
                currentListItem = currentList.Current;
                
                index = ListVisibleDataContainsDS(currentListItem, aiDataSeries);
                if (index < 0) continue;

                nextX = currentListItem[index].X;
                nextY = currentListItem[index].Y;
                // Old data is drawn in the series' current mode with the solid pen; Point mode
                // draws nothing here.
                switch (anInterpMode)
                {
                    case InterpolationMode.Angled:
                        gx.DrawLine(aPen, prevX, prevY, nextX, prevY);
                        gx.DrawLine(aPen, nextX, prevY, nextX, nextY);
                        break;
                    case InterpolationMode.Straight:
                        gx.DrawLine(aPen, prevX, prevY, nextX, nextY);
                        break;
                }

                prevX = nextX;
                prevY = nextY;
            }
        }

        private void DrawSweepLine(Graphics gx, int x)
        {
            // Int32.MinValue means no series was processed, so there is no sweep position to mark.
            if (x == Int32.MinValue) return;
            using (Pen p = new Pen(this.SweepLineColor))
            {
                gx.DrawLine(p, x, InternalRect.Top, x, InternalRect.Bottom);
            }
        }
        #endregion

        #region ResolutionScaldeDetecting
        /// <summary>
        /// Detects current resolution scale factor for layout corectness
        /// <para>For PocketPC/SmartFon/etc returns current width and height scaling factor from 96 DPI.</para>
        /// <para>In other cases (like Desktop) returns {1;1}. </para>
        /// </summary>
        /// <returns>Current resolution width and height scaling factor from 96 DPI. </returns> 
        private SizeF DetectResolutionSize()
        {
            if(Environment.OSVersion.Platform != PlatformID.WinCE)
            {
                return new SizeF(1,1);
            }
            // Example: 192 units per axis gives a factor of 2 in each direction.
            return new SizeF(CurrentAutoScaleDimensions.Width / 96f, CurrentAutoScaleDimensions.Height / 96f);
        }
        #endregion

        #region Scroll functions

        /// <summary>
        /// Runs every 50 ms while a zoom drag holds the cursor outside the plot area. The scroll
        /// step equals how far the cursor is past the edge, so moving farther away scrolls faster,
        /// and the zoom end is pinned to the value at that edge. Example: cursor 15 pixels left of
        /// the plot gives scrollX 15, so OnKeyScrollMode(15, 0) calls Move(-15).
        /// </summary>
        private void ScrollTimer_Tick(object sender, EventArgs e)
        {
            int x = m_CursorPosition.X;
            int y = m_CursorPosition.Y;

            int scrollX = 0;
            int scrollY = 0;

            
            //if out of bounds on x axis left or right
            if (x < InternalRect.Left)
            {
                scrollX = Math.Abs(InternalRect.Left - x);
                this.XAxis.ZoomEnd = this.XAxis.GetValue(InternalRect.Left);
            }
            else if (x > InternalRect.Right)
            {
                scrollX = -1 * Math.Abs(x - InternalRect.Right);
                this.XAxis.ZoomEnd = this.XAxis.GetValue(InternalRect.Right);
            }
            else
            {
                this.XAxis.ZoomEnd = this.XAxis.GetValue(x);
            }

            //if out of bounds on y axis top or bottom
            if (y < InternalRect.Top)
            {
                // Above the top edge scrollY is positive and below the bottom edge negative,
                // mirroring the horizontal case.
                scrollY = Math.Abs(InternalRect.Top - y);
                foreach (YAxis yAxis in this.YAxis)
                {
                    yAxis.ZoomEnd = yAxis.GetValue(InternalRect.Top);
                }
            }
            else if (y > InternalRect.Bottom)
            {
                scrollY = -1 * Math.Abs(y - InternalRect.Bottom);
                foreach (YAxis yAxis in this.YAxis)
                {
                    yAxis.ZoomEnd = yAxis.GetValue(InternalRect.Bottom);
                }
            }
            else
            {
                foreach (YAxis yAxis in this.YAxis)
                {
                    yAxis.ZoomEnd = yAxis.GetValue(y);
                }
            }

            // Inside the plot area on both axes the tick only updates the zoom end and does not
            // scroll.
            if(scrollX != 0 || scrollY != 0)
            {
                OnKeyScrollMode(scrollX, scrollY);
            }
        }
        
        /// <summary>
        /// Straight-line pixel distance between two points, computed in double and returned as
        /// float.
        /// </summary>
        private float Distance(int x0, int y0, int x1, int y1)
        {
            return (float)Math.Sqrt(Math.Pow((double)(x1 - x0), 2) + Math.Pow((double)(y1 - y0), 2));
        }
        #endregion
    }
}
