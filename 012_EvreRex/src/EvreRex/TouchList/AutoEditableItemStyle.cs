/*
 * Abstract ItemStyle that holds a Windows Forms control for editing an item, an arbitrary EditData
 * object that derived styles may override, and an EditingFinished event that subclasses raise
 * through OnEditingFinished.
 */
using System.Windows.Forms;

namespace EvreRex.TouchList
{
    public abstract class AutoEditableItemStyle : ItemStyle
    {
        private Control m_EditControl;
        public Control EditControl
        {
            get
            {
                return m_EditControl;
            }
            set
            {
                m_EditControl = value;
            }
        }

        private object m_EditData;
        public virtual object EditData
        {
            get
            {
                return m_EditData;
            }
            set
            {
                m_EditData = value;
            }
        }

        /// <summary>
        /// Copy constructor hands the original to the base ItemStyle only, so EditControl and
        /// EditData start out null on the copy.
        /// </summary>
        public AutoEditableItemStyle(AutoEditableItemStyle original)
            : base(original)
        {
 
        }
        public AutoEditableItemStyle()
        {
        }

        private EditingEventHandler m_EditingFinished;
        public event EditingEventHandler EditingFinished
        {
            add
            {
                m_EditingFinished += value;
            }
            remove
            {
                m_EditingFinished -= value;
            }
        }

        /// <summary>
        /// Raises EditingFinished with this style as the sender; the null check makes the call a
        /// no-op when nothing has subscribed.
        /// </summary>
        protected virtual void OnEditingFinished(EditingEventArgs e)
        {
            if (m_EditingFinished != null)
                m_EditingFinished(this, e);
        }
    }
}
