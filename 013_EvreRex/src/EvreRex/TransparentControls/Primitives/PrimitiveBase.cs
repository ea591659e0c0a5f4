using System;
using System.Drawing;
using System.Windows.Forms;
using EvreRex.Common.Drawing;

namespace EvreRex.TransparentControls.Primitives
{
    /// <summary>
    /// A shape drawn by its container over its own background: its bounds are in the container's
    /// coordinates, and Draw shifts them by the offset the container passes.
    /// </summary>
    public abstract class PrimitiveBase : IGraphicsElement
    {
        private Rectangle m_Bounds = new Rectangle(0, 0, 50, 50);
        private AnchorStyles m_Anchor = AnchorStyles.Top | AnchorStyles.Left;
        private Color m_Color = Color.Black;
        private bool m_Visible = true;

        public Rectangle Bounds
        {
            get { return m_Bounds; }
            set
            {
                if (m_Bounds != value)
                {
                    m_Bounds = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public AnchorStyles Anchor
        {
            get { return m_Anchor; }
            set
            {
                if (m_Anchor != value)
                {
                    m_Anchor = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The colour the shape is drawn in.
        /// </summary>
        public Color Color
        {
            get { return m_Color; }
            set
            {
                if (m_Color != value)
                {
                    m_Color = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public bool Visible
        {
            get { return m_Visible; }
            set
            {
                if (m_Visible != value)
                {
                    m_Visible = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public void Draw(Graphics graphics, Point parentOffset)
        {
            if (!Visible)
                return;
            Rectangle bounds = Bounds;
            bounds.Offset(parentOffset);
            DrawContent(graphics, Color, bounds);
        }

        protected abstract void DrawContent(Graphics graphics, Color color, Rectangle actualGfxBounds);

        public event EventHandler Changed;

        protected virtual void OnChanged(EventArgs e)
        {
            if (Changed != null)
                Changed(this, e);
        }
    }
}
