using System;
using System.ComponentModel;
using System.Drawing;
using EvreRex.Common;
using EvreRex.Common.Layout;

namespace EvreRex.LineChart
{
	/// <summary>
	/// Base of the charts: the data series, the margins around the plot area, and the order of
	/// drawing, data clipped to the plot area first and the axes over it.
	/// </summary>
	public abstract class ChartBase : DoubleBufferingControl, INotifyPropertyChanged
	{
		private DataSeriesCollection m_ChartData;
		private readonly Margins m_Margins;

		/// <summary>
		/// The plot area inside the margins, and a clip region of it.
		/// </summary>
		internal Rectangle InternalRect;
		internal System.Drawing.Region InternalClip;

		/// <summary>
		/// Milliseconds the last data pass took; reset by each pass.
		/// </summary>
		internal int TimeDrawData;

		public ChartBase()
		{
			m_Margins = new Margins(Settings.KDefaultChartBaseMarginsLeft, Settings.KDefaultChartBaseMarginsTop,
				Settings.KDefaultChartBaseMarginsRight, Settings.KDefaultChartBaseMarginsBottom);
			m_Margins.PropertyChanged += new PropertyChangedEventHandler(Margins_PropertyChanged);
			ChartData = new DataSeriesCollection(this);
			OnResize(EventArgs.Empty);
		}

		public Margins Margins
		{
			get { return m_Margins; }
		}

		public DataSeriesCollection ChartData
		{
			get { return m_ChartData; }
			set
			{
				if (!object.ReferenceEquals(m_ChartData, value))
				{
					if (m_ChartData != null)
						m_ChartData.PropertyChanged -= new PropertyChangedEventHandler(ChartData_PropertyChanged);
					m_ChartData = value;
					if (m_ChartData != null)
						m_ChartData.PropertyChanged += new PropertyChangedEventHandler(ChartData_PropertyChanged);
					OnPropertyChanged(new PropertyChangedEventArgs("ChartData"));
					RedrawForeground();
				}
			}
		}

		internal abstract void DrawAxis(Graphics gx);

		internal abstract void DrawData(Graphics gx);

		protected override void Draw(Graphics gx)
		{
			if (InternalClip != null)
				gx.Clip = InternalClip;
			DrawData(gx);
			gx.ResetClip();
			DrawAxis(gx);
		}

		private void Margins_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnResize(EventArgs.Empty);
			RedrawForeground();
		}

		private void ChartData_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(new PropertyChangedEventArgs("ChartData"));
			RedrawForeground();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && InternalClip != null)
			{
				InternalClip.Dispose();
				InternalClip = null;
			}
			base.Dispose(disposing);
		}
	}
}
