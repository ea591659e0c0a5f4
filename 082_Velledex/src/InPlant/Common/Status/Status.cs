#region Namespaces

using System.Collections.Generic;

#endregion

namespace Velledex.InPlant.Common.Status
{
    #region CommonStatus

    /// <summary>
    /// Common status to communicate details about the error
    /// </summary>
    public class Status
    {
        /// <summary>
        /// Inner statuses
        /// </summary>
        private readonly List<Status> _innerStatuses = new List<Status>();

        /// <summary>
        /// Constructor used
        /// </summary>
        /// <param name="data">New status</param>
        /// <param name="type">Type of status</param>
        /// /// <param name="isSuccessful">Boolean indicating if successful or not</param>
        public Status(object data,StatusType type, bool isSuccessful)
        {
            // The data and type are stored as given, and a null data value is allowed.
            StatusData = data;
            StatusType = type;
            IsSuccessful = isSuccessful;
        }

        /// <summary>
        /// Constructor used
        /// </summary>
        /// <param name="data">New status</param>
        /// <param name="type">Type of status</param>
        /// <param name="innerStatus">Inner status</param>
        /// /// <param name="isSuccessful">Boolean indicating if successful or not</param>
        public Status(object data, StatusType type, Status innerStatus, bool isSuccessful)
        {
            // A null inner status is skipped, so InnerStatuses is empty instead of holding a null
            // entry.
            if (innerStatus != null)
            {
                _innerStatuses.Add(innerStatus);
            }

            StatusData = data;
            StatusType = type;
            IsSuccessful = isSuccessful;
        }

        /// <summary>
        /// Constructor used
        /// </summary>
        /// <param name="data">New status</param>
        /// <param name="type">Type of status</param>
        /// <param name="innerStatuses">Inner status</param>
        /// /// <param name="isSuccessful">Boolean indicating if successful or not</param>
        public Status(object data, StatusType type, IEnumerable<Status> innerStatuses, bool isSuccessful)
        {
            // A null collection leaves the status with an empty inner list rather than failing.
            if (innerStatuses != null)
            {
                // AddRange copies the items once, so later changes to the caller's collection do
                // not reach this status; null items inside it are kept.
                _innerStatuses.AddRange(innerStatuses);
            }
            StatusData = data;
            StatusType = type;
            IsSuccessful = isSuccessful;
        }

        /// <summary>
        /// Constructor used by the DORDANOR messages: a message, optional inner statuses and the
        /// success flag, typed Dordanor unless given.
        /// </summary>
        public Status(object message, StatusType type = StatusType.Dordanor, List<Status> data = null, bool success = true)
            : this(message, type, (IEnumerable<Status>)data, success)
        {
        }

        /// <summary>
        /// Data of status
        /// </summary>
        public object StatusData
        {
            get; private set;
        }

        /// <summary>
        /// Type of status
        /// </summary>
        public StatusType StatusType
        {
            get; private set;
        }

        /// <summary>
        /// Inner statuses
        /// </summary>
        public IEnumerable<Status> InnerStatuses
        {
            // Callers get the live list, so a cast back to List<Status> can change this status's
            // inner statuses after construction.
            get { return _innerStatuses; }
        }

        /// <summary>
        /// IsSuccessful make it clear if should go green or not
        /// </summary>
        public bool IsSuccessful
        {
            // Set only by the constructors, so the success flag cannot change once the status is
            // built.
            get; private set;
        }
    }

    #endregion CommonStatus
}
