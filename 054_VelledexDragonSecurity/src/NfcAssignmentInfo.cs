using System;

namespace Velledex.Dragon.Security
{
    /// <summary>
    ///     Represents the NFC assignment information.
    /// </summary>
    public class NfcAssignmentInfo
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="NfcAssignmentInfo" /> class.
        /// </summary>
        public NfcAssignmentInfo()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="NfcAssignmentInfo" /> class.
        /// </summary>
        /// <param name="id">The assignment Id.</param>
        /// <param name="nfcTag">The NFC tag ID.</param>
        /// <param name="user">The assigned user.</param>
        public NfcAssignmentInfo(Guid id, long nfcTag, UserInfo user)
        {
            // The values are stored without checks. The user is kept by reference, so later
            // changes to that UserInfo show up through this assignment. The tag is a signed long,
            // so a tag id above the long range must be mapped by the caller.
            Id = id;
            NfcTag = nfcTag;
            User = user;
        }

        /// <summary>
        ///     Gets or sets the assignment Id.
        /// </summary>
        /// <value>
        ///     The assignment Id.
        /// </value>
        public Guid Id { get; set; }

        /// <summary>
        ///     Gets or sets the NFC tag ID.
        /// </summary>
        /// <value>
        ///     The NFC tag ID.
        /// </value>
        public long NfcTag { get; set; }

        /// <summary>
        ///     Gets or sets the assigned user.
        /// </summary>
        /// <value>
        ///     The assigned user.
        /// </value>
        public UserInfo User { get; set; }
    }
}
