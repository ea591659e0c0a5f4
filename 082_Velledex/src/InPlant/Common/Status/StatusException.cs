/*
 * Attaches a Status object to an exception and renders it, with its nested statuses, ahead of the
 * normal exception text. FindStatusException walks an exception's inner-exception chain to recover
 * such an exception.
 */
namespace Velledex.InPlant.Common.Status
{
    using System.Text;

    public class StatusException : System.Exception
    {
        public StatusException(Status status) : this(status, "")
        {
        }

        public StatusException(Status status, string message) : this(status, message, null)
        {
        }

        public StatusException(Status status, string message, System.Exception innerException)
            : 
            base(message, innerException)
        {
            this.Status = status;
        }

        public Status Status { get; set; }

        /// <summary>
        /// Starts at ex.InnerException, so ex itself is never returned even if it is a
        /// StatusException. It matches only the exact type, not subclasses, and returns null when
        /// the chain ends.
        /// </summary>
        public static StatusException FindStatusException(System.Exception ex)
        {
            System.Exception innerException = ex.InnerException;
            while (true)
            {
                if (innerException == null)
                {
                    return null;
                }

                if (innerException.GetType() == typeof(StatusException))
                {
                    return innerException as StatusException;
                }

                innerException = innerException.InnerException;
            }
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // The status tree comes before the base text, which carries the message and stack
            // trace.
            builder.Append(this.GetStatusAsString(this.Status, ""));
            builder.Append(base.ToString());
            return builder.ToString();
        }

        private string GetStatusAsString(Status status, string spacing)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(string.Format("{0}Status [{1}, {2}, {3}]", spacing, status.IsSuccessful, status.StatusType, status.StatusData));
            if (status.InnerStatuses != null)
            {
                foreach (Status innerStatus in status.InnerStatuses)
                {
                    if (innerStatus != null)
                    {
                        // Each nesting level adds one tab, so a status two levels down starts with
                        // two tabs. Null inner statuses are skipped.
                        builder.AppendLine(this.GetStatusAsString(innerStatus, spacing + "\t"));
                    }
                }
            }

            return builder.ToString();
        }
    }
}
