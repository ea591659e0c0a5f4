/*
 * Draws one legend entry: a small bullet shape in a reserved strip at the left, and a text caption
 * that fills the rest of the item's width. Setting Size, BulletPlaceWidth, Bullet or Bounds moves
 * both parts through RecalculatePartsBounds, and Draw moves them again before painting. Color goes
 * to the bullet, while Text, Font and FontColor go to an inner TextShape label. Most setters raise
 * a property-changed event only when the value actually differs.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using EvreRex.Common.Layout;

namespace EvreRex.LineChart
{
    public class LegendItemShape : Shape
    {
        /// <summary>
        /// Width in pixels of the left strip that the bullet is centred in; the label starts right
        /// after this strip.
        /// </summary>
        const int m_DefaultBulletPlaceWidth = 20;

        bool disposed = false;

        readonly Size m_DefaultBulletSize = new Size(10, 10);
        /// <summary>
        /// Item width and height used until a caller supplies a size; RecalculatePartsBounds forces
        /// Bounds to match this size.
        /// </summary>
        readonly Size m_DefaultSize = new Size(120, 14);
        readonly Color m_DefaultFontColor = Color.Black;

        Color m_Color;
        string m_Text;

        TextShape m_Label = new TextShape();
        Font m_Font;
        Color m_FontColor;

        Shape m_Bullet;
        Size m_BulletSize;
        Size m_Size;
        int m_BulletPlaceWidth;

        public int BulletPlaceWidth
        {
            get { return m_BulletPlaceWidth; }
            set
            {
                if (value != m_BulletPlaceWidth)
                {
                    m_BulletPlaceWidth = value;
                    RecalculatePartsBounds();
                    OnPropertyChanged(new PropertyChangedEventArgs("BulletPlaceWidth"));
                }
            }
        }

        TextShape Label
        {
            get { return m_Label; }
            set { m_Label = value; }
        }

        public Shape Bullet
        {
            get { return m_Bullet; }
            set
            {
                m_Bullet = value;
                // A null bullet is replaced by a 10 by 10 rectangle bullet, so the Bullet property
                // does not stay null.
                if (value == null)
                {
                    m_Bullet = new BulletRectangleShape();
                    m_Bullet.Bounds = new Rectangle(0, 0, m_DefaultBulletSize.Width, m_DefaultBulletSize.Height);
                }

                // Only the bullet's position is recalculated; it keeps its own width and height.
                RecalculatePartsBounds();

                OnPropertyChanged(new PropertyChangedEventArgs("Bullet"));
            }
        }

        public Size Size
        {
            get { return m_Size; }
            set
            {
                if (value != m_Size)
                {
                    m_Size = value;
                    RecalculatePartsBounds();

                    OnPropertyChanged(new PropertyChangedEventArgs("Size"));
                }
            }
        }

        public Color FontColor
        {
            get { return m_FontColor; }
            set
            {
                if (value != m_FontColor)
                {
                    m_FontColor = value;
                    Label.ShapeColor = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("FontColor"));
                }
            }
        }


        public Font Font
        {
            get { return m_Font; }
            set
            {
                if (m_Font == null)
                {
                    // The first assignment stores a private copy of the given font, or null, and
                    // the label is given that same copy.
                    m_Font = value == null ? null : (Font)value.Clone();
                    Label.Font = m_Font;
                    OnPropertyChanged(new PropertyChangedEventArgs("Font"));
                }
                else { 
                    // A font with the same name, size and style as the current one is ignored, so
                    // no event is raised and the current copy stays in use.
                    if (m_Font.Name != value.Name || m_Font.Size != value.Size || m_Font.Style != value.Style)
                    {
                        // The previous font is this item's own copy, so disposing it leaves the
                        // caller's font untouched.
                        m_Font.Dispose();
                        m_Font = null;
                        m_Font = (Font)value.Clone();
                        Label.Font = m_Font;
                        OnPropertyChanged(new PropertyChangedEventArgs("Font"));
                    }
                }

            }
        }

        public override Rectangle Bounds
        {
            set
            {
                // The equality check also ends the recursion. RecalculatePartsBounds assigns
                // Bounds, which comes back here, but on that second pass the rectangle is
                // unchanged.
                if (value != base.Bounds)
                {
                    base.Bounds = value;
                    RecalculatePartsBounds();
                    OnPropertyChanged(new PropertyChangedEventArgs("Bounds"));
                }
            }
        }

        public Color Color
        {
            get { return m_Color; }
            set
            {
                if (m_Color != value)
                {
                    m_Color = value;
                    Bullet.ShapeColor = m_Color;
                    OnPropertyChanged(new PropertyChangedEventArgs("Color"));
                }
            }
        }

        public string Text
        {
            get { return m_Text; }
            set
            {
                if (value != m_Text)
                {
                    // The drawn caption comes from Label.Text, which is kept equal to the stored text.
                    m_Text = value;
                    Label.Text = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Text"));
                }
            }
        }

        public LegendItemShape(Size aItemSize, int aBulletPlaceWidth, Font aFont, Color aFontColor, Color aColor, string aText)
            : this(aColor, aText)
        {
            FontColor = aFontColor;
            Font = aFont;
            // Size and strip width are written straight to the fields, so no change events fire,
            // and the parts are laid out once afterwards.
            m_Size = aItemSize;
            m_BulletPlaceWidth = aBulletPlaceWidth;
            RecalculatePartsBounds();
        }

        public LegendItemShape(Color aColor, string aText)
            : this()
        {
            // The bullet is coloured directly and m_Color is never set, so the Color property
            // still returns its default value.
            Bullet.ShapeColor = aColor;

            Text = aText;
        }

        public LegendItemShape()
        {
            m_Label = new TextShape();
            SetDefaultValues();
        }

        public override void Draw(Graphics gx)
        {
            // Layout is redone on every draw, so the parts match the current Bounds, Size and
            // strip width at paint time.
            RecalculatePartsBounds();

            Bullet.Draw(gx);
            Label.Draw(gx);
        }

        public override void Dispose(bool disposing)
        {

            // The flag makes repeated calls harmless: the font is disposed and base.Dispose is
            // called only on the first call.
            if (!disposed)
            {
                if (disposing)
                {
                    if (m_Font != null)
                        m_Font.Dispose();
                    m_Font = null;
                }

                disposed = true;

                base.Dispose(disposing);
            }
        }

        void SetDefaultValues()
        {
            m_BulletSize = m_DefaultBulletSize;
            m_BulletPlaceWidth = m_DefaultBulletPlaceWidth;
            m_Size = m_DefaultSize;

            Label.ShapeColor = Color.Black;
            Label.Alignment = Alignment.MiddleLeft;

            Label.ShapeColor = m_DefaultFontColor;
            // Assigning through the Bullet setter triggers a layout pass; the bullet is then sized
            // to 10 by 10 and laid out again.
            Bullet = new BulletRectangleShape();
            Bullet.Bounds = new Rectangle(0, 0, m_BulletSize.Width, m_BulletSize.Height);

            RecalculatePartsBounds();
        }

        void RecalculatePartsBounds()
        {
            // The item always takes the width and height of Size and keeps only its current
            // position.
            Bounds = new Rectangle(Bounds.X, Bounds.Y, Size.Width, Size.Height);

            if (Bullet != null)
            {
                // The bullet is centred horizontally in the strip and vertically in the item. With
                // the defaults, a 10 by 10 bullet in the 20-pixel strip of a 120 by 14 item sits 5
                // pixels right of and 2 pixels below the item's corner.
                Bullet.Bounds = new Rectangle(
                    Bounds.X + (BulletPlaceWidth - Bullet.Bounds.Width) / 2,
                    Bounds.Y + (Bounds.Height - Bullet.Bounds.Height) / 2,
                    Bullet.Bounds.Width,
                    Bullet.Bounds.Height);
            }

            if (Label != null)
            {
                // The label takes the rest of the item: with the defaults it starts 20 pixels in
                // and is 100 by 14.
                Label.Bounds = new Rectangle(
                    Bounds.X + BulletPlaceWidth,
                    Bounds.Y,
                    Size.Width - BulletPlaceWidth,
                    Size.Height);
            }
        }
    }
}
