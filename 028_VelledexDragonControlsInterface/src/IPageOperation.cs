namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Controls one work-done notification; Show and Hide take no arguments, so operations have no
    /// separate identity.
    /// </summary>
    public interface IPageOperation
    {
        /// <summary>
        /// Determine whether the work done notification should be made visible.
        /// </summary>
        /// <returns>True if it is not currently visible</returns>
        bool IsOperationVisible();

        /// <summary>
        /// Hide the work done notification.
        /// </summary>
        void HideOperation();

        /// <summary>
        /// Show the work done notification.
        /// </summary>
        void ShowOperation();
    }
}
