namespace Velledex.PlatformComm.Interfaces.Enrollment
{
    /// <summary>
    /// Enrollment Resolver Interface
    /// </summary>
    public interface IEnrollmentResolver
    {
        /// <summary>
        /// Resolve data
        /// </summary>
        /// <param name="keyFrom">From key</param>
        /// <param name="valueFrom">From value</param>
        /// <param name="keyTo">To key</param>
        /// <returns>List of resolved data; otherwise an empty list</returns>
        string[] ResolveData(string keyFrom, string valueFrom, string keyTo);

        /// <summary>
        /// Resolve data by substring
        /// </summary>
        /// <param name="keyFrom">From key</param>
        /// <param name="valueFromSubstring">From value substring</param>
        /// <param name="keyTo">To key</param>
        /// <returns>List of resolved data; otherwise an empty list</returns>
        string[] ResolveDataBySubstring(
            string keyFrom, string valueFromSubstring, string keyTo);
    }
}
