/*
 * Draws a table cell's value as text, and exposes font, colour, wrapping and format-string
 * settings that a designer can serialise and reset. Draw turns the row's data into a string in
 * this order: an optional Converter delegate, then a string value, then IFormatProvider data, then
 * FormatString or ToString. The text then goes to DrawText, which either hands it to TextWrapper
 * or draws it on one line with a StringFormat built from Alignment. Each instance owns its Font.
 * The Font is disposed when it is replaced, and on Dispose when the static DisposeFont switch
 * allows it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using EvreRex.Common.TextRenderer;

using EvreRex.Common;
using EvreRex.Common.Layout;

namespace EvreRex.TouchList
{
    #region EditableItemStyleText
    /// <summary>
    /// An EditableItemStyleText derives from EditableItemStyle to allow
    /// .Net CF 2 text editing
    /// </summary>
    public class EditableItemStyleText : EditableItemStyle
    {
        #region Static methods
        /// <summary>
        /// Static, so it is shared by every EditableItemStyleText instance. Changing it alters
        /// Dispose for all of them, including styles already created.
        /// </summary>
        private static bool s_bDisposeFont = true;

        /// <summary>
        /// If True, the Font object is disposed when the item is disposed
        /// </summary>
        public static bool DisposeFont
        {
            get { return s_bDisposeFont; }
            set { s_bDisposeFont = value; }
        }
        #endregion

        #region Instance attributes
        private bool m_bDisposed = false;
        #endregion
        
        #region Default values
        /// <summary>
        /// Per-instance template font. It is only ever cloned, so disposing m_Font through the
        /// setter or Dispose leaves this object intact for ResetFont and ShouldSerializeFont.
        /// </summary>
        private Font m_DefaultFont = new Font("Tahoma", 8, FontStyle.Regular);
        private Color m_ForeColor = SystemColors.ControlText;
        private Color m_SelectedForeColor = Color.White;
        private Color m_BackColor = Color.Transparent;
        private bool m_TextWrapEnabled = true;
        private string m_FormatString = string.Empty;
        #endregion
        
        #region Public accessors
        /// <summary>
        /// When set, Draw uses this delegate to turn row data into text before any other
        /// conversion. FormatString is then still applied to its result.
        /// </summary>
        public Converter<object, string> Converter;

        /// <summary>
        /// Clones the default font so that m_Font is a separate object the style can dispose
        /// without touching m_DefaultFont.
        /// </summary>
        public EditableItemStyleText() : base()
        {
            m_Font = (Font)m_DefaultFont.Clone();
        }

        /// <summary>
        /// Clones the source's font, so the copy and the original each dispose only their own Font.
        /// m_Font is still null here, so the setter has nothing to dispose.
        /// </summary>
        public EditableItemStyleText(EditableItemStyleText original)
            : base(original)
        {
            Font = (Font)original.Font.Clone();
            ForeColor = original.ForeColor;
            FormatString = original.FormatString;
            TextWrapEnabled = original.TextWrapEnabled;
            DisplayMember = original.DisplayMember;
        }

        Font m_Font = null;
        /// <summary>
        /// Font to be used
        /// </summary>
        public Font Font
        {
            // After Dispose has run, reading the font throws rather than returning the nulled or
            // disposed field.
            get
            {
                if (m_bDisposed)
                    throw new ObjectDisposedException("Font is already disposed.");
                return m_Font;
            }
            set
            {
                // Assigning a new font disposes the previous one, so the caller hands ownership of
                // the new Font to the style. Reassigning the same instance does nothing and raises
                // no event.
                if (m_Font != value)
                {
                    if (m_Font != null)
                        m_Font.Dispose();
                    m_Font = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Font"));
                }
            }
        }

        protected virtual bool ShouldSerializeFont()
        {
            // Compares size, style and name with the default rather than by reference, because the
            // current font is always a distinct clone. A fresh style therefore reports false.
            return !(Font.Size == m_DefaultFont.Size && Font.Style == m_DefaultFont.Style && Font.Name == m_DefaultFont.Name);
        }
        
        protected virtual void ResetFont()
        {
            // Installs a fresh clone; the setter disposes the font being replaced.
            Font = (Font)(m_DefaultFont.Clone());
        }

        /// <summary>
        /// Color of the text
        /// </summary>
        public Color ForeColor
        {
            get
            {
                return m_ForeColor;
            }
            set
            {
                if (m_ForeColor != value)
                {
                    m_ForeColor = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ForeColor"));
                }
            }
        }
        protected virtual bool ShouldSerializeForeColor()
        {
            // SystemColors.ControlText is treated as the default, matching the field's initial
            // value.
            return (ForeColor != SystemColors.ControlText);
        }
        protected virtual void ResetForeColor()
        {
            ForeColor = SystemColors.ControlText;
        }

        /// <summary>
        /// If True, the text is wrapped within the bounds of the item style
        /// </summary>
        public bool TextWrapEnabled
        {
            get
            {
                return m_TextWrapEnabled;
            }
            set
            {
                // Raises PropertyChanged even when the value is unchanged.
                m_TextWrapEnabled = value;
                OnPropertyChanged(new PropertyChangedEventArgs("TextWrapEnabled"));
            }
        }
        protected virtual bool ShouldSerializeTextWrapEnabled()
        {
            // Wrapping defaults to true, so only a false value needs to be serialised.
            return (TextWrapEnabled == false);
        }
        protected virtual void ResetTextWrapEnabled()
        {
            TextWrapEnabled = true;
        }

        public string FormatString
        {
            get
            {
                return m_FormatString;
            }
            set
            {
                // Unlike the other properties, this setter raises no PropertyChanged notification.
                m_FormatString = value;
            }
        }

        protected virtual bool ShouldSerializeFormatString()
        {
            return !(string.Empty.Equals(FormatString));
        }

        protected virtual void ResetFormatString()
        {
            FormatString = string.Empty;
        }

        #endregion

        #region Default draw methods
        /// <summary>
        /// In the designer there is no row data, so the style's Name is drawn as placeholder text
        /// over the background.
        /// </summary>
        public override void DrawInDesigner(Graphics gr, Point anOffset)
        {
            base.DrawInDesigner(gr, anOffset);

            FillItemBackground(gr, anOffset);

            DrawText(gr, Name, anOffset);
        }
        /// <summary>
        /// The background is filled first, then the text, then base.Draw. Without row data the
        /// style's Name is used as the text, and it still passes through FormatString.
        /// </summary>
        public override void Draw(Graphics gr, RowItem rowItem, Point offset, bool pressed)
        {
            FillItemBackground(gr, offset);

            string text = Name;
            bool formatted = false;

            // Converter wins over every other branch. Its output has formatted left false, so
            // FormatString is applied to it below.
            if (rowItem != null && rowItem.Data != null)
            {
                if (Converter != null)
                    text = Converter(rowItem.Data);
                else if (rowItem.Data is string)
                {
                    text = rowItem.Data as string;
                }
                else if (rowItem.Data is IFormatProvider && FormatString != null && FormatString != string.Empty)
                {
                    text = string.Format((IFormatProvider)rowItem.Data, FormatString, rowItem.Data);
                    formatted = true;
                }
                else
                {
                    // Example: FormatString "[{0}]" and Data 5 give "[5]", and formatted is set so
                    // the string is not formatted a second time below.
                    if (FormatString != null && FormatString != string.Empty)
                    {
                        try
                        {
                            text = string.Format(FormatString, rowItem.Data);
                        }
                        catch (FormatException)
                        {
                            // On a malformed format string the whole cell is skipped: no text is
                            // drawn and base.Draw is not called, though the background has already
                            // been filled.
                            return;
                        }
                        formatted = true;
                    }
                    else
                        text = rowItem.Data.ToString();
                }
            }

            // Second formatting pass for text that did not go through a format branch. Example:
            // Data "abc" with FormatString "[{0}]" becomes "[abc]" here.
            if (!formatted && FormatString != string.Empty) 
            {
                try
                {
                    text = string.Format(FormatString, text);
                }
                catch (FormatException)
                {
                    return;
                }
            }

            DrawText(gr, text, offset);

            // Called after the text is drawn, so whatever the base class draws appears on top of
            // it.
            base.Draw(gr, rowItem, offset, pressed);
        }

        /// <summary>
        /// Draws within Bounds shifted by the offset. It returns without drawing when there is no
        /// font or the text is null or empty.
        /// </summary>
        internal void DrawText(Graphics gr, string aName, Point anOffset)
        {
            // This local hides the Name property for the rest of the method, so every use below
            // refers to the text passed in.
            string Name = aName;
            if (Font == null || Name == null || Name.Length == 0)
                return;

            StringFormat stringFormat = GetStringFormat();

            if (TextWrapEnabled)
            {
                // TextWrapper receives Alignment directly; the StringFormat built above is only
                // used on the single-line path.
                TextWrapper.DrawText(gr, new Rectangle(Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height), Name, Font, ForeColor, Alignment);
            }
            else
            {
                // NoWrap replaces any other format flags and keeps the text on one line, clipped
                // to the rectangle.
                stringFormat.FormatFlags = StringFormatFlags.NoWrap;
                SolidBrush brush = PenBrushUtils.GetSolidBrush(ForeColor);
                gr.DrawString(Name, Font, brush, (RectangleF)new Rectangle(Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height), stringFormat);
            }

            // The StringFormat is created on every call and disposed here on both paths.
            if (stringFormat != null)
            {
                stringFormat.Dispose();
                stringFormat = null;
            }
        }

        /// <summary>
        /// Maps the nine-way Alignment onto GDI+ settings: the vertical part goes to LineAlignment
        /// and the horizontal part to Alignment (Near, Center, Far). An unlisted value keeps
        /// StringFormat's own defaults.
        /// </summary>
        private System.Drawing.StringFormat GetStringFormat()
        {
            System.Drawing.StringFormat m_StringFormat = new System.Drawing.StringFormat();
            switch (Alignment)
            {
                case EvreRex.Common.Layout.Alignment.TopLeft:
                    m_StringFormat.LineAlignment = System.Drawing.StringAlignment.Near;
                    m_StringFormat.Alignment = System.Drawing.StringAlignment.Near;
                    break;
                case EvreRex.Common.Layout.Alignment.TopCenter:
                    m_StringFormat.LineAlignment = System.Drawing.StringAlignment.Near;
                    m_StringFormat.Alignment = System.Drawing.StringAlignment.Center;
                    break;
                case EvreRex.Common.Layout.Alignment.TopRight:
                    m_StringFormat.LineAlignment = System.Drawing.StringAlignment.Near;
                    m_StringFormat.Alignment = System.Drawing.StringAlignment.Far;
                    break;
                case EvreRex.Common.Layout.Alignment.MiddleLeft:
                    m_StringFormat.LineAlignment = System.Drawing.StringAlignment.Center;
                    m_StringFormat.Alignment = System.Drawing.StringAlignment.Near;
                    break;
                case EvreRex.Common.Layout.Alignment.MiddleCenter:
                    m_StringFormat.LineAlignment = System.Drawing.StringAlignment.Center;
                    m_StringFormat.Alignment = System.Drawing.StringAlignment.Center;
                    break;
                case EvreRex.Common.Layout.Alignment.MiddleRight:
                    m_StringFormat.LineAlignment = System.Drawing.StringAlignment.Center;
                    m_StringFormat.Alignment = System.Drawing.StringAlignment.Far;
                    break;
                case EvreRex.Common.Layout.Alignment.BottomLeft:
                    m_StringFormat.LineAlignment = System.Drawing.StringAlignment.Far;
                    m_StringFormat.Alignment = System.Drawing.StringAlignment.Near;
                    break;
                case EvreRex.Common.Layout.Alignment.BottomCenter:
                    m_StringFormat.LineAlignment = System.Drawing.StringAlignment.Far;
                    m_StringFormat.Alignment = System.Drawing.StringAlignment.Center;
                    break;
                case EvreRex.Common.Layout.Alignment.BottomRight:
                    m_StringFormat.LineAlignment = System.Drawing.StringAlignment.Far;
                    m_StringFormat.Alignment = System.Drawing.StringAlignment.Far;
                    break;
            }
            return m_StringFormat;
        }
        #endregion
        #region Methods
        public override object Clone()
        {
            // Goes through the copy constructor, so the clone gets its own copy of the font.
            return new EditableItemStyleText(this);
        }

        protected override void Dispose(bool bDisposing)
        {
            // Guarded so that repeated Dispose calls release the font only once, while
            // base.Dispose still runs every time.
            if (! m_bDisposed)
            {
                if (bDisposing)
                {
                    // When DisposeFont is false the font object is left alive and m_Font keeps its
                    // reference.
                    if (m_Font != null && DisposeFont)
                    {
                        m_Font.Dispose();
                        m_Font = null;
                    }
                }
                // Once set, the Font getter throws ObjectDisposedException.
                m_bDisposed = true;
            }
            base.Dispose(bDisposing);
        }
        #endregion
    }
    #endregion
}
