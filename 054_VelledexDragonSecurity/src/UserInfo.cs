using System;

namespace Velledex.Dragon.Security
{
    /// <summary>
    /// Represents an user.
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        /// <summary>
        /// User unique identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// User name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Domain to which this user belongs.
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public UserInfo()
        {
        }

        /// <summary>
        /// Initializes an instance of UserInfo class.
        /// </summary>
        /// <param name="id">User unique identifier</param>
        /// <param name="name">User name</param>
        /// <param name="domain">Domain to which this user belongs.</param>
        public UserInfo(Guid id, string name, string domain)
        {
            Id = id;
            Name = name;
            Domain = domain;
        }

        /// <summary>
        ///     Converts this object to a string representation.
        /// </summary>
        /// <returns>A string representation of this object.</returns>
        public override string ToString()
        {
            // A user with a domain prints as "domain\name", and with a null or empty domain just
            // the name; the id follows in braces.
            return string.Format(
                Localization.UserInfoDescription,
                string.IsNullOrEmpty(Domain) ? Name : string.Format("{0}\\{1}", Domain, Name),
                Id.ToString("B"));
        }

        public override bool Equals(object other)
        {
            // Any object that is not a UserInfo, or null, compares unequal.
            UserInfo OtherUserInfo = other as UserInfo;
            if (null == OtherUserInfo) return false;
            // An empty or null Domain on this instance matches any domain on the other, so
            // a.Equals(b) can be true while b.Equals(a) is false. Id and Name must match exactly,
            // with case counting.
            return ((OtherUserInfo.Id == this.Id) && (OtherUserInfo.Name == this.Name) && (string.IsNullOrEmpty(this.Domain) || (OtherUserInfo.Domain == this.Domain)));
        }

        public override int GetHashCode()
        {
            // Only the Id is hashed, so every pair that Equals accepts has the same hash even when
            // the domains differ.
            return Id.GetHashCode();
        }
    }
}
