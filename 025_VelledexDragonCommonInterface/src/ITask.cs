namespace Velledex.Dragon.Common.Interface
{
    using System.ComponentModel;

    /// <summary>
    /// Common base for application and service tasks. IComponent already extends IDisposable, so
    /// both lists give the same members: implementers supply Dispose, Site and the Disposed event.
    /// </summary>
    public interface ITask : IComponent, System.IDisposable
    {
        #region Public Properties

        /// <summary>
        ///   Gets the assembly guid.
        /// </summary>
        string AssemblyGuid { get; }

        /// <summary>
        ///   Gets the name of the assembly.
        /// </summary>
        string AssemblyName { get; }

        /// <summary>
        ///   Gets the assembly path.
        /// </summary>
        string AssemblyPath { get; }

        /// <summary>
        ///   Gets the entry point.
        /// </summary>
        string EntryPoint { get; }

        /// <summary>
        ///   Gets the name.
        /// </summary>
        string Name { get; }
        #endregion
    }
}
