/*
 * Draws a rounded-rectangle scroll indicator inside the VerticalScrollBarArea of an
 * IVerticallyScrollable parent and blends it onto a caller's Graphics at a variable opacity. Bar
 * size and position come from the parent's document height, view height and OffsetY. FadeIn and
 * FadeOut start a thread-pool timer whose callback marshals each opacity step and a repaint onto
 * the UI thread through InvokingControl.Invoke. Drawing goes through a bitmap back buffer sized to
 * the scroll area. That buffer is released when the parent changes, the parent control resizes,
 * the area size changes, or the object is disposed.
 */
using System;
using EvreRex.Common;
using EvreRex.Common.Drawing;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;

namespace EvreRex.TextViewer
{
	/// <summary>
	/// Represents a vertical indicator scroll bar that will appear within the boundaries of the
	/// rectangle provided by the parent. The parent is an object that can be scrolled vertically (see IVerticallyScrollable).
	/// Usage:
	/// VerticalIndicatorScrollBar sb = new VerticalIndicatorScrollBar(parent, invokingControl)
	/// </summary>
	public class VerticalIndicatorScrollBar : IDisposable
	{
		#region private members
		#region private constants
		const int KDefaultScrollBarRadius = 2;
		internal static Color KDefaultScrollBarColor = Color.FromArgb(64,64,64);
        private static Color KDefaultBorderColor = Color.FromArgb(64, 64, 64);

        #endregion
        int m_Radius = KDefaultScrollBarRadius;
        Color m_ScrollBarColor = KDefaultScrollBarColor;
        bool m_Visible = true;
        /// <summary>
        /// Timer period in milliseconds, also used as the time slice when computing the per-tick
        /// fade steps.
        /// </summary>
        int m_AnimationInterval = 36;
        int m_FadeInAnimationDuration = 108;
        int m_FadeOutAnimationDuration = 219;
        int m_MaxOpacity = 127;
        /// <summary>
        /// Starts at 255, above the default MaxOpacity of 127, and stays there until MaxOpacity is
        /// changed or a fade runs.
        /// </summary>
        int m_Opacity = 255;
        bool m_TrackLineVisible = false;
        Color m_TrackLineColor = Color.Silver;
        float m_TrackLineWidth = 1f;
        public Color BorderColor = KDefaultBorderColor;
        bool m_bDisposed = false;

        // members used for back buffering
        Bitmap m_BmpBuffer;
        /// <summary>
        /// Created together with m_BmpBuffer in Draw and released together by CleanBackBuffer, the
        /// Parent setter, the parent's Resize handler and Dispose.
        /// </summary>
        Graphics gfxBmpBuffer;

        IVerticallyScrollable m_Parent;

		// used for drawing
		private DrawingHelper m_DrawingHelper;
		// we need a control that will trigger the erasing and repainting of the scroll bar at each scroll event
		Control m_InvokingControl;
        public Control InvokingControl
        {
            get { return m_InvokingControl; }
            set { m_InvokingControl = value; }
        }

		// private members used for animation
        int m_FadeInAnimationStep;
        /// <summary>
        /// Holds a negative value, so that AnimationIteration can simply add it to the opacity.
        /// </summary>
        int m_FadeOutAnimationStep;
        OpacityAnimatonDirection animationDirection;
        System.Threading.Timer animationTimer;
        #endregion
        #region events
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, e);
            }
        }
        #endregion

        /// <summary>
        /// A new value only takes effect as the timer period on the next FadeIn or FadeOut, because
        /// only those call animationTimer.Change.
        /// </summary>
        private int AnimationInterval
        {
            get { return m_AnimationInterval; }
            set
            {
                if (m_AnimationInterval != value)
                {
                    m_AnimationInterval = value;
                }
            }

        }

        public int FadeInAnimationDuration
        {
            get { return m_FadeInAnimationDuration; }

            set { if (value != m_FadeInAnimationDuration) m_FadeInAnimationDuration = value; }
        }

        public int FadeOutAnimationDuration
        {
            get { return m_FadeOutAnimationDuration; }

            set { if (value != m_FadeOutAnimationDuration) m_FadeOutAnimationDuration = value; }
        }

        public int MaxOpacity
        {
            get { return m_MaxOpacity; }

            // Clamps the value to 0..255 and then resets the current Opacity to the new maximum.
            // For example, setting 300 stores 255 and makes Opacity 255.
            set
            {
                if (m_MaxOpacity != value) // optimization
                {
                    if (value < 0)
                        m_MaxOpacity = 0;
                    else if (value > 255)
                        m_MaxOpacity = 255;
                    else
                    {
                        m_MaxOpacity = value;
                    }
                    Opacity = m_MaxOpacity;
                }
            }
        }
        public int Opacity
        {
            get
            {
                // IsDesignMode is true on every platform except Windows CE, so there the getter
                // reports MaxOpacity and ignores the animated value.
                if (IsDesignMode)
                    return MaxOpacity;
                return m_Opacity;
            }

            set
            {
                if (m_Opacity != value) // optimization
                {
                    if (value < 0)
                        m_Opacity = 0;
                    else if (value > 255)
                        m_Opacity = 255;
                    else
                    {
                        m_Opacity = value;
                    }
                }
            }
        }
        /// <summary>
        /// The step is MaxOpacity scaled by interval over duration. With 127, 36 ms and 108 ms that
        /// is floor(42.33) = 42, so opacity goes 0, 42, 84, 126, then is capped at 127, where the
        /// timer stops.
        /// </summary>
        public void FadeIn()
        {
            animationDirection = OpacityAnimatonDirection.FadeIn;
            animationTimer.Change(0, AnimationInterval);
            m_FadeInAnimationStep = (int)Math.Floor((
                                        (double)MaxOpacity * (double)AnimationInterval /
                                            (double)FadeInAnimationDuration));
        }

        /// <summary>
        /// With MaxOpacity 127, 36 ms and 219 ms the step is -floor(20.87) = -20. Starting from 127
        /// that gives 107, 87 and so on down to 7, then 0, where the timer stops.
        /// </summary>
        public void FadeOut()
        {
            animationDirection = OpacityAnimatonDirection.FadeOut;
            animationTimer.Change(0, AnimationInterval);
            m_FadeOutAnimationStep = -(int)Math.Floor((
                                            (double)MaxOpacity * (double)AnimationInterval /
                                                (double)FadeOutAnimationDuration));
        }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent">Parent control</param>
		/// <param name="invokingControl">A control that can have the Invoke() method called upon it.
		/// It is used to make thread calls back to the main thread. The parent is NOT suitable to be used as an
		/// invoking control because accessing the ScrollAreaRect property from the Timer thread may not be safe in certain situations</param>
		public VerticalIndicatorScrollBar(IVerticallyScrollable parent, Control invokingControl)
		{
			Parent = parent;
			InvokingControl = invokingControl;
			m_DrawingHelper = new DrawingHelper();
			// A due time of Timeout.Infinite keeps the timer idle until FadeIn or FadeOut calls
			// Change. The instance itself is passed as the callback state.
			animationTimer = new System.Threading.Timer(
				new TimerCallback(animationTimerCallback),this, // attach event handler delegate
				Timeout.Infinite,AnimationInterval); 
            // Both delegates are created once here and reused on every timer tick.
            animationStep = new AnimationStep(AnimationIteration);
            invalidateParent = new AnimationStep(InvalidateParent);
		}

        private delegate void AnimationStep();
        AnimationStep animationStep;
        AnimationStep invalidateParent;

        /// <summary>
        /// This runs on a thread-pool thread. Invoke blocks it until the UI thread has run the
        /// delegate. Any exception, such as a control without a handle or a disposed control, is
        /// swallowed so that it never escapes on the timer thread.
        /// </summary>
        void animationTimerCallback(object state)
        {
            try
            {
                (state as VerticalIndicatorScrollBar).InvokingControl.Invoke(animationStep);
            }
            catch (Exception)
            {
            }
            // The repaint sits in its own try block, so it is still attempted if the opacity step
            // threw.
            try
            {
                (state as VerticalIndicatorScrollBar).InvokingControl.Invoke(invalidateParent);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on the UI thread once per tick. It moves the opacity one step toward MaxOpacity or
        /// toward 0, and parks the timer once that bound is reached.
        /// </summary>
        private void AnimationIteration()
        {
            if (animationDirection == OpacityAnimatonDirection.FadeIn)
            {
                if (Opacity + m_FadeInAnimationStep > MaxOpacity) Opacity = MaxOpacity;
                else Opacity += m_FadeInAnimationStep;
                if (Opacity >= MaxOpacity) animationTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            else if (animationDirection == OpacityAnimatonDirection.FadeOut)
            {
                // Reads the m_Opacity field directly rather than the Opacity getter, so the
                // design-mode substitution of MaxOpacity does not affect the fade-out arithmetic.
                if (m_Opacity + m_FadeOutAnimationStep < 0) Opacity = 0;
                else Opacity = m_Opacity + m_FadeOutAnimationStep;
                if (m_Opacity <= 0) animationTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        private void InvalidateParent()
        {
            // A TextViewer is told to redraw itself through RedrawControl. Any other control only
            // gets invalidated.
            if (InvokingControl is TextViewer)
                (InvokingControl as TextViewer).RedrawControl();
            else
                InvokingControl.Invalidate();
        }

		#region public methods
        /// <summary>
        /// Draws a vertical line down the horizontal centre of the scroll area, with offset.Y as
        /// its top. Draw passes Point.Empty, so the line lands in buffer coordinates.
        /// </summary>
        private void DrawTrackLineRelative(Graphics gr, Point offset)
        {
            using (Pen pen = new Pen(TrackLineColor,TrackLineWidth))
            {
                gr.DrawLine(pen, Parent.VerticalScrollBarArea.Width / 2 + offset.X, offset.Y,
                    Parent.VerticalScrollBarArea.Width / 2 + offset.X, Parent.VerticalScrollBarArea.Height + offset.Y);
            }
        }

		/// <summary>
		/// Draw on the invoking control at the location of the parent control's ScrollArea
		/// </summary>
		/// <param name="gr">Graphics used to draw</param>
		public void Draw(Graphics gr)
		{
			Draw(gr,Point.Empty);
		}

		public void Draw(Graphics gr, Point offset)
        {
            // Nothing is drawn while the indicator is hidden or while the scroll area has zero or
            // negative width or height.
            if (Visible == true && Parent.VerticalScrollBarArea.Width > 0 && Parent.VerticalScrollBarArea.Height > 0)
            {
                // Optimization: see if we need to recreate the buffers
                if (m_BmpBuffer != null && (Parent.VerticalScrollBarArea.Width != m_BmpBuffer.Width ||
                    Parent.VerticalScrollBarArea.Height != m_BmpBuffer.Height))
                {
                    // The area size no longer matches the buffer, so the buffer is dropped and
                    // rebuilt just below.
                    CleanBackBuffer();
                }

                if (m_BmpBuffer == null || gfxBmpBuffer == null)
                {
                    m_BmpBuffer = new Bitmap(Parent.VerticalScrollBarArea.Width, Parent.VerticalScrollBarArea.Height);
                    gfxBmpBuffer = Graphics.FromImage(m_BmpBuffer);
                }

                
                Rectangle rect = this.GetBarRectRelative();
                // Shrinking by one pixel keeps the rounded rectangle, drawn with a one-pixel
                // width, inside the bitmap.
                rect.Width -= 1;rect.Height -= 1;
                InkColor inkColor = new InkColor(
                    ScrollBarColor,
                    Color.Empty,
                    Color.Empty,
                    ScrollBarColor);
                // A bar of one pixel or less in either dimension is skipped. This also covers the
                // zero-height bar returned when the document or view size is not positive.
                if (rect.Width > 0 && rect.Height > 0)
                {
                    // A TextViewer paints the matching background region into the buffer, using
                    // the area translated by offset. Another control clears it to its BackColor.
                    // With no invoking control, the buffer keeps whatever it held before.
                    if (m_InvokingControl is TextViewer)
                        (m_InvokingControl as TextViewer).GetScrollbarBackground(gfxBmpBuffer, new Rectangle(Parent.VerticalScrollBarArea.X + offset.X, Parent.VerticalScrollBarArea.Y + offset.Y, Parent.VerticalScrollBarArea.Width, Parent.VerticalScrollBarArea.Height));
                    else if (m_InvokingControl != null)
                        gfxBmpBuffer.Clear(m_InvokingControl.BackColor);
                    if (this.TrackLineVisible)
                        DrawTrackLineRelative(gfxBmpBuffer, Point.Empty);
                    m_DrawingHelper.FillRoundedRect(
                        gfxBmpBuffer, 
                        rect, 
                        Radius, 
                        inkColor,
                        this.ScrollBarColor, 1, GradientFillDirection.LeftToRight);
                    // Opacity is already clamped to 0..255, so the byte cast cannot wrap. The
                    // buffer lands at the area's position plus offset.
                    BmGraphics.DrawAlpha(gr, m_BmpBuffer, (byte)Opacity, Parent.VerticalScrollBarArea.X + offset.X, Parent.VerticalScrollBarArea.Y + offset.Y);
                }
			}
		}

        /// <summary>
        /// For example, take a document of 1000, a view of 200, an area 6 wide and 100 high, and a
        /// radius of 2. The bar height is 200/1000*100 = 20, above the minimum of 6+4 = 10. At
        /// OffsetY 400 its top is (100-20)*400/800 = 40, giving (0, 40, 6, 20).
        /// </summary>
        private Rectangle GetBarRectRelative()
        {
            int baseDocument;
            int barHeight;
            int relativeTop;

            // With no document or no view, a zero-height bar is returned, which Draw skips.
            if (Parent.VerticalDocumentDimension <= 0 || Parent.VerticalViewDimension <= 0)
                return new Rectangle(0, 0, Parent.VerticalScrollBarArea.Width, 0);

            // When scrolled above the top, the overshoot is added to the document size, so the bar
            // shrinks. For example, OffsetY -100 gives a base of 1100 and a bar of 200/1100*100 =
            // 18, and its top clamps to 0. Scrolling past the bottom grows the base to OffsetY
            // plus the view in the same way.
            if (Parent.OffsetY < 0)
                baseDocument = Parent.VerticalDocumentDimension - Parent.OffsetY;
            else
            {
                if (Parent.OffsetY + Parent.VerticalViewDimension > Parent.VerticalDocumentDimension)
                    baseDocument = Parent.OffsetY + Parent.VerticalViewDimension;
                else
                    baseDocument = Parent.VerticalDocumentDimension;
            }
            barHeight = (int)(((float)Parent.VerticalViewDimension / (float)baseDocument) * Parent.VerticalScrollBarArea.Height);

            // The height is capped at the area height and kept at least the area width plus two
            // radii, so that the rounded ends fit.
            if (barHeight > Parent.VerticalScrollBarArea.Height)
                barHeight = Parent.VerticalScrollBarArea.Height;
            else if (barHeight < Parent.VerticalScrollBarArea.Width + Radius * 2)
                barHeight = Parent.VerticalScrollBarArea.Width + Radius * 2;
            else if (barHeight < 0)
                barHeight = 0;

            // The top moves over the free track height in proportion to OffsetY within the
            // scrollable range, which is the document minus the view.
            relativeTop = (int)((Parent.VerticalScrollBarArea.Height - barHeight) * (
                ((float)Parent.OffsetY / (float)(Parent.VerticalDocumentDimension - Parent.VerticalViewDimension))));

            // Overscroll can push the proportion outside 0..1, so the top is clamped to keep the
            // bar inside the area.
            if (relativeTop < 0)
                relativeTop = 0;
            else if (relativeTop + barHeight > Parent.VerticalScrollBarArea.Height)
                relativeTop = Parent.VerticalScrollBarArea.Height - barHeight;

            return new Rectangle(0, relativeTop, Parent.VerticalScrollBarArea.Width, barHeight);
        }

		/// <summary>
		/// Returns the ScrollBar rect computed with respect to the current offset of the parent
		/// </summary>
		/// <returns></returns>
		private Rectangle GetBarRect()
		{
			
			int baseDocument;
			int barHeight;
			if (Parent.VerticalDocumentDimension <= 0 || Parent.VerticalViewDimension <= 0)
				return new Rectangle(Parent.VerticalScrollBarArea.X,Parent.VerticalScrollBarArea.Y,Parent.VerticalScrollBarArea.Width,0);
				
			if (Parent.OffsetY < 0)
				baseDocument = Parent.VerticalDocumentDimension - Parent.OffsetY;
			else
			{
				if (Parent.OffsetY + Parent.VerticalViewDimension >  Parent.VerticalDocumentDimension)
					baseDocument = Parent.OffsetY + Parent.VerticalViewDimension;
				else
					baseDocument = Parent.VerticalDocumentDimension;
			}
			barHeight = (int) ((float)Parent.VerticalViewDimension / (float)baseDocument * Parent.VerticalScrollBarArea.Height);
			
			if (barHeight > Parent.VerticalScrollBarArea.Height)
				barHeight = Parent.VerticalScrollBarArea.Height;
			else 
			{
				if (barHeight < Parent.VerticalScrollBarArea.Width + this.Radius * 2)
				{
					barHeight = Parent.VerticalScrollBarArea.Width + this.Radius * 2;
				}
				else if (barHeight < 0)
					barHeight = 0;
			}

			int relativeTop = (int)((Parent.VerticalScrollBarArea.Height - barHeight) * 
				(((float)Parent.OffsetY / (float)(Parent.VerticalDocumentDimension - Parent.VerticalViewDimension))));

			if (relativeTop < 0)
				relativeTop = 0;
			else if (relativeTop + barHeight > Parent.VerticalScrollBarArea.Height)
				relativeTop = Parent.VerticalScrollBarArea.Height - barHeight;

			// Uses the same arithmetic as GetBarRectRelative. Only this return shifts the
			// rectangle by the area's X and Y, giving parent coordinates instead of buffer
			// coordinates.
			return new Rectangle(Parent.VerticalScrollBarArea.X,
				Parent.VerticalScrollBarArea.Y + relativeTop,Parent.VerticalScrollBarArea.Width,barHeight);
		}
		#endregion

		#region properties

        public bool Visible
        {
            get { return m_Visible; }
            set
            {
                if (m_Visible != value)
                {
                    m_Visible = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Visible"));
                }
            }
        }


		public IVerticallyScrollable Parent
		{
			get { return m_Parent;}
			// Moves the Resize subscription from the old parent to the new one when either is a
			// Control. It also drops the back buffer, because the buffer was sized for the old
			// parent's area.
			set
			{
				if (m_Parent != value)
				{
					if (m_Parent!=null)
					{
						if (m_Parent is Control)
						{
							(m_Parent as Control).Resize -= new EventHandler(VerticalIndicatorScrollBar_Resize);
						}
					}
					m_Parent = value;
					if (m_BmpBuffer != null)
					{
						m_BmpBuffer.Dispose();
						m_BmpBuffer = null;
					}
					if (gfxBmpBuffer != null)
					{
						gfxBmpBuffer.Dispose();
						gfxBmpBuffer = null;
					}
					if (m_Parent is Control)
					{
						(m_Parent as Control).Resize += new EventHandler(VerticalIndicatorScrollBar_Resize);
					}
				}
			}
		}

        /// <summary>
        /// Only releases the buffer. The next Draw recreates it at the new area size.
        /// </summary>
        void VerticalIndicatorScrollBar_Resize(object sender, EventArgs e)
        {
			if (gfxBmpBuffer != null)
			{
				gfxBmpBuffer.Dispose();
				gfxBmpBuffer = null;
			}
			if (m_BmpBuffer != null)
			{
				m_BmpBuffer.Dispose();
				m_BmpBuffer = null;
			}
        }

        public bool TrackLineVisible
        {
            get { return m_TrackLineVisible; }
            set {
                m_TrackLineVisible = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("TrackLineVisible"));
            }
        }

        public Color TrackLineColor
        {
            get { return m_TrackLineColor; }
            set {
                m_TrackLineColor = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("TrackLineColor"));
            }
        }

        public float TrackLineWidth
        {
            get { return m_TrackLineWidth; }
            set {
                m_TrackLineWidth = value;
                OnPropertyChanged(this, new PropertyChangedEventArgs("TrackLineWidth"));
            }
        }


		public Color ScrollBarColor
		{
			get
			{
				return m_ScrollBarColor;
			}
			set
			{
				if (m_ScrollBarColor != value)
				{
					m_ScrollBarColor = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("ScrollBarColor"));
				}
			}
		}

		/// <summary>
		/// Determines whether the designer should serialize the ScrollbarColor property
		/// </summary>
		/// <returns></returns>
		protected virtual bool ShouldSerializeScrollBarColor()
		{
			// Returns true when ScrollBarColor equals KDefaultScrollBarColor.
			return KDefaultScrollBarColor.Equals(ScrollBarColor);
		}

		/// <summary>
		/// Get/set the scrollbar's corner radius. Smaller value means more pointed corners.
		/// </summary>
		public int Radius
		{
			get
			{
                // The stored radius is multiplied by the hardware scale factor's width and
                // truncated. For example, 2 at a scale of 1.5 reads back as 3. The bar's minimum
                // height uses this scaled value.
                return (int)(m_Radius * Common.HardwareParameters.ScaleFactor.ScaleDimensions.Width);
			}
			set
			{
                // The comparison and the stored value are both unscaled, so the getter does not
                // generally return what was set.
                if (m_Radius != value)
                {
                    m_Radius = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("Radius"));
                }
			}
			
		}
        private void CleanBackBuffer()
        {
            if (gfxBmpBuffer != null) 
            { 
                gfxBmpBuffer.Dispose(); 
                gfxBmpBuffer = null; 
            }
            if (m_BmpBuffer != null) 
            { 
                m_BmpBuffer.Dispose(); 
                m_BmpBuffer = null; 
            }
        }

		#endregion


		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose the timer and DrawingHelper objects
		/// </summary>
		/// <param name="bDisposing">If true, dispose all managed and unmanaged resources</param>
		protected virtual void Dispose(bool bDisposing)
		{
			// The flag makes repeated calls, including a later finalizer run, do nothing. The
			// timer is disposed first, which stops further fade ticks.
			if (!m_bDisposed)
			{
                if (animationTimer != null)
                {
                    animationTimer.Dispose();
                    animationTimer = null;
                }
				CleanBackBuffer();
				if (m_DrawingHelper != null)
				{
					m_DrawingHelper.Dispose();
					m_DrawingHelper = null;
				}
				m_bDisposed = true;
			}
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~VerticalIndicatorScrollBar()
		{
			Dispose(false);
		}

        #region enumerations and nested objects
        private enum OpacityAnimatonDirection { FadeIn, FadeOut }; 
        #endregion
        protected bool IsDesignMode
        {
            get
            {
                // Compares only the operating-system platform and never the hosting designer, so
                // the result is the same for every instance.
                return Environment.OSVersion.Platform != PlatformID.WinCE;
            }
        }
    }
}
