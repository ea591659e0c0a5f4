/*
 * Ties a programmer-calculator view to a model. The constructors store both and set the view's
 * title. Display does nothing but call the model's Fill.
 */
using Calculator.Interface.Views;
using Calculator.UI.Models;

namespace Calculator.UI.Presenters
{
    public class ProgrammerCalculatorPresenter : CalculatorPresenter, IProgrammerCalculatorPresenter
    {
        private readonly IProgrammerCalculatorView _view;
        private readonly IProgrammerCalculatorModel _model;

        /// <summary>
        /// When the caller supplies no model, a new ProgrammerCalculatorModel is created and passed
        /// to the two-argument constructor.
        /// </summary>
        public ProgrammerCalculatorPresenter(IProgrammerCalculatorView view)
            : this(view, new ProgrammerCalculatorModel()) { }

        public ProgrammerCalculatorPresenter(IProgrammerCalculatorView view, IProgrammerCalculatorModel model)
        {
            _view = view;
            _view.Title = "Programmer Calculator";
            _model = model;
        }

        public override void Display()
        {
            _model.Fill();
        }
    }
}
