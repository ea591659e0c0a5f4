namespace EvreRex.LineChart
{
	/// <summary>
	/// A data item with X = float, Y = float, for a LinearXAxisFloat.
	/// </summary>
	public class DataItemFloatFloat : DataItem
	{
		private float m_X;
		private float m_Y;

		public DataItemFloatFloat(float aX, float aY)
		{
			m_X = aX;
			m_Y = aY;
		}

		public override object X
		{
			get { return m_X; }
		}

		public override object Y
		{
			get { return m_Y; }
		}
	}
}
