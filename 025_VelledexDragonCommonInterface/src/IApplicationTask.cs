namespace Velledex.Dragon.Common.Interface
{
    using System.ComponentModel;
    using Velledex.Dragon.Controls.Interface;

    /// <summary>
    /// Application task: adds a settable Kind and a four-value ApplicationState to the members
    /// shared through ITask.
    /// </summary>
    public interface IApplicationTask : ITask, IComponent, System.IDisposable
    {
        #region Public Properties
        /// <summary>
        ///   Gets or sets Type.
        /// </summary>
        ApplicationType Kind { get; set; }

        /// <summary>
        ///   Gets or sets State.
        /// </summary>
        ApplicationState State { get; set; }
        #endregion
    }
}
