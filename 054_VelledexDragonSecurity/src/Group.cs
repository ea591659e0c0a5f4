using System;

namespace Velledex.Dragon.Security
{
    /// <summary>
    ///     Made up from one or more users who is allowed to filter their object search and selections.
    /// </summary>
    [Serializable]
    public class Group
    {
        /// <summary>
        ///     Group Id.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        ///     Group name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Group()
        {
        }

        /// <summary>
        /// Initializes an instance of Group class.
        /// </summary>
        /// <param name="id">Group unique identifier.</param>
        /// <param name="name">Group name.</param>
        public Group(Guid id, string name)
        {
            // Both values are stored as given. Nothing here checks that the id is unique or that
            // the name is not null.
            Id = id;
            Name = name;
        }

        /// <summary>
        ///     Converts this object to a string representation.
        /// </summary>
        /// <returns>A string representation of this object.</returns>
        public override string ToString()
        {
            // The name comes first and the id second, in braces from the "B" format. A null name
            // is formatted as an empty string.
            return string.Format(Localization.GroupDescription, Name, Id.ToString("B"));
        }
    }
}
