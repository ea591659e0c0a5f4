namespace Velledex.Dragon.Security
{
    /// <summary>
    /// Dragon Security Result
    /// </summary>
    public class SecurityResult
    {
        /// <summary>
        /// True when the security operation succeeded; CurrentSecurityType reports the mode in
        /// effect afterwards.
        /// </summary>
        public bool Success;
        public SecurityType CurrentSecurityType;
    }
}
