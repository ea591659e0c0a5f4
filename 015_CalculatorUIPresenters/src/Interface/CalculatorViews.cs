namespace Calculator.Interface.Views
{
    /// <summary>
    /// A calculator page; the presenter gives it its title.
    /// </summary>
    public interface ICalculatorView
    {
        string Title { get; set; }
    }

    public interface IStandardCalculatorView : ICalculatorView
    {
    }

    public interface IProgrammerCalculatorView : ICalculatorView
    {
    }
}
