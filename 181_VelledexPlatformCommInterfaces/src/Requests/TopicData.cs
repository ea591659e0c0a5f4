/*
 * Serializable wrapper around one payload value. The validating constructor rejects a null
 * reference, but a value-type payload such as TopicData<int>(0) always passes. The parameterless
 * constructor leaves Data at its default.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.PlatformComm.Interfaces.Requests
{
    [Serializable]
    public class TopicData<T>
    {

        #region Methods

        #region Constructors

        public TopicData(T data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            Data = data;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Required by serialization")]
        public TopicData()
        { }

        #endregion

        #region Properties

        public T Data { get; set; }

        #endregion

        #endregion
    }
}
