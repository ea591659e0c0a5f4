using System.ComponentModel;
using System.Drawing;
namespace EvreRex.LineChart
{
	///<summary>
	/// Used to configure the limit lines <see cref="LimitLine"/>
	///</summary>
	public abstract class LimitLine : System.ComponentModel.INotifyPropertyChanged
	{
		private object m_CorrespondingValue = null;
		private Color m_Color = Settings.KDefaultLimitLineColor;
		/// <summary>
		/// Starts at Settings.KDefaultLimitLineWidth (3), the default ShouldSerializeWidth and ResetWidth use.
		/// </summary>
		private int m_Width = Settings.KDefaultLimitLineWidth;
		private bool m_bDisplayLabel = true;
		private Color m_LabelForegroundColor = Color.Black;
		private Color m_LabelBackgroundColor = Color.White;

		///<summary>
		/// Gets or sets label foreground color
		///</summary>
		public Color LabelForegroundColor
		{
			get { return m_LabelForegroundColor; }
			set
			{
				// Setters raise PropertyChanged only on an actual change, so assigning the current
				// value triggers no redraw.
				if (m_LabelForegroundColor != value)
				{
					m_LabelForegroundColor = value;
					OnPropertyChanged("LabelForegroundColor");
				}
			}
		}

		private Color m_DefaultLabelForegroundColor = Color.Black;
		///<summary>
		/// <seealso cref="LabelForegroundColor"/>
		///</summary>
		protected virtual bool ShouldSerializeLabelForegroundColor()
		{
			// The designer finds ShouldSerialize and Reset methods by name, so renaming a property
			// also means renaming its pair of methods.
			return m_LabelForegroundColor != m_DefaultLabelForegroundColor;
		}

		///<summary>
		/// <seealso cref="LabelForegroundColor"/>
		///</summary>
		protected virtual void ResetLabelForegroundColor()
		{
			LabelForegroundColor = m_DefaultLabelForegroundColor;
		}

		///<summary>
		/// Gets or sets label background color
		///</summary>
		public Color LabelBackgroundColor
		{
			get { return m_LabelBackgroundColor; }
			set
			{
				if (m_LabelBackgroundColor != value)
				{
					m_LabelBackgroundColor = value;
					OnPropertyChanged("LabelBackgroundColor");
				}
			}
		}

		private Color m_DefaultLabelBackgroundColor = Color.White;
		///<summary>
		/// <seealso cref="LabelBackgroundColor"/>
		///</summary>
		protected virtual bool ShouldSerializeLabelBackgroundColor()
		{
			return m_LabelBackgroundColor != m_DefaultLabelBackgroundColor;
		}

		///<summary>
		/// <seealso cref="LabelBackgroundColor"/>
		///</summary>
		protected virtual void ResetLabelBackgroundColor()
		{
			LabelBackgroundColor = m_DefaultLabelBackgroundColor;
		}

		///<summary>
		/// Gets or sets line color
		///</summary>
		public virtual Color Color
		{
			get { return m_Color; }
			set
			{
				if (m_Color != value)
				{
					m_Color = value;
					OnPropertyChanged("Color");
				}
			}
		}
		///<summary>
		/// <seealso cref="Color"/>
		///</summary>
		protected virtual bool ShouldSerializeColor()
		{
			// Uses the same constant as the field initializer and ResetColor, so all three must
			// stay in step.
			return Color != Settings.KDefaultLimitLineColor;
		}

		///<summary>
		/// <seealso cref="Color"/>
		///</summary>
		protected virtual void ResetColor()
		{
			Color = Settings.KDefaultLimitLineColor;
		}

		///<summary>
		/// Gets or sets line width
		///</summary>
		public virtual int Width
		{
			get { return m_Width; }
			set
			{
				if (m_Width != value)
				{
					m_Width = value;
					OnPropertyChanged("Width");
				}
			}
		}
		///<summary>
		/// <seealso cref="Width"/>
		///</summary>
		protected virtual bool ShouldSerializeWidth()
		{
			return Width != Settings.KDefaultLimitLineWidth;
		}

		///<summary>
		/// <seealso cref="Width"/>
		///</summary>
		protected virtual void ResetWidth()
		{
			Width = Settings.KDefaultLimitLineWidth;
		}

		///<summary>
		/// Gets or sets if the limit line's label should be displayed
		///</summary>
		public virtual bool DisplayLabel
		{
			get { return m_bDisplayLabel; }
			set
			{
				if (m_bDisplayLabel != value)
				{
					m_bDisplayLabel = value;
					OnPropertyChanged("DisplayLabel");
				}
			}
		}


		///<summary>
		/// <seealso cref="DisplayLabel"/>
		///</summary>
		protected virtual bool ShouldSerializeDisplayLabel()
		{
			// True is the default, so only a hidden label gets written out.
			return !DisplayLabel;
		}

		///<summary>
		/// <seealso cref="DisplayLabel"/>
		///</summary>
		protected virtual void ResetDisplayLabel()
		{
			DisplayLabel = true;
		}


		internal virtual object CorrespondingValue
		{
			set
			{
				// On object this compares references, so a new boxed copy of an equal value still
				// replaces the stored one. Unlike the other setters, no PropertyChanged is raised
				// here.
				if (m_CorrespondingValue != value)
				{
					m_CorrespondingValue = value;
				}
			}
			get { return m_CorrespondingValue; }
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string aProperty)
		{
			// With no subscribers, nothing is raised.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(aProperty));
		}
		#endregion
	}
}
