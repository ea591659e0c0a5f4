using System;
using System.ComponentModel;
using System.Drawing;
using EvreRex.Common.Layout;
using EvreRex.Common.TextRenderer;

namespace EvreRex.TouchList
{
    public enum ItemChangeType
    {
        ContentChanged,
        RowItemInserted,
        OneRowItemRemoved,
        AllRowItemsRemoved
    }

    /// <summary>
    /// How an edit ended: its value taken, or dropped.
    /// </summary>
    public enum EditingFinishedType
    {
        Accepted,
        Cancelled
    }

    public delegate void RowItemChangedEventHandler(object sender, ItemChangedEventArgs e);

    public delegate void EditingEventHandler(object sender, EditingEventArgs e);

    /// <summary>
    /// The value one item style shows in one row.
    /// </summary>
    public class RowItem
    {
        public object Data;

        public RowItem()
        {
        }

        public RowItem(object aData)
        {
            Data = aData;
        }
    }

    /// <summary>
    /// Supplies the row item an item style shows in a given row.
    /// </summary>
    public interface IGatheringItem
    {
        void GatheringItem(out RowItem anItem, int aRowIndex, ItemStyle aRowItemStyle, bool anIsSelectedRow);
    }

    /// <summary>
    /// Base of the item styles: a box in the row, the data member shown in it, how content is
    /// aligned, and the background behind it. Draw paints one row's item at an offset, the row's
    /// top left corner.
    /// </summary>
    public abstract class ItemStyle : INotifyPropertyChanged, IDisposable, ICloneable
    {
        private string m_Name = string.Empty;
        private string m_DisplayMember = string.Empty;
        private Rectangle m_Bounds = new Rectangle(0, 0, 100, 20);
        private Alignment m_Alignment = Alignment.MiddleLeft;
        private Color m_BackColor = Color.Transparent;

        public ItemStyle()
        {
        }

        public ItemStyle(ItemStyle original)
        {
            m_Name = original.Name;
            m_DisplayMember = original.DisplayMember;
            m_Bounds = original.Bounds;
            m_Alignment = original.Alignment;
            m_BackColor = original.BackColor;
        }

        #region Properties

        /// <summary>
        /// The style's name, shown where a row has no data for it.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { if (m_Name != value) { m_Name = value; OnPropertyChanged(new PropertyChangedEventArgs("Name")); } }
        }

        protected virtual bool ShouldSerializeName()
        {
            return !string.IsNullOrEmpty(Name);
        }

        protected virtual void ResetName()
        {
            Name = string.Empty;
        }

        /// <summary>
        /// The member of the row's data that this style shows.
        /// </summary>
        public string DisplayMember
        {
            get { return m_DisplayMember; }
            set { if (m_DisplayMember != value) { m_DisplayMember = value; OnPropertyChanged(new PropertyChangedEventArgs("DisplayMember")); } }
        }

        /// <summary>
        /// The item's box, relative to the row.
        /// </summary>
        public Rectangle Bounds
        {
            get { return m_Bounds; }
            set { if (m_Bounds != value) { m_Bounds = value; OnPropertyChanged(new PropertyChangedEventArgs("Bounds")); } }
        }

        public Alignment Alignment
        {
            get { return m_Alignment; }
            set { if (m_Alignment != value) { m_Alignment = value; OnPropertyChanged(new PropertyChangedEventArgs("Alignment")); } }
        }

        public virtual Color BackColor
        {
            get { return m_BackColor; }
            set { if (m_BackColor != value) { m_BackColor = value; OnPropertyChanged(new PropertyChangedEventArgs("BackColor")); } }
        }

        #endregion

        #region Drawing

        /// <summary>
        /// The designer's picture of the style: the outline of its box.
        /// </summary>
        public virtual void DrawInDesigner(Graphics gr, Point anOffset)
        {
            Pen pen = PenBrushUtils.GetPen(Color.Gray);
            gr.DrawRectangle(pen, Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width - 1, Bounds.Height - 1);
        }

        /// <summary>
        /// Subclasses paint their content and then call this; the base adds nothing.
        /// </summary>
        public virtual void Draw(Graphics gr, RowItem rowItem, Point anOffset, bool pressed)
        {
        }

        protected void FillItemBackground(Graphics gr, Point anOffset)
        {
            if (BackColor == Color.Transparent || BackColor == Color.Empty)
                return;
            gr.FillRectangle(PenBrushUtils.GetSolidBrush(BackColor), Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height);
        }

        #endregion

        #region Input

        /// <summary>
        /// The list passes the pointer to the style under it; true means the style handled it.
        /// The base handles none, so the list keeps its own behaviour (selection, scrolling).
        /// </summary>
        public virtual bool OnMouseDown()
        {
            return false;
        }

        public virtual bool OnMouseUp()
        {
            return false;
        }

        public virtual bool OnClick(RowItem rowItem)
        {
            return false;
        }

        public virtual bool OnDrag()
        {
            return false;
        }

        #endregion

        #region Layout

        /// <summary>
        /// Scales the box by the factor, as a change of screen resolution needs.
        /// </summary>
        public void Scale(SizeF aScaleFactor)
        {
            Bounds = new Rectangle((int)(Bounds.X * aScaleFactor.Width), (int)(Bounds.Y * aScaleFactor.Height),
                (int)(Bounds.Width * aScaleFactor.Width), (int)(Bounds.Height * aScaleFactor.Height));
        }

        /// <summary>
        /// Grows the box by the given width and height (negative values shrink it, to no less
        /// than zero).
        /// </summary>
        public void Resize(float dW, float dH)
        {
            Bounds = new Rectangle(Bounds.X, Bounds.Y, Math.Max(0, (int)(Bounds.Width + dW)), Math.Max(0, (int)(Bounds.Height + dH)));
        }

        #endregion

        public abstract object Clone();

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool bDisposing)
        {
        }
    }

    /// <summary>
    /// Shows the row's data as text: a string as it is, any other value through Converter or
    /// FormatString, or its ToString.
    /// </summary>
    public class ItemStyleText : ItemStyle
    {
        private Font m_Font = new Font("Tahoma", 8, FontStyle.Regular);
        private Color m_ForeColor = SystemColors.ControlText;
        private bool m_TextWrapEnabled = true;
        private string m_FormatString = string.Empty;

        public Converter<object, string> Converter;

        public ItemStyleText()
        {
        }

        public ItemStyleText(ItemStyleText original)
            : base(original)
        {
            Font = (Font)original.Font.Clone();
            ForeColor = original.ForeColor;
            TextWrapEnabled = original.TextWrapEnabled;
            FormatString = original.FormatString;
            Converter = original.Converter;
        }

        public Font Font
        {
            get { return m_Font; }
            set { if (m_Font != value) { m_Font = value; OnPropertyChanged(new PropertyChangedEventArgs("Font")); } }
        }

        public Color ForeColor
        {
            get { return m_ForeColor; }
            set { if (m_ForeColor != value) { m_ForeColor = value; OnPropertyChanged(new PropertyChangedEventArgs("ForeColor")); } }
        }

        public bool TextWrapEnabled
        {
            get { return m_TextWrapEnabled; }
            set { if (m_TextWrapEnabled != value) { m_TextWrapEnabled = value; OnPropertyChanged(new PropertyChangedEventArgs("TextWrapEnabled")); } }
        }

        public string FormatString
        {
            get { return m_FormatString; }
            set { m_FormatString = value ?? string.Empty; }
        }

        public override void DrawInDesigner(Graphics gr, Point anOffset)
        {
            base.DrawInDesigner(gr, anOffset);
            FillItemBackground(gr, anOffset);
            DrawText(gr, Name, anOffset);
        }

        public override void Draw(Graphics gr, RowItem rowItem, Point anOffset, bool pressed)
        {
            FillItemBackground(gr, anOffset);
            string text = Name;
            if (rowItem != null && rowItem.Data != null)
            {
                if (Converter != null)
                    text = Converter(rowItem.Data);
                else if (rowItem.Data is string)
                    text = (string)rowItem.Data;
                else if (FormatString.Length > 0)
                    text = string.Format(FormatString, rowItem.Data);
                else
                    text = rowItem.Data.ToString();
            }
            DrawText(gr, text, anOffset);
            base.Draw(gr, rowItem, anOffset, pressed);
        }

        protected void DrawText(Graphics gr, string aText, Point anOffset)
        {
            if (Font == null || string.IsNullOrEmpty(aText))
                return;
            Rectangle bounds = new Rectangle(Bounds.X + anOffset.X, Bounds.Y + anOffset.Y, Bounds.Width, Bounds.Height);
            TextWrapper.DrawText(gr, bounds, aText, Font, ForeColor, Alignment,
                TextWrapEnabled ? TextWrappingModes.Auto : TextWrappingModes.NoWrap);
        }

        public override object Clone()
        {
            return new ItemStyleText(this);
        }

        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing && m_Font != null)
            {
                m_Font.Dispose();
                m_Font = null;
            }
            base.Dispose(bDisposing);
        }
    }
}
