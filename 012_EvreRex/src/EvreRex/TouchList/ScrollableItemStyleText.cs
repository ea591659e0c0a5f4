/*
 * Adds a scrolling flag to the text item style, plus two size queries: one for a row's wrapped
 * string data and one for the visible bounds. Both sizes use the style's Bounds width.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;


using EvreRex.Common.TextRenderer;

namespace EvreRex.TouchList
{
    public class ScrollableItemStyleText : ItemStyleText, IScrollableItemStyle
    {
		private bool m_ScrollingEnabled = false;

		#region Public Methods
		/// <summary>
        /// Get the dimensions of the requested document (row data).
        /// </summary>
        public Size GetDocumentDimensions(Graphics gr, RowItem rowItem)
        {
            // Missing or non-string data gives Size.Empty, meaning a zero-height document.
            if (rowItem == null || rowItem.Data == null || !(rowItem.Data is string)) return Size.Empty;
        
            Size docDim = TextWrapper.MeasureWrappedText(gr, this.Bounds, rowItem.Data as string, this.Font);
            
            // The width comes from Bounds rather than from the measured text, so document and view
            // widths always match and only the height reflects wrapping.
            return new Size(this.Bounds.Width, docDim.Height);
        }

        /// <summary>
        /// Get the dimensions of the display area (bounds).
        /// </summary>
        public Size GetViewDimensions(Graphics gr)
        {
            return new Size(this.Bounds.Width, this.Bounds.Height);
        }

		#endregion

		#region IScrollableItemStyle Members

		[Browsable(true), DefaultValue(false)]
		public bool ScrollingEnabled
		{
			get { return m_ScrollingEnabled; }
			set { m_ScrollingEnabled = value; }
		}

		#endregion

		#region UI Support

		/// <summary>
		/// The WinForms designer finds ShouldSerialize/Reset methods by name. The flag is persisted
		/// only when it is true, which differs from the false default.
		/// </summary>
		protected virtual bool ShouldSerializeScrollingEnabled()
		{
			return ScrollingEnabled;
		}

		protected virtual void ResetScrollingEnabled()
		{
			ScrollingEnabled = false;
		}
		#endregion
	}
}
