/*
 * Serializable request identifier wrapping one string. The validating constructor rejects null and
 * "" with different exception types. RequestSpecifierBase fills it with a braced GUID string, and
 * ToString prints "<NOT_SET>" for a null Id.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.PlatformComm.Interfaces.Requests
{
    [Serializable]
    public class RequestId
    {
        #region Properties/Variables/...

        #region Public

        public string Id { get; set; }

        #endregion

        #endregion

        #region Methods

        #region Constructors

        public RequestId(string id)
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
        public RequestId()
        { }

        #endregion

        #region Properties

        public override string ToString()
        {
            return Id ?? "<NOT_SET>";
        }

        #endregion

        #endregion
    }
}
