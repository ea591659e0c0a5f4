/*
 * Turns left-button mouse events from a WinForms control into touch-style scrolling of an
 * ITouchable: taps, drags that start only past a threshold, kinetic flicks, and an elastic
 * pull-back when the view has been dragged past a document edge. MouseDown, MouseMove and MouseUp
 * are the entry points. MouseMove smooths positions through an averaging filter and a
 * direction-consistency filter before it moves Parent.OffsetX/OffsetY and reports TouchAction
 * events. On release, a flick speed taken from the drag history starts a kinetic timer, which
 * slows the speed down and can hand over to an elastic timer. All three System.Threading timers
 * marshal their tick work onto the InvokingParent control with Control.Invoke, so each tick runs
 * on that control's thread.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

namespace EvreRex.Common.TouchInput
{
	/// <summary>
	/// Implements IDisposable because it owns three timers that keep firing on the thread pool
	/// until they are stopped or disposed.
	/// </summary>
	public class TouchHandler: IDisposable
	{
		// Touch handler current status variables
		private Boolean leftMouseButtonPressed = false;
		private Boolean isTouched = false;
		private Boolean isDragStarted = false;
		private Boolean isAnimationRunning = false;

		// Touch/drag history variables
		private int touchDownX = 0;
		private int touchDownY = 0;
		private int prevDragX = 0;
		private int prevDragY = 0;
		/// <summary>
		/// Sliding windows of raw drag positions and their TickCount times. The first and last
		/// entries span the most recent moves, and CalculateKineticSpeed takes the flick speed from
		/// them.
		/// </summary>
		private int [] dragHistoryX = null;
		private int [] dragHistoryY = null;
		private long [] dragHistoryTimes = null;
		/// <summary>
		/// The last few raw pointer positions, averaged by AveragingFilter. When all entries are
		/// equal the filter has settled, and that is what stops the auto-move timer.
		/// </summary>
		private int [] avgHistoryX = null;
		private int [] avgHistoryY = null;

		// Kinematics variables
		private float speedX = 0.0f;
		private float speedY = 0.0f;

		// Timers
		private System.Threading.Timer elasticAnimationTimer;
		/// <summary>
		/// Signature of the tick methods that the timer callbacks pass to Control.Invoke.
		/// </summary>
		public delegate void TimerCalculation();
		public TimerCalculation elasticCalc;
		private System.Threading.Timer animationTimer;
		public TimerCalculation animationCalc;
		private System.Threading.Timer mouseMoveAutoTimer;
		public TimerCalculation moveCalc;

		// Elastic bounds variables
		private float ElasticSpeedX;
		private float ElasticSpeedY;
		/// <summary>
		/// Fractional pixels left over after each elastic step is rounded. They are carried into
		/// the next tick so that rounding does not lose distance.
		/// </summary>
		private float reminderDx = 0.0f;
		private float reminderDy = 0.0f;
		/// <summary>
		/// Per-axis ring buffers of recent move directions, written at movingHistoryIndex;
		/// MovingHistoryFilter uses them to hold back jitter.
		/// </summary>
		private MovingDirection[] movingHistoryX = null;
		private MovingDirection[] movingHistoryY = null;
		private int movingHistoryIndex = 0;
		/// <summary>
		/// Moves of this many pixels or more on either axis skip the direction check and pass
		/// straight through.
		/// </summary>
		private int movingHistoryOverrideTreshold = 3;
		/// <summary>
		/// The last point accepted by MovingHistoryFilter. It is both the filter's output and the
		/// reference for measuring the next move.
		/// </summary>
		private int prevX;
		private int prevY;

		// Mouse variables
		private int lastMouseX = 0;
		private int lastMouseY = 0;

		// Parent (derived from ITouchable interface)
		private ITouchable m_Parent = null;

		// Reference to the control in which TouchHandler is working
		private Control m_InvokingParent = null;

		// Configurable members
		private int m_DragTreshold = 5;
		/// <summary>
		/// Timer period in milliseconds, and also the time step that every speed is multiplied by.
		/// </summary>
		private int m_AnimationInterval = 40;
		/// <summary>
		/// Speed lost per millisecond of animation. With the 40 ms interval, each kinetic tick
		/// removes 0.2 px/ms from the overall speed.
		/// </summary>
		private float m_BrakingSpeed = 0.005f;
		private float m_MaxKineticVelocity = 1.5f;
		private int m_ElasticBoundReturnTime = 200;
		private Boolean m_KineticDragEnabled = true;
		/// <summary>
		/// How far, in pixels, the offset may go past either document edge during drag or kinetic
		/// motion.
		/// </summary>
		private int m_MaxOverdragDistance = 50;

		// Properties
		public ITouchable Parent
		{
			// Both branches end with m_Parent = value, so any value is stored, null included.
			set
			{
				if(value != null)
				{
					m_Parent = value;
				}
				else if(value != m_Parent)
				{
					m_Parent = value;
				}
			}
			get
			{
				return m_Parent;
			}
		}
		public Control InvokingParent
		{
			// Null and same-value assignments are ignored, so once set, the control cannot be
			// cleared through this property.
			set
			{
				if(value != m_InvokingParent && value != null)
				{
					m_InvokingParent = value;
				}
			}
			get
			{
				return m_InvokingParent;
			}
		}
		public int DragTreshold
		{
			set
			{
				m_DragTreshold = value;
			}
			get
			{
				return m_DragTreshold;
			}
		}
		public int AnimationInterval
		{
			set
			{
				m_AnimationInterval = value;
			}
			get
			{
				return m_AnimationInterval;
			}
		}
		public float BrakingSpeed
		{
			set
			{
				m_BrakingSpeed = value;
			}
			get
			{
				return m_BrakingSpeed;
			}
		}
		public float MaxKineticVelocity
		{
			set
			{
				m_MaxKineticVelocity = value;
			}
			get
			{
				return m_MaxKineticVelocity;
			}
		}
		public int ElasticBoundReturnTime
		{
			set
			{
				// Values below one animation interval are raised to it, so 10 with a 40 ms
				// interval stores 40. While the interval is positive, this keeps the divisor used
				// by InitElasticSpeed above zero.
				if(value < m_AnimationInterval)
				{
					m_ElasticBoundReturnTime = m_AnimationInterval;
				}
				else
				{
					m_ElasticBoundReturnTime = value;
				}
			}
			get
			{
				return m_ElasticBoundReturnTime;
			}
		}
		public Boolean KineticDragEnabled
		{
			set
			{
				m_KineticDragEnabled = value;
			}
			get
			{
				return m_KineticDragEnabled;
			}
		}
		public int MaxOverdragDistance
		{
			set
			{
				m_MaxOverdragDistance = value;
			}
			get
			{
				return m_MaxOverdragDistance;
			}
		}

		/// <summary>
		/// Uses filter lengths 3 for averaging, 5 for drag history and 5 for moving history.
		/// </summary>
		public TouchHandler(ITouchable targetParent, Control invokingParent) :
			this(targetParent, invokingParent, 3, 5, 5) {}

		// New TouchHandler.
		// Three integers specifing length of filter arrays can be insterted.
		public TouchHandler(ITouchable targetParent, Control invokingParent,
			int avgFilterLength, int dragHistoryLength, int movingHistoryLength)
		{
			avgHistoryX = new int[avgFilterLength];
			avgHistoryY = new int[avgFilterLength];
			// One extra slot, so the window spans dragHistoryLength intervals between its first
			// and last sample.
			dragHistoryX = new int[dragHistoryLength + 1];
			dragHistoryY = new int[dragHistoryLength + 1];
			dragHistoryTimes = new long[dragHistoryLength + 1];
			movingHistoryX = new MovingDirection[movingHistoryLength];
			movingHistoryY = new MovingDirection[movingHistoryLength];

			Parent = targetParent;
			InvokingParent = invokingParent;

			// default configuration
			AnimationInterval = 40;

			// A due time of Infinite creates each timer stopped. Change(0, AnimationInterval)
			// starts a timer with an immediate first tick, and Change(Infinite, Infinite) stops
			// it. The handler itself is passed as state.
			animationTimer = new System.Threading.Timer(new TimerCallback(animationTimerCallBack),
														this, System.Threading.Timeout.Infinite, AnimationInterval);
			elasticAnimationTimer = new System.Threading.Timer(new TimerCallback(elasticTimerCallBack),
																this, System.Threading.Timeout.Infinite, AnimationInterval);
			mouseMoveAutoTimer = new System.Threading.Timer(new TimerCallback(moveTimerCallBack),
															this, System.Threading.Timeout.Infinite, AnimationInterval);

			// These are public delegate fields, so the callbacks invoke whatever tick method is
			// assigned here at the time.
			animationCalc = new TimerCalculation(animationTimer_Tick);
			elasticCalc = new TimerCalculation(elasticAnimationTimer_Tick);
			moveCalc = new TimerCalculation(moveTimer_Tick);

			// Scales the threshold with screen DPI and overrides the field default: 96 DPI rounds
			// 96/96 to 1 and gives 5 px, while 192 DPI gives 10 px. invokingParent must be
			// non-null here.
			m_DragTreshold = (int) Math.Round(invokingParent.CreateGraphics().DpiX / 96.0f) * 5;
		}

		// Mouse listeners
		public void MouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				leftMouseButtonPressed = true;
				isAnimationRunning = false;
				// A new touch stops any kinetic animation that is in progress.
				animationTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

				Parent.TouchAction(TouchEventType.TouchDown, e.X, e.Y, e.X, e.Y);

				// Only the first down of a gesture records the origin and resets both filters;
				// while isTouched is still true they are kept.
				if (!isTouched)
				{
					// store touch down point
					touchDownX = e.X;
					touchDownY = e.Y;
					InitMovingHistory();
					InitAveragingFilter(e);
				}
				isTouched = true;

				// store last x and y
				lastMouseX = e.X;
				lastMouseY = e.Y;
			}
		}
		public void MouseMove(MouseEventArgs e)
		{
			if (!leftMouseButtonPressed)
			{
				return;
			}

			// Stops the auto-move timer. It is restarted at the end of this method if the
			// averaging filter has not settled.
			mouseMoveAutoTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

			// store raw values
			int rawX = e.X;
			int rawY = e.Y;

			// filter
			Point p;
			// While kinetic animation runs, the filters are reset and bypassed, so the raw
			// position is used as it is.
			if (isAnimationRunning)
			{
				InitAveragingFilter(e);
				p = new Point(e.X, e.Y);	// no filter
			}
			else
			{
				e = AveragingFilter(e);
				p = MovingHistoryFilter(e);
			}

			if (isTouched && !isDragStarted)
			{
				// A drag starts only when the document is larger than the view on at least one
				// axis and the filtered point is more than DragTreshold pixels from the touch-down
				// point on either axis. Until then the motion may still end as a tap.
				if (Parent.DocumentDimensions.Height > Parent.ViewDimensions.Height ||
					Parent.DocumentDimensions.Width > Parent.ViewDimensions.Width)
				{
					// check if drag exceeded treshold
					int dx = Math.Abs(p.X - touchDownX);
					int dy = Math.Abs(p.Y - touchDownY);
					if (dx > DragTreshold || dy > DragTreshold)
					{
						// drag started, store drag point
						isDragStarted = true;
						prevDragX = lastMouseX;
						prevDragY = lastMouseY;
						InitDragHistory(rawX, rawY, System.Environment.TickCount);
					}
				}
			}

			if (isDragStarted)
			{
				// update OffsetX and OffsetY
				int OffsetXNew = Parent.OffsetX - (p.X - prevDragX);
				int OffsetYNew = Parent.OffsetY - (p.Y - prevDragY);
				// Clamps the new offset to [-MaxOverdragDistance, DocumentWidth - ViewWidth +
				// MaxOverdragDistance]. For example, document 1000, view 300 and overdrag 50 allow
				// -50 to 750, so a computed 800 is stored as 750. The Y axis below follows the
				// same rule.
				if (OffsetXNew >= -MaxOverdragDistance &&
					OffsetXNew + Parent.ViewDimensions.Width <=
					Parent.DocumentDimensions.Width + MaxOverdragDistance)
				{
					Parent.OffsetX = OffsetXNew;
				}
				else
				{
					if (OffsetXNew < -MaxOverdragDistance)
					{
						Parent.OffsetX = -MaxOverdragDistance;
					}

					if (OffsetXNew + Parent.ViewDimensions.Width >
						Parent.DocumentDimensions.Width + MaxOverdragDistance)
					{
						Parent.OffsetX =
							Parent.DocumentDimensions.Width - Parent.ViewDimensions.Width +
							MaxOverdragDistance;
					}
				}
				if (OffsetYNew >= -MaxOverdragDistance &&
					OffsetYNew + Parent.ViewDimensions.Height <=
					Parent.DocumentDimensions.Height + MaxOverdragDistance)
				{
					Parent.OffsetY = OffsetYNew;
				}
				else
				{
					if (OffsetYNew < -MaxOverdragDistance)
					{
						Parent.OffsetY = -MaxOverdragDistance;
					}

					if (OffsetYNew + Parent.ViewDimensions.Height >
						Parent.DocumentDimensions.Height + MaxOverdragDistance)
					{
						Parent.OffsetY =
							Parent.DocumentDimensions.Height - Parent.ViewDimensions.Height +
							MaxOverdragDistance;
					}
				}

				// Reports the filtered step from the previous drag point, then makes the current
				// point the start of the next step.
				Parent.TouchAction(TouchEventType.Drag, prevDragX, prevDragY, p.X, p.Y);

				prevDragX = p.X;
				prevDragY = p.Y;

				// store drag history for kinematics calculation
				if(!isAnimationRunning && KineticDragEnabled)
				{
					// Records raw, unfiltered positions with TickCount milliseconds, dropping the
					// oldest entry.
					PushToArray<int>(rawX, dragHistoryX, dragHistoryX.Length);
					PushToArray<int>(rawY, dragHistoryY, dragHistoryY.Length);
					PushToArray<long>(System.Environment.TickCount, dragHistoryTimes, dragHistoryTimes.Length);
				}
			}

			lastMouseX = rawX;
			lastMouseY = rawY;

			// if mouse didn't move and flter is not fully cleared
			if (!AllTheSame(avgHistoryX) || !AllTheSame(avgHistoryY))
			{
				// If the averaging window still holds differing values, the auto-move timer keeps
				// replaying the last raw position until the filtered point catches up with it.
				if (!isAnimationRunning)
				{
					mouseMoveAutoTimer.Change(0, AnimationInterval);
				}
			}
		}
		public void MouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// Fills the averaging window with the release point, so the window is settled for
				// the next gesture and the auto-move timer stops on its next tick.
				InitAveragingFilter(e);

				leftMouseButtonPressed = false;

				Parent.TouchAction(TouchEventType.TouchUp, e.X, e.Y, e.X, e.Y);

				// A release with no started drag is a tap at the original touch-down point. A
				// release after a drag either starts kinetic motion or, with kinetic drag
				// disabled, pulls an overdragged view back elastically.
				if (isTouched && !isDragStarted)
				{
					Parent.TouchAction(TouchEventType.Tap, touchDownX, touchDownY, e.X, e.Y);
				}
				else if (isTouched && isDragStarted)
				{
					Parent.TouchAction(TouchEventType.DragComplete, prevDragX, prevDragY, e.X, e.Y);
					if (KineticDragEnabled)
					{
						// calculate kinetic speed
						CalculateKineticSpeed(out speedX, out speedY);
						isAnimationRunning = true;
						animationTimer.Change(0, AnimationInterval);
					}
					else if (IsOutside())
					{
						InitElasticSpeed();
						// The elastic timer starts only when at least one axis has a nonzero
						// return speed.
						if (ElasticSpeedX != 0.0f || ElasticSpeedY != 0.0f)
						{
							elasticAnimationTimer.Change(0, AnimationInterval);
						}
					}
				}

				isDragStarted = false;
				isTouched = false;
			}
		}

		private Boolean IsOutside()
		{
			// && binds tighter than ||, so going past the right or bottom edge counts only when
			// the document is larger than the view on that axis, while any negative offset counts.
			if (Parent.OffsetX < 0 ||
				Parent.DocumentDimensions.Width > Parent.ViewDimensions.Width &&
				Parent.OffsetX + Parent.ViewDimensions.Width > Parent.DocumentDimensions.Width ||
				Parent.OffsetY < 0 ||
				Parent.DocumentDimensions.Height > Parent.ViewDimensions.Height &&
				Parent.OffsetY + Parent.ViewDimensions.Height > Parent.DocumentDimensions.Height)
			{
				return true;
			}
			return false;
		}
		private void CalculateKineticSpeed(out float speedX, out float speedY)
		{
			int dx = 0;
			int dy = 0;
			// Distance and elapsed milliseconds between the oldest and newest samples in the drag
			// window.
			dx = dragHistoryX[dragHistoryX.Length - 1] - dragHistoryX[0];
			dy = dragHistoryY[dragHistoryY.Length - 1] - dragHistoryY[0];
			long dt = dragHistoryTimes[dragHistoryTimes.Length-1] - dragHistoryTimes[0];

			// Speed in pixels per millisecond, negated because the offset moves opposite to the
			// finger, then clamped to ±MaxKineticVelocity; 100 px to the right in 80 ms gives
			// -1.25. If dt is 0, a nonzero distance gives ±infinity, which the clamp limits, and
			// zero distance gives NaN, which animationTimer_Tick treats as no motion.
			speedX = -(float)dx/dt;
			if (speedX > MaxKineticVelocity)
			{
				speedX = MaxKineticVelocity;
			}
			else if(speedX < -MaxKineticVelocity)
			{
				speedX = -MaxKineticVelocity;
			}

			speedY = -(float)dy/dt;
			if (speedY > MaxKineticVelocity)
			{
				speedY = MaxKineticVelocity;
			}
			else if(speedY < -MaxKineticVelocity)
			{
				speedY = -MaxKineticVelocity;
			}
		}

		/// <summary>
		/// Shifts elements down one slot and writes the new one at index length - 1, so the array
		/// stays in oldest-to-newest order.
		/// </summary>
		private void PushToArray<T>(T element, T[] array, int length)
		{
			// move all elements one place
			for (int i = 0; i < length - 1; i++)
			{
				array[i] = array[i+1];
			}
			// store new element as the last one
			array[length-1] = element;
		}
		private void InitMovingHistory()
		{
			for (int i = 0; i < movingHistoryX.Length; i++)
			{
				movingHistoryX[i] = MovingDirection.Zero;
				movingHistoryY[i] = MovingDirection.Zero;
			}
		}
		/// <summary>
		/// Fills the whole window with the starting sample, so the first speed calculation measures
		/// only moves made after the drag started.
		/// </summary>
		private void InitDragHistory(int x, int y, long t)
		{
			for (int i = 0; i < dragHistoryX.Length; i++)
			{
				dragHistoryX[i] = x;
				dragHistoryY[i] = y;
				dragHistoryTimes[i] = t;
			}
		}
		private void InitAveragingFilter(MouseEventArgs e)
		{
			for (int i = 0; i < avgHistoryX.Length; i++)
			{
				avgHistoryX[i] = e.X;
				avgHistoryY[i] = e.Y;
			}
		}
		private void InitElasticSpeed()
		{
			if (Parent.OffsetX < 0)
			{
				// Speed in pixels per millisecond that closes the overshoot in
				// ElasticBoundReturnTime ms. An offset of -40 with 200 ms gives 0.2, which is 8 px
				// per 40 ms tick and five ticks to reach 0. Overshoot past the far edge gives a
				// negative speed.
				ElasticSpeedX = (float)(-Parent.OffsetX) / ElasticBoundReturnTime;
			}
			else if (Parent.OffsetX + Parent.ViewDimensions.Width > Parent.DocumentDimensions.Width)
			{
				ElasticSpeedX = (float)(Parent.DocumentDimensions.Width - Parent.OffsetX -
					Parent.ViewDimensions.Width) / ElasticBoundReturnTime;
			}
			else
			{
				ElasticSpeedX = 0.0f;
			}

			if (Parent.OffsetY < 0)
			{
				ElasticSpeedY = (float)(-Parent.OffsetY) / ElasticBoundReturnTime;
			}
			else if (Parent.OffsetY + Parent.ViewDimensions.Height > Parent.DocumentDimensions.Height)
			{
				ElasticSpeedY = (float)(Parent.DocumentDimensions.Height - Parent.OffsetY -
					Parent.ViewDimensions.Height) / ElasticBoundReturnTime;
			}
			else
			{
				ElasticSpeedY = 0.0f;
			}

			// Rounding remainders restart with each new return.
			reminderDx = 0.0f;
			reminderDy = 0.0f;
		}

		private MouseEventArgs AveragingFilter(MouseEventArgs e)
		{
			if (avgHistoryX != null && avgHistoryY != null &&
				avgHistoryX.Length > 0 && avgHistoryY.Length > 0)
			{
				PushToArray<int>(e.X, avgHistoryX, avgHistoryX.Length);
				PushToArray<int>(e.Y, avgHistoryY, avgHistoryY.Length);
				// Returns the window average as new event args with clicks and delta set to 0 and
				// the button kept.
				return new MouseEventArgs(e.Button, 0,
					AverageCalculation(avgHistoryX), AverageCalculation(avgHistoryY), 0);
			}
			return e;
		}

		private int AverageCalculation(int[] array)
		{
			int avg = 0;
			for (int i = 0; i < array.Length; i++)
			{
				avg += array[i];
			}
			// Integer division truncates, so 10, 11 and 13 average to 11.
			avg /= array.Length;
			return avg;
		}

		private Point MovingHistoryFilter(MouseEventArgs e)
		{
			Boolean hMatch = true;
			Boolean vMatch = true;

			// calculate direction and populate moving direction array
			int dx = Math.Abs(prevX - e.X);
			int dy = Math.Abs(prevY - e.Y);
			// Moves smaller than movingHistoryOverrideTreshold on both axes are treated as
			// possible jitter. Their direction goes into the ring buffer, and an axis is updated
			// only if every buffer entry agrees.
			if (dx < movingHistoryOverrideTreshold && dy < movingHistoryOverrideTreshold)
			{
				// direction
				if (e.X > prevX)
				{
					movingHistoryX[movingHistoryIndex] = MovingDirection.Positive;
				}
				else if (e.X < prevX)
				{
					movingHistoryX[movingHistoryIndex] = MovingDirection.Negative;
				}
				else
				{
					movingHistoryX[movingHistoryIndex] = MovingDirection.Zero;
				}
				if (e.Y > prevY)
				{
					movingHistoryY[movingHistoryIndex] = MovingDirection.Positive;
				}
				else if (e.Y < prevY)
				{
					movingHistoryY[movingHistoryIndex] = MovingDirection.Negative;
				}
				else
				{
					movingHistoryY[movingHistoryIndex] = MovingDirection.Zero;
				}
				// check consistency
				for (int i = 0; i < movingHistoryX.Length - 1; i++)
				{
					if (hMatch)
					{
						if (movingHistoryX[i] != movingHistoryX[i+1])
						{
							hMatch = false;
						}
					}
					if (vMatch)
					{
						if (movingHistoryY[i] != movingHistoryY[i+1])
						{
							vMatch = false;
						}
					}
				}
				// Advances the ring buffer position, wrapping back to 0 after the last slot.
				movingHistoryIndex = (movingHistoryIndex + 1) % movingHistoryX.Length;
			}
			else
			{
				// A larger move overwrites the whole history with its direction and leaves hMatch
				// and vMatch true, so the point passes through unfiltered.
				if (e.X > prevX)
				{
					for (int i = 0; i < movingHistoryX.Length; i++)
					{
						movingHistoryX[i] = MovingDirection.Positive;
					}
				}
				else if (e.X < prevX)
				{
					for (int i = 0; i < movingHistoryX.Length; i++)
					{
						movingHistoryX[i] = MovingDirection.Negative;
					}
				}
				else
				{
					for (int i = 0; i < movingHistoryX.Length; i++)
					{
						movingHistoryX[i] = MovingDirection.Zero;
					}
				}
				if (e.Y > prevY)
				{
					for (int i = 0; i < movingHistoryY.Length; i++)
					{
						movingHistoryY[i] = MovingDirection.Positive;
					}
				}
				else if (e.Y < prevY)
				{
					for (int i = 0; i < movingHistoryY.Length; i++)
					{
						movingHistoryY[i] = MovingDirection.Negative;
					}
				}
				else
				{
					for (int i = 0; i < movingHistoryY.Length; i++)
					{
						movingHistoryY[i] = MovingDirection.Zero;
					}
				}
			}

			// filter moving
			if (hMatch)
			{
				// An axis whose history disagrees keeps its previous value. With a length-5
				// history reset to Zero, a first small rightward move leaves X held, and later
				// moves are measured from that held value until they agree or reach the override
				// threshold.
				prevX = e.X;
			}
			if (vMatch)
			{
				prevY = e.Y;
			}

			// return relevant point
			return new Point(prevX, prevY);
		}

		private Boolean AllTheSame(int[] array)
		{
			// Also returns true for arrays of length 0 or 1.
			for (int i = 0; i < array.Length - 1; i++)
			{
				if (array[i] != array[i + 1])
				{
					return false;
				}
			}
			return true;
		}

		// Elastic overbound animation timer
		private void elasticAnimationTimer_Tick()
		{
			int moveH = 0;

			if (Parent.OffsetX < 0 ||
				Parent.OffsetX + Parent.ViewDimensions.Width > Parent.DocumentDimensions.Width)
			{
				// Adds the carried fraction before rounding: at 0.31 px/ms, 0.31 × 40 = 12.4, so
				// the view moves 12 and carries 0.4.
				float dx = ElasticSpeedX * AnimationInterval + reminderDx;
				moveH = (int)Math.Round(dx);
				reminderDx = dx - moveH;

				// When a step would cross from the overshoot into the document, the offset snaps
				// to the edge instead of passing it.
				if (moveH > 0 && Parent.OffsetX + moveH > 0)
				{
					Parent.OffsetX = 0;
				}
				else if (moveH < 0 &&
					Parent.OffsetX + Parent.ViewDimensions.Width + moveH < Parent.DocumentDimensions.Width)
				{
					Parent.OffsetX = Parent.DocumentDimensions.Width - Parent.ViewDimensions.Width;
				}
				else
				{
					Parent.OffsetX += moveH;
				}
			}

			int moveV = 0;

			if (Parent.OffsetY < 0 ||
				Parent.OffsetY + Parent.ViewDimensions.Height > Parent.DocumentDimensions.Height)
			{
				float dy = ElasticSpeedY * AnimationInterval + reminderDy;
				moveV = (int)Math.Round(dy);
				reminderDy = dy - moveV;

				if (moveV > 0 && Parent.OffsetY + moveV > 0)
				{
					Parent.OffsetY = 0;
				}
				else if (moveV < 0 &&
					Parent.OffsetY + Parent.ViewDimensions.Height + moveV <
					Parent.DocumentDimensions.Height)
				{
					Parent.OffsetY = Parent.DocumentDimensions.Height - Parent.ViewDimensions.Height;
				}
				else
				{
					Parent.OffsetY += moveV;
				}
			}

			// if view move is complete.
			if (!IsOutside())
			{
				// Once the view is back inside, the timer stops and KineticComplete is reported;
				// the KineticMove below is still sent for this tick.
				elasticAnimationTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
				Parent.TouchAction(TouchEventType.KineticComplete,
							lastMouseX, lastMouseY, lastMouseX + moveH, lastMouseY + moveV);
			}

			// move
			Parent.TouchAction(TouchEventType.KineticMove, lastMouseX, lastMouseY,
								lastMouseX + moveH, lastMouseY + moveV);

			// lastMouseX/Y act as a synthetic pointer that each animation step advances, and they
			// supply the coordinates passed to TouchAction.
			lastMouseX += moveH;
			lastMouseY += moveV;
		}

		// Kinetic animation timer
		private void animationTimer_Tick()
		{
			// NaN speeds, which come from a zero-time drag window, end the animation without
			// moving.
			if (!float.IsNaN(speedX) && !float.IsNaN(speedY))
			{
				// Recomputed on every tick. While the offset is past an edge, the elastic speed is
				// added to the motion and to the braking, which pulls the view back.
				InitElasticSpeed();
				float speed = BrakingSpeed * AnimationInterval;

				int moveH = 0;
				int moveV = 0;

				// The braking for this tick is split across the axes in proportion to each speed
				// component: Xreducer = speed × |speedX| / |v|. With speedX -1.2, speedY 0 and the
				// defaults, Xreducer is 0.2, moveH is -48 and speedX becomes -1.0.
				float Xreducer =
				  (float)Math.Sqrt((speed * speed) / (speedX * speedX + speedY * speedY) * (speedX * speedX));

				moveH = (int)((speedX + ElasticSpeedX) * AnimationInterval);
				if (speedX > 0.0f)
				{
					// Brakes speedX toward zero and stops it at zero rather than letting it
					// reverse.
					speedX -= Xreducer - ElasticSpeedX;
					if (speedX < 0.0f)
					{
						speedX = 0.0f;
					}
				}
				else if (speedX < 0.0f)
				{
					speedX += Xreducer + ElasticSpeedX;
					if (speedX > 0.0f)
					{
						speedX = 0.0f;
					}
				}
				int OffsetXNew = Parent.OffsetX + moveH;
				if (OffsetXNew >= -MaxOverdragDistance &&
					OffsetXNew + Parent.ViewDimensions.Width <=
					Parent.DocumentDimensions.Width + MaxOverdragDistance)
				{
					Parent.OffsetX = OffsetXNew;
				}
				else
				{
					if (OffsetXNew < -MaxOverdragDistance)
					{
						Parent.OffsetX = -MaxOverdragDistance;
					}

					if (OffsetXNew + Parent.ViewDimensions.Width >
						Parent.DocumentDimensions.Width + MaxOverdragDistance)
					{
						Parent.OffsetX =
							Parent.DocumentDimensions.Width - Parent.ViewDimensions.Width +
							MaxOverdragDistance;
					}
					// Reaching the overdrag limit ends motion on this axis.
					speedX = 0.0f;
				}

				// Computed after speedX may have changed. When speedY is 0, neither branch below
				// uses the result.
				float Yreducer =
				  (float)Math.Sqrt((speed * speed) / (speedX * speedX + speedY * speedY) * (speedY * speedY));
				moveV = (int)((speedY + ElasticSpeedY) * AnimationInterval);
				if (speedY > 0.0f)
				{
					speedY -= Yreducer - ElasticSpeedY;
					if (speedY < 0.0f)
					{
						speedY = 0.0f;
					}
				}
				else if (speedY < 0.0f)
				{
					speedY += Yreducer + ElasticSpeedY;
					if (speedY > 0.0f)
					{
						speedY = 0;
					}
				}
				int OffsetYNew = Parent.OffsetY + moveV;
				if (OffsetYNew >= -MaxOverdragDistance &&
					OffsetYNew + Parent.ViewDimensions.Height <=
					Parent.DocumentDimensions.Height + MaxOverdragDistance)
				{
					Parent.OffsetY = OffsetYNew;
				}
				else
				{
					if (OffsetYNew < -MaxOverdragDistance)
					{
						Parent.OffsetY = -MaxOverdragDistance;
					}

					if (OffsetYNew + Parent.ViewDimensions.Height >
						Parent.DocumentDimensions.Height + MaxOverdragDistance)
					{
						Parent.OffsetY =
							Parent.DocumentDimensions.Height - Parent.ViewDimensions.Height +
							MaxOverdragDistance;
					}
					speedY = 0.0f;
				}

				// Both axes have stopped, so the kinetic phase ends. If the view was left past an
				// edge, the elastic timer takes over; otherwise KineticComplete is reported.
				if (speedX == 0.0f && speedY == 0.0f)
				{
					isAnimationRunning = false;
					animationTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

					if (ElasticBoundReturnTime > 0)
					{
						// elastic bounds return effect
						InitElasticSpeed();
						if (ElasticSpeedX != 0.0f || ElasticSpeedY != 0.0f)
						{
							elasticAnimationTimer.Change(0, AnimationInterval);
						}
						else
						{
							Parent.TouchAction(TouchEventType.KineticComplete,
								lastMouseX, lastMouseY, lastMouseX + moveH, lastMouseY + moveV);
						}
					}
					else
					{
						Parent.TouchAction(TouchEventType.KineticComplete,
							lastMouseX, lastMouseY, lastMouseX + moveH, lastMouseY + moveV);
					}
				}
				else
				{
					Parent.TouchAction(TouchEventType.KineticMove,
						lastMouseX, lastMouseY, lastMouseX + moveH, lastMouseY + moveV);
				}

				lastMouseX += moveH;
				lastMouseY += moveV;
			}
			else
			{
				isAnimationRunning = false;
				animationTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
			}
		}
		// Mouse timer
		private void moveTimer_Tick()
		{
			// Runs while the auto-move timer is active. It stops once the averaging window has
			// settled; otherwise it feeds the last raw position back through MouseMove as a
			// left-button move.
			if (AllTheSame(avgHistoryX) && AllTheSame(avgHistoryY))
			{
				mouseMoveAutoTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
			}
			else
			{
				MouseMove(new MouseEventArgs(
				  MouseButtons.Left, 0, lastMouseX, lastMouseY, 0));
			}

		}

		#region Callback timer methods

		private void moveTimerCallBack(object state)
		{
			// Runs on a thread-pool thread. Control.Invoke runs the tick synchronously on the
			// control's thread, and any exception it throws is swallowed.
			try
			{
				(state as TouchHandler).InvokingParent.Invoke(moveCalc);
			}
			catch(Exception)
			{
				// control closed or disposed
			}

		}

		private void animationTimerCallBack(object state)
		{
			try
			{
				(state as TouchHandler).InvokingParent.Invoke(animationCalc);
			}
			catch (Exception)
			{
				// control closed or disposed
			}
		}

		private void elasticTimerCallBack(object state)
		{
			try
			{
				(state as TouchHandler).InvokingParent.Invoke(elasticCalc);
			}
			catch (Exception)
			{
				// control closed or disposed
			}
		}
		#endregion

		#region Dispose 

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private bool m_bDisposed = false;
		protected virtual void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called. 
			if (!this.m_bDisposed)
			{
				// Timers are disposed only on an explicit Dispose; the finalizer passes false and
				// leaves them untouched.
				if (disposing)
				{
					// Release resources here
					if (animationTimer != null)
					{
						animationTimer.Dispose();
						animationTimer = null;
					}
					if (elasticAnimationTimer != null)
					{
						elasticAnimationTimer.Dispose();
						elasticAnimationTimer = null;
					}
					if (mouseMoveAutoTimer != null)
					{
						mouseMoveAutoTimer.Dispose();
						mouseMoveAutoTimer = null;
					}
				}
			}
			m_bDisposed = true;
		}

		// Use C# destructor syntax for finalization code.
		~TouchHandler()
		{
			Dispose(false);
		}
		#endregion
	}
}
