using System;

namespace EvreRex.TouchList
{
	/// <summary>
	/// Carries the old and new index. Cancel is the only writable member and starts as false.
	/// </summary>
	public class IndexEventArgs : System.EventArgs
	{
		public IndexEventArgs(int nOldIndex, int nNewIndex)
		{
			m_nOldIndex = nOldIndex;
			m_nNewIndex = nNewIndex;
		}

		private int m_nOldIndex;
		public int OldIndex
		{
			get
			{
				return m_nOldIndex;
			}
		}

		private int m_nNewIndex;
		public int NewIndex
		{
			get
			{
				return m_nNewIndex;
			}
		}

		/// <summary>
		/// Set "Cancel" to true, if you want to prevent editing of touch list
		/// </summary>
		public bool Cancel = false;
	}
}
