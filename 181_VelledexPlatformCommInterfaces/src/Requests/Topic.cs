/*
 * Serializable topic label of any type. For a value-type T the null check never fires, so a tag
 * like 0 is accepted. The parameterless constructor leaves Tag at its default.
 */
using System;

namespace Velledex.PlatformComm.Interfaces.Requests
{
    [Serializable]
    public class Topic<T>
    {
        #region Properties/Variables/...

        #region Public

        public T Tag { get; set; }

        #endregion

        #endregion

        #region Methods

        #region Constructors

        public Topic(T tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }
           Tag = tag;
        }

        public Topic()
        {
        }

        #endregion

        #endregion
    }
}
