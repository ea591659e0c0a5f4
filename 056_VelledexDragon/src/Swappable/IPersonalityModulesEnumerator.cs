namespace Velledex.Dragon.Swappable
{
    using System.Collections.Generic;

    /// <summary>
    ///     Interface which provides a method for getting the modules.
    /// </summary>
    public interface IPersonalityModulesEnumerator
    {
        /// <summary>
        ///     Gets a list of all the modules.
        /// </summary>
        /// <returns> List of modules. </returns>
        IEnumerable<Module> GetModules();

        /// <summary>
        ///     Gets a list of the swappable modules (excludes the battery module).
        /// </summary>
        /// <returns> List of swappable modules. </returns>
        IEnumerable<Module> GetSwappableModulesNoBattery();
    }
}
