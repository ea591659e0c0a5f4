/*
 * Empty serializable class; the builders pass new UserContext() to satisfy SpecifierBase.
 */
using System;

namespace Velledex.PlatformComm.Interfaces
{
    [Serializable]
    public class UserContext
    {
    }
}
