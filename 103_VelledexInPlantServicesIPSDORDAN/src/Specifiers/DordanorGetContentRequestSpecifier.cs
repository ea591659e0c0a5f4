namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of Specifier of the GetContent request.
    /// </summary>
    public class DordanorGetContentRequestSpecifier : IDordanorRequestSpecifier
    {
        /// <summary>
        /// Gets the Request Header.
        /// </summary>
        public DordanorRequestHeader Header { get; set; }

        /// <summary>
        /// Gets the Request Payload.
        /// </summary>
        public IDordanorRequestPayload Payload { get; set; }
    }
}
