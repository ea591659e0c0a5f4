/*
 * Abstract ItemStyle that adds only a settable Windows Forms editing control, with no edit data or
 * completion event.
 */
using System.Windows.Forms;

namespace EvreRex.TouchList
{
    public abstract class EditableItemStyle : ItemStyle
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

        /// <summary>
        /// Passes the original to the base ItemStyle; EditControl starts null on the copy.
        /// </summary>
        public EditableItemStyle(EditableItemStyle original)
            : base(original)
        { }
        public EditableItemStyle()
        { }
    }
}
