namespace Velledex.Dragon.Common.Interface
{
    /// <summary>
    /// Describes one hosted process: identity fields, Kind (Application or Service), and
    /// registration, start and stop modes. Each of the three mode enums has Normal as its first
    /// member, so an implementation that never assigns a mode reports Normal.
    /// </summary>
    public interface IHostArguments
    {
        #region Public Properties

        /// <summary>
        ///   Gets the entry point.
        /// </summary>
        string EntryPoint { get; }

        /// <summary>
        ///   Gets Type.
        /// </summary>
        HostType Kind { get; }

        /// <summary>
        ///   Gets the name.
        /// </summary>
        string Name { get; }

        /// <summary>
        ///   Gets the path.
        /// </summary>
        string Path { get; }

        /// <summary>
        ///   Gets RuntimeGuid.
        /// </summary>
        string RuntimeGuid { get; }

        /// <summary>
        ///   Gets RegisterMode.
        /// </summary>
        HostExecutionRegistrationMode RegistrationMode { get; }

        /// <summary>
        ///   Gets StartMode.
        /// </summary>
        HostExecutionStartMode StartMode { get; }

        /// <summary>
        ///   Gets StopMode.
        /// </summary>
        HostExecutionStopMode StopMode { get; }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Gets the Process arguments.
        /// </summary>
        /// <returns>Returns the Process arguments.</returns>
        string GetProcessArguments();

        #endregion
    }
}
