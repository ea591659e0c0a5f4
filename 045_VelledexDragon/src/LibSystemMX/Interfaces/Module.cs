/*
 * Lists the module identifiers and the I2C addresses of the modules. Addresses 0x51 to 0x56 follow
 * the order of identifiers 1 to 6, and both CDB identifiers share Cdb.
 */
namespace Velledex.Dragon.LibSystemMX.Interfaces
{
    public class Module
    {
        public enum EModuleId : uint
        {
            CPU_MX53_1 = 1,
            BASEBOARD = 0x0002, 
            WIRELESS = 0x0003,
            CAMERA = 0x0004,
            CELL_3G4G_1 = 0x0005,
            CDB1_ONLY = 0x0006, //CDB1 module without CDB2 module
            CDB1_CDB2 = 0x0007, //CDB1 module with CDB2 module
            /// <summary>
            /// DEBUG has no entry in Address.
            /// </summary>
            DEBUG     = 0x0008,
            /// <summary>
            /// Same value as Address.Battery.
            /// </summary>
            BATTERY   = 0xFE
        }

        public class Address
        {
            public const byte ImxCpu = 0x51;
            public const byte Baseboard = 0x52;
            public const byte Wireless = 0x53;
            public const byte Camera = 0x54;
            public const byte Cell3G4G = 0x55;
            public const byte Cdb = 0x56;
            public const byte Battery = 0xFE;
        }
    }
}
