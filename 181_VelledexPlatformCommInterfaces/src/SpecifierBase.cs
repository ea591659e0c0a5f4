/*
 * Abstract root of the specifiers, holding the user context. The protected constructor requires a
 * non-null context. The public parameterless one and the public setter allow null, so code reading
 * UserContext from a deserialized object can't assume it is set.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.PlatformComm.Interfaces
{
    [Serializable]
    public abstract class SpecifierBase
    {
        #region Constructors

        protected SpecifierBase(UserContext userContext)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            this.UserContext = userContext;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Required by serialization")]
        public SpecifierBase()
        { }

        #endregion

        #region Properties

        public UserContext UserContext { get; set; }

        #endregion
    }
}
