using System.Collections.Generic;

namespace Velledex.Dragon.Security
{
    /// <summary>
    /// Manages groups and their membership; membership is edited through Group and UserInfo pairs
    /// rather than by id.
    /// </summary>
    public interface IGroupManager
    {
        /// <summary>
        /// Gets all groups in a single collection.
        /// This method will return empty array if there are no groups.
        /// </summary>
        /// <returns> The array of <see cref="Group"/>.</returns>
        Group[] GetAllGroups();
        
        /// <summary>
        /// Adds a new group.
        /// </summary>
        void Add(Group group);

        /// <summary>
        /// Removes a group.
        /// </summary>
        void Remove(Group group);

        /// <summary>
        /// Adds a user to the given group.
        /// </summary>
        void AddUser(Group group, UserInfo user);

        /// <summary>
        /// Removes a user from the given group.
        /// </summary>
        void RemoveUser(Group group, UserInfo user);

        /// <summary>
        /// Users who belong to the given group.
        /// </summary>
        IEnumerable<UserInfo> GetUsers(Group group);

        /// <summary>
        /// Groups that the given user belongs to; this is the reverse lookup of GetUsers.
        /// </summary>
        IEnumerable<Group> GetGroups(UserInfo user);
    }
}
