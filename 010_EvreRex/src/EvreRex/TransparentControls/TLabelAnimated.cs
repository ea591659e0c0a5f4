/*
 * Draws a label whose text is shifted by an animated offset, with a WinForms timer driving the
 * movement. On each tick the current IAnimator returns a new TextLocation. Setting that location
 * triggers a foreground redraw, and Draw adds it to the alignment-based position inside
 * TextBounds. Both Mode and Animator decide which animator is used: choosing a built-in mode
 * creates a new animator, while assigning an animator of another type switches Mode to Custom and
 * keeps that animator. The timer runs only between StartAnimation and StopAnimation and is
 * released on disposal.
 */
using System;
using EvreRex.Common;
using EvreRex.Common.Layout;
using System.Drawing;
using System.Windows.Forms;

namespace EvreRex.TransparentControls
{
	/// <summary>
	/// Observer delegate
	/// </summary>
	public delegate void AnimationCycleCompletedHandler(object sender, AnimationCycleArgs e);
	
	/// <summary>
	/// Observer interface
	/// </summary>
	public interface IAnimator
	{
		/// <summary>
		/// Called on every timer tick; the returned point becomes the label's new TextLocation, an
		/// offset added to the drawn text position.
		/// </summary>
		Point ChangeTextLocation( TLabelAnimated tLabelAnimated );

		event AnimationCycleCompletedHandler AnimationCycleCompleted;
	}
	
	public enum Mode
	{
		LeftToRight,
		RightToLeft,
		BackAndForth,
		Custom
	}

	/// <summary>
	/// Text Label with Animation text
	/// </summary>
	public class TLabelAnimated : TLabel
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of TLabelAnimated
		/// </summary>
		public TLabelAnimated()
		{
			// Setting Mode first creates the default LeftToRight animator, so ticks have an
			// animator even if none is ever assigned.
			this.Mode            = Mode.LeftToRight;
			m_TextLocation  = new Point(0, 0);
			m_AnimationTimer = new Timer();
			 // Must come after the timer is created, because the Delay setter writes the timer's
			 // interval in milliseconds and does nothing while the timer is null.
			 Delay = 100;
			m_AnimationTimer.Tick += new EventHandler(AnimationTimer_Tick);
		}		
		#endregion // Constructors

		private void AnimationTimer_Tick(object sender, EventArgs e)
		{
			// With no animator the timer switches itself off rather than calling into a null
			// reference.
			if ( m_Animator == null )
			{
				m_AnimationTimer.Enabled = false;
				return;
			}
			
			TextLocation = Animator.ChangeTextLocation(this);
		}

		private void MyDispose()
		{
			if ( m_AnimationTimer != null )
			{
				m_AnimationTimer.Dispose();
				m_AnimationTimer = null;
			}
		}

		/// <summary>
		/// Draw
		/// </summary>
		/// <param name="gxOff"></param>
		protected override void Draw(Graphics gxOff)
		{
			// Nothing is drawn when the fore color is transparent or the text is empty.
			if (!Color.Transparent.Equals(this.ForeColor) && 
				!string.IsNullOrEmpty(this.Text))
			{
				// Clipping to TextBounds hides any part of the text that the animation has moved
				// outside the label's text area.
				using (Region region = new Region(TextBounds))
				{
					gxOff.Clip = region;
          
					using (SolidBrush brush = new SolidBrush(this.ForeColor))
					{
						// The alignment offset and TextLocation are both added, so the animation
						// moves the text relative to where alignment alone would place it.
						Point point = GetNativeTextLocation(gxOff.MeasureString(Text, this.Font));

						gxOff.DrawString(Text,
							this.Font,
							brush,
							TextBounds.X + point.X  + TextLocation.X,
							TextBounds.Y + point.Y + TextLocation.Y);
					}

					gxOff.ResetClip();
				}
			}            
		}

        /// <summary>
        /// Return text location
        /// </summary>
        /// <param name="textSizeF"></param>
        /// <returns></returns>
        private Point GetNativeTextLocation(SizeF textSizeF)
        {
            // Only the vertical offset depends on alignment; x stays 0, so horizontal placement
            // comes from TextBounds and TextLocation alone.
            Size textSize = textSizeF.ToSize();
            int x = 0, y = 0;

            if (TextAlignment == Alignment.TopLeft || TextAlignment == Alignment.TopCenter || TextAlignment == Alignment.TopRight)
            {
                y = 0;
            }
            else if (TextAlignment == Alignment.MiddleLeft || TextAlignment == Alignment.MiddleCenter || TextAlignment == Alignment.MiddleRight)
            {
                // For example, a TextBounds height of 30 and a text height of 14 give y = 8 for
                // the middle row, while the bottom row below would give 16.
                y = (TextBounds.Height - textSize.Height) / 2;
            }
            else
            {
                y = TextBounds.Height - textSize.Height;
            }

            return new Point(x, y);
        }
        #region Component Designer generated code
		private System.ComponentModel.IContainer components = null;
		#endregion // Component Designer generated code
		
		#region RightToLeft
	
			
		private Point m_TextLocation;
		private Size  m_TextSize;

		public Size TextSize
		{
			get { return m_TextSize;}
		}
		
		/// <summary>
		/// Re-measures the text with the current Font and exposes the result through TextSize; it
		/// runs on every Text or Font change and then redraws.
		/// </summary>
		private void UpdateTextSize()
		{
			m_TextSize = Size.Empty;
			using( Graphics gxOff = CreateGraphics() )
			{
				m_TextSize = gxOff.MeasureString(Text, this.Font).ToSize();
			}
			RedrawForeground();
		}
		
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			UpdateTextSize();
		}
		
		public override Font Font
		{
			get 
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
				UpdateTextSize();
			}
		}
		
		#endregion // RightToLeft
		
		
		#region Animator
		
		private IAnimator m_Animator;
		
		public IAnimator Animator
		{
			set
			{
				if ( value != null )
				{
					m_Animator = value;
					// Built-in left or right animators keep the current Mode; any other type marks
					// Mode as Custom, so SetAnimator does not replace it. A null value falls back
					// to LeftToRight, which creates a fresh animator.
					if ( !( value is RightToLeft || value is LeftToRight ) )
						Mode = Mode.Custom;
				}
				else
					Mode = Mode.LeftToRight;
			}
			get
			{
				return m_Animator;
			}
		}
		
		/// <summary>
		/// The designer never writes the animator object; only Mode is serialized.
		/// </summary>
		protected virtual bool ShouldSerializeAnimator()
		{
			return(false );
		}

		#endregion // Animator
		
		#region Delay
		public int Delay
		{
			set
			{
				// After disposal the timer is null, so the setter is ignored and the getter
				// returns 0.
				if ( m_AnimationTimer != null )
					m_AnimationTimer.Interval = value;
			}
			get
			{
				if ( m_AnimationTimer != null )
					return m_AnimationTimer.Interval;
				return 0;
			}
		}
		#endregion // Delay
		
		#region TextLocation
		public Point TextLocation
		{
			set
			{
				// Every change repaints, so each animation step costs one foreground redraw.
				m_TextLocation = value;
				RedrawForeground();
			}
			get
			{
				return m_TextLocation;
			}
				
		}
		#endregion // TextLocation


		#region Mode
		private Mode m_Mode;
		
		public Mode Mode
		{
			set
			{
				m_Mode = value;
				SetAnimator();
			}
			get
			{
				return m_Mode;
			}
		}
		
		/// <summary>
		/// Designer serialization pair: Mode is written only when it differs from the LeftToRight
		/// default, and ResetMode restores that default.
		/// </summary>
		protected virtual bool ShouldSerializeMode()
		{
			return !(this.Mode == Mode.LeftToRight);
		}
		
		protected void ResetMode() 
		{
			this.Mode = Mode.LeftToRight;
		}

		/// <summary>
		/// Each call for a built-in mode replaces the animator with a new instance, which drops any
		/// state the previous animator held; Custom leaves the assigned animator in place.
		/// </summary>
		private void SetAnimator()
		{
			switch ( m_Mode )
			{
				case Mode.LeftToRight:
					m_Animator		= new LeftToRight();
					break;
				case Mode.RightToLeft:
					m_Animator	    = new RightToLeft();
					break;
				case Mode.BackAndForth:
					m_Animator	    = new BackAndForth();
					break;
				case Mode.Custom:
					break;
				default:
					break;
			}
		}
		#endregion // Mode
		
		protected override string ControlText
		{
			get	
			{
				return "TLabelAnimated";
			}
		}

        
		#region StartAnimation, StopAnimation
		public void StartAnimation()
		{
			if ( m_AnimationTimer != null )
				m_AnimationTimer.Enabled = true;
		}
		
		public void StopAnimation() 
		{
			if ( m_AnimationTimer != null )
				m_AnimationTimer.Enabled = false;
		}
		#endregion // StartAnimation, StopAnimation
		
		#region Animation Timer

		private Timer m_AnimationTimer;
		#endregion // Animation Timer

		#region Dispose
		/// <summary>
		/// Releases the unmanaged resources used by the Control and optionally 
		/// releases the managed resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (true == disposing)
			{
				// Disposes the timer and clears the field, which turns StartAnimation,
				// StopAnimation and Delay into no-ops.
				MyDispose();
			}

			// release and dispose these objects only if disposing is true.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
            
			base.Dispose(disposing);
		}
		#endregion // Dispose
			
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // TLabel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "TLabel";
            this.ResumeLayout(false);

		}
		#endregion // Component Designer generated code

	}
}
