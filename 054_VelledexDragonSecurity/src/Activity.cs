using System;

namespace Velledex.Dragon.Security
{
    /// <summary>
    ///     Represents an activity.
    /// </summary>
    [Serializable]
    public class Activity
    {
        /// <summary>
        ///     Activity Id.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        ///     Activity name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     Default constructor.
        /// </summary>
        public Activity()
        {
        }

        /// <summary>
        ///     Initializes an instance of Activity class.
        /// </summary>
        /// <param name="id">Activity unique id.</param>
        public Activity(Guid id)
        {
            // Only the id is set here and Name stays null until it is assigned.
            Id = id;
        }

        /// <summary>
        ///     Initializes an instance of Activity class.
        /// </summary>
        /// <param name="id">Activity unique id.</param>
        /// <param name="name">Activity name.</param>
        public Activity(Guid id, string name)
        {
            // Both values are stored as given; neither a null name nor an empty Guid is rejected.
            Id = id;
            Name = name;
        }
    }
}
