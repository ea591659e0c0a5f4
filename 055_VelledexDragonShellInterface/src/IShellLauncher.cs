namespace Velledex.Dragon.Shell.Interface
{
    /// <summary>
    /// Represents the interface that dragon applications must implement when 
    /// running within the context of the shell launcher.
    /// </summary>
    public interface IShellLauncher
    {
        /// <summary>
        /// Gets the assembly.
        /// </summary>
        /// <value>The assembly.</value>
        string Assembly { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }
    }
}
