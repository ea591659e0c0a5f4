/*
 * Holds the settings for the marker drawn when chart values fall outside the displayed range:
 * visibility, colors for values below the minimum and above the maximum, arrow size and padding.
 * Each setter raises PropertyChanged only on a real change, and each ShouldSerializeX/ResetX pair
 * compares against or restores a static default. Reset restores all five settings, raising events
 * only for those that were changed.
 */
using System.Drawing;
using System.ComponentModel;

namespace EvreRex.Charts
{
	/// <summary>
	/// Indicates out of bound values in chart.
	/// </summary>
	public class OutOfRangeIndicator : INotifyPropertyChanged
	{
		#region Constants

		/// <summary>
		/// Defaults shared by the field initializers, the ShouldSerialize checks and the Reset
		/// methods.
		/// </summary>
		private static bool KDefaultVisible = true;
		private static Color KDefaultColorBelowMin = Color.Black;
		private static Color KDefaultColorAboveMax = Color.DarkRed;
		private static int KDefaultArrowSize = 10;
		private static int KDefaultPadding = 2;

		#endregion

		#region Members

		/// <summary>
		/// Initialized at declaration, so a new instance starts at the defaults without a
		/// constructor and raises no events.
		/// </summary>
		private bool m_bVisible = KDefaultVisible;
		private Color m_ColorBelowMin = KDefaultColorBelowMin;
		private Color m_ColorAboveMax = KDefaultColorAboveMax;
		private int m_nArrowSize = KDefaultArrowSize;
		private int m_nPadding = KDefaultPadding;

		#endregion

		#region Properties

		public virtual bool Visible
		{
			get { return m_bVisible; }
			set
			{
				if(m_bVisible != value)
				{
					m_bVisible = value;

					OnPropertyChanged(new PropertyChangedEventArgs("Visible"));
				}
			}
		}
		protected virtual bool ShouldSerializeVisible()
		{
			return Visible != KDefaultVisible;
		}
		protected virtual void ResetVisible()
		{
			Visible = KDefaultVisible;
		}

		public virtual Color ColorBelowMin
		{
			get { return m_ColorBelowMin; }
			set
			{
				if(m_ColorBelowMin != value)
				{
					m_ColorBelowMin = value;

					OnPropertyChanged(new PropertyChangedEventArgs("ColorBelowMin"));
				}
			}
		}
		protected virtual bool ShouldSerializeColorBelowMin()
		{
			return ColorBelowMin != KDefaultColorBelowMin;
		}
		protected virtual void ResetColorBelowMin()
		{
			ColorBelowMin = KDefaultColorBelowMin;
		}

		public virtual Color ColorAboveMax
		{
			get { return m_ColorAboveMax; }
			set
			{
				if(m_ColorAboveMax != value)
				{
					m_ColorAboveMax = value;

					OnPropertyChanged(new PropertyChangedEventArgs("ColorAboveMax"));
				}	
			}
		}
		protected virtual bool ShouldSerializeColorAboveMax()
		{
			return ColorAboveMax != KDefaultColorAboveMax;
		}
		protected virtual void ResetColorAboveMax()
		{
			ColorAboveMax = KDefaultColorAboveMax;
		}

		/// <summary>
		/// Accepts any int, including zero or negative values; no range check is made.
		/// </summary>
		public virtual int ArrowSize
		{
			get { return m_nArrowSize; }
			set
			{
				if(m_nArrowSize != value)
				{
					m_nArrowSize = value;

					OnPropertyChanged(new PropertyChangedEventArgs("ArrowSize"));
				}
			}
		}
		protected virtual bool ShouldSerializeArrowSize()
		{
			return ArrowSize != KDefaultArrowSize;
		}
		protected virtual void ResetArrowSize()
		{
			ArrowSize = KDefaultArrowSize;
		}

		/// <summary>
		/// Accepts any int without a range check, like ArrowSize.
		/// </summary>
		public virtual int Padding
		{
			get { return m_nPadding; }
			set
			{
				if(m_nPadding != value)
				{
					m_nPadding = value;

					OnPropertyChanged(new PropertyChangedEventArgs("Padding"));
				}
			}
		}
		protected virtual bool ShouldSerializePadding()
		{
			return Padding != KDefaultPadding;
		}
		protected virtual void ResetPadding()
		{
			Padding = KDefaultPadding;
		}
		#endregion

		/// <summary>
		/// Each reset goes through its setter, so one PropertyChanged is raised per setting that
		/// was not already at its default.
		/// </summary>
		public virtual void Reset()
		{
			ResetArrowSize();
			ResetColorAboveMax();
			ResetColorBelowMin();
			ResetPadding();
			ResetVisible();
		}

		#region INotifyPropertyChanged members

		/// <summary>
		/// Occurs when one of the build parameters have been changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the PropertyChanged event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// The null check covers an instance with no subscribers, where invoking the event
			// would throw.
			if(PropertyChanged != null)
				PropertyChanged(this, e);
		}

		#endregion

		/// <summary>
		/// Returns the same fixed text whatever the settings are.
		/// </summary>
		public override string ToString()
		{
			return "(OutOfRangeIndicator)";
		}
	}
}
