/*
 * Reports whether a module of the requested type is present by querying the personality-modules
 * enumerator's GetSwappableModulesNoBattery list and testing each entry's Type. The list is
 * requested on every call, nothing is cached, and the outcome is logged at trace level.
 */
using System;
using System.Linq;
using Velledex.Dragon.Swappable;
using Velledex.Dragon.Utility.Log;

namespace Velledex.Dragon.TOA.Implementation
{
    public class ModuleChecking : IModuleChecking
    {
        private readonly IPersonalityModulesEnumerator _personalityModulesEnumerator;
        private readonly ILog _log;

        public ModuleChecking(IPersonalityModulesEnumerator personalityModulesEnumerator)
        {
            _log = LogManager.Logger;

            // A missing enumerator is logged before the constructor throws.
            if(personalityModulesEnumerator == null)
            {
                _log.Error("The personality modules enumerator is null");
                throw new ArgumentNullException("personalityModulesEnumerator");
            }

            _personalityModulesEnumerator = personalityModulesEnumerator;
        }

        public bool Check(ModuleType type)
        {
            _log.Trace("Checking module. Module serial number: {0}", type.ToString());

            // Any stops at the first match; an empty list gives false.
            var result = _personalityModulesEnumerator.GetSwappableModulesNoBattery().Any(module => module.Type == type);

            _log.Trace("The module has been checked");

            if(result == true)
            {
                _log.Trace("Module {0} is available", type.ToString());
            }
            else
            {
                _log.Trace("Module {0} is not available", type.ToString());
            }
            return result;
        }
    }
}
