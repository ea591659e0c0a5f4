/*
 * Event data carrying a single read-only ItemChangeType, fixed when the object is built.
 */
using System;

namespace EvreRex.TouchList
{
    #region ItemChangedEventArgs
    public class ItemChangedEventArgs : EventArgs
    {
        private ItemChangeType m_ItemChangeType;

        public ItemChangedEventArgs(ItemChangeType aType)
        {
            m_ItemChangeType = aType;
        }

        public ItemChangeType ChangeType
        {
            get
            {
                return m_ItemChangeType;
            }
        }
    }
    #endregion
}
