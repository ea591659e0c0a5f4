/*
 * Serializable application identifier wrapping one string. The validating constructor rejects null
 * with ArgumentNullException and "" with ArgumentException. The public setter and the
 * parameterless constructor bypass both checks.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.PlatformComm.Interfaces.Requests
{
    [Serializable]
    public class ApplicationId
    {
     
        #region Properties/Variables/...


        #region Public

        public string Id { get; set; }

        #endregion

        #region Private

        const string AnyApplication = "ANY_APPLICATION";

        #endregion

        #endregion

        #region Methods

        #region Constructors

        public ApplicationId(string id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            if (String.IsNullOrEmpty(id))
            {
                throw new ArgumentException("id");
            }

            Id = id;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Required by serialization")]
        public ApplicationId()
        {}

        #endregion

        #region Properties

        /// <summary>
        /// Builds a new instance on each access and Equals is not overridden, so compare Id against
        /// another Id, not one instance against another.
        /// </summary>
        public static ApplicationId Any { get { return new ApplicationId(AnyApplication); } }

        #endregion
        #endregion
    }
}
