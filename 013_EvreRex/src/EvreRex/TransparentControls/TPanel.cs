using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using EvreRex.Common;

namespace EvreRex.TransparentControls
{
    /// <summary>
    /// Class that show tranparent background
    /// </summary>
    public class TPanel : System.Windows.Forms.Panel, IControlBackground, INotifyPropertyChanged, IControlBitmap
    {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises a Property changed event
        /// </summary>
        /// <param name="e">Event args</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (null != PropertyChanged) PropertyChanged(this, e);
            // Building a new offscreen buffer also raises GraphicsChanged, so child panels
            // subscribed to it drop their cached copies of this panel's background.
            if (e.PropertyName == "OffscreenImage") OnGraphicsChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Defaults to true; the designer only writes it out when false.
        /// </summary>
        bool m_StretchBackground = true;

        /// <summary>
        /// draws the background image, when set, stretched to the panel bounds if 'true'
        /// </summary>
        public bool StretchBackground
        {
            get { return m_StretchBackground; }
            set
            {
                if (m_StretchBackground == value) return;

                m_StretchBackground = value;
                // The buffer holds the image already stretched or unstretched, so it has to be
                // rebuilt.
                DisposeBackBuffers();
                this.Invalidate();                
                OnPropertyChanged(new PropertyChangedEventArgs("StretchBackground"));
            }
        }

        /// <summary>
        /// indicates if we should serialize data to Form.designer
        /// </summary>
        /// <returns></returns>
        protected virtual bool ShouldSerializeStretchBackground()
        {
            return m_StretchBackground == false;
        }


        /// <summary>
        /// Gets or sets the Backcolor of the Panel
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
                // BackColor is what DrawOffScreen clears the buffer with, so a cached buffer would
                // keep the old colour.
                DisposeBackBuffers();
                this.Invalidate();                
            }
        }

        bool m_EnableDoubleBuffering = true;
        /// <summary>
        /// draws the background through an offscreen buffer if 'true'
        /// </summary>
        public bool EnableDoubleBuffering
        {
            get { return m_EnableDoubleBuffering; }
            set
            {
                // Only the flag changes; OnPaintBackground chooses the buffered or direct path on
                // each background paint.
                if (m_EnableDoubleBuffering == value) return;
                m_EnableDoubleBuffering = value;
                OnPropertyChanged(new PropertyChangedEventArgs("EnableDoubleBuffering"));
            }
        }


        Bitmap m_BackgroundImage;
        /// <summary>
        /// Background image
        /// </summary>
        public Bitmap BackgroundImage
        {
            get { return m_BackgroundImage; }
            set
            {
                // There is no equality check, so assigning the same bitmap again still drops the
                // buffer and raises both events.
                m_BackgroundImage = value;
                OnbackgroundImageChanged();
                OnPropertyChanged(new PropertyChangedEventArgs("BackgroundImage"));
            }
        }
        void OnbackgroundImageChanged()
        {
            // With a null image m_SrcRect keeps its old value, but DrawOffScreen then skips the
            // image entirely.
            if (null != m_BackgroundImage)
            {
                // The source rectangle covers the whole image, e.g. a 320x240 bitmap gives (0, 0,
                // 320, 240).
                m_SrcRect = new Rectangle(0, 0, m_BackgroundImage.Width, m_BackgroundImage.Height);
            }
            DisposeBackBuffers();
            this.Invalidate();            
        }

        Bitmap m_OffBitmap;
        Graphics m_OffGx;
        Rectangle m_SrcRect;
        /// <summary>
        /// m_DestRect is only set in OnResize and always matches the panel size.
        /// </summary>
        Rectangle m_DestRect;

        /// <summary>
        /// Retrieves buffered image ot create it if it does not exist
        /// </summary>
        public Bitmap OffscreenImage
        {
            get
            {
                // The getter builds the buffer on demand, which can raise PropertyChanged and
                // GraphicsChanged from inside a read.
                if (null == m_OffBitmap)
                {
                    PrepareOffScreen();
                }

                return m_OffBitmap;
            }
        }
        /// <summary>
        /// Default constructor
        /// </summary>
        public TPanel()
        {
        }

        /// <summary>
        /// Draw off screen
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (m_EnableDoubleBuffering)
            {
                // The buffer is only built when missing, so repeated paints reuse it until
                // DisposeBackBuffers drops it.
                PrepareOffScreen();
                e.Graphics.DrawImage(m_OffBitmap, 0, 0);
            }
            else
            {
                DrawOffScreen(e.Graphics);
            }
        }

        private void PrepareOffScreen()
        {
            if (null == m_OffBitmap)
            {
                m_OffBitmap = new Bitmap(Width, Height);
                m_OffGx = Graphics.FromImage(m_OffBitmap);
                DrawOffScreen(m_OffGx);
                // Raised only when a buffer is actually created, not on every paint.
                OnPropertyChanged(new PropertyChangedEventArgs("OffscreenImage"));
            }
        }

        private void DrawOffScreen(Graphics gr)
        {          
            // The clear colour shows wherever the image does not cover the panel.
            gr.Clear(this.BackColor);
            if (null != m_BackgroundImage && null != gr )
            {
                if (m_StretchBackground)
                {
                    gr.DrawImage(m_BackgroundImage, m_DestRect, m_SrcRect, GraphicsUnit.Pixel);
                }
                else
                {
                    // The image is drawn at its natural size from the top-left corner. Anything
                    // beyond the panel is clipped, and a smaller image leaves BackColor showing.
                    gr.DrawImage(m_BackgroundImage, m_SrcRect, m_SrcRect, GraphicsUnit.Pixel);
                }
            }
        }


        protected override void OnResize(EventArgs e)
        {
            // The buffer was sized for the old dimensions. The destination rectangle is updated
            // before base.OnResize so Resize handlers see the new state.
            DisposeBackBuffers();
            m_DestRect = new Rectangle(0, 0, Width, Height);
            base.OnResize(e);
        }

        void DisposeBackBuffers()
        {
            // Both fields are set to null so the next paint or OffscreenImage read rebuilds them.
            if (null != m_OffBitmap)
            {
                m_OffBitmap.Dispose();
                m_OffBitmap = null;
            }
            if (null != m_OffGx) 
            {
                m_OffGx.Dispose();
                m_OffGx = null;
            }
        }

        #region IControlBackground Members
        /// <summary>
        /// Draws the part of this control's background that lies in the given area
        /// </summary>
        /// <param name="gfx">The graphics context to draw on</param>
        /// <param name="area">The area in the background buffer that is required for drawing the job</param>
        public void GetMyBackground(Graphics gfx, Rectangle area)
        {
            // The getter builds the buffer if needed. The area is in this panel's coordinates and
            // lands at the origin of gfx. For example, a child at (10, 20) with size 100x50
            // receives buffer pixels x 10..109 and y 20..69.
            if (null != OffscreenImage)
                gfx.DrawImage(this.OffscreenImage, 0, 0, area, GraphicsUnit.Pixel);
            else
                gfx.Clear(BackColor);
        }
        #endregion

        #region IControlBitmap Members

        /// <summary>
        /// Only raised through OnPropertyChanged when a new offscreen buffer has been created.
        /// </summary>
        public event GraphicsChangedEventHandler GraphicsChanged;

        protected virtual void OnGraphicsChanged(EventArgs e)
        {
            if (null != GraphicsChanged) 
                GraphicsChanged(this, e);
        }
        #endregion
    }

    /// <summary>
    /// Panel skin like touch flo panel
    /// </summary>
    public class TPanelVista : System.Windows.Forms.Panel, IControlBackground, INotifyPropertyChanged, IControlBitmap
    {
        /// <summary>
        /// Property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When property changed raise event.
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (null != PropertyChanged) PropertyChanged(this, e);
            // Every property change, including ones forwarded from the parent, also raises
            // GraphicsChanged, so changes cascade down through nested panels.
            OnGraphicsChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Deinitialized in Dispose(true).
        /// </summary>
        EvreRex.Common.Drawing.DrawingHelper m_RoundRectRenderer;
        /// <summary>
        /// gradient background
        /// </summary>
        EvreRex.Common.Drawing.InkColor m_GradientBackground;
        /// <summary>
        /// backbuffer image.
        /// </summary>
        Bitmap m_BmpBuffer;
        /// <summary>
        /// Button border color
        /// </summary>
        Color m_BorderColor = Color.Transparent;
        /// <summary>
        /// Border witdth
        /// </summary>
        float m_BorderWidth = 1.0f;
        /// <summary>
        /// button radius
        /// </summary>
        int m_Radius = 0;
        /// <summary>
        /// Opacity
        /// </summary>
        byte m_Opacity = 255;

        /// <summary>
        /// True only while OnPaintBackground runs. While it is set, parent notifications are
        /// forwarded without clearing the buffer or calling Refresh. Building the parent's buffer
        /// during our own paint raises such notifications, and without this flag they would trigger
        /// a repaint in the middle of this one.
        /// </summary>
        bool m_IsPainting = false;

        /// <summary>
        /// Gets or sets the border color.
        /// </summary>
        /// <value>The color of the border.</value>
        public Color BorderColor { get { return m_BorderColor; } set { m_BorderColor = value; ClearBackBuffer(); this.Invalidate(); } }
        /// <summary>
        /// Function that indicate if we should serialize data to Form XML file.
        /// </summary>
        /// <returns></returns>
        protected virtual bool ShouldSerializeBorderColor()
        {
            // Transparent means no border; the designer writes the value out only when it differs
            // from that.
            return m_BorderColor.Equals(Color.Transparent) == false;
        }

        /// <summary>
        /// Gets or sets the width of the border.
        /// </summary>
        /// <value>The width of the border.</value>
        public float BorderWidth { get { return m_BorderWidth; } set { m_BorderWidth = value; ClearBackBuffer(); this.Invalidate(); } }
        /// <summary>
        /// Function that indicate if we should serialize data to Form XML file.
        /// </summary>
        /// <returns></returns>
        protected virtual bool ShouldSerializeBorderWidth()
        {
            // The default width is 1.
            return m_BorderWidth != 1;
        }

        /// <summary>
        /// Gets or sets the gradient template.
        /// </summary>
        /// <value>The gradient template.</value>
        public EvreRex.Common.Drawing.InkColor GradientBackground
        {
            get { return m_GradientBackground; }
            set
            {
                m_GradientBackground = value;
                ClearBackBuffer();
                this.Invalidate();
                OnPropertyChanged(new PropertyChangedEventArgs("GradientBackground"));
            }
        }
        /// <summary>
        /// Function that indicate if we should serialize data to Form XML file.
        /// </summary>
        /// <returns></returns>
        protected virtual bool ShouldSerializeGradientBackground()
        {
            return m_GradientBackground != null;
        }
        /// <summary>
        /// Gets or sets the opacity.
        /// </summary>
        /// <value>The opacity.</value>
        public byte Opacity
        {
            get { return m_Opacity; }
            set
            {
                // The default is 255. Values from 250 to 255 are all drawn as fully opaque.
                if (m_Opacity == value) return;
                m_Opacity = value;
                ClearBackBuffer();
                this.Invalidate();
                OnPropertyChanged(new PropertyChangedEventArgs("Opacity"));
            }
        }

        /// <summary>
        /// Function that indicate if we should serialize data to Form XML file.
        /// </summary>
        /// <returns></returns>
        protected virtual bool ShouldSerializeOpacity()
        {
            return m_Opacity != 255;
        }

        /// <summary>
        /// Function that clear backbuffer.
        /// </summary>
        void ClearBackBuffer()
        {
            // Dropping the buffer makes the next paint or image read rebuild it from the current
            // parent background and settings.
            if (null != m_BmpBuffer)
            {
                m_BmpBuffer.Dispose();
                m_BmpBuffer = null;
            }
        }

        /// <summary>
        /// Gets or sets the radius.
        /// </summary>
        /// <value>The radius.</value>
        public int Radius { get { return m_Radius; } set { if (m_Radius == value) return; m_Radius = value; ClearBackBuffer(); this.Invalidate(); OnPropertyChanged(new PropertyChangedEventArgs("Radius")); } }
        /// <summary>
        /// Function that indicate if we should serialize data to Form XML file.
        /// </summary>
        /// <returns></returns>
        protected virtual bool ShouldSerializeRadius()
        {
            return m_Radius != 0.0f;
        }

        /// <summary>
        /// Gets the background image.
        /// </summary>
        /// <value>The background image.</value>
        public Bitmap BackgroundImage
        {
            get
            {
                // After Dispose this returns the buffer as it stands, which is null once
                // ClearBackBuffer has run. Off CE it never builds anything and returns only what
                // DrawGradient has cached.
                if (null == m_BmpBuffer && !disposed)
                {
                    Rectangle destRect = new Rectangle(0, 0, this.Width, this.Height);
                    if (Environment.OSVersion.Platform == PlatformID.WinCE)
                    {
                        PrepareBackgroundImageCE(destRect, m_GradientBackground, m_BorderColor, m_BorderWidth);
                    }
                }
                return m_BmpBuffer;
            }
            // Assignments are ignored; the value is always the cached buffer.
            internal set { }
        }

        /// <summary>
        /// Gets the offscreen image.
        /// </summary>
        /// <value>The offscreen image.</value>
        public Bitmap OffscreenImage
        {
            get
            {
                if (null == m_BmpBuffer && !disposed)
                {
                    Rectangle destRect = new Rectangle(0, 0, this.Width, this.Height);
                    if (Environment.OSVersion.Platform == PlatformID.WinCE)
                    {
                        PrepareBackgroundImageCE(destRect, m_GradientBackground, m_BorderColor, m_BorderWidth);
                    }
                }
                return m_BmpBuffer;
            }
        }

        bool disposed = false;
        /// <summary>
        /// Initializes a new instance of the <see cref="TPanelVista"/> class.
        /// </summary>
        public TPanelVista()
        {
            InitGradientBackgrounds();            
            m_RoundRectRenderer = new EvreRex.Common.Drawing.DrawingHelper();
        }

        Control m_OldParent;

        /// <summary>
        /// Called when [parent changed].
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnParentChanged(EventArgs e)
        {
            // Parent has already changed by the time this runs, which is why the previous parent
            // is kept in m_OldParent. Unsubscribing from it stops the old parent from repainting
            // this panel and from keeping it referenced. A null Parent fails both checks, so
            // removing the panel only unsubscribes.
            base.OnParentChanged(e);
            if (null != m_OldParent)
            {
                if (m_OldParent is IControlBitmap) (m_OldParent as IControlBitmap).GraphicsChanged -= new GraphicsChangedEventHandler(TPanel_GraphicsChanged);
                if (m_OldParent is INotifyPropertyChanged) (m_OldParent as INotifyPropertyChanged).PropertyChanged -= new PropertyChangedEventHandler(notify_PropertyChanged);
            }

            if (Parent is IControlBitmap) (Parent as IControlBitmap).GraphicsChanged += new GraphicsChangedEventHandler(TPanel_GraphicsChanged);
            if (Parent is INotifyPropertyChanged) (Parent as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(notify_PropertyChanged);
            m_OldParent = Parent;
        }

        /// <summary>
        /// The parent's pixels have changed, so the cached composite is out of date.
        /// </summary>
        private void TPanel_GraphicsChanged(object sender, EventArgs args)
        {
            if (m_IsPainting) return;
            ClearBackBuffer();
            this.Invalidate();            
        }


        private void notify_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Outside a paint, the buffer is rebuilt and Refresh repaints synchronously before
            // forwarding. That way our own children are told about the change only after this
            // panel shows the new parent background.
            if (m_IsPainting)
            {
                OnPropertyChanged(e);
            }
            else
            {
                ClearBackBuffer();
                this.Refresh();
                OnPropertyChanged(e);                
            }
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="TPanelVista"/> is reclaimed by garbage collection.
        /// </summary>
        ~TPanelVista()
        {
            // The finalizer passes false, so it only marks the panel as disposed.
            Dispose(false);
        }

        /// <summary>
        /// Releases all resources used by this <see cref="TPanelVista"/> class.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (null != m_RoundRectRenderer)
                    {
                        m_RoundRectRenderer.DeInitialize();
                    }
                    // Detaches the handler attached in InitGradientBackgrounds.
                    m_GradientBackground.PropertyChanged -= new PropertyChangedEventHandler(InkColor_ColorChanged);
                    ClearBackBuffer();
                }

                // From here on, OnPaintBackground draws nothing and the image getters no longer
                // build buffers.
                disposed = true;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the gradient backgrounds.
        /// </summary>
        void InitGradientBackgrounds()
        {
            //create new gradient with default values            
            m_GradientBackground = new EvreRex.Common.Drawing.InkColor();
            m_GradientBackground.SetDefaultValues(Color.FromArgb(97,97,97), Color.Empty, Color.Empty, Color.FromArgb(32,32,32));            
            m_GradientBackground.PropertyChanged += new PropertyChangedEventHandler(InkColor_ColorChanged);            
        }

        /// <summary>
        /// Handles the ColorChanged event of the InkColor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        void InkColor_ColorChanged(object sender, PropertyChangedEventArgs e)
        {
            // The template can raise its event off the UI thread. The two BeginInvoke calls are
            // queued in order, so the buffer is cleared before the invalidate runs.
            if( InvokeRequired )
            {
                BeginInvoke(new InvokeDelegate(ClearBackBuffer));
                BeginInvoke(new InvokeDelegate(base.Invalidate));
            }
            else
            {
                ClearBackBuffer();
                base.Invalidate();
            }
        }

        private delegate void InvokeDelegate();

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Resize"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void  OnResize(EventArgs e)
        {
            // The buffer was sized for the old bounds.
            ClearBackBuffer();
            base.OnResize(e);            
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Paint"/> event
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"></see> that contains the event data.</param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (disposed) return;
            m_IsPainting = true;
            Rectangle destRect = new Rectangle(0, 0, this.Width, this.Height);
            // On CE the cached buffer already holds parent, gradient and opacity combined.
            // Elsewhere the cache holds parent plus gradient, and opacity is applied on each paint
            // over a freshly drawn parent.
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                DrawGradientCE(e.Graphics, destRect, m_GradientBackground, m_BorderColor, m_BorderWidth);
            }
            else
            {
                DrawGradient(e.Graphics, destRect, m_GradientBackground, m_BorderColor, m_BorderWidth);                   
            }
            m_IsPainting = false;
        }

        /// <summary>
        /// Draws the bottom line.
        /// </summary>
        /// <param name="gr">The gr.</param>
        void DrawBottomLine(Graphics gr)
        {
            // A Transparent border colour draws no line.
            if (m_BorderColor.Equals(Color.Transparent)) return;            
            Pen p = new Pen(m_BorderColor);
            try
            {
                gr.DrawLine(p, 0, this.Height - 1, this.Width - 1, this.Height - 1);
            }
            finally
            {
                if (p != null)
                    p.Dispose();
            }
        }

        /// <summary>
        /// Draws the top line.
        /// </summary>
        /// <param name="gr">The gr.</param>
        void DrawTopLine(Graphics gr)
        {
            if (m_BorderColor.Equals(Color.Transparent)) return;            
            Pen p = new Pen(m_BorderColor);
            try
            {
                gr.DrawLine(p, 0, 1, this.Width - 1, 1);
            }
            finally
            {
                if (p != null)
                    p.Dispose();
            }                    
        }

        /// <summary>
        /// Draws the gradient.
        /// </summary>
        /// <param name="gr">The gr.</param>
        /// <param name="destRect">The dest rect.</param>
        /// <param name="aGradientTemplate">The a gradient template.</param>
        /// <param name="aBorderColor">Color of the a border.</param>
        /// <param name="aBorderWidth">Width of the a border.</param>
        void DrawGradient(Graphics gr, Rectangle destRect, EvreRex.Common.Drawing.InkColor aGradientTemplate, Color aBorderColor, float aBorderWidth)
        {
            if (null == m_BmpBuffer)
            {                
                m_BmpBuffer = new Bitmap(destRect.Width, destRect.Height);
                Graphics gPanel = Graphics.FromImage(m_BmpBuffer);
                try
                {
                    // The rectangle is one pixel smaller so the right and bottom border strokes
                    // stay inside the bitmap. For example, a 200x40 panel gives (0, 0, 199, 39),
                    // whose far edges fall on pixel 199 and pixel 39.
                    Rectangle aRect = new Rectangle(0, 0, destRect.Width - 1, destRect.Height - 1);
                    // The parent is drawn first so the areas outside the rounded corners show the
                    // parent rather than an empty bitmap.
                    DrawParentBackground(gPanel, new Point(0, 0));
                    DrawGradientBackground(gPanel, aRect, aGradientTemplate, aBorderColor, aBorderWidth);                    
                }
                finally
                {
                    if (null != gPanel) gPanel.Dispose();
                }
            }

            // The parent is drawn again underneath so that a partially opaque buffer blends over
            // current parent pixels.
            DrawParentBackground(gr, new Point(0, 0));
            // Opacity from 250 to 255 skips alpha blending and copies the buffer directly.
            if (m_Opacity >= 250)
            {
                gr.DrawImage(m_BmpBuffer, destRect.X, destRect.Y);
            }
            else
            {
                EvreRex.Common.Drawing.BmGraphics.DrawAlpha(gr, m_BmpBuffer, m_Opacity, destRect.X, destRect.Y);
            }
        }

        /// <summary>
        /// Draws the gradient for compact framework.
        /// </summary>
        /// <param name="gr">The gr.</param>
        /// <param name="destRect">The dest rect.</param>
        /// <param name="aGradientTemplate">The a gradient template.</param>
        /// <param name="aBorderColor">Color of the a border.</param>
        /// <param name="aBorderWidth">Width of the a border.</param>
        void DrawGradientCE(Graphics gr, Rectangle destRect, EvreRex.Common.Drawing.InkColor aGradientTemplate, Color aBorderColor, float aBorderWidth)
        {
            // Builds the buffer only when none is cached.
            PrepareBackgroundImageCE(destRect, aGradientTemplate, aBorderColor, aBorderWidth);
            gr.DrawImage(m_BmpBuffer, destRect.X, destRect.Y);
        }


        /// <summary>
        /// Prepares the background image for compact framework.
        /// </summary>
        /// <param name="destRect">The dest rect.</param>
        /// <param name="aGradientTemplate">The a gradient template.</param>
        /// <param name="aBorderColor">Color of the a border.</param>
        /// <param name="aBorderWidth">Width of the a border.</param>
        void PrepareBackgroundImageCE(Rectangle destRect, EvreRex.Common.Drawing.InkColor aGradientTemplate, Color aBorderColor, float aBorderWidth)
        {
            if (null == m_BmpBuffer)
            {
                // The opaque composite goes into a temporary bitmap first.
                Bitmap tmpBitmap = new Bitmap(destRect.Width, destRect.Height);
                Graphics gPanel = Graphics.FromImage(tmpBitmap);
                try
                {
                    Rectangle aRect = new Rectangle(0, 0, destRect.Width - 1, destRect.Height - 1);
                    DrawParentBackground(gPanel, new Point(0, 0));
                    DrawGradientBackground(gPanel, aRect, aGradientTemplate, aBorderColor, aBorderWidth);
                    
                }
                finally
                {
                    if (null != gPanel) gPanel.Dispose();
                }

                // The final buffer is assigned only after the parent background has been drawn
                // once. A parent that builds its own buffer during that draw raises
                // GraphicsChanged, and at that point m_BmpBuffer is still null, so nothing cached
                // is disposed.
                m_BmpBuffer = new Bitmap(destRect.Width, destRect.Height);
                Graphics g = Graphics.FromImage(m_BmpBuffer);
                try
                {
                    // Opacity
                    if (m_Opacity >= 250)
                    {
                        g.DrawImage(tmpBitmap, 0, 0);
                    }
                    else
                    {
                        // The temporary bitmap already contains the parent, so blending it over
                        // the parent keeps uncovered corners matching the parent at any opacity.
                        DrawParentBackground(g, new Point(0, 0));
                        EvreRex.Common.Drawing.BmGraphics.DrawAlpha(g, tmpBitmap, m_Opacity, 0, 0);
                    }
                }
                finally
                {
                    if (null != g) g.Dispose();
                }
                
                if (null != tmpBitmap)
                {                    
                    tmpBitmap.Dispose();
                    tmpBitmap = null;
                }

            }
        }


        /// <summary>
        /// Draws the parent background.
        /// </summary>
        /// <param name="gr">The gr.</param>
        /// <param name="aLocation">The a location.</param>
        void DrawParentBackground(Graphics gr, Point aLocation)
        {
            // Bounds is in parent coordinates. The parent's pixels under this panel are copied to
            // aLocation; a parent without a buffer gives a plain fill of its BackColor.
            if (Parent is IControlBackground)
            {
                IControlBackground parents = (Parent as IControlBackground);
                if (null == parents || null == parents.OffscreenImage)
                {
                    gr.Clear(Parent.BackColor);
                    return;
                }

                Rectangle destRect = Bounds;
                destRect.X = Bounds.X;
                destRect.Y = Bounds.Y;
                gr.DrawImage(parents.OffscreenImage, aLocation.X, aLocation.Y, destRect, GraphicsUnit.Pixel);
            }

            if (Parent is IControlBitmap)
            {
                (Parent as IControlBitmap).GetMyBackground(gr, Bounds);
            }
        }

        /// <summary>
        /// Draws the gradient background.
        /// </summary>
        /// <param name="gr">The gr.</param>
        /// <param name="aRect">The a rect.</param>
        /// <param name="aGradientTemplate">The a gradient template.</param>
        /// <param name="aBorderColor">Color of the a border.</param>
        /// <param name="aBorderWidth">Width of the a border.</param>
        void DrawGradientBackground(Graphics gr, Rectangle aRect, EvreRex.Common.Drawing.InkColor aGradientTemplate, Color aBorderColor, float aBorderWidth)
        {
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                // High-quality smoothing is only requested on CE.
                m_RoundRectRenderer.SetSmoothingMode(EvreRex.Common.Drawing.SmoothingMode.SmoothingModeHighQuality);
            }
            // The gradient runs horizontally, and a radius of 0 is passed through unchanged.
            m_RoundRectRenderer.FillRoundedRect(gr, aRect,  m_Radius, aGradientTemplate, aBorderColor, aBorderWidth, EvreRex.Common.Drawing.GradientFillDirection.LeftToRight);
        }


        #region IControlBackground Members
        /// <summary>
        /// Draws the part of this control's background that lies in the given area
        /// </summary>
        /// <param name="gfx">The graphics context to draw on</param>
        /// <param name="area">The area in the background buffer that is required for drawing the job</param>
        public void GetMyBackground(Graphics gfx, Rectangle area)
        {            
            // Only on CE is the cached buffer copied directly. Elsewhere the background is
            // rendered fresh through OnPaintBackground, which also sets m_IsPainting and, off CE,
            // caches m_BmpBuffer. The requested area is then copied to the origin of gfx.
            if (null != OffscreenImage &&  Environment.OSVersion.Platform == PlatformID.WinCE)
                gfx.DrawImage(this.OffscreenImage, 0, 0, area, GraphicsUnit.Pixel);
            else
                using (Bitmap b = new Bitmap(this.Width, this.Height))
                using (Graphics g = Graphics.FromImage(b))
                {
                    // After Dispose this paints nothing, so b is copied as created.
                    this.OnPaintBackground(new PaintEventArgs(g, new Rectangle(0,0,this.Width,this.Height)));
                    gfx.DrawImage(b, new Rectangle(0, 0, area.Width, area.Height), area, GraphicsUnit.Pixel);
                }          
        }
        #endregion
        #region IControlBitmap Members

        /// <summary>
        /// Occurs when [graphics changed].
        /// </summary>
        public event GraphicsChangedEventHandler GraphicsChanged;

        /// <summary>
        /// Raises the <see cref="GraphicsChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnGraphicsChanged(EventArgs e)
        {
            if (null != GraphicsChanged)
                GraphicsChanged(this, e);
        }
        #endregion
    }



}
