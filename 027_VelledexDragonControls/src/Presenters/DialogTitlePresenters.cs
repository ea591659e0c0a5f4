using Velledex.Dragon.Controls.Interface;
using Velledex.Dragon.Controls.Models;

namespace Velledex.Dragon.Controls.Presenters
{
    /// <summary>
    /// Fills the major/minor title model from the view's data source and copies its values into
    /// the view.
    /// </summary>
    public class DialogMajorMinorTitlePresenter : DialogTitlePresenter
    {
        public DialogMajorMinorTitlePresenter(IDialogMajorMinorTitle view)
            : this(view, new DialogMajorMinorTitleModel(view.DataSource))
        {
        }

        public DialogMajorMinorTitlePresenter(IDialogMajorMinorTitle view, IDialogMajorMinorTitleModel model)
            : base(view, model)
        {
        }

        public override void Display()
        {
            base.Display();
            var view = (IDialogMajorMinorTitle)View;
            var model = (IDialogMajorMinorTitleModel)Model;
            view.TitleMajor = model.TitleMajor;
            view.TitleMinor = model.TitleMinor;
            view.TitleMinorHighlight = model.TitleMinorHighlight;
            view.FullTitleScrollable = model.FullTitleScrollable;
        }
    }

    /// <summary>
    /// Fills the prompted title model from the view's data source and shows its prompt.
    /// </summary>
    public class DialogPromptedTitlePresenter : DialogTitlePresenter
    {
        public DialogPromptedTitlePresenter(IDialogPromptedTitle view)
            : this(view, new DialogPromptedTitleModel(view.DataSource))
        {
        }

        public DialogPromptedTitlePresenter(IDialogPromptedTitle view, IDialogPromptedTitleModel model)
            : base(view, model)
        {
        }

        public override void Display()
        {
            base.Display();
            ((IDialogPromptedTitle)View).Prompt = ((IDialogPromptedTitleModel)Model).Prompt;
        }
    }
}
