namespace Velledex.Dragon.Security
{
    /// <summary>
    /// Dragon Security Data
    /// </summary>
    public class SecurityData
    {
        /// <summary>
        /// Which login mode this data belongs to; None, Local or Enterprise as defined by
        /// SecurityType.
        /// </summary>
        public SecurityType SecurityType;
        public string Sid;
    }
}
