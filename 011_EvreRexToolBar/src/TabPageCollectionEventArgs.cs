using System;

namespace EvreRex.ToolBar
{
    /// <summary>
    /// Summary description for TabPageCollectionEventArgs.
    /// </summary>
    public class TabPageCollectionEventArgs : EventArgs
    {
        /// <summary>
        /// Read-only after construction, so every handler sees the same index and page.
        /// </summary>
        private int m_nIndex;
        private TabPage m_TabPage;

        /// <summary>
        /// Creates new TabPageCollectionEventArgs
        /// </summary>
        /// <param name="nIndex">TabPage index</param>
        /// <param name="aTabPage">TabPage object</param>
        public TabPageCollectionEventArgs(int nIndex, TabPage aTabPage)
        {
            // The index and page are stored as given with no range or null check.
            m_nIndex = nIndex;
            m_TabPage = aTabPage;
        }

        /// <summary>
        /// Gets the TabPage index
        /// </summary>
        public int Index
        {
            get { return m_nIndex; }
        }

        /// <summary>
        /// Gets the TabPage object.
        /// </summary>
        public TabPage TabPage
        {
            get { return m_TabPage; }
        }
    }
}
