/*
 * Carries the EditingFinishedType value given at construction as read-only event data; the class
 * does not derive from EventArgs.
 */
using System.Windows.Forms;

namespace EvreRex.TouchList
{
    public class EditingEventArgs
    {
        private EditingFinishedType m_AfterEditingFinished;

        public EditingFinishedType AfterEditingFinished
        {
            get
            {
                return m_AfterEditingFinished;
            }
        }

        public EditingEventArgs(EditingFinishedType e)
        {
            this.m_AfterEditingFinished = e;
        }

    }
}
