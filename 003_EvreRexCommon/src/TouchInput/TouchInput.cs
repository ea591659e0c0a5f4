/*
 * Names touch event kinds and movement directions, and lets a view with view and document sizes
 * and settable offsets receive touch actions as begin and end points.
 */
using System.Drawing;
using System.Windows.Forms;
using EvreRex.Common.Drawing;
using EvreRex.Common.TextRenderer;

namespace EvreRex.Common.TouchInput
{
		public enum TouchEventType
		{
			TouchDown,
			TouchUp,
			Tap,
			Drag,
			DragComplete,
			KineticMove,
			KineticComplete
		}

		public enum MovingDirection
		{
			/// <summary>
			/// Zero is 2, so a default MovingDirection is Negative.
			/// </summary>
			Negative = 0,
			Positive = 1,
			Zero = 2
		}

		public interface ITouchable
		{
			void TouchAction(TouchEventType e, int beginX, int beginY, int endX, int endY);
			Size ViewDimensions {get;}
			Size DocumentDimensions {get;}
			int OffsetX {get;set;}
			int OffsetY {get;set;}
		}
}
