/*
 * Connects a standard-calculator view with a model. Construction records both and titles the view.
 * Display only calls Fill on the model and leaves the view untouched.
 */
using Calculator.Interface.Views;
using Calculator.UI.Models;

namespace Calculator.UI.Presenters
{
    public class StandardCalculatorPresenter : CalculatorPresenter, IStandardCalculatorPresenter
    {
        private readonly IStandardCalculatorView _view;
        private readonly IStandardCalculatorModel _model;

        /// <summary>
        /// This overload falls back to a fresh StandardCalculatorModel, so callers that pass only a
        /// view still get a working model.
        /// </summary>
        public StandardCalculatorPresenter(IStandardCalculatorView view)
            : this(view, new StandardCalculatorModel()) { }

        public StandardCalculatorPresenter(IStandardCalculatorView view, IStandardCalculatorModel model)
        {
            _view = view;
            _view.Title = "Standard Calculator";
            _model = model;
        }

        public override void Display()
        {
            _model.Fill();
        }
    }
}
