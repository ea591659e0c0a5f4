namespace Calculator.UI.Presenters
{
    /// <summary>
    /// Base of the calculator presenters: Display brings the model to its starting state.
    /// </summary>
    public abstract class CalculatorPresenter : ICalculatorPresenter
    {
        public abstract void Display();
    }

    public interface ICalculatorPresenter
    {
        void Display();
    }

    public interface IStandardCalculatorPresenter : ICalculatorPresenter
    {
    }

    public interface IProgrammerCalculatorPresenter : ICalculatorPresenter
    {
    }
}
