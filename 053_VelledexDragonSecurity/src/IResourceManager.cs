namespace Velledex.Dragon.Security
{
    /// <summary>
    /// Manages protected resources and the access control items attached to each resource.
    /// </summary>
    public interface IResourceManager
    {
        /// <summary>
        /// Gets all resources in a single collection.
        /// This method will return empty array if there are no resources.
        /// </summary>
        /// <returns> The array of <see cref="Resource"/>.</returns>
        Resource[] GetAllResources();
        
        /// <summary>
        /// Adds a protected resource.
        /// </summary>
        void Add(Resource resource);

        /// <summary>
        /// Removes a protected resource.
        /// </summary>
        void Remove(Resource resource);

        /// <summary>
        /// Access control items attached to one resource.
        /// </summary>
        AccessControlItem[] GetAccessControlItems(Resource resource);

        /// <summary>
        /// Grants access to the resource through the given item.
        /// </summary>
        void AddAccessControlItem(Resource resource, AccessControlItem accessControlItem);

        /// <summary>
        /// Revokes the given item from the resource.
        /// </summary>
        void RemoveAccessControlItem(Resource resource, AccessControlItem accessControlItem);

    }
}
