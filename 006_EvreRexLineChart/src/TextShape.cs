/*
 * Draws a text string inside the shape's Bounds through TextWrapper.DrawText, using its own font,
 * colour and alignment. It starts with a 7-point regular Tahoma font, empty text and middle-left
 * alignment. It disposes the Font it holds when a different one replaces it or when the shape is
 * disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using EvreRex.Common.Layout;
using EvreRex.Common.TextRenderer;

namespace EvreRex.LineChart
{
    public class TextShape : Shape
    {
        string m_Text;
        Font m_Font;
        Alignment m_Alignment;
        bool disposed = false;

        public string Text
        {
            get { return m_Text; }
            set
            {
                if (m_Text != value)
                {
                    m_Text = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Text"));
                }
            }
        }

        public Font Font
        {
            get { return m_Font; }
            set
            {
                // When no font is held, the given font is stored as it is, with no change event.
                if (m_Font == null)
                {
                    m_Font = value;
                }
                else
                {
                    // A font with the same name, size and style as the current one is not stored;
                    // the current object is kept and no event is raised.
                    if (m_Font.Name != value.Name || m_Font.Size != value.Size || m_Font.Style != value.Style)
                    {
                        m_Font.Dispose();
                        m_Font = null;
                        m_Font = value;
                        OnPropertyChanged(new PropertyChangedEventArgs("Font"));
                    }
                }
            }
        }

        public Alignment Alignment
        {
            get { return m_Alignment; }
            set
            {
                if (m_Alignment != value)
                {
                    m_Alignment = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Alignment"));
                }
            }
        }


        public TextShape()
        {
            m_Font = new Font("Tahoma", 7, FontStyle.Regular);
            m_Text = String.Empty;
            m_Alignment = Alignment.MiddleLeft;
        } 

        public TextShape(string aText)
            : this()
        {
            Text = aText;
        }

        public TextShape(string aText, Color aColor)
            : this(aText)
        {
            ShapeColor = aColor;
        }

        public TextShape(string aText, Color aColor, Font aFont)
            : this(aText, aColor)
        {
            Font = aFont;
        }

        public override void Draw(Graphics gx)
        {
            // Drawing is skipped when there is nothing to show or no way to show it: empty text,
            // no font, empty Bounds or an empty colour.
            if (String.IsNullOrEmpty(Text) ||
                Font == null ||
                Bounds == Rectangle.Empty ||
                ShapeColor == Color.Empty)
                return;

            TextWrapper.DrawText(gx, Bounds, Text, Font, ShapeColor, Alignment);
        }

        public override void Dispose(bool disposing)
        {

            // The flag means the font is disposed, and the base method called, only on the first
            // Dispose.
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
    }
}
