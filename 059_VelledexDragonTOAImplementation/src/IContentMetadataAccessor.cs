/*
 * Contract for deciding from stored metadata whether a target is core.
 */
namespace Velledex.Dragon.TOA.Implementation
{
    using Velledex.Dragon.TOA.Interface;

    public interface IContentMetadataAccessor
    {
        bool IsCore(TargetReference targetReference);
    }
}
