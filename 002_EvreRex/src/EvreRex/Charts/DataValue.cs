/*
 * Holds the appearance and content settings of one chart data point: a numeric value, its labels,
 * border and a four-color gradient fill. Each setter stores the new value and raises
 * PropertyChanged only when the value really differs, and changes inside the fill are re-raised
 * under a "FillColor." prefix. The ShouldSerializeX/ResetX pairs follow the component-model
 * designer convention: a property counts as changed only when it differs from its static default.
 * Reset calls every ResetX, and Clone copies the settings into a fresh instance whose InkColor is
 * its own.
 */
using System;
using System.Drawing;
using System.ComponentModel;

using EvreRex.Common.Drawing;

namespace EvreRex.Charts
{
	/// <summary>
	/// Attribute for data values
	/// </summary>
	public class DataValue : INotifyPropertyChanged, ICloneable
	{
		#region Constants

		/// <summary>
		/// Per-property defaults shared by the constructor, the ShouldSerialize checks and the
		/// Reset methods, so changing one here moves all three together.
		/// </summary>
		private static GradientFillDirection KDefaultFillColorDirection = GradientFillDirection.TopToBottom;
		private static Color KDefaultBorderColor = Color.LightBlue;
		private static int KDefaultBorderWidth = 1;
		private static bool KDefaultIsEmpty = false;
		private static double KDefaultValue = 50d;
		private static string KDefaultValueStringFormat = string.Empty;
		private static bool KDefaultIsValueShownAsLabel = true;
		private static string KDefaultLabel = "Label";
		private static Color KDefaultLabelForeColor = Color.Black;
		private static string KDefaultAxisLabel = "AxisLabel";
		private static Color KDefaultAxisLabelColor = Color.Black;
		private static Rectangle KDefaultAxisLabelRectangle = Rectangle.Empty;
		private static object KDefaultTag = null;

		/// <summary>
		/// Used for the first and fourth gradient colors both at construction and in
		/// ResetFillColor, with the middle two left as Color.Empty.
		/// </summary>
		private static Color CDefaultFillColor = Color.LightCyan;

		#endregion

		#region Members

		/// <summary>
		/// While this field is non-null, this instance is subscribed to its PropertyChanged, so
		/// edits made directly on the InkColor also surface as events of this DataValue.
		/// </summary>
		private InkColor m_FillColor;
		private GradientFillDirection m_FillColorDirection;
		private Color m_BorderColor;
		private int m_nBorderWidth;
		private bool m_bIsEmpty;
		private double m_fValue;
		private string m_sValueStringFormat;
		private bool m_bIsValueShownAsLabel;
		private string m_sLabel;
		private Color m_LabelForeColor;
		private string m_sAxisLabel;
		private Color m_AxisLabelColor;
		private Rectangle m_AxisLabelRectangle;
		private object m_Tag;
		private Rectangle m_ClientRectangle;
		/// <summary>
		/// Internal field with no property and no change event; the constructor, Clone and Reset
		/// leave it untouched.
		/// </summary>
		internal Rectangle BarRectangle;

		#endregion

		#region Properties

		public virtual InkColor FillColor
		{
			get { return m_FillColor; }
			set
			{
				// Reference comparison, so assigning a different InkColor with identical colors
				// still counts as a change and raises the event.
				if(!object.ReferenceEquals(m_FillColor, value))
				{
					// The handler is moved from the old instance to the new one; without the
					// detach, the old InkColor would keep raising events through this object.
					if(m_FillColor != null)
						m_FillColor.PropertyChanged -= new PropertyChangedEventHandler(OnFillColor_PropertyChanged);

					m_FillColor = value;

					if(m_FillColor != null)
						m_FillColor.PropertyChanged += new PropertyChangedEventHandler(OnFillColor_PropertyChanged);

					OnPropertyChanged(new PropertyChangedEventArgs("FillColor"));
				}
			}
		}
		/// <summary>
		/// Edits the current InkColor in place rather than replacing it, so listeners hear whatever
		/// per-color events it raises, each forwarded as "FillColor.&lt;name&gt;".
		/// </summary>
		protected virtual void ResetFillColor()
		{
			FillColor.Color1 = CDefaultFillColor;
			FillColor.Color2 = Color.Empty;
			FillColor.Color3 = Color.Empty;
			FillColor.Color4 = CDefaultFillColor;
		}

		public virtual GradientFillDirection FillColorDirection
		{
			get { return m_FillColorDirection; }
			set
			{
				if(m_FillColorDirection != value)
				{
					m_FillColorDirection = value;

					OnPropertyChanged(new PropertyChangedEventArgs("FillColorDirection"));
				}
			}
		}
		/// <summary>
		/// Returns true only when the direction differs from TopToBottom; a designer writes out
		/// only properties whose check is true.
		/// </summary>
		protected virtual bool ShouldSerializeFillColorDirection()
		{
			return FillColorDirection != KDefaultFillColorDirection;
		}
		protected virtual void ResetFillColorDirection()
		{
			FillColorDirection = KDefaultFillColorDirection;
		}

		public Color BorderColor
		{
			get { return m_BorderColor; }
			set
			{
				if(m_BorderColor != value)
				{
					m_BorderColor = value;

					OnPropertyChanged(new PropertyChangedEventArgs("BorderColor"));
				}
			}
		}
		protected virtual bool ShouldSerializeBorderColor()
		{
			return BorderColor != KDefaultBorderColor;
		}
		protected virtual void ResetBorderColor()
		{
			BorderColor = KDefaultBorderColor;
		}

		public virtual int BorderWidth
		{
			get { return m_nBorderWidth; }
			set
			{
				if(m_nBorderWidth != value)
				{
					m_nBorderWidth = value;

					OnPropertyChanged(new PropertyChangedEventArgs("BorderWidth"));
				}
			}
		}
		protected virtual bool ShouldSerializeBorderWidth()
		{
			return BorderWidth != KDefaultBorderWidth;
		}
		protected virtual void ResetBorderWidth()
		{
			BorderWidth = KDefaultBorderWidth;
		}

		public virtual bool IsEmpty
		{
			get { return m_bIsEmpty; }
			set
			{
				if(m_bIsEmpty != value)
				{
					m_bIsEmpty = value;

					OnPropertyChanged(new PropertyChangedEventArgs("IsEmpty"));
				}
			}
		}
		protected virtual bool ShouldSerializeIsEmpty()
		{
			return IsEmpty != KDefaultIsEmpty;
		}
		protected virtual void ResetIsEmpty()
		{
			IsEmpty = KDefaultIsEmpty;
		}

		public virtual double Value
		{
			get { return m_fValue; }
			set
			{
				// Plain double inequality: setting NaN when the value is already NaN still counts
				// as a change, because NaN never equals itself.
				if(m_fValue != value)
				{
					m_fValue = value;

					OnPropertyChanged(new PropertyChangedEventArgs("Value"));
				}
			}
		}
		protected virtual bool ShouldSerializeValue()
		{
			// The default is 50, so a value of exactly 50 is treated as unchanged and not
			// serialized.
			return Value != KDefaultValue;
		}
		protected virtual void ResetValue()
		{
			Value = KDefaultValue;
		}

		public virtual string ValueStringFormat
		{
			get { return m_sValueStringFormat; }
			set
			{
				// String != compares contents, so assigning an equal string built elsewhere raises
				// no event; null and the empty default differ.
				if(m_sValueStringFormat != value)
				{
					m_sValueStringFormat = value;

					OnPropertyChanged(new PropertyChangedEventArgs("ValueStringFormat"));
				}
			}
		}
		protected virtual bool ShouldSerializeValueStringFormat()
		{
			return ValueStringFormat != KDefaultValueStringFormat;
		}
		protected virtual void ResetValueStringFormat()
		{
			ValueStringFormat = KDefaultValueStringFormat;
		}

		public virtual string Label
		{
			get { return m_sLabel; }
			set
			{
				if(m_sLabel != value)
				{
					m_sLabel = value;

					OnPropertyChanged(new PropertyChangedEventArgs("Label"));
				}
			}
		}
		protected virtual bool ShouldSerializeLabel()
		{
			return Label != KDefaultLabel;
		}
		protected virtual void ResetLabel()
		{
			Label = KDefaultLabel;
		}

		public virtual Color LabelForeColor
		{
			get { return m_LabelForeColor; }
			set
			{
				if(m_LabelForeColor != value)
				{
					m_LabelForeColor = value;

					OnPropertyChanged(new PropertyChangedEventArgs("LabelForeColor"));
				}
			}
		}
		protected virtual bool ShouldSerializeLabelForeColor()
		{
			return LabelForeColor != KDefaultLabelForeColor;
		}
		protected virtual void ResetLabelForeColor()
		{
			LabelForeColor = KDefaultLabelForeColor;
		}

		public virtual string AxisLabel
		{
			get { return m_sAxisLabel; }
			set
			{
				if(m_sAxisLabel != value)
				{
					m_sAxisLabel = value;

					OnPropertyChanged(new PropertyChangedEventArgs("AxisLabel"));
				}
			}
		}
		protected virtual bool ShouldSerializeAxisLabel()
		{
			return AxisLabel != KDefaultAxisLabel;
		}
		protected virtual void ResetAxisLabel()
		{
			AxisLabel = KDefaultAxisLabel;
		}

		public Color AxisLabelColor
		{
			get { return m_AxisLabelColor; }
			set
			{
				if(m_AxisLabelColor != value)
				{
					m_AxisLabelColor = value;

					OnPropertyChanged(new PropertyChangedEventArgs("AxisLabelColor"));

				}
			}
		}
		protected virtual bool ShouldSerializeAxisLabelColor()
		{
			return AxisLabelColor != KDefaultAxisLabelColor;
		}
		protected virtual void ResetAxisLabelColor()
		{
			AxisLabelColor = KDefaultAxisLabelColor;
		}

		/// <summary>
		/// The setter is internal and raises no PropertyChanged, so updating this rectangle does
		/// not notify listeners.
		/// </summary>
		public Rectangle AxisLabelRectangle
		{
			get { return m_AxisLabelRectangle; }
			internal set
			{
				if(m_AxisLabelRectangle != value)
				{
					m_AxisLabelRectangle = value;
				}
			}
		}

		public virtual object Tag
		{
			get { return m_Tag; }
			set
			{
				// Both operands are object, so this compares references: boxed value types with
				// equal contents still count as different and raise the event.
				if(m_Tag != value)
				{
					m_Tag = value;

					OnPropertyChanged(new PropertyChangedEventArgs("Tag"));
				}
			}
		}
		protected virtual bool ShouldSerializeTag()
		{
			// Since the default is null, any non-null tag is reported as needing serialization.
			return Tag != KDefaultTag;
		}
		protected virtual void ResetTag()
		{
			Tag = KDefaultTag;
		}

		public virtual bool IsValueShownAsLabel
		{
			get { return m_bIsValueShownAsLabel; }
			set
			{
				if(m_bIsValueShownAsLabel != value)
				{
					m_bIsValueShownAsLabel = value;

					OnPropertyChanged(new PropertyChangedEventArgs("IsValueShownAsLabel"));
				}  
			}
		}
		protected virtual bool ShouldSerializeIsValueShownAsLabel()
		{
			return IsValueShownAsLabel != KDefaultIsValueShownAsLabel;
		}
		protected virtual void ResetIsValueShownAsLabel()
		{
			IsValueShownAsLabel = KDefaultIsValueShownAsLabel;
		}

		/// <summary>
		/// Written with no equality check and no change event; AxisLabelRectangle and this
		/// rectangle both start as Rectangle.Empty.
		/// </summary>
		public Rectangle ClientRectangle
		{
			get { return m_ClientRectangle; }
			internal set
			{
				m_ClientRectangle = value;
			}
		}
		
		#endregion

		/// <summary>
		/// Fields are assigned directly instead of through the setters, so construction raises no
		/// events; the only subscription made is to the new InkColor.
		/// </summary>
		public DataValue() : base()
		{
			m_FillColor = new InkColor(CDefaultFillColor, Color.Empty, Color.Empty, CDefaultFillColor);
			m_FillColor.PropertyChanged += new PropertyChangedEventHandler(OnFillColor_PropertyChanged);

			m_FillColorDirection = KDefaultFillColorDirection;
			m_BorderColor = KDefaultBorderColor;
			m_nBorderWidth = KDefaultBorderWidth;
			m_bIsEmpty = KDefaultIsEmpty;
			m_fValue = KDefaultValue;
			m_sValueStringFormat = KDefaultValueStringFormat;
			m_bIsValueShownAsLabel = KDefaultIsValueShownAsLabel;
			m_sLabel = KDefaultLabel;
			m_LabelForeColor = KDefaultLabelForeColor;
			m_sAxisLabel = KDefaultAxisLabel;
			m_AxisLabelColor = KDefaultAxisLabelColor;
			m_Tag = KDefaultTag;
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

		/// <summary>
		/// Handles the FillColor.PropertyChanged event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">A System.ComponentModel.PropertyChangedEventArgs that contains the event data.</param>
		private void OnFillColor_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// For example, a change to Color1 on the fill is raised as "FillColor.Color1".
			OnPropertyChanged(new PropertyChangedEventArgs("FillColor." + e.PropertyName));
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public object Clone()
		{
			// Properties are copied through the setters onto a default instance, so the clone
			// raises events only for values that differ from the defaults, and none reach anyone
			// since it has no subscribers yet.
			DataValue clone = new DataValue();

			clone.AxisLabel = this.AxisLabel;
			clone.AxisLabelColor = this.AxisLabelColor;
			clone.AxisLabelRectangle = this.AxisLabelRectangle;
			clone.BorderColor = this.BorderColor;
			clone.BorderWidth = this.BorderWidth;
			clone.ClientRectangle = this.ClientRectangle;
			// The four colors are copied into the clone's own InkColor, so later edits to the
			// original's fill do not affect the clone.
			clone.FillColor.Color1 = this.FillColor.Color1;
			clone.FillColor.Color2 = this.FillColor.Color2;
			clone.FillColor.Color3 = this.FillColor.Color3;
			clone.FillColor.Color4 = this.FillColor.Color4;
			clone.FillColorDirection = this.FillColorDirection;
			clone.IsEmpty = this.IsEmpty;
			clone.IsValueShownAsLabel = this.IsValueShownAsLabel;
			clone.Label = this.Label;
			clone.LabelForeColor = this.LabelForeColor;
			clone.ValueStringFormat = this.ValueStringFormat;
			// Only the reference is copied, so both instances share the same tag object.
			clone.Tag = this.Tag;
			clone.Value = this.Value;

			return clone;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Resets the values to its defaults.
		/// </summary>
		public virtual void Reset()
		{
			// Each ResetX goes through the setter, so an event is raised only for properties not
			// already at their default; AxisLabelRectangle, ClientRectangle and BarRectangle keep
			// their values.
			ResetAxisLabel();
			ResetAxisLabelColor();
			ResetBorderColor();
			ResetBorderWidth();
			ResetFillColor();
			ResetFillColorDirection();
			ResetIsEmpty();
			ResetIsValueShownAsLabel();
			ResetLabel();
			ResetLabelForeColor();
			ResetTag();
			ResetValue();
			ResetValueStringFormat();
		}

		#endregion
	}
}
