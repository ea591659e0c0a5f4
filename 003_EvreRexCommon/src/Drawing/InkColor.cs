using System.ComponentModel;
using System.Drawing;

namespace EvreRex.Common.Drawing
{
	
	/// <summary>
	/// Objects of this class store the gradient information for the ink
	/// </summary>
	public class InkColor : System.ComponentModel.INotifyPropertyChanged
	{
		
		private PropertyChangedEventHandler m_PropertyChanged;
		
		/// <summary>
		/// When a property is changed an event is raised
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler current = this.m_PropertyChanged;
				PropertyChangedEventHandler previous;
				do {
					previous = current;
					PropertyChangedEventHandler combined = (PropertyChangedEventHandler)System.Delegate.Combine(previous, value);
					// CompareExchange stores the combined delegate only if the field still holds
					// the one read; if another thread changed it in between, the loop retries with
					// the newer value so no subscriber is lost.
					current = System.Threading.Interlocked.CompareExchange(ref m_PropertyChanged, combined, previous);
				} while ((object)current != (object)previous);
			}
			remove
			{
				PropertyChangedEventHandler current = this.m_PropertyChanged;
				PropertyChangedEventHandler previous;
				do {
					previous = current;
					PropertyChangedEventHandler remaining = (PropertyChangedEventHandler)System.Delegate.Remove(previous, value);
					// Same retry loop as add. Removing a handler that was never added leaves the
					// list unchanged.
					current = System.Threading.Interlocked.CompareExchange(ref m_PropertyChanged, remaining, previous);
				} while ((object)current != (object)previous);
			}
		}

		/// <summary>
		/// Is triggered when a property is changed, triggers a new event
		/// </summary>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// The event is raised only when at least one handler is attached.
			if ((m_PropertyChanged != null))
			{
				m_PropertyChanged(this, e);
			}
		}
		
		private Color m_Color1;
		
		private Color m_Color2;
		
		private Color m_Color3;
		
		private Color m_Color4;
		
		#region Gradient Colors
		
		/// <summary>
		/// Gets or sets the first gradient color of a GDI+ gradient on ink strokes
		/// </summary>
		public Color Color1
		{
			get
			{
				return this.m_Color1;
			}
			set
			{
				// Setting the current value again raises no event; only a real change is reported.
				if ((this.m_Color1 != value))
				{
					this.m_Color1 = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs("Color1"));
				}
			}
		}
		
		
		/// <summary>
		/// Determine whether a Color property value differs from its default value.
		/// </summary>
		protected virtual bool ShouldSerializeColor1()
		{
			// Requires DefaultColors to be set by the four-colour constructor or SetDefaultValues;
			// after the parameterless constructor it is null.
			return !this.Color1.Equals(this.DefaultColors.Color1);
		}
		
		/// <summary>
		/// Reset the value of a Color property to its default value.
		/// </summary>
		protected virtual void ResetColor1()
		{
			// Goes through the setter, so an event fires only if the colour actually changes.
			this.Color1 = DefaultColors.Color1;
		}
		
		/// <summary>
		/// Gets or sets the second gradient color of a GDI+ gradient on ink strokes
		/// </summary>
		public Color Color2
		{
			get
			{
				return this.m_Color2;
			}
			set
			{
				if ((this.m_Color2 != value))
				{
					this.m_Color2 = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs("Color2"));
				}
			}
		}
		
		
		/// <summary>
		/// Determine whether a Color property value differs from its default value.
		/// </summary>
		protected virtual bool ShouldSerializeColor2()
		{
			return !this.Color2.Equals(this.DefaultColors.Color2);
		}
		
		/// <summary>
		/// Reset the value of a Color property to its default value.
		/// </summary>
		protected virtual void ResetColor2()
		{
			this.Color2 = DefaultColors.Color2;
		}
		
		
		/// <summary>
		/// Gets or sets the third gradient color of a GDI+ gradient on ink strokes
		/// </summary>
		public Color Color3
		{
			get
			{
				return this.m_Color3;
			}
			set
			{
				if ((this.m_Color3 != value))
				{
					this.m_Color3 = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs("Color3"));
				}
			}
		}
		
		
		/// <summary>
		/// Determine whether a Color property value differs from its default value.
		/// </summary>
		protected virtual bool ShouldSerializeColor3()
		{
			return !this.Color3.Equals(this.DefaultColors.Color3);
		}
		
		/// <summary>
		/// Reset the value of a Color property to its default value.
		/// </summary>
		protected virtual void ResetColor3()
		{
			this.Color3 = DefaultColors.Color3;
		}
		
		
		/// <summary>
		/// Gets or sets the fourth gradient color of a GDI+ gradient on ink strokes
		/// </summary>
		public Color Color4
		{
			get
			{
				return this.m_Color4;
			}
			set
			{
				if ((this.m_Color4 != value))
				{
					this.m_Color4 = value;
					this.OnPropertyChanged(new PropertyChangedEventArgs("Color4"));
				}
			}
		}
		
		
		/// <summary>
		/// Determine whether a Color property value differs from its default value.
		/// </summary>
		protected virtual bool ShouldSerializeColor4()
		{
			return !this.Color4.Equals(this.DefaultColors.Color4);
		}
		
		/// <summary>
		/// Reset the value of a Color property to its default value.
		/// </summary>
		protected virtual void ResetColor4()
		{
			this.Color4 = DefaultColors.Color4;
		}
		
		#endregion
		
		/// <summary>
		/// Initializes the variables InkColor.
		/// </summary>
		public InkColor()
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the InkColor class.
		/// </summary>
		public InkColor(Color aColor1, Color aColor2, Color aColor3, Color aColor4)
		{
			// Defaults are all Color.Empty, so any colour passed in that is not Empty counts as
			// changed and is saved.
			DefaultColors = new InkColor();
			DefaultColors.Color1 = Color.Empty;
			Color1 = aColor1;
			DefaultColors.Color2 = Color.Empty;
			Color2 = aColor2;
			DefaultColors.Color3 = Color.Empty;
			Color3 = aColor3;
			DefaultColors.Color4 = Color.Empty;
			Color4 = aColor4;
		}
		
		/// <summary>
		/// Sets the default values for the colors, only used in design mode.
		/// </summary>
		public void SetDefaultValues(Color aColor1, Color aColor2, Color aColor3, Color aColor4)
		{
			// Reuses an existing defaults object so earlier references to it stay valid.
			if ((this.DefaultColors == null))
			{
				DefaultColors = new InkColor();
			}
			
			DefaultColors.Color1 = aColor1;
			// Default and current value are set alike, so afterwards nothing is saved until a
			// colour is changed.
			Color1 = aColor1;
			DefaultColors.Color2 = aColor2;
			Color2 = aColor2;
			DefaultColors.Color3 = aColor3;
			Color3 = aColor3;
			DefaultColors.Color4 = aColor4;
			Color4 = aColor4;
		}
		
		/// <summary>
		/// The defaults object has no defaults of its own; its field stays null.
		/// </summary>
		internal InkColor DefaultColors;
		
		/// <summary>
		/// Tells whether the InkColor contains Vista-Like transparency Values
		/// </summary>
		public override string ToString()
		{
			// Vista style needs both middle colours set. For example, if Color2 is set and Color3
			// is Empty, the result is the plain gradient.
			if ((m_Color2.Equals(Color.Empty) || m_Color3.Equals(Color.Empty)))
			{
				return "Gradient Colors (Color1 -> Color4)";
			}
			else
			{
				return "Vista Colors";
			}
		}
	}
}
