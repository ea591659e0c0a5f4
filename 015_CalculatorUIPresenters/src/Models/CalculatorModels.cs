namespace Calculator.UI.Models
{
    /// <summary>
    /// The calculator's state: the number shown. Fill sets the starting state.
    /// </summary>
    public interface ICalculatorModel
    {
        string DisplayText { get; }

        void Fill();
    }

    public interface IStandardCalculatorModel : ICalculatorModel
    {
    }

    /// <summary>
    /// The programmer calculator also shows the number base it works in.
    /// </summary>
    public interface IProgrammerCalculatorModel : ICalculatorModel
    {
        int Radix { get; }
    }

    public class StandardCalculatorModel : IStandardCalculatorModel
    {
        public string DisplayText { get; private set; }

        public void Fill()
        {
            DisplayText = "0";
        }
    }

    public class ProgrammerCalculatorModel : IProgrammerCalculatorModel
    {
        public string DisplayText { get; private set; }

        public int Radix { get; private set; }

        public void Fill()
        {
            DisplayText = "0";
            Radix = 10;
        }
    }
}
