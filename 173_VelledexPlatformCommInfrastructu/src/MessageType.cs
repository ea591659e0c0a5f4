using System;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    /// <summary>
    /// Indicates one of the following message types: request, response, informational, control
    /// </summary>
    [Serializable]
    public enum MessageType
    {
        /// <summary>
        /// None is the default for a new header, meaning no type was assigned.
        /// </summary>
        None,
        Request,
        Response,
        Informational,
        Control,
        ControlRequest = Control,

        // Other names the request handlers use: the pause, cancel and resume commands travel as
        // control messages, and the older sender's begin request as a request.
        Command = Control,
        Management = Control,
        Immediate = Control,
        Inform = Request
    }
}
