/*
 * Event data for how a task ended: a TaskResult plus an optional Exception. Both setters are
 * internal, so outside callers can set TaskResult only through the constructor and cannot set
 * Error at all.
 */
namespace Velledex.Dragon.Common.Interface
{
    using System;

    public class TaskEventArgs : EventArgs
    {
        #region Constants and Fields

        /// <summary>
        /// The error
        /// </summary>
        private Exception error;

        /// <summary>
        /// The task result
        /// </summary>
        private TaskResult taskResult;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Leaves TaskResult at None and Error null, their zero defaults.
        /// </summary>
        public TaskEventArgs()
            : base()
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor first, then sets only TaskResult; Error stays
        /// null.
        /// </summary>
        public TaskEventArgs(TaskResult taskResult)
            : this()
        {
            this.TaskResult = taskResult;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///   Gets Error.
        /// </summary>
        public Exception Error
        {
            get
            {
                return this.error;
            }

            // No constructor takes an exception, so Error is set after construction from inside
            // the assembly.
            internal set
            {
                this.error = value;
            }
        }

        /// <summary>
        ///   Gets TaskResult.
        /// </summary>
        public TaskResult TaskResult
        {
            get
            {
                return this.taskResult;
            }

            internal set
            {
                this.taskResult = value;
            }
        }

        #endregion
    }
}
