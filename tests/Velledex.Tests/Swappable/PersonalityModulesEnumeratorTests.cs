using System.Linq;
using Velledex.Dragon.LibSystemMX.Interfaces;
using Velledex.Dragon.LibSystemMX.StandIn;
using Velledex.Dragon.Swappable;
using Xunit;

namespace Velledex.Tests.Swappable
{
    /// <summary>
    /// The personality modules enumerator over the module bus stand-in: which modules it finds,
    /// their types and the values it takes from their system data blocks.
    /// </summary>
    public class PersonalityModulesEnumeratorTests
    {
        private static I2CSystemDataEx Block(ushort moduleId, string moduleSerialNumber)
        {
            return new I2CSystemDataEx
            {
                ModuleId = moduleId, HwMajorVersion = 2, HwMinorVersion = 1, HwBuildNumber = 7,
                ModuleSerialNumber = moduleSerialNumber, DataOfProduction = "2026-01-05"
            };
        }

        private static ModuleBusStandIn Bus()
        {
            var bus = new ModuleBusStandIn();
            bus.Fit(0x51, Block(2, "100000000001"));
            bus.Fit(0x54, Block(6, "300000000003\0\0\0"));
            bus.Fit(0x56, Block(42, "500000000005"));
            var battery = Block(0xFE, "");
            battery.SerialNumber = "400000000004";
            bus.Fit(0xFE, battery);
            return bus;
        }

        [Fact]
        public void ModulesAnsweringOnTheBusAreListedWithTheirTypes()
        {
            var modules = new PersonalityModulesEnumerator(Bus()).GetModules().ToList();

            Assert.Equal(new[] { ModuleType.Camera, ModuleType.Unknown, ModuleType.Cpu, ModuleType.eBattery }, modules.Select(m => m.Type).ToArray());
            Assert.Equal(new[] { "300000000003", "500000000005", "100000000001", "400000000004" }, modules.Select(m => m.SerialNumber).ToArray());
            Assert.All(modules, m => Assert.Equal("2.1.7", m.HardwareVersion));
        }

        [Fact]
        public void SwappableModulesAreTheCameraAndCdbPositionsOnly()
        {
            var modules = new PersonalityModulesEnumerator(Bus()).GetSwappableModulesNoBattery().ToList();

            Assert.Equal(new[] { 6, 42 }, modules.Select(m => m.ModelType).ToArray());
        }
    }
}
