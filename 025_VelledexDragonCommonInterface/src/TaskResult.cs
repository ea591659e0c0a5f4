namespace Velledex.Dragon.Common.Interface
{
    /// <summary>
    /// None is value 0, so a result never assigned reads as None, not Ok.
    /// </summary>
    public enum TaskResult
    {
        #region Constants and Fields

        /// <summary>
        /// No task occurring
        /// </summary>
        None, 

        /// <summary>
        /// The task is concluded succesfully
        /// </summary>
        Ok, 

        /// <summary>
        /// The task is cancelled
        /// </summary>
        Cancel
        #endregion
    }
}
