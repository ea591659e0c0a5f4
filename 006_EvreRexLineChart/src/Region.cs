/*
 * Abstract base for a labelled chart region holding a name, text, colors, font, alignment and
 * untyped start and end values. The public setters raise PropertyChanged only when the value
 * actually changes. Each ShouldSerializeX/ResetX pair follows the designer convention: it compares
 * against the default given in the field initializers or constructor, and restores that default.
 * Subclasses supply an empty object through NewInstance, and Clone copies every property into it.
 */
using System;
using System.Drawing;
using System.ComponentModel;

namespace EvreRex.LineChart
{
	public abstract class Region : INotifyPropertyChanged, System.IDisposable, System.ICloneable
	{
		private string m_Name;
		private string m_Text = "";
		private Color m_BackColor = Settings.KDefaultRegionBackColor;
		private Color m_ForeColor = Settings.KDefaultRegionForeColor;
		private Font m_Font = null;
		private object m_StartValue = null;
		private object m_EndValue = null;
		private EvreRex.Common.Layout.Alignment m_Alignment = EvreRex.Common.Layout.Alignment.TopRight;

		/// <summary>
		/// Must return a new, empty object of the concrete subclass, for Clone to populate.
		/// </summary>
		internal abstract Region NewInstance { get; }

		public Region(string Name) : this()
		{
			m_Name = Name;
		}

		public Region()
		{
			// Set through the setter. The name, size and style here must match ShouldSerializeFont
			// and ResetFont, or a default font would be serialized.
			Font = new Font("Tahoma", Settings.KDefaultRegionFontSize, FontStyle.Regular);
		}

		public string Name
		{
			get { return m_Name; }
			set
			{
				if (m_Name != value)
				{
					m_Name = value;
					OnPropertyChanged("Name");
				}
			}
		}
		protected virtual bool ShouldSerializeName()
		{
			return (null != Name && Name != string.Empty);
		}
		public virtual string Text
		{
			get { return m_Text; }
			set
			{
				if (m_Text != value)
				{
					m_Text = value;
					OnPropertyChanged("Text");
				}
			}
		}
		protected virtual bool ShouldSerializeText()
		{
			return Text != "";
		}
		protected virtual void ResetText()
		{
			Text = "";
		}

		public virtual Color BackColor
		{
			get { return m_BackColor; }
			set
			{
				if (m_BackColor != value)
				{
					m_BackColor = value;
					OnPropertyChanged("BackColor");
				}
			}
		}
		protected virtual bool ShouldSerializeBackColor()
		{
			return (BackColor != Settings.KDefaultRegionBackColor);
		}
		protected virtual void ResetBackColor()
		{
			BackColor = Settings.KDefaultRegionBackColor;
		}

		public virtual Color ForeColor
		{
			get { return m_ForeColor; }
			set
			{
				if (m_ForeColor != value)
				{
					m_ForeColor = value;
					OnPropertyChanged("ForeColor");
				}
			}
		}
		protected virtual bool ShouldSerializeForeColor()
		{
			return (ForeColor != Settings.KDefaultRegionForeColor);
		}
		protected virtual void ResetForeColor()
		{
			ForeColor = Settings.KDefaultRegionForeColor;
		}

		public virtual Font Font
		{
			get { return m_Font; }
			set
			{
				if (m_Font != value)
				{
					// The region owns its font: replacing it disposes the previous one. A Font
					// passed in must therefore not be disposed or shared elsewhere afterwards.
					if (m_Font != null)
						m_Font.Dispose();
					m_Font = value;
					OnPropertyChanged("Font");
				}
			}
		}
		protected virtual bool ShouldSerializeFont()
		{
			Font font = this.Font;
			// Font is serialized only when name, size or style differs from the Tahoma default.
			if (font.Name != "Tahoma") return true;
			if (font.Size != Settings.KDefaultRegionFontSize) return true;
			if (font.Style != FontStyle.Regular) return true;
			return false;
		}
		protected virtual void ResetFont()
		{
			Font = new Font("Tahoma", Settings.KDefaultRegionFontSize, FontStyle.Regular);
		}

		public virtual EvreRex.Common.Layout.Alignment Alignment
		{
			get { return m_Alignment; }
			set
			{
				if (m_Alignment != value)
				{
					m_Alignment = value;
					OnPropertyChanged("Alignment");
				}
			}
		}
		protected virtual bool ShouldSerializeAlignment()
		{
			return (Alignment != EvreRex.Common.Layout.Alignment.TopRight);
		}
		protected virtual void ResetAlignment()
		{
			Alignment = EvreRex.Common.Layout.Alignment.TopRight;
		}

		/// <summary>
		/// Unlike the public properties, the start and end values raise no change notification and
		/// compare by reference.
		/// </summary>
		internal virtual object StartValue
		{
			get { return m_StartValue; }
			set
			{
				if (m_StartValue != value)
				{
					m_StartValue = value;
				}
			}
		}
		protected virtual bool ShouldSerializeStartValue()
		{
			return (StartValue != null);
		}
		protected virtual void ResetStartValue()
		{
			StartValue = null;
		}

		internal virtual object EndValue
		{
			get { return m_EndValue; }
			set
			{
				if (m_EndValue != value)
				{
					m_EndValue = value;
				}
			}
		}
		protected virtual bool ShouldSerializeEndValue()
		{
			return (EndValue != null);
		}
		protected virtual void ResetEndValue()
		{
			EndValue = null;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string aProperty)
		{
			if (null != PropertyChanged)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(aProperty));
			}
		}

		/// <summary>
		/// Disposes the owned font and clears the field, so a second call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (m_Font != null)
			{
				m_Font.Dispose();
				m_Font = null;
			}
		}

		public object Clone()
		{
			Region Clone = this.NewInstance;
			Clone.Name = this.Name;
			Clone.Text = this.Text;
			Clone.BackColor = this.BackColor;
			Clone.ForeColor = this.ForeColor;
			// The font is cloned so each region owns its own. Sharing one instance would let
			// either region's Font setter or Dispose dispose it under the other.
			Clone.Font = Font.Clone() as Font;
			// Start and end values are copied as references, so both regions share the same
			// objects.
			Clone.StartValue = this.StartValue;
			Clone.EndValue = this.EndValue;
			Clone.Alignment = this.Alignment;
			return Clone;
		}
	}
}
