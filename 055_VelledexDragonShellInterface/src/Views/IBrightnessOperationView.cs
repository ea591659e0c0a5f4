namespace Velledex.Dragon.Shell.Interface.Views
{
    /// <summary>
    /// Interface for the Brightness operation view
    /// </summary>
    public interface IBrightnessOperationView : IOperationView
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        int Value { get; set; }
    }
}
