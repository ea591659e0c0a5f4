/*
 * Draws a list item's rectangle in one of three ways. With the gradient on, a rounded rectangle is
 * rendered once into a cached bitmap that is then drawn with a color key. With a radius of 0, a
 * plain filled and outlined rectangle is drawn. Otherwise a rounded rectangle is drawn either by
 * DrawingHelper or by the local ellipse-and-polygon routine. Setters that change the gradient's
 * look call ClearBackBuffer so the next draw rebuilds the bitmap, and changes inside the InkColor
 * gradient object reach the same path through its PropertyChanged event. Radius is stored unscaled
 * and multiplied by the hardware scale factor when read.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using EvreRex.Common.Drawing;
using EvreRex.Common.Environment;
using EvreRex.Common;
namespace EvreRex.TouchList
{
    public class ItemStyleRectangle : ItemStyle
    {
        #region Fileds

        internal static string KDefaultItemRectangleName = "Rectangle";
        /// <summary>
        /// Static and shared by all instances; it is the initial border color and the reference
        /// value for ShouldSerializeRectangleBorderColor and ResetRectangleBorderColor.
        /// </summary>
        private static Color m_DefaultRectangleBorderColor = Color.FromArgb(57, 57, 57);

        private Color m_FillColor = Color.Transparent;

        private Color m_RectangleBorderColor = m_DefaultRectangleBorderColor;

        private float m_Radius = 0f;
        private InkColor m_GradientBackground;

        /// <summary>
        /// Cached gradient rendering, sized to the bounds at the time it was built; null means the
        /// next gradient draw must rebuild it.
        /// </summary>
        private Bitmap m_BmpBackBuffer;
        private ImageAttributes m_BmpBackBufferImgAttr;
        /// <summary>
        /// Pixels of this color in the cached bitmap are drawn as transparent. The bitmap is
        /// cleared to this color before the rounded rectangle is painted, so the area outside the
        /// corners stays see-through.
        /// </summary>
        private Color m_TransparentColorKey = Color.Magenta;
        private bool m_UseGradient = false;

        private DrawingHelper m_DrawingHelper;

        #endregion

        #region Properties

        /// <summary>
        /// BackColor is an alias for FillColor: both names read and write the same field and raise
        /// the FillColor change.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return FillColor;
            }
            set
            {
                FillColor = value;
            }
        }

        public Color FillColor
        {
            get { return m_FillColor; }
            // Raises PropertyChanged on every assignment, even an unchanged one, and leaves the
            // back buffer alone because the gradient bitmap does not use FillColor.
            set
            {
                m_FillColor = value;
                OnPropertyChanged(new PropertyChangedEventArgs("FillColor"));
            }
        }

        protected virtual bool ShouldSerializeFillColor()
        {
            return FillColor != Color.Transparent;
        }

        protected virtual void ResetFillColor()
        {
            FillColor = Color.Transparent;
        }

        protected override bool ShouldSerializeName()
        {
            return Name != KDefaultItemRectangleName;
        }

        protected override void ResetName()
        {
            Name = KDefaultItemRectangleName;
        }

        /// <summary>
        /// The border color is baked into the cached gradient bitmap, so changing it drops the
        /// buffer.
        /// </summary>
        public Color RectangleBorderColor
        {
            get { return m_RectangleBorderColor; }
            set
            {
                m_RectangleBorderColor = value;
                ClearBackBuffer();
                OnPropertyChanged(new PropertyChangedEventArgs("RectangleBorderColor"));
            }
        }

        protected virtual bool ShouldSerializeRectangleBorderColor()
        {
            return RectangleBorderColor != m_DefaultRectangleBorderColor;
        }

        protected virtual void ResetRectangleBorderColor()
        {
            RectangleBorderColor = m_DefaultRectangleBorderColor;
        }

        public float Radius
        {
            // The getter returns the stored value times the vertical scale factor, while the
            // setter stores its input unchanged. With a stored 3 and a scale of 2 the getter gives
            // 6, and writing that 6 back would make the next read 12. The copy constructor avoids
            // this by reading original.m_Radius.
            get { return m_Radius * Common.HardwareParameters.ScaleFactor.ScaleDimensions.Height; }
            set
            {
                m_Radius = value;
                ClearBackBuffer();
                OnPropertyChanged(new PropertyChangedEventArgs("Radius"));
            }
        }

        protected virtual bool ShouldSerializeRadius()
        {
            // Compares the raw field with 6, the value ResetRadius sets. The field starts at 0, so
            // a newly constructed style has its radius serialized.
            return !(m_Radius == 6f); //this is well known value
        }

        protected virtual void ResetRadius()
        {
            Radius = 6f;
        }


        public InkColor GradientBackground
        {
            get { return m_GradientBackground; }
            // The change handler moves from the old gradient object to the new one, so edits made
            // inside the new one invalidate the buffer. value must not be null, because
            // subscribing to it would throw.
            set
            {
                if (m_GradientBackground != null)
                {
                    m_GradientBackground.PropertyChanged -= new PropertyChangedEventHandler(GradientBackground_PropertyChanged);
                }
                m_GradientBackground = value;
                m_GradientBackground.PropertyChanged += new PropertyChangedEventHandler(GradientBackground_PropertyChanged);
                ClearBackBuffer();
                OnPropertyChanged(new PropertyChangedEventArgs("GradientBackground"));
            }
        }

        /// <summary>
        /// An edit inside the InkColor drops the cached bitmap and is then reported as a change of
        /// GradientBackground itself.
        /// </summary>
        void GradientBackground_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ClearBackBuffer();
            OnPropertyChanged(new PropertyChangedEventArgs("GradientBackground"));
        }


        public bool UseGradient
        {
            get { return m_UseGradient; }
            set
            {
                m_UseGradient = value;
                ClearBackBuffer();
                OnPropertyChanged(new PropertyChangedEventArgs("UseGradient"));
            }
        }

        protected virtual bool ShouldSerializeUseGradient()
        {
            return UseGradient;
        }

        protected virtual void ResetUseGradient()
        {
            UseGradient = false;
        }

        #endregion

        #region Methods

        #region Constructors

        public ItemStyleRectangle()
        {
            // Only this constructor creates a default gradient and sets Name; the copy constructor
            // takes the gradient from original.
            m_GradientBackground = new InkColor(Color.FromArgb(74, 77, 74), Color.Empty, Color.Empty, Color.FromArgb(33, 33, 33));

            m_GradientBackground.PropertyChanged += new PropertyChangedEventHandler(GradientBackground_PropertyChanged);

            m_DrawingHelper = new DrawingHelper();
            Name = KDefaultItemRectangleName;
        }


        /// <summary>
        /// Does not chain to the default constructor, so m_GradientBackground is still null when
        /// the GradientBackground setter first runs; the setter's null check covers that first
        /// assignment. The gradient is rebuilt as a new InkColor from the four colors, so the two
        /// styles share neither the object nor its event.
        /// </summary>
        public ItemStyleRectangle(ItemStyleRectangle original)
            : base(original)
        {
            m_DrawingHelper = new DrawingHelper();
            RectangleBorderColor = original.RectangleBorderColor;

            DisplayMember = original.DisplayMember;
            FillColor = original.FillColor;
            GradientBackground = new InkColor(original.GradientBackground.Color1, original.GradientBackground.Color2,
                original.GradientBackground.Color3, original.GradientBackground.Color4);
            Radius = original.m_Radius;
            UseGradient = original.UseGradient;
        }

        #endregion

        /// <summary>
        /// Releases the cached gradient bitmap so that the next gradient draw builds a new one; the
        /// setters that change what the bitmap shows call this.
        /// </summary>
        private void ClearBackBuffer()
        {
            if (m_BmpBackBuffer != null)
            {
                m_BmpBackBuffer.Dispose();
                m_BmpBackBuffer = null;
            }

        }

        #region Drawing

        /// <summary>
        /// Draw self in designer gutter area
        /// </summary>
        /// <param name="gr"></param>
        /// <param name="anOffset"></param>
        public override void DrawInDesigner(Graphics gr, Point anOffset)
        {
            base.DrawInDesigner(gr, anOffset);
            DrawRectangle(gr, anOffset);
        }

        /// <summary>
        /// Unlike DrawInDesigner, this draws the rectangle before the base, so base content lands
        /// on top of it.
        /// </summary>
        public override void Draw(Graphics gr, RowItem rowItem, Point anOffset, bool pressed)
        {
            DrawRectangle(gr, anOffset);
            base.Draw(gr, rowItem, anOffset, pressed);
        }
        #endregion
        private void DrawRectangle(Graphics gr, Point anOffset)
        {
            // Gradient mode ignores FillColor and passes the scaled Radius as given, while the
            // solid rounded path below doubles the scaled radius into a corner size.
            if (m_UseGradient)
            {
                DrawAndBufferGradientBckgrnd(gr, new Rectangle(Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height), GradientBackground, RectangleBorderColor, Radius);
            }
            else
            {
                // Fill and border are each skipped when set to Color.Transparent.
                if (m_Radius == 0)
                {
                    if (!FillColor.Equals(Color.Transparent))
                    {
                        using (SolidBrush aBrush = new SolidBrush(FillColor))
                        {
                            gr.FillRectangle(aBrush, new Rectangle(Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height));
                        }
                    }
                    if (!RectangleBorderColor.Equals(Color.Transparent))
                    {
                        using (Pen pen = new Pen(RectangleBorderColor))
                        {
                            gr.DrawRectangle(pen, new Rectangle(Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height));
                        }
                    }
                }
                else
                {
                    // The corner size is twice the scaled radius, truncated before doubling: a
                    // stored radius of 6 at scale 1.25 gives 2 * 7 = 14.
                    int aRadius = 2 * (int)(Common.HardwareParameters.ScaleFactor.ScaleDimensions.Height * m_Radius);
                    // basic draw using solid color
                    if (FillColor.Equals(Color.Transparent))
                    {
                        // DisableGdiPlus is forced on for this border-only draw through
                        // DrawingHelper, and the global setting is put back to its previous value
                        // right after.
                        bool bSaveDisableGdiPlus = WinCESettings.DisableGdiPlus;
                        WinCESettings.DisableGdiPlus = true;
                        m_DrawingHelper.DrawRoundedRect(gr,
                            new Rectangle(Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height),
                            aRadius, RectangleBorderColor, 1.0f);
                        WinCESettings.DisableGdiPlus = bSaveDisableGdiPlus;
                    }
                    else
                    {
                        using (Pen pen = new Pen(RectangleBorderColor))
                        {
                            DrawRoundedRect(gr, pen, FillColor, new Rectangle(Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height),
                           new Size(aRadius, aRadius));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a rounded rectangle from pieces: a straight line along each edge, a filled and
        /// outlined ellipse of the given size at each corner, then an octagon through the points
        /// where the edges meet the corner arcs. The octagon is filled last, covering the inner
        /// parts of the corner outlines. For rc at 0,0 with width 100, height 40 and size 12 by 12,
        /// the octagon runs through 6,1 and 94,1 along the top and 100,6 and 100,34 on the right.
        /// The top and left vertices are inset by one pixel.
        /// </summary>
        private static void DrawRoundedRect(Graphics g, Pen p, Color backColor, Rectangle rc, Size size)
        {
            // Points need to be draw polygon.
            Point[] pts = new Point[8];
            pts[0].X = rc.Left + size.Width / 2;
            pts[0].Y = rc.Top + 1;

            pts[1].X = rc.Right - size.Width / 2;
            pts[1].Y = rc.Top + 1;

            pts[2].X = rc.Right;
            pts[2].Y = rc.Top + size.Height / 2;

            pts[3].X = rc.Right;
            pts[3].Y = rc.Bottom - size.Height / 2;

            pts[4].X = rc.Right - size.Width / 2;
            pts[4].Y = rc.Bottom;

            pts[5].X = rc.Left + size.Width / 2;
            pts[5].Y = rc.Bottom;

            pts[6].X = rc.Left + 1;
            pts[6].Y = rc.Bottom - size.Height / 2;

            pts[7].X = rc.Left + 1;
            pts[7].Y = rc.Top + size.Height / 2;

            Brush b = new SolidBrush(backColor);

            // Draw lines

            g.DrawLine(p, rc.Left + size.Width / 2, rc.Top, rc.Right - size.Width / 2, rc.Top);
            g.FillEllipse(b, rc.Right - size.Width, rc.Top, size.Width, size.Height);
            g.DrawEllipse(p, rc.Right - size.Width, rc.Top, size.Width, size.Height);

            g.DrawLine(p, rc.Right, rc.Top + size.Height / 2, rc.Right, rc.Bottom - size.Height / 2);
            g.FillEllipse(b, rc.Right - size.Width, rc.Bottom - size.Height, size.Width, size.Height);
            g.DrawEllipse(p, rc.Right - size.Width, rc.Bottom - size.Height, size.Width, size.Height);

            g.DrawLine(p, rc.Right - size.Width / 2, rc.Bottom, rc.Left + size.Width / 2, rc.Bottom);
            g.FillEllipse(b, rc.Left, rc.Bottom - size.Height, size.Width, size.Height);
            g.DrawEllipse(p, rc.Left, rc.Bottom - size.Height, size.Width, size.Height);

            g.DrawLine(p, rc.Left, rc.Bottom - size.Height / 2, rc.Left, rc.Top + size.Height / 2);
            g.FillEllipse(b, rc.Left, rc.Top, size.Width, size.Height);
            g.DrawEllipse(p, rc.Left, rc.Top, size.Width, size.Height);

            g.FillPolygon(b, pts);

            b.Dispose();
        }

        /// <summary>
        /// Renders only when no cached bitmap exists; later calls reuse it and stretch it to
        /// destRect, so a change of size alone rescales the old image instead of redrawing it. The
        /// rounded rectangle is drawn one pixel smaller than the bitmap in each direction so its
        /// right and bottom border fit inside. Any pixel of the key color, including one the
        /// gradient itself produces, comes out transparent.
        /// </summary>
        private void DrawAndBufferGradientBckgrnd(Graphics gr, Rectangle destRect, InkColor aGradientTemplate, Color aBorderColor, float aRadius)
        {
            if (m_BmpBackBuffer == null)
            {
                m_BmpBackBuffer = new Bitmap(destRect.Width, destRect.Height);
                m_BmpBackBufferImgAttr = new ImageAttributes();
                m_BmpBackBufferImgAttr.SetColorKey(m_TransparentColorKey, m_TransparentColorKey);

                using (Graphics backBufferGr = Graphics.FromImage(m_BmpBackBuffer))
                {
                    Rectangle rcItem = new Rectangle(0, 0, destRect.Width - 1, destRect.Height - 1);

                    backBufferGr.Clear(m_TransparentColorKey);

                    m_DrawingHelper.SetSmoothingMode(SmoothingMode.SmoothingModeAntiAlias);
                    m_DrawingHelper.FillRoundedRect(backBufferGr, rcItem, aRadius, aGradientTemplate, aBorderColor, 1.0f, GradientFillDirection.TopToBottom);
                }
            }

            gr.DrawImage(m_BmpBackBuffer, destRect, 0, 0, m_BmpBackBuffer.Width, m_BmpBackBuffer.Height, GraphicsUnit.Pixel, m_BmpBackBufferImgAttr);
        }

        #region Clone and Dispose
        /// <summary>
        /// Copies through the copy constructor, which gives the clone its own InkColor and
        /// DrawingHelper and no cached bitmap.
        /// </summary>
        public override object Clone()
        {
            return new ItemStyleRectangle(this);
        }

        private bool m_bDisposed = false;
        /// <summary>
        /// The cached bitmap is released on the first call whatever bDisposing is, and the base is
        /// called every time.
        /// </summary>
        protected override void Dispose(bool bDisposing)
        {
            if (!m_bDisposed)
            {
                if (m_BmpBackBuffer != null)
                {
                    m_BmpBackBuffer.Dispose();
                    m_BmpBackBuffer = null;
                }

                m_bDisposed = true;
            }
            base.Dispose(bDisposing);
        }
        #endregion

        #endregion
    }
}
