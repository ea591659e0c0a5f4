using System;
using Velledex.Dragon.LibSystemMX.Interfaces;
using Velledex.Dragon.LibSystemMX.StandIn;
using Velledex.Dragon.Swappable;
using Address = Velledex.Dragon.LibSystemMX.Interfaces.Module.Address;
using Module = Velledex.Dragon.Swappable.Module;

namespace SwappableExample
{
    /// <summary>
    /// Fits a CPU, a baseboard, a camera and a battery on the module bus stand-in and lists the
    /// modules the personality modules enumerator finds, then the swappable ones that the TOA's
    /// module check asks for.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var bus = new ModuleBusStandIn();
            bus.Fit(Address.ImxCpu, Block(2, "100000000001", "2026-01-05"));
            bus.Fit(Address.Baseboard, Block(1, "200000000002\0\0\0", "2026-01-06"));
            bus.Fit(Address.Camera, Block(6, "300000000003", "2026-01-07"));
            var battery = Block(0xFE, "", "2026-01-08");
            battery.SerialNumber = "400000000004";
            bus.Fit(Address.Battery, battery);

            IPersonalityModulesEnumerator enumerator = new PersonalityModulesEnumerator(bus);
            Print("All modules", enumerator.GetModules());
            Print("Swappable modules without the battery", enumerator.GetSwappableModulesNoBattery());
            return 0;
        }

        private static I2CSystemDataEx Block(ushort moduleId, string moduleSerialNumber, string productionDate)
        {
            return new I2CSystemDataEx
            {
                ModuleId = moduleId,
                HwMajorVersion = 2,
                HwMinorVersion = 1,
                HwBuildNumber = 7,
                ModuleSerialNumber = moduleSerialNumber,
                DataOfProduction = productionDate
            };
        }

        private static void Print(string title, System.Collections.Generic.IEnumerable<Module> modules)
        {
            Console.WriteLine(title + ":");
            foreach (var module in modules)
            {
                Console.WriteLine("  {0} (model {1}), hardware {2}, serial {3}, produced {4}",
                    module.Type, module.ModelType, module.HardwareVersion, module.SerialNumber, module.ProductionDate);
            }
        }
    }
}
