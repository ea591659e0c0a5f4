using System;
using System.Drawing;
using EvreRex.Common.Drawing;
using EvreRex.Common.Layout;
using System.ComponentModel;

namespace EvreRex.ToolBar
{
	/// <summary>
	/// Information about the Cursor
	/// </summary>
	public class CursorSettings : INotifyPropertyChanged
	{
		/// <summary>
		/// Default Background
		/// </summary>
		private EvreRex.Common.Drawing.InkColor CDefaultCursorBackground = new EvreRex.Common.Drawing.InkColor(
			System.Drawing.Color.White,
			Color.Empty,
			Color.Empty,
			Color.Gray );

		/// <summary>
		/// Default CursorColor
		/// </summary>
		private Color CDefaultCursorColor = Color.White;

		/// <summary>
		/// Default Border color
		/// </summary>
		private Color CDefaultBorderColor = Color.White;

		/// <summary>
		/// Specifies whether gradient painting should be used or not
		/// </summary>
		private bool m_bUseGradient;

		/// <summary>
		/// Border color
		/// </summary>
		private Color m_BorderColor;

		/// <summary>
		/// Default UseGradient value
		/// </summary>
		private bool CDefaultUseGradient = true;

		/// <summary>
		/// Default CursorRadius value
		/// </summary>
		private int CDefaultCursorRadius = 5;

		/// <summary>
		/// Default Margins
		/// </summary>
		private Margins CDefaultMargins = new Margins(3, 3, 3, 3);

		/// <summary>
		/// Color of the cursor.
		/// </summary>
		private Color m_CursorColor;

		/// <summary>
		/// The ink used to draw the background
		/// </summary>
		private EvreRex.Common.Drawing.InkColor m_CursorBackground;

		/// <summary>
		/// Corner radius of the cursor
		/// </summary>
		private int m_nCursorRadius;

		/// <summary>
		/// The margins of the Cursor.
		/// </summary>
		private EvreRex.Common.Layout.Margins m_Margins;

		/// <summary>
		/// Initializes the default properties of the Cursor.
		/// </summary>
		public CursorSettings()
		{
			// A separate instance from CDefaultMargins, so edits made through Margins never touch
			// the object the reset and serialization checks compare against.
			m_Margins = new Margins(CDefaultMargins);
			// Edits to a single side of the margins are re-raised here as "Margins", so listeners
			// need only watch this object.
			m_Margins.PropertyChanged += new PropertyChangedEventHandler(OnMarginsPropertyChanged);
			// Built from the default's colours rather than sharing that instance. If it were
			// shared, ResetCursorBackground and ShouldSerializeCursorBackground would compare an
			// object with itself.
			m_CursorBackground = new InkColor(
				CDefaultCursorBackground.Color1,
				CDefaultCursorBackground.Color2,
				CDefaultCursorBackground.Color3,
				CDefaultCursorBackground.Color4);
			m_CursorBackground.PropertyChanged += new PropertyChangedEventHandler(OnCursorBackgroundPropertyChanged);
			// These literals match the initial CDefaultCursorBackground. SetDefaultValues of this
			// class changes only CDefaultCursorBackground, not these.
			m_CursorBackground.SetDefaultValues(
				System.Drawing.Color.White,
				System.Drawing.Color.Empty,
				System.Drawing.Color.Empty,
				System.Drawing.Color.Gray);

			// Set through the properties, but no handler can be attached yet, so no notification
			// reaches anyone.
			CursorRadius = CDefaultCursorRadius;
			BorderColor = CDefaultBorderColor;
			UseGradient = CDefaultUseGradient;
			CursorColor = CDefaultCursorColor;
		}

		/// <summary>
		/// Allowes user to set new default values
		/// </summary>
		/// <param name="aBorderColor">Border color</param>
		/// <param name="aCursorBackground">Default background</param>
		/// <param name="aCursorColor">Color of the cursor</param>
		/// <param name="nCursorRadius">Radius of the corner of the cursor</param>
		/// <param name="aMargins">Default margins</param>
		/// <param name="bUseGradient">Specifies whether gradient painting should be used</param>
		public void SetDefaultValues(
			Color aBorderColor, 
			EvreRex.Common.Drawing.InkColor aCursorBackground,
			Color aCursorColor,
			int nCursorRadius,
			Margins aMargins,
			bool bUseGradient)
		{
			// Only the defaults change; current values stay until a Reset method runs. The
			// ShouldSerialize results shift at once. aCursorBackground and aMargins must not be
			// null, since both are dereferenced.
			CDefaultBorderColor = aBorderColor;
			CDefaultCursorBackground = new EvreRex.Common.Drawing.InkColor(
				aCursorBackground.Color1,
				aCursorBackground.Color2,
				aCursorBackground.Color3,
				aCursorBackground.Color4);
			CDefaultCursorColor = aCursorColor;
			CDefaultCursorRadius = nCursorRadius;
			CDefaultMargins = new Margins(aMargins);
			CDefaultUseGradient = bUseGradient;
		}

		#region Margins
		/// <summary>
		/// The margins of the cursor.
		/// </summary>
		[
		Category("Layout"),
		Description("Specifies horizontal and vertical margins for the cursor.")
		]
		public Margins Margins
		{
			get
			{
				return m_Margins;
			}
			set
			{
				// Detach from the old instance, or its later edits would still be reported as
				// changes of this cursor.
				if(m_Margins != null)
				{
					m_Margins.PropertyChanged -= new PropertyChangedEventHandler(OnMarginsPropertyChanged);
				}

				m_Margins = value;
					
				// Null is stored without a subscription.
				if(value != null)
				{
					m_Margins.PropertyChanged += new PropertyChangedEventHandler(OnMarginsPropertyChanged);
				}
				
				// Raised on every assignment, even when the same instance is assigned again.
				OnPropertyChanged( new PropertyChangedEventArgs( "Margins" ) );
			}
		}
		
		/// <summary>
		/// Reset the Margins property.
		/// </summary>
		protected virtual void ResetMargins()
		{
			// Replaces the instance instead of editing it. A caller still holding the old Margins
			// no longer affects this cursor.
			Margins = new Margins(CDefaultMargins);
		}

		/// <summary>
		/// Called to determine if the Margins property should be serialized. 
		/// </summary>
		/// <returns>true if the property differs from its default value; otherwise false.</returns>
		protected virtual bool ShouldSerializeMargins()
		{
			// Compares side by side, since Margins and CDefaultMargins are never the same object
			// after construction or reset.
			return 
				(Margins.Left != CDefaultMargins.Left) || 
				(Margins.Right != CDefaultMargins.Right) || 
				(Margins.Top != CDefaultMargins.Top) || 
				(Margins.Bottom != CDefaultMargins.Bottom);

		}
		#endregion
		
		#region CursorRadius
		/// <summary>
		/// Radius of the corners of the cursor.
		/// </summary>
		[
		Category("Layout"),
		Description("Radius of the corners of the cursor.")
		]
		public int CursorRadius
		{
			set
			{
				// No equality or range check, so every assignment raises a notification and any
				// int, including a negative one, is kept.
				m_nCursorRadius = value;
				OnPropertyChanged( new PropertyChangedEventArgs("CursorRadius"));
			}
			get
			{
				return m_nCursorRadius;
			}
		}
		
		/// <summary>
		/// Reset the CursorRadius property.
		/// </summary>
		protected virtual void ResetCursorRadius()
		{
			CursorRadius = CDefaultCursorRadius;
		}
		
		/// <summary>
		/// Called to determine if the CursorRadius property should be serialized. 
		/// </summary>
		/// <returns>true if the property differs from its default value; otherwise false.</returns>
		protected virtual bool ShouldSerializeCursorRadius()
		{
			return CursorRadius != CDefaultCursorRadius;
		}
		#endregion
		
		#region CursorBackground
		/// <summary>
		/// Ink which fills the background of the cursor.
		/// </summary>
		[
		Category("Ink"),
		Description("Fill Ink of the Cursor.")
		]
		public InkColor CursorBackground
		{
			// Read-only: the instance created in the constructor is kept for the object's
			// lifetime. Changes are made to its colours and forwarded as "CursorBackground".
			get
			{
				return m_CursorBackground;
			}
		}
		
		/// <summary>
		/// Reset the CursorBackground property.
		/// </summary>
		protected virtual void ResetCursorBackground()
		{
			// Set colour by colour on the existing instance, so the subscription made in the
			// constructor is kept.
			CursorBackground.Color1 = CDefaultCursorBackground.Color1;
			CursorBackground.Color2 = CDefaultCursorBackground.Color2;
			CursorBackground.Color3 = CDefaultCursorBackground.Color3;
			CursorBackground.Color4 = CDefaultCursorBackground.Color4;
		}
		
		/// <summary>
		/// Called to determine if the CursorBackground property should be serialized. 
		/// </summary>
		/// <returns>true if the property differs from its default value; otherwise false.</returns>
		protected virtual bool ShouldSerializeCursorBackground()
		{
			return 
				CursorBackground.Color1 != CDefaultCursorBackground.Color1 ||
				CursorBackground.Color2 != CDefaultCursorBackground.Color2 ||
				CursorBackground.Color3 != CDefaultCursorBackground.Color3 ||
				CursorBackground.Color4 != CDefaultCursorBackground.Color4;
		}	
		#endregion
		
		#region Border color
		/// <summary>
		/// Border color of the cursor.
		/// </summary>
		[
		Category("Color"),
		Description("Border color of the cursor.")
		]
		public Color BorderColor 
		{	
			set	
			{
				// An equal value raises nothing. System.Drawing.Color equality also compares name
				// and known-colour state, so Color.White and an ARGB-built white count as
				// different here.
				if( BorderColor != value )
				{
					m_BorderColor = value;
					OnPropertyChanged( new PropertyChangedEventArgs( "BorderColor" ) );
				}
			}
			get	
			{
				return m_BorderColor;
			}	
		}

		/// <summary>
		/// Reset the BorderColor property.
		/// </summary>
		protected virtual void ResetBorderColor()
		{
			BorderColor = CDefaultBorderColor;
		}
	
		/// <summary>
		/// Called to determine if the BorderColor property should be serialized. 
		/// </summary>
		/// <returns>true if the property differs from its default value; otherwise false.</returns>
		protected virtual bool ShouldSerializeBorderColor()
		{
			return BorderColor != CDefaultBorderColor;
		}
		#endregion
	
		#region UseGradient
		/// <summary>
		/// Specifies whether gradient painting should be used or not
		/// </summary>
		[
		Category("Use Gradient"),
		Description("Specifies whether gradient painting should be used or not.")
		]
		public bool UseGradient
		{
			set
			{
				// Unlike BorderColor, every assignment raises a notification.
				m_bUseGradient = value;
				OnPropertyChanged( new PropertyChangedEventArgs( "UseGradient" ) );
			}
			get
			{
				return m_bUseGradient;
			}
		}
		
		/// <summary>
		/// Reset the UseGradient property.
		/// </summary>
		protected virtual void ResetUseGradient()
		{
			UseGradient = CDefaultUseGradient;
		}
		
		/// <summary>
		/// Called to determine if the UseGradient property should be serialized. 
		/// </summary>
		/// <returns>true if the property differs from its default value; otherwise false.</returns>
		protected virtual bool ShouldSerializeUseGradient()
		{
			return UseGradient != CDefaultUseGradient;
		}
		#endregion
	
		#region CursorColor
		/// <summary>
		/// Color of the cursor
		/// </summary>
		public Color CursorColor
		{
			set
			{
				if( CursorColor != value )
				{
					m_CursorColor = value;
					OnPropertyChanged( new PropertyChangedEventArgs( "CursorColor" ) );
				}
			}
			get
			{
				return m_CursorColor;
			}
		}
		
		/// <summary>
		/// Reset the CursorColor property.
		/// </summary>
		protected virtual void ResetCursorColor()
		{
			CursorColor = CDefaultCursorColor;
		}

		/// <summary>
		/// Called to determine if the CursorColor property should be serialized. 
		/// </summary>
		/// <returns>true if the property differs from its default value; otherwise false.</returns>
		protected virtual bool ShouldSerializeCursorColor()
		{
			return CursorColor != CDefaultCursorColor;
		}
		#endregion
	
		/// <summary>
		/// String represention of CursorSettings
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "Cursor Settings";
		}

		/// <summary>
		/// Resets all the cursor properties.
		/// </summary>
		public virtual void ResetCursorSettings()
		{
			// Each reset raises its own notifications, so listeners may receive several events,
			// one per property or more.
			ResetBorderColor();
			ResetCursorBackground();
			ResetCursorColor();
			ResetCursorRadius();
			ResetMargins();
			ResetUseGradient();
		}

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Default handler of the event PropertyChanged
        /// </summary>
        /// <param name="e">Additional information for the event.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, e);
        }
        #endregion

		/// <summary>
		/// Forwards any change inside the margins under the single name "Margins".
		/// </summary>
		private void OnMarginsPropertyChanged(object sender, EventArgs e)
		{
			OnPropertyChanged(new PropertyChangedEventArgs("Margins"));
		}

		private void OnCursorBackgroundPropertyChanged(object sender, EventArgs e)
		{
			OnPropertyChanged(new PropertyChangedEventArgs("CursorBackground"));
		}

	}
}
