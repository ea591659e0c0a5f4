/*
 * Contract for testing whether a module of a given type is present.
 */
using Velledex.Dragon.Swappable;

namespace Velledex.Dragon.TOA.Implementation
{
    public interface IModuleChecking
    {
        bool Check(ModuleType type);
    }
}
