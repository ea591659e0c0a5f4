/*
 * Defines the calls for reading and writing modules over I2C and for setting and reading pins.
 * Each call returns a UInt32 status code.
 */
using System;

namespace Velledex.Dragon.LibSystemMX.Interfaces
{
    public interface ILibSystemMx
    {
        UInt32 I2CModuleCheckMx(byte i2CAddress);
        UInt32 I2CGetSystemInformationMx(byte i2CAddress, ref I2CSystemData i2CSystemDataBlock);
        UInt32 I2CGetSystemInformationMx(byte i2CAddress, ref I2CSystemDataStruct i2CSystemDataStruct);
        UInt32 I2CGetSystemInformationExMx(byte i2CAddress, ref I2CSystemDataEx i2CSystemDataBlockEx);
        UInt32 I2CGetSystemInformationExMx(byte i2CAddress, ref I2CSystemDataExStruct i2CSystemDataExStruct, UInt32 dwDataSizeInBytes);
        /// <summary>
        /// pData points to a caller-owned buffer; dataLengthInByte gives that buffer's size apart
        /// from the number of bytes requested.
        /// </summary>
        uint I2CReadDataMx(byte i2CSlaveAddr, byte readStartAdr, byte readLengthInByte, IntPtr pData, byte dataLengthInByte);
        uint I2CWriteDataMx(byte i2CSlaveAddr, byte writeStartAdr, byte writeLengthInByte, IntPtr pData, byte dataLengthInByte);

        /// <summary>
        /// Gpio.Pin and Gpio.Command hold matching constants for pin and command.
        /// </summary>
        uint SetPinMx(UInt32 pin, UInt32 command);
        uint GetPinMx(UInt32 pin, IntPtr pStatus);
    }
}
