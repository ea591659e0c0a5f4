/*
 * Finds which hardware modules answer on fixed I2C addresses through an injected ILibSystemMx
 * wrapper and turns each module's system data block into a Module. Both public methods probe their
 * address lists in order through GetModule. GetModule first checks that the module is present,
 * then reads its data block, and returns null on any nonzero result code. Callers therefore
 * receive only modules that passed both steps. SelectModuleType maps the id reported by the module
 * to a ModuleType.
 */
using System;
using System.Collections.Generic;
using Velledex.Dragon.LibSystemMX.Interfaces;
using Velledex.Dragon.Utility.Log;
using Address = Velledex.Dragon.LibSystemMX.Interfaces.Module.Address;

namespace Velledex.Dragon.Swappable
{
    public class PersonalityModulesEnumerator : IPersonalityModulesEnumerator
    {       
        private readonly ILog _log;
        private readonly ILibSystemMx _libSystemMx;       
       
        /// <summary>
        /// The type comes from the id read out of the data block, not from the address that was
        /// probed. For example, id 4 gives Cellular, and an unlisted id such as 9 gives Unknown.
        /// </summary>
        private static ModuleType SelectModuleType(ushort moduleId)
        {
            ModuleType moduleType;

            switch (moduleId)
            {
                case 2:
                    moduleType = ModuleType.Cpu;
                    break;
                case 4:
                    moduleType = ModuleType.Cellular;
                    break;
                case 7:
                    moduleType = ModuleType.Wireless;
                    break;
                case 6:
                    moduleType = ModuleType.Camera;
                    break;
                case 5:
                    moduleType = ModuleType.Cdb;
                    break;
                case 1:
                    moduleType = ModuleType.Baseboard;
                    break;
                case 3:
                    moduleType = ModuleType.Battery;
                    break;
                // GetModule also gives 0xFE special handling when it picks the serial number.
                case 0xFE:
                    moduleType = ModuleType.eBattery;
                    break;
                case 8:
                    moduleType = ModuleType.Nfc;
                    break;
                default:
                    moduleType = ModuleType.Unknown;
                    break;
            }

            return moduleType;
        }
        
        /// <summary>
        /// The logger is assigned before the null check so the missing wrapper can be logged before
        /// the exception is thrown.
        /// </summary>
        public PersonalityModulesEnumerator(ILibSystemMx libSystemMx)
        {
            _log = LogManager.Logger;

            if (libSystemMx == null)
            {
                _log.Error("The library wrapper is null");
                throw new ArgumentNullException("libSystemMx");
            }

            _libSystemMx = libSystemMx;
        }      

        /// <summary>
        /// Probes seven addresses in a fixed order, so the list follows that order and holds at
        /// most seven entries. Absent or unreadable modules are skipped, so the list can be empty.
        /// </summary>
        public IEnumerable<Module> GetModules()
        {
            _log.Trace("Retrieving all modules");

            var modules = new List<Module>();

            var availableModule = GetModule("Baseboard", Address.Baseboard);

            if (availableModule != null)
            {
                modules.Add(availableModule);
            }

            availableModule = GetModule("Camera", Address.Camera);

            if (availableModule != null)
            {
                modules.Add(availableModule);
            }

            availableModule = GetModule("Cdb", Address.Cdb);

            if (availableModule != null)
            {
                modules.Add(availableModule);
            }

            availableModule = GetModule("Cell3G4G", Address.Cell3G4G);

            if (availableModule != null)
            {
                modules.Add(availableModule);
            }

            availableModule = GetModule("ImxCpu", Address.ImxCpu);

            if (availableModule != null)
            {
                modules.Add(availableModule);
            }

            availableModule = GetModule("Wireless", Address.Wireless);

            if (availableModule != null)
            {
                modules.Add(availableModule);
            }

            availableModule = GetModule("Battery", Address.Battery);

            if (availableModule != null)
            {
                modules.Add(availableModule);
            }

            _log.Trace("The personality modules have been retrieved. Found {0} modules", modules.Count);

            return modules;
        }
        
        /// <summary>
        /// Probes only the Camera and Cdb addresses, so the result holds at most two entries.
        /// Battery and the other addresses are never checked here.
        /// </summary>
        public IEnumerable<Module> GetSwappableModulesNoBattery()
        {
            _log.Trace("Retrieving modules excluding battery");

            var modules = new List<Module>();

            var availableModule = GetModule("Camera", Address.Camera);

            if(availableModule != null)
            {
                modules.Add(availableModule);
            }

            availableModule = GetModule("Cdb", Address.Cdb);

            if (availableModule != null)
            {
                modules.Add(availableModule);
            }

            _log.Trace("The swappable modules excluding battery have been retrieved. Found {0} modules", modules.Count);

            return modules;
        }

        /// <summary>
        /// Returns null instead of throwing when either library call reports a nonzero code. The
        /// failure code is only written to the trace log.
        /// </summary>
        private Module GetModule(string moduleName, byte moduleAddress)
        {
            Module availableModule = null;            

            _log.Trace("Checking the presence of a module: {0}", moduleName);

            // A zero result means the module is present and initialized. The data block is read
            // only after this check succeeds.
            uint ret = _libSystemMx.I2CModuleCheckMx(moduleAddress);

            if (ret == 0)
            {
                _log.Trace("The module is available and initialized");

                // A fresh struct is created for each probe and filled by the library through the
                // ref argument.
                var sysDataEx = new I2CSystemDataEx();    
                                
                _log.Trace("Reading the system data block of a module: {0}", moduleName);

                ret = _libSystemMx.I2CGetSystemInformationExMx(moduleAddress, ref sysDataEx);

                if (ret == 0)
                {                    
                    _log.Trace("The system data block has been read");

                    // For id 0xFE the ModuleSerialNumber field is overwritten with SerialNumber,
                    // so the Module receives that value instead.
                    if(sysDataEx.ModuleId == 0xFE)
                    {
                        sysDataEx.ModuleSerialNumber = sysDataEx.SerialNumber;
                    }

                    // The id is widened to int. The hardware version is formatted as
                    // major.minor.build, so fields 2, 1 and 5 give "2.1.5".
                    availableModule = new Module((int)sysDataEx.ModuleId,
                        SelectModuleType(sysDataEx.ModuleId),
                        string.Format("{0}.{1}.{2}", sysDataEx.HwMajorVersion, sysDataEx.HwMinorVersion, sysDataEx.HwBuildNumber),
                        sysDataEx.ModuleSerialNumber, 
                        sysDataEx.DataOfProduction);
                }    
                else
                {
                    _log.Trace("Failed to read the system data block of the module. Error code: {0}", ret);
                }
            }
            else
            {
                _log.Trace("Module presence check failed. Error code: {0}", ret);
            }           

            return availableModule;
        }
    }
}
