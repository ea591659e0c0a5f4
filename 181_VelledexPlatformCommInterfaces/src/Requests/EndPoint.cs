/*
 * Serializable address made of a platform id and an application id. The validating constructor
 * rejects either being null. The parameterless constructor and the public setters allow nulls, so
 * ToString guards against them.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.PlatformComm.Interfaces.Requests
{
    [Serializable]
    public class EndPoint
    {
      
        #region Properties/Variables/...

        #region Public

        public PlatformId Platform { get; set; }
        public ApplicationId Application { get; set; }

        #endregion

        #endregion

        #region Methods

        #region Constructors

        public EndPoint(PlatformId platform, ApplicationId application)
        {
            if (platform == null)
            {
                throw new ArgumentNullException("platform");
            }
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }

            Application = application;
            Platform = platform;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Required by serialization")]
        public EndPoint()
        {}

        #endregion

        #region Methods

        public override string ToString()
        {
            // Only a null object prints "<NOT_SET>"; an object whose Id is null prints empty, e.g.
            // "'LDT' at ''".
            var appStr = Application != null ? Application.Id : "<NOT_SET>";
            var platformStr = Platform != null ? Platform.Id : "<NOT_SET>";
            return string.Format("'{0}' at '{1}'", appStr, platformStr);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Builds a fresh endpoint on each access, pairing ANY_PLATFORM with ANY_APPLICATION.
        /// </summary>
        public static EndPoint Any { get { return new EndPoint(PlatformId.Any, ApplicationId.Any); } }

        #endregion

        #endregion
    }
}
