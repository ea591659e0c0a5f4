namespace Calculator.UI.Models
{
    /// <summary>
    /// The calculator's model, which the presenters fill when they are displayed.
    /// </summary>
    public interface ICalculatorModel
    {
        void Fill();
    }

    public interface IStandardCalculatorModel : ICalculatorModel
    {
    }

    public interface IProgrammerCalculatorModel : ICalculatorModel
    {
    }

    public class StandardCalculatorModel : IStandardCalculatorModel
    {
        public void Fill()
        {
        }
    }

    public class ProgrammerCalculatorModel : IProgrammerCalculatorModel
    {
        public void Fill()
        {
        }
    }
}
