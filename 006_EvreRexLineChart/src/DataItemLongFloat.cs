namespace EvreRex.LineChart
{
	/// <summary>
	/// A data item with X = long, Y = float
	/// </summary>
	public class DataItemLongFloat : DataItem
	{
		private long m_X;
		private float m_Y;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aX">The x coordinate.</param>
		/// <param name="aY">The y coordinate.</param>
		public DataItemLongFloat(long aX, float aY)
		{
			m_X = aX;
			m_Y = aY;
		}

		#region Public Methods and Properties...
		/// <summary>
		/// Gets the x-value of the data item. (dataXAxis)
		/// </summary>
		/// <value></value>
		public override object X
		{
			get
			{
				return m_X;
			}
		}

		/// <summary>
		/// Gets the y-value of the data item. (dataYAxis)
		/// </summary>
		/// <value></value>
		public override object Y
		{
			get
			{
				return m_Y;
			}
		}
		#endregion
	}
}
