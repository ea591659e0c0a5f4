using System;

namespace EvreRex.LineChart
{
	/// <summary>
	/// A data item with X = DateTime, Y = float
	/// </summary>
	public class DataItemDateTimeFloat : DataItem
	{
		private DateTime m_X;
		private float m_Y;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aX">The x value.</param>
		/// <param name="aY">The y value.</param>
		public DataItemDateTimeFloat(DateTime aX, float aY)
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
			get { return m_X; }
		}

		/// <summary>
		/// Gets the y-value of the data item. (dataYAxis)
		/// </summary>
		/// <value></value>
		public override object Y
		{
			get { return m_Y; }
		}
		#endregion  
	}
}
