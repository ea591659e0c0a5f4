using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.EnrollmentService.Interface
{
    /// <summary>
    /// Looks up enrollment data: the keyTo values of the entries whose keyFrom value matches.
    /// </summary>
    public interface IEnrollmentResolver
    {
        /// <summary>
        /// Matches valueFrom exactly.
        /// </summary>
        List<string> Resolve(string keyFrom, string valueFrom, string keyTo);

        /// <summary>
        /// Matches entries whose value contains valueFromSubstring.
        /// </summary>
        List<string> ResolveBySubstring(string keyFrom, string valueFromSubstring, string keyTo);
    }
}
