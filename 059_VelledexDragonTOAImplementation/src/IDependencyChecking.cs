/*
 * Contract for checking whether a content id's dependencies are satisfied.
 */
namespace Velledex.Dragon.TOA.Implementation
{
    public interface IDependencyChecking
    {
        bool CheckDependencies(string id);
    }
}
