/*
 * Moves keyboard focus among on-screen keys in response to arrow presses. CreateRows divides the
 * layout into horizontal bands one smallest-key-height tall and records, for each band, the
 * indexes of the keys that overlap it, so a tall key can belong to several bands. Left and Right
 * step through a band's sorted index list. Up and Down jump to the nearest populated band and pick
 * a key there with GetBestKey and GetDistance. Navigate runs one of these moves and then moves the
 * Focussed flag from the old key to the new one. MovingSelectionFailedEventArgs only carries the
 * arrow key that was pressed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EvreRex.Keyboard
{
	internal class KeyNavigator
	{
		#region Constants

		/// <summary>
		/// Circular means a move past the first or last key or row wraps around to the other end
		/// instead of stopping.
		/// </summary>
		private const NavigationType kDefaultNavigationType = NavigationType.Circular;

		#endregion

		private enum KeyDirection
		{
			Up = 0,
			Down = 1,
			Left = 2,
			Right = 3,
		}


		#region Member Attribute

		/// <summary>
		/// The indexes stored in m_KeyTable and held in m_iCurrentKey are positions in this list;
		/// index 0 starts out focused.
		/// </summary>
		private List<Key> m_KeyList = null;
		private Int32 m_iCurrentKey = 0;

		/// <summary>
		/// Key = the row index
		/// Value = list of all KeyIndexes within the row of Key.
		/// </summary>
		private Dictionary<Int32, List<Int32>> m_KeyTable = null;
		/// <summary>
		/// Horizontal mode is read by GetNeighborKey; vertical mode is read by NavigateCurrentKeyUp
		/// and NavigateCurrentKeyDown, so changes apply from the next move.
		/// </summary>
		private NavigationType m_NavigationTypeHorizontal;
		private NavigationType m_NavigationTypeVertical;
		private Int32 m_RowHeight = Int32.MaxValue;
		/// <summary>
		/// These start at the opposite extremes so that the first row number SortKeyTable sees
		/// replaces both of them.
		/// </summary>
		private Int32 m_firstRow = Int32.MaxValue, m_lastRow = Int32.MinValue;
		/// <summary>
		/// For keys spanning several bands, this is the band Left and Right try first. SelectKey,
		/// CreateRows and a vertical move set it.
		/// </summary>
		private Int32 m_iCurrentRow = Int32.MaxValue;

		#endregion

		#region Constructor

		/// <summary>
		/// Creates a new instance of KeyNavigator.
		/// </summary>
		/// <param name="aKeyList"></param>
		public KeyNavigator(List<Key> aKeyList)
			:this(aKeyList, kDefaultNavigationType, kDefaultNavigationType)
		{
		}

		/// <summary>
		/// Creates a new instance of KeyNavigator.
		/// </summary>
		/// <param name="aKeyList"></param>
		/// <param name="aHorizontalNavigation"></param>
		/// <param name="aVerticalNavigation"></param>
		public KeyNavigator(List<Key> aKeyList, NavigationType aHorizontalNavigation, NavigationType aVerticalNavigation)
		{
			m_KeyList = aKeyList;
			m_NavigationTypeHorizontal = aHorizontalNavigation;
			m_NavigationTypeVertical = aVerticalNavigation;
			m_KeyTable = new Dictionary<int, List<Int32>>();
			CreateRows();
			CurrentKey.Focussed = true;
		}

		private void CreateRows()
		{
			// The shortest key height becomes the band height, so no key is smaller than one band.
			Int32 iMinHeight = Int32.MaxValue;
			Int32 iNewRow, iMaxRow;
			Int32 iFrom, iTo;
			List<Int32> aList;
			
			foreach(Key aKey in m_KeyList)
			{
				if (aKey.Size.Height < iMinHeight)
				{
					iMinHeight = aKey.Size.Height;
				}
			}
			m_RowHeight = iMinHeight;

			foreach (Key aKey in m_KeyList)
			{
				// Index is the value stored in the band lists and later compared with
				// m_iCurrentKey.
				aKey.Index = m_KeyList.IndexOf(aKey);

				// Each top edge is rounded to the nearest band. With band height 40, Y=70 gives
				// 70/40=1 with remainder 30 > 20, so band 2; Y=60 has remainder 20, which is not
				// above 20, so it stays band 1.
				iFrom = aKey.Location.Y;
				iNewRow = iFrom / m_RowHeight;
				if (iFrom % m_RowHeight > m_RowHeight / 2)
				{
					iNewRow++;
				}

				// The bottom edge is rounded the same way, then one is taken off for an exact or
				// near boundary. A key at Y=70 with height 80 ends at 150: 150/40=3 with remainder
				// 30, so its bands are 2..3. A key at Y=0 with height 40 ends at 40, which gives
				// 1-1=0.
				iTo = iFrom + aKey.Size.Height;
				iMaxRow = iTo / m_RowHeight;
				if (iTo % m_RowHeight <= m_RowHeight / 2)
				{
					iMaxRow--;
				}

				aKey.FirstNavigationRow = iNewRow;
        aKey.LastNavigationRow = iMaxRow;

				// The key is added to every band it covers, and missing bands are created on first
				// use.
				for (; iNewRow <= iMaxRow; iNewRow++)
				{
					aList = m_KeyTable.ContainsKey(iNewRow) ? m_KeyTable[iNewRow] : null;

					if (aList == null)
					{
						aList = new List<Int32>();
						m_KeyTable.Add(iNewRow, aList);
					}
					aList.Add(aKey.Index);
				}
			}
			// The sort must come before navigation, because GetNeighborKey relies on position
			// within a band list.
			SortKeyTable();
			m_iCurrentRow = CurrentKey.FirstNavigationRow;
		}

		private void SortKeyTable()
		{
			// Each band list is ordered by KeyLocationComparer, and GetNeighborKey takes that
			// order as left-to-right.
			KeyLocationComparer aComparer = new KeyLocationComparer(m_KeyList);

			foreach (List<Int32> aList in m_KeyTable.Values)
			{
				aList.Sort(aComparer);
			}

			
			// The band numbers can have gaps, so the first and last bands are found by scanning
			// the keys and not by counting.
			foreach (Int32 iRow in m_KeyTable.Keys)
			{
				if (iRow < m_firstRow)
				{
					m_firstRow = iRow;
				}
				if (iRow > m_lastRow)
				{
					m_lastRow = iRow;
				}
			}
		}

		#endregion

		/// <summary>
		/// Returns false for a null key or one not in the list. Returns true otherwise, even when
		/// the key was already current. Unlike the CurrentKey setter, it also moves the Focussed
		/// flag and resets the current band.
		/// </summary>
		internal bool SelectKey(Key aKey)
		{
			if (aKey == null || m_KeyList == null)
			{
				return false;
			}
			Int32 iIndex = m_KeyList.IndexOf(aKey);

			if (iIndex < 0)
			{
				return false;
			}
			if (m_iCurrentKey != iIndex)
			{
				CurrentKey.Focussed = false;
				m_iCurrentKey = iIndex;
				m_iCurrentRow = CurrentKey.FirstNavigationRow;
				CurrentKey.Focussed = true;
			}
			return true;
		}

		/// <summary>
		/// Returns true only when the current index actually changed. A blocked move or a wrap back
		/// onto the same key returns false and leaves the Focussed flags alone.
		/// </summary>
		internal bool Navigate(ArrowKey aArrowKey)
		{
			if (m_KeyList == null || m_KeyTable == null)
			{
				return false;
			}

			Int32 iOldIndex = m_iCurrentKey;

			switch (aArrowKey)
			{
				case ArrowKey.Up:
					NavigateCurrentKeyUp();
					break;

				case ArrowKey.Down:
					NavigateCurrentKeyDown();
					break;

				case ArrowKey.Left:
					NavigateCurrentKeyLeft();
					break;

				case ArrowKey.Right:
					NavigateCurrentKeyRight();
					break;

				default:
					return false;
			}

			if (m_iCurrentKey == iOldIndex)
			{
				return false;
			}
			if (m_KeyList != null)
			{
				m_KeyList[iOldIndex].Focussed = false;
				m_KeyList[m_iCurrentKey].Focussed = true;
			} else {
				return false;
			}
			return true;
		}

		/// <summary>
		/// For a one-band key, a failed lookup, which only happens at an edge in non-circular mode,
		/// leaves the key unchanged. A multi-band key first tries its current band. If that fails
		/// it gathers a neighbour from each covered band and lets GetBestKey pick the closest one,
		/// or keep the current key if there are none.
		/// </summary>
		private void NavigateCurrentKeyLeft()
		{
			Key aKey = CurrentKey;
			Int32 aiNewKey = Int32.MinValue;

			Int32 iFirstRow = aKey.FirstNavigationRow;
			Int32 iLastRow = aKey.LastNavigationRow;

			if (iFirstRow == iLastRow)
			{
				aiNewKey = GetNeighborKey(iFirstRow, KeyDirection.Left);
				if (aiNewKey >= 0)
				{
					m_iCurrentKey = aiNewKey;
					return;
				}
			}
			else
			{
				aiNewKey = GetNeighborKey(m_iCurrentRow, KeyDirection.Left);
				if (aiNewKey >= 0)
				{
					m_iCurrentKey = aiNewKey;
					return;
				}

				List<Int32> aiNewKeyCandidates = new List<Int32>();

				for (Int32 iNextRow = iFirstRow; iNextRow <= iLastRow; iNextRow++)
				{
					aiNewKey = GetNeighborKey(iNextRow, KeyDirection.Left);
					if (aiNewKey >= 0)
					{
						aiNewKeyCandidates.Add(aiNewKey);
					}
				}
				m_iCurrentKey = GetBestKey(aiNewKeyCandidates, KeyDirection.Left);
			}
		}

		/// <summary>
		/// Mirrors NavigateCurrentKeyLeft with the direction reversed.
		/// </summary>
		private void NavigateCurrentKeyRight()
		{
			Key aKey = CurrentKey;
			Int32 aiNewKey = Int32.MinValue;

			Int32 iFirstRow = aKey.FirstNavigationRow;
			Int32 iLastRow = aKey.LastNavigationRow;

			if (iFirstRow == iLastRow)
			{
				aiNewKey = GetNeighborKey(iFirstRow, KeyDirection.Right);
				if (aiNewKey >= 0)
				{
					m_iCurrentKey = aiNewKey;
					return;
				}
			}
			else
			{
				aiNewKey = GetNeighborKey(m_iCurrentRow, KeyDirection.Right);
				if (aiNewKey >= 0)
				{
					m_iCurrentKey = aiNewKey;
					return;
				}

				List<Int32> aiNewKeyCandidates = new List<Int32>();

				for (Int32 iNextRow = iFirstRow; iNextRow <= iLastRow; iNextRow++)
				{
					aiNewKey = GetNeighborKey(iNextRow, KeyDirection.Right);
					if (aiNewKey >= 0)
					{
						aiNewKeyCandidates.Add(aiNewKey);
					}
				}
				m_iCurrentKey = GetBestKey(aiNewKeyCandidates, KeyDirection.Right);
			}
		}

		/// <summary>
		/// Returns a key index, or -1 when the band edge is reached in non-circular mode. In
		/// circular mode a band holding only the current key wraps back to that same key.
		/// </summary>
		private Int32 GetNeighborKey(Int32 aRowIndex, KeyDirection aDirection)
		{
			List<Int32> aCurrentRowKeys = m_KeyTable[aRowIndex];
			Int32 iCurrentRowKeyIndex = aCurrentRowKeys.IndexOf(m_iCurrentKey);

			switch (aDirection)
			{
				case KeyDirection.Left:
					if (iCurrentRowKeyIndex > 0)
					{
						return aCurrentRowKeys[iCurrentRowKeyIndex - 1];
					}
					else
					{
						if (m_NavigationTypeHorizontal == NavigationType.Circular)
						{
							return aCurrentRowKeys[aCurrentRowKeys.Count - 1];
						}
						return -1;
					}
				case KeyDirection.Right:
					if (iCurrentRowKeyIndex < aCurrentRowKeys.Count - 1)
					{
						return aCurrentRowKeys[iCurrentRowKeyIndex + 1];
					}
					else
					{
						if (m_NavigationTypeHorizontal == NavigationType.Circular)
						{
							return aCurrentRowKeys[0];
						}
						return -1;
					}
				default:
					return -1;
			}
		}

		private void NavigateCurrentKeyUp()
		{
			Key		aKey = CurrentKey;
			List<Int32>		aiNewKeys = null;
			Int32		iTargetRow;
			Int32		iBestKey;

			// 先行調査
			Int32 iFirstNavigationRow = aKey.FirstNavigationRow;
			// Any band above the key's first band means a populated band is reachable. The
			// backward scan below must stop at m_firstRow at the latest, because that band is
			// always in the table.
			if (iFirstNavigationRow > m_firstRow)
			{
				// 自分より上の行全体から，行の高さの都合により同一行スキャン時に漏れてしまう隣接行を1行目とする
				// 2008/10/22 Starts
				// 上段3層目で障害がでないように行を見つかるまで遡る
				for (iTargetRow = iFirstNavigationRow - 1; iTargetRow >= m_firstRow; iTargetRow--)
				{
					if(m_KeyTable.ContainsKey(iTargetRow))
					{
						break;
					}
				}
				// 2008/10/22 Ends

			}
			else
			{
				// At the top band, circular mode wraps to the bottom band and linear mode leaves
				// the selection as it is.
				if (m_NavigationTypeVertical == NavigationType.Circular)
				{
					// 全体が上に存在しない場合には全体の末行を1行目とする
					iTargetRow = m_lastRow;
				}
				else
				{
					return;
				}
			}

			// Keys that also sit in the current key's first band are left out, so a tall key
			// spanning both bands cannot be chosen as the upward target.
			aiNewKeys = m_KeyTable[iTargetRow];

			List<Int32>	aiCurrentRowKeys = m_KeyTable[iFirstNavigationRow];

			List<Int32>	aiNewKeyCandidates = new List<Int32>();
			foreach (Int32 iNewKey in aiNewKeys)
			{
				if (!aiCurrentRowKeys.Contains(iNewKey))
				{
					aiNewKeyCandidates.Add(iNewKey);
				}
			}

			iBestKey = GetBestKey(aiNewKeyCandidates, KeyDirection.Up);
			// m_iCurrentRow follows the move only when a different key was chosen, so later Left
			// and Right steps start in the band that was entered.
			if (iBestKey != m_iCurrentKey)
			{
				m_iCurrentKey = iBestKey;
				m_iCurrentRow = iTargetRow;
			}
		}

		private void NavigateCurrentKeyDown()
		{
			Key		aKey = CurrentKey;
			List<Int32>	aiNewKeys = null;
			Int32		iTargetRow;
			Int32	iBestKey;

			// 先行調査
			Int32 iLastNavigationRow = aKey.LastNavigationRow;
			// Same search as NavigateCurrentKeyUp, but downward from the key's last band, with
			// wrapping to the top band.
			if (iLastNavigationRow < m_lastRow)
			{
				// 自分より下の行全体から，行の高さの都合により同一行スキャン時に漏れてしまう隣接行を1行目とする
				// 2008/10/22 Starts
				// 下段1層目で障害がでないように行を見つかるまで戻る
				for (iTargetRow = iLastNavigationRow + 1; iTargetRow <= m_lastRow; iTargetRow++)
				{
					if (m_KeyTable.ContainsKey(iTargetRow))
					{
						break;
					}
				}
				// 2008/10/22 Ends
			}
			else
			{
				if (m_NavigationTypeVertical == NavigationType.Circular)
				{
					// 全体が下に存在しない場合には全体の先頭行の行を1行目とする
					iTargetRow = m_firstRow;
				}
				else
				{
					return;
				}
			}

			aiNewKeys = m_KeyTable[iTargetRow];

			List<Int32> aiCurrentRowKeys = m_KeyTable[iLastNavigationRow];

			List<Int32>	aiNewKeyCandidates = new List<Int32>();
			foreach (Int32 iNewKey in aiNewKeys)
			{
				if (!aiCurrentRowKeys.Contains(iNewKey))
				{
					aiNewKeyCandidates.Add(iNewKey);
				}
			}

			iBestKey = GetBestKey(aiNewKeyCandidates, KeyDirection.Down);
			if (iBestKey != m_iCurrentKey)
			{
				m_iCurrentKey = iBestKey;
				m_iCurrentRow = iTargetRow;
			}
		}

		/// <summary>
		/// Candidates whose aim point lies horizontally inside the current key win over the rest.
		/// Until one is seen, any closer key or the first aligned key takes the lead. After that,
		/// only aligned keys that are closer replace it. Example: A at 50 (not aligned), then B at
		/// 80 (aligned), then C at 60 (aligned) leaves C. A null or empty list returns the current
		/// key.
		/// </summary>
		private Int32 GetBestKey(List<Int32> aList, KeyDirection aKeyDir)
		{
			bool bBetterPositionFound = false;
			if (aList != null)
			{
				Int32 iMinDistance = Int32.MaxValue;
				Int32 iBestAim = m_iCurrentKey;
				foreach (Int32 iNewKey in aList)
				{
					bool bBetterPosition = false;
					Int32 iDistance = GetDistance(iNewKey, aKeyDir, out bBetterPosition);

					if (bBetterPositionFound)
					{
						if (bBetterPosition && iDistance < iMinDistance)
						{
							iMinDistance = iDistance;
							iBestAim = iNewKey;
						}
					}
					else
					{
						if (iDistance < iMinDistance || bBetterPosition)
						{
							iMinDistance = iDistance;
							iBestAim = iNewKey;
							if (bBetterPosition)
							{
								bBetterPositionFound = true;
							}
						}
					}
				}
				return iBestAim;
			}
			return m_iCurrentKey;
		}

		/// <summary>
		/// Measures from the current key's edge midpoint facing the move to the candidate's
		/// opposite edge midpoint. For Up, from (100,50) to (130,10) gives dx=-30 and dy=40, so 50,
		/// truncated to an integer. aBetterPosition can only become true for vertical moves.
		/// </summary>
		private Int32 GetDistance(Int32 aiNewKey, KeyDirection aDirection, out bool aBetterPosition)
		{
			Key aFromKey = CurrentKey;
			Point aFrom, aTo;
			Double aHorizontal, aVertical;

			switch (aDirection)
			{
				case KeyDirection.Up:
					aFrom = aFromKey.TopCenter;
					aTo = m_KeyList[aiNewKey].BottomCenter;
					break;
				case KeyDirection.Down:
					aFrom = aFromKey.BottomCenter;
					aTo = m_KeyList[aiNewKey].TopCenter;
					break;
				case KeyDirection.Left:
					aFrom = aFromKey.LeftCenter;
					aTo = m_KeyList[aiNewKey].RightCenter;
					break;
				case KeyDirection.Right:
					aFrom = aFromKey.RightCenter;
					aTo = m_KeyList[aiNewKey].LeftCenter;
					break;
				default:
					aBetterPosition = false;
					return Int32.MaxValue;
			}
			aBetterPosition = false;

			if (aDirection == KeyDirection.Up 
				|| aDirection == KeyDirection.Down)
			{
					// Both comparisons are strict, so a candidate centred exactly on the current
					// key's left or right edge does not count as aligned.
					if (aFromKey.Left < aTo.X && aTo.X < aFromKey.Right)
					{
						aBetterPosition = true;
					}
			}

			aHorizontal = aFrom.X - aTo.X;
			aVertical = aFrom.Y - aTo.Y;
			return (Int32)Math.Sqrt(aHorizontal * aHorizontal + aVertical * aVertical);
		}

		#region Properties

		internal Key CurrentKey
		{
			get
			{
				// Returns null when there is no list or the index is beyond its end.
				if (m_KeyList != null && m_iCurrentKey < m_KeyList.Count)
				{
					return m_KeyList[m_iCurrentKey];
				}
				return null;
			}
			set
			{
				// Only the index is changed here; Focussed flags and m_iCurrentRow are not
				// touched.
				if (m_KeyList != null && m_iCurrentKey != m_KeyList.IndexOf(value))
				{
					m_iCurrentKey = m_KeyList.IndexOf(value);
				}
			}
		}

		internal NavigationType NavigationTypeVertical
		{
			get
			{
				return m_NavigationTypeVertical;
			}
			set
			{
				if (m_NavigationTypeVertical != value)
				{
					m_NavigationTypeVertical = value;
				}
			}
		}

		internal NavigationType NavigationTypeHorizontal
		{
			get
			{
				return m_NavigationTypeHorizontal;
			}
			set
			{
				if (m_NavigationTypeHorizontal != value)
				{
					m_NavigationTypeHorizontal = value;
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// EventArgs for MovingSelectionFailed
	/// </summary>
	public class MovingSelectionFailedEventArgs : EventArgs
	{
		// Members
		private ArrowKey	m_LastPressedArrowKey;

		/// <summary>
		/// Simple ctor
		/// </summary>
		public MovingSelectionFailedEventArgs(ArrowKey anArrowKey)
		{
			// Stores the arrow key for the read-only LastPressedArrowKey property; there is no
			// setter.
			m_LastPressedArrowKey = anArrowKey;
		}

		/// <summary>
		/// アローキーの最後に押されたキー
		/// </summary>
		public ArrowKey LastPressedArrowKey
		{
			get
			{
				return m_LastPressedArrowKey;
			}
		}

	}
}
