/*
 * Abstract base for a shape that subclasses draw in Draw, positioned by a bounding rectangle and
 * filled with a solid brush. Setting ShapeColor creates a new brush, and the Brush setter disposes
 * the one it replaces, so the shape owns its brush until Dispose releases it.
 */
using System;
using System.Drawing;
using System.ComponentModel;

namespace EvreRex.LineChart
{
	public abstract class Shape : IDisposable, INotifyPropertyChanged
	{
		private Rectangle m_Bounds;
		private Color m_ShapeColor;
		private SolidBrush m_Brush;

		private readonly Color DefaultColor = Color.White;
		private readonly Rectangle DefaultBounds = new Rectangle(0, 0, 20, 20);

		public abstract void Draw(Graphics gx);

		public virtual Rectangle Bounds
		{
			get { return m_Bounds; }
			set
			{
				if (m_Bounds != value)
				{
					m_Bounds = value;
					OnPropertyChanged(new PropertyChangedEventArgs("Bounds"));
				}
			}
		}

		public Color ShapeColor
		{
			get { return m_ShapeColor; }
			set
			{
				if (m_ShapeColor != value)
				{
					m_ShapeColor = value;
					Brush = new SolidBrush(value);
					OnPropertyChanged(new PropertyChangedEventArgs("ShapeColor"));
				}
			}
		}

		public virtual Point Center
		{
			// Integer division rounds down: bounds (0,0,21,21) give center (10,10).
			get { return new Point(Bounds.X + Bounds.Width / 2, Bounds.Y + Bounds.Height / 2); }
			// Keeps the size and moves the corner. For a 20x20 shape, center (50,30) puts it at
			// (40,20).
			set { Bounds = new Rectangle(value.X - Bounds.Width / 2, value.Y - Bounds.Height / 2, Bounds.Width, Bounds.Height); }
		}

		protected virtual SolidBrush Brush
		{
			get { return m_Brush; }
			set
			{
				if (m_Brush == null)
				{
					m_Brush = value;
				}
				else
				{
					m_Brush.Dispose();
					m_Brush = value;
				}
			}
		}

		public Shape()
		{
			m_ShapeColor = this.DefaultColor;
			Brush = new SolidBrush(this.DefaultColor);
			m_Bounds = new Rectangle(0, 0, 20, 20);
		}

		private bool disposed = false;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public virtual void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls do nothing after the first.
			if (!disposed)
			{
				if (m_Brush != null) m_Brush.Dispose();
				disposed = true;
			}
		}

		~Shape()
		{
			Dispose(false);
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null) PropertyChanged(this, e);
		}
	}
}
