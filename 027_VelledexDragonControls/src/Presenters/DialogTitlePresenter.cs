/*
 * Drives the dialog title control: the presenter builds a model from the view's data source unless
 * one is passed in, and each Display call fills that model and then copies its help flag onto the
 * view.
 */
using Velledex.Dragon.Controls.Interface;
using Velledex.Dragon.Controls.Models;

namespace Velledex.Dragon.Controls.Presenters
{
    /// Presenter for the generic DialogTitle control
    public class DialogTitlePresenter : IDialogTitlePresenter
    {
        protected readonly IDialogTitle View;
        protected readonly IDialogTitleModel Model;

        public DialogTitlePresenter(IDialogTitle view)
            : this(view, new DialogTitleModel(view.DataSource))
        {
        }

        public DialogTitlePresenter(IDialogTitle view, IDialogTitleModel model)
        {
            View = view;
            Model = model;
        }

        public virtual void Display()
        {
            // DialogTitleModel sets HelpVisible only inside Fill, so Fill has to run before the
            // flag is read on the next line.
            Model.Fill();
            View.HelpVisible = Model.HelpVisible;
        }
    }
}
