/*
 * Draws a text label inside a list item's bounds and keeps its text, font, color and wrap settings
 * as designer-serializable properties that raise PropertyChanged when they change. Drawing fills
 * the item background first. TextWrapEnabled then picks one of two layouts: a single clipped
 * DrawString with wrapping turned off, or a manual pass in which WrapText, SubWrapText and Wrap
 * split the text on line breaks and break words greedily by measured width before each line is
 * drawn at a vertical offset taken from the alignment. GetStringFormat turns the inherited
 * Alignment into the StringFormat that both layouts use. The owned Font is disposed when it is
 * replaced and, subject to the static DisposeFont flag, on Dispose.
 */
using System.ComponentModel;
using System.Drawing;
using EvreRex.Common.Layout;
using System.Collections.Generic;
namespace EvreRex.TouchList
{
    public class ItemStyleLabel : ItemStyle
    {
        #region Fields

        private const string KDefaultText = "Label:";
        private string m_Text = KDefaultText;
        /// <summary>
        /// Owned by this instance: the Font setter and Dispose release it, so a font handed to the
        /// Font setter is disposed once it is replaced.
        /// </summary>
        private Font m_Font = new Font("Tahoma", 8f, FontStyle.Regular);
        private Color m_ForeColor = SystemColors.ControlText;
        private Color m_SelectedForeColor = Color.White;
        private Color m_BackColor = Color.Transparent;
        private bool m_TextWrapEnabled = true; // This means its off by default for the appropriate TextWrapMode

        #endregion


        #region Properties

        public string Text
        {
            get { return m_Text; }
            set
            {
                // The equality check keeps an assignment of the same string from raising
                // PropertyChanged.
                if (m_Text != value)
                {
                    m_Text = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Text"));
                }
            }
        }

        /// <summary>
        /// Designer serialization hooks: the text is written only when it differs from the "Label:"
        /// default, and ResetText puts that default back.
        /// </summary>
        protected virtual bool ShouldSerializeText()
        {
            return !KDefaultText.Equals(Text);
        }

        protected virtual void ResetText()
        {
            Text = KDefaultText;
        }

        public Font Font
        {
            get
            {
                // Reading Font after Dispose throws, even when DisposeFont kept the underlying
                // font alive.
                if (m_bDisposed) throw new System.ObjectDisposedException("Font is already disposed.");
                return m_Font;
            }
            set
            {
                if (m_Font != value)
                {
                    // The previous font is disposed before the new one is stored, so a font passed
                    // in earlier is unusable from this point; assigning the same instance again
                    // skips this branch.
                    if (m_Font != null) m_Font.Dispose();
                    m_Font = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Font"));
                }
            }
        }

        /// <summary>
        /// Only size and style are compared with the defaults, so a font that differs only in
        /// family is not serialized; there is no matching ResetFont.
        /// </summary>
        protected virtual bool ShouldSerializeFont()
        {
            return Font.Size != 8f || Font.Style != FontStyle.Regular;
        }

        /// <summary>
        /// Static, so a change affects the Dispose of every ItemStyleLabel, including ones created
        /// earlier; when false, Dispose leaves m_Font undisposed.
        /// </summary>
        private static bool s_bDisposeFont = true;
        public static bool DisposeFont
        {
            get { return s_bDisposeFont; }
            set { s_bDisposeFont = value; }
        }

        /// <summary>
        /// Gets or sets the foreground color.
        /// </summary>
        /// <value>
        /// The foreground color.
        /// </value>
        public Color ForeColor
        {
            get { return m_ForeColor; }
            set
            {
                if (m_ForeColor != value)
                {
                    m_ForeColor = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ForeColor"));
                }
            }
        }

        public bool TextWrapEnabled
        {
            get { return m_TextWrapEnabled; }
            set
            {
                // Unlike the other setters, this one raises PropertyChanged even when the value is
                // unchanged.
                m_TextWrapEnabled = value;
                OnPropertyChanged(new PropertyChangedEventArgs("TextWrapEnabled"));
            }
        }

        protected virtual bool ShouldSerializeForeColor()
        {
            return ForeColor != SystemColors.ControlText;
        }

        protected virtual void ResetForeColor()
        {
            ForeColor = SystemColors.ControlText;
        }

        /// <summary>
        /// Only false is serialized, because true is the value set both by the field initializer
        /// and by ResetTextWrapEnabled.
        /// </summary>
        protected virtual bool ShouldSerializeTextWrapEnabled()
        {
            return !TextWrapEnabled;
        }

        protected virtual void ResetTextWrapEnabled()
        {
            TextWrapEnabled = true;
        }

        #endregion


        #region Methods

        #region Constructors

        public ItemStyleLabel() { }

        /// <summary>
        /// The copy constructor
        /// </summary>
        /// <param name="original">Has to be a copy of ItemStyleLabel</param>
        public ItemStyleLabel(ItemStyleLabel original)
            : base(original)
        {
            // Font is cloned rather than shared: the Font setter disposes the font created by the
            // field initializer, and each copy later disposes only its own clone. Reading
            // original.Font throws if the original was already disposed.
            DisplayMember = original.DisplayMember;
            Font = (Font)original.Font.Clone();
            ForeColor = original.ForeColor;
            Text = original.Text;
            TextWrapEnabled = original.TextWrapEnabled;
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Base content is drawn first and the background and text go on top; Draw below uses the
        /// reverse order and paints the base last.
        /// </summary>
        public override void DrawInDesigner(Graphics gr, Point anOffset)
        {
            base.DrawInDesigner(gr, anOffset);
            FillItemBackground(gr, anOffset);
            DrawText(gr, Text, anOffset);
        }

        public override void Draw(Graphics gr, RowItem rowItem, Point anOffset, bool pressed)
        {
            FillItemBackground(gr, anOffset);
            DrawText(gr, Text, anOffset);
            base.Draw(gr, rowItem, anOffset, pressed);
        }

        internal void DrawText(Graphics gr, string aName, Point anOffset)
        {
            // A missing font or empty text draws nothing; reading Font here throws once the style
            // is disposed.
            if (Font == null || aName == null || aName.Length == 0) return;
            StringFormat strFmt = GetStringFormat();
            // When TextWrapEnabled is true, a single DrawString call with NoWrap set cuts overlong
            // text at the bounds. When it is false, the text goes through the private overload,
            // which breaks it into lines itself.
            if (!TextWrapEnabled)
            {
                DrawText(gr, Font, aName, new Rectangle(Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height), strFmt);
            }
            else
            {
                // If the text is longer than its content rectangle region, it will be cut off
                strFmt.FormatFlags = StringFormatFlags.NoWrap;
                SolidBrush aBrush = PenBrushUtils.GetSolidBrush(ForeColor);
                gr.DrawString(aName, Font, aBrush, new Rectangle(Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height), strFmt);
            }

            // The StringFormat is created per call by GetStringFormat and released here.
            if (strFmt != null)
            {
                strFmt.Dispose();
                strFmt = null;
            }
        }

        #region DrawText
        /// <summary>
        /// Lays the wrapped lines out as a block. Every line gets the height of the tallest line,
        /// the block is shifted vertically by LineAlignment, and each line is drawn in a strip as
        /// wide as aRect, so the StringFormat's horizontal Alignment still applies to each line.
        /// </summary>
        private void DrawText(Graphics gr, Font aFont, string aText, Rectangle aRect, StringFormat aStringFormat)
        {
            if (aText == null || aText.Length == 0 || aRect.Width == 0) return;
            SolidBrush fontBrush = new SolidBrush(ForeColor);

            string[] lines = WrapText(gr, aFont, aText, aRect.Width);

            // calculate size           
            SizeF stringSize = new SizeF(0, 0);
            float maxWidth = 0.0f;
            float maxHeight = 0.0f;
            for (int i = 0; i < lines.Length; i++)
            {
                stringSize = gr.MeasureString(lines[i], aFont);
                if (maxWidth < stringSize.Width)
                    maxWidth = stringSize.Width;

                if (maxHeight < stringSize.Height)
                    maxHeight = stringSize.Height;
            }

            // Block height is the tallest line times the line count; for example, three lines
            // measuring 13, 14 and 13 pixels high give 42.
            SizeF totalSize = new SizeF(maxWidth, maxHeight * lines.Length);

            int x = aRect.X;
            int y = aRect.Y;
            // Near keeps y at the top. With aRect.Height 40 and a block height of 24, Center adds
            // (40 - 24) / 2 = 8 and Far adds 16. A block taller than aRect gives a negative shift,
            // and the clip then hides the lines above the rectangle.
            if (aStringFormat.LineAlignment == StringAlignment.Near)
            {
            }
            else if (aStringFormat.LineAlignment == StringAlignment.Center)
            {
                y += (int)((aRect.Height - totalSize.Height) / 2);
            }
            else
            {
                y += (int)(aRect.Height - totalSize.Height); //Bottom alignment
            }

            Rectangle rect = new Rectangle(x, y, aRect.Width, (int)maxHeight);

            // Lines are clipped to aRect. ResetClip afterwards leaves the Graphics with no clip at
            // all, so a clip the caller set before this call does not survive it.
            Region saveClipRegion = new Region(aRect);
            gr.Clip = saveClipRegion;

            // draw it
            rect.Height = (int)maxHeight;
            for (int i = 0; i < lines.Length; i++)
            {
                gr.DrawString(lines[i], aFont, fontBrush, rect, aStringFormat);
                rect.Y += (int)maxHeight;
            }

            gr.ResetClip();
            saveClipRegion.Dispose();
            saveClipRegion = null;

            fontBrush.Dispose();
            fontBrush = null;

        }

        /// <summary>
        /// Splits on the whole separator string, keeps empty pieces and always returns at least one
        /// element: "a||b" split on "|" gives "a", "" and "b", and text without the separator comes
        /// back as one element. aText must not be null.
        /// </summary>
        internal string[] SplitText(string aText, string aSeparator)
        {
            List<string> lst = new List<string>();

            string tmpAText = aText;
            int index = tmpAText.IndexOf(aSeparator);
            while (index > -1)
            {
                lst.Add(tmpAText.Substring(0, index));
                tmpAText = tmpAText.Remove(0, index + aSeparator.Length);

                index = tmpAText.IndexOf(aSeparator);
            }

            lst.Add(tmpAText);
            return lst.ToArray();
        }

        /// <summary>
        /// Environment.NewLine is first turned into the two characters backslash and n, and the
        /// text is split on those, so a literal backslash-n typed into Text also starts a new line.
        /// SubWrapText then splits each piece on a bare line feed before Wrap breaks it by width.
        /// </summary>
        internal string[] WrapText(Graphics gr, Font aFont, string aText, int maxLength)
        {
            List<string> toRet = new List<string>();

            string adjustedText = aText.Replace(System.Environment.NewLine, @"\n");
            string[] textWithLineBreaks = SplitText(adjustedText, @"\n");

            for (int i = 0; i < textWithLineBreaks.Length; i++)
            {
                toRet.AddRange(SubWrapText(gr, aFont, textWithLineBreaks[i], maxLength));
            }

            return toRet.ToArray();
        }

        internal string[] SubWrapText(Graphics gr, Font aFont, string aText, int maxLength)
        {
            List<string> toRet = new List<string>();

            string[] lines = SplitText(aText, "\n");

            for (int i = 0; i < lines.Length; i++)
            {
                toRet.AddRange(Wrap(gr, aFont, lines[i], maxLength));
            }

            return toRet.ToArray();
        }

        /// <summary>
        /// Greedy word wrap by measured width. Text that already measures narrower than maxLength
        /// comes back unchanged as one line. Otherwise line breaks and tabs become spaces and a
        /// space is added after every comma and semicolon so they can serve as break points; for
        /// example, "a,b" becomes "a, b". maxLength must be positive, because it divides the list's
        /// initial capacity.
        /// </summary>
        internal string[] Wrap(Graphics gr, Font aFont, string text, int maxLength)
        {
            SizeF size = gr.MeasureString(text, aFont);
            if (size.Width < maxLength)
            {
                return new string[1] { text };
            }

            text = text.Replace("\n", " ");
            text = text.Replace("\r", " ");
            text = text.Replace("\t", " ");
            text = text.Replace(",", ", ");
            text = text.Replace(";", "; ");

            string[] words = text.Split(' ');

            List<string> lines = new List<string>(text.Length / maxLength);
            string tmpLine = "";
            foreach (string s in words)
            {
                // Empty words, which doubled spaces produce, are skipped.
                if (s.Length > 0)
                {
                    // Each candidate is measured with a leading space, even for the first word,
                    // and a word that does not fit starts a new line. A single word wider than
                    // maxLength is never split and becomes a line of its own.
                    size = gr.MeasureString(tmpLine + " " + s, aFont);
                    if (size.Width < maxLength)
                    {
                        // Only the very first word is stored without a leading space.
                        if( lines.Count == 0 && tmpLine.Length == 0 )
                        {
                            tmpLine = s;
                        }
                        else
                        {
                            tmpLine = tmpLine + " " + s;
                        } 
                    }
                    else
                    {
                        if (tmpLine.Length > 0) lines.Add(tmpLine);
                        tmpLine = s;
                    }
                }
            }
            // If every word was empty, the result is an empty array and the drawing loop draws
            // nothing.
            if (tmpLine != "") lines.Add(tmpLine);

            return lines.ToArray();
        }
        #endregion
        #endregion

        #region Clone and Dispose

        /// <summary>
        /// Copies through the copy constructor, so the clone gets its own font.
        /// </summary>
        public override object Clone()
        {
            return new ItemStyleLabel(this);
        }

        private bool m_bDisposed = false;
        /// <summary>
        /// Guarded so that repeated calls only forward to the base. The font is released only on an
        /// explicit dispose and only while the static DisposeFont is true; m_bDisposed is set
        /// either way, so Font throws from then on.
        /// </summary>
        protected override void Dispose(bool bDisposing)
        {
            if (!m_bDisposed)
            {
                if (bDisposing)
                {
                    if (m_Font != null && s_bDisposeFont)
                    {
                        m_Font.Dispose();
                        m_Font = null;
                    }
                }
                m_bDisposed = true;
            }
            base.Dispose(bDisposing);
        }

        #endregion

        #region WinCE - Getting a Text center horizontal for rectangle

        /// <summary>
        /// Maps the inherited nine-way Alignment onto a StringFormat. The vertical part goes to
        /// LineAlignment and the horizontal part to Alignment, with Near for top or left, Center
        /// for middle and Far for bottom or right. Any other value keeps the StringFormat defaults.
        /// The caller owns the returned object and must dispose it.
        /// </summary>
        private StringFormat GetStringFormat()
        {
            StringFormat strFmt = new StringFormat();
            switch (Alignment)
            {
                case Alignment.TopLeft:
                    strFmt.LineAlignment = StringAlignment.Near;
                    strFmt.Alignment = StringAlignment.Near;
                    break;
                case Alignment.TopCenter:
                    strFmt.LineAlignment = StringAlignment.Near;
                    strFmt.Alignment = StringAlignment.Center;
                    break;
                case Alignment.TopRight:
                    strFmt.LineAlignment = StringAlignment.Near;
                    strFmt.Alignment = StringAlignment.Far;
                    break;
                case Alignment.MiddleLeft:
                    strFmt.LineAlignment = StringAlignment.Center;
                    strFmt.Alignment = StringAlignment.Near;
                    break;
                case Alignment.MiddleCenter:
                    strFmt.LineAlignment = StringAlignment.Center;
                    strFmt.Alignment = StringAlignment.Center;
                    break;
                case Alignment.MiddleRight:
                    strFmt.LineAlignment = StringAlignment.Center;
                    strFmt.Alignment = StringAlignment.Far;
                    break;
                case Alignment.BottomLeft:
                    strFmt.LineAlignment = StringAlignment.Far;
                    strFmt.Alignment = StringAlignment.Near;
                    break;
                case Alignment.BottomCenter:
                    strFmt.LineAlignment = StringAlignment.Far;
                    strFmt.Alignment = StringAlignment.Center;
                    break;
                case Alignment.BottomRight:
                    strFmt.LineAlignment = StringAlignment.Far;
                    strFmt.Alignment = StringAlignment.Far;
                    break;
            }
            return strFmt;
        }

        #endregion

        #endregion

    }
}
