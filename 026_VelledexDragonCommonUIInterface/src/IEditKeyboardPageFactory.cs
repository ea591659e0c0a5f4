/*
 * Returns the IPage for a given EditKeyboardTypes value.
 */
using Velledex.Dragon.Controls.Interface;

namespace Velledex.Dragon.Common.UI.Interface
{
    public interface IEditKeyboardPageFactory
    {
        IPage GetEditKeyboardPage(EditKeyboardTypes editKeyboardType);
    }
}
