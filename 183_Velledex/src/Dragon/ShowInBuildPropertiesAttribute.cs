using System;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Marks an assembly attribute constant as one to show among the build properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ShowInBuildPropertiesAttribute : Attribute
    {
    }
}
