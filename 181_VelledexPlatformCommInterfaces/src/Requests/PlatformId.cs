/*
 * Serializable platform identifier wrapping one string. The validating constructor rejects null
 * with ArgumentNullException and "" with ArgumentException. The public setter and the
 * parameterless constructor skip these checks.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.PlatformComm.Interfaces.Requests
{
    [Serializable]
    public class PlatformId
    {
        #region Properties/Variables/...

        #region Public

        public string Id { get; set; }

        #endregion

        #region Private

        const string AnyPlatform = "ANY_PLATFORM";

        #endregion

        #endregion

        #region Methods

        #region Constructors

        public PlatformId(string id)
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
        public PlatformId()
        { }

        #endregion

        #region Properties

        /// <summary>
        /// A new instance per access with no Equals override, so compare Id values, not instances.
        /// </summary>
        public static PlatformId Any { get { return new PlatformId(AnyPlatform); } }

        #endregion

        public override string ToString()
        {
            // Prints "<NOT_SET>" only for a null Id.
            return Id ?? "<NOT_SET>";
        }

        #endregion
    }
}
