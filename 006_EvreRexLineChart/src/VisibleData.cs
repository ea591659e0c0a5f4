using EvreRex.Common;

namespace EvreRex.LineChart
{
	/// <summary>
	/// This class represents a data point that is visible (and thereby requires highlighting).
	/// </summary>
	internal class VisibleData
	{
		#region Private Fields
		/// <summary>
		/// Local property storage.
		/// </summary>
		private int m_X;
		private int m_Y;
		private int m_DataSeriesIndex;
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the VisibleData class using the X and Y coordinates and the index to the DataSeries that this visible data point belongs to.
		/// </summary>
		/// <param name="aX">The X coordinate value of the visible data point.</param>
		/// <param name="aY">The Y coordinate value of the visible data point.</param>
		/// <param name="aiDataSeries">The index of the DataSeries this data point belongs to.</param>
		public VisibleData(int aX, int aY, int aiDataSeries)
		{
			// Construction goes through the same setters as later updates, so any rule added to a
			// setter also applies to new instances.
			X = aX;
			Y = aY;
			// The index is stored exactly as given, with no range check against the chart's series
			// here, so callers must pass an index that is valid for the chart.
			DataSeriesIndex = aiDataSeries;
		}
		#endregion

        #region Public Properties
        /// <summary>
        /// Gets and sets the X coordinate value of the visible data point on the chart.
        /// </summary>
        public int X
		{
			get { return m_X; }
			set
			{
				// Nothing but the field changes here; no event is raised and no redraw is
				// triggered when a coordinate is updated.
				if (m_X != value)
				{
					m_X = value;
				}
			}
		}

        /// <summary>
        /// Gets and sets the Y coordinate value of the visible data point on the chart.
        /// </summary>
        public int Y
		{
			get { return m_Y; }
			set
			{
				if (m_Y != value)
				{
					m_Y = value;
				}
			}
		}

        /// <summary>
        /// Gets and sets the Data Series index that this visible data point belongs to.
        /// </summary>
        public int DataSeriesIndex
		{
			get { return m_DataSeriesIndex; }
			set
			{
				if (m_DataSeriesIndex != value)
				{
					m_DataSeriesIndex = value;
				}
			}
		}
        #endregion
    }
}
