// Stand-in for the handheld's I2C module bus, reached on the device through the native
// LibSystemMX.dll that part 044's LibSystemMx wraps. A module answers at its bus address once it
// has been fitted with Fit; the presence check and the extended system data read are the members
// the swappable and TOA code call. The other members touch device memory or pins and are not
// served here.
using System;
using System.Collections.Generic;
using Velledex.Dragon.LibSystemMX.Interfaces;

namespace Velledex.Dragon.LibSystemMX.StandIn
{
    public class ModuleBusStandIn : ILibSystemMx
    {
        /// <summary>
        /// The code LibSystemMX.dll returns when no module answers at an address.
        /// </summary>
        public const uint NoModule = 0xFFFF;

        private readonly Dictionary<byte, I2CSystemDataEx> _modules = new Dictionary<byte, I2CSystemDataEx>();

        /// <summary>
        /// Fits a module at the address; its system data block is what the bus reads back.
        /// </summary>
        public void Fit(byte i2CAddress, I2CSystemDataEx systemData)
        {
            _modules[i2CAddress] = systemData;
        }

        public uint I2CModuleCheckMx(byte i2CAddress)
        {
            return _modules.ContainsKey(i2CAddress) ? 0u : NoModule;
        }

        public uint I2CGetSystemInformationExMx(byte i2CAddress, ref I2CSystemDataEx i2CSystemDataBlockEx)
        {
            I2CSystemDataEx fitted;
            if (!_modules.TryGetValue(i2CAddress, out fitted))
            {
                return NoModule;
            }

            i2CSystemDataBlockEx.InitId = fitted.InitId;
            i2CSystemDataBlockEx.ModuleId = fitted.ModuleId;
            i2CSystemDataBlockEx.HwMajorVersion = fitted.HwMajorVersion;
            i2CSystemDataBlockEx.HwMinorVersion = fitted.HwMinorVersion;
            i2CSystemDataBlockEx.HwBuildNumber = fitted.HwBuildNumber;
            i2CSystemDataBlockEx.SerialNumber = fitted.SerialNumber;
            i2CSystemDataBlockEx.DataOfProduction = fitted.DataOfProduction;
            i2CSystemDataBlockEx.ModuleSerialNumber = fitted.ModuleSerialNumber;
            return 0;
        }

        public uint I2CGetSystemInformationMx(byte i2CAddress, ref I2CSystemData i2CSystemDataBlock)
        {
            throw new NotSupportedException("The module bus stand-in serves the extended system data only");
        }

        public uint I2CGetSystemInformationMx(byte i2CAddress, ref I2CSystemDataStruct i2CSystemDataStruct)
        {
            throw new NotSupportedException("The module bus stand-in serves the extended system data only");
        }

        public uint I2CGetSystemInformationExMx(byte i2CAddress, ref I2CSystemDataExStruct i2CSystemDataExStruct, uint dwDataSizeInBytes)
        {
            throw new NotSupportedException("The module bus stand-in serves the extended system data only");
        }

        public uint I2CReadDataMx(byte i2CSlaveAddr, byte readStartAdr, byte readLengthInByte, IntPtr pData, byte dataLengthInByte)
        {
            throw new NotSupportedException("The module bus stand-in has no raw data access");
        }

        public uint I2CWriteDataMx(byte i2CSlaveAddr, byte writeStartAdr, byte writeLengthInByte, IntPtr pData, byte dataLengthInByte)
        {
            throw new NotSupportedException("The module bus stand-in has no raw data access");
        }

        public uint SetPinMx(uint pin, uint command)
        {
            throw new NotSupportedException("The module bus stand-in has no pins");
        }

        public uint GetPinMx(uint pin, IntPtr pStatus)
        {
            throw new NotSupportedException("The module bus stand-in has no pins");
        }
    }
}
