namespace Velledex.Dragon.Shell.Interface.Settings
{
    /// <summary>
    /// Inteface to define a setting where there is no settings stored, control just acts as an operation
    /// </summary>
    public interface IOperationSetting
    {
        /// <summary>
        /// Gets the name of the setting.
        /// </summary>
        /// <value>The name of the setting.</value>
        string Name { get; }
    }
}
