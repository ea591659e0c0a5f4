using System;

namespace TalraZo.System.Runtime.Remoting.Messaging
{
    /// <summary>
    /// The call context that a method message carries.
    /// </summary>
    [Serializable]
    public sealed class LogicalCallContext
    {
    }
}
