/*
 * Extends ITask with a settable two-value ServiceState; unlike IApplicationTask, it carries no
 * ApplicationType.
 */
namespace Velledex.Dragon.Common.Interface
{
    using System.ComponentModel;

    public interface IServiceTask : ITask, IComponent, System.IDisposable
    {
        #region Public Properties

        /// <summary>
        ///   Gets or sets State.
        /// </summary>
        ServiceState State { get; set; }

        #endregion
    }
}
