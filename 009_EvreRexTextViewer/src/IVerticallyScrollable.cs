/*
 * Contract a control implements so scrollbar code can read its vertical offset and view and
 * document sizes, draw the bar's background and repaint the control.
 */
using System.Drawing;

namespace EvreRex.TextViewer
{
	public interface IVerticallyScrollable
	{
		Rectangle VerticalScrollBarArea
		{
			get;
		}

		int OffsetY
		{
			get;
		}

		int VerticalViewDimension
		{
			get;
		}

		int VerticalDocumentDimension
		{
			get;
		}

		void GetScrollbarBackground(Graphics gfx, Rectangle area);
		void RedrawControl();
	}
}
