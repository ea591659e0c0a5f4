namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
	/// <summary>
	/// Operation types in update service
	/// </summary>
    public enum OperationType
    {
        /// <summary>
        /// Values follow member order starting at 0; a separate enum with the same name and members
        /// exists in the Middle namespace.
        /// </summary>
        Install,
        Update,
        Remove
    }

    /// <summary>
    /// Operation result
    /// </summary>
    public enum OperationResult
    {
        Success,
        Fail
    }
}
