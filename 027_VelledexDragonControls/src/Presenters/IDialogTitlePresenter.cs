/*
 * Declares the dialog title presenter contract, whose only member is a Display method with no
 * parameters.
 */
using Velledex.Dragon.Controls.Models;

namespace Velledex.Dragon.Controls.Presenters
{
    using System.Windows.Forms;
    using Velledex.Dragon.Navigation;
    using Velledex.Dragon.Navigation.Interface;

    public interface IDialogTitlePresenter
    {
        void Display();
    }
}
