using Velledex.Dragon.LibSystemMX.Interfaces;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Velledex.Dragon.LibSystemMX.Implementation
{
    /// <summary>
    /// LibSystemMx Interface Class
    /// </summary>
    public class LibSystemMx : ILibSystemMx
    {
        private static ushort ReverseBytes(ushort value)
        {
            // Swaps the two bytes of a 16-bit value, e.g. 0x1234 becomes 0x3412. Applying it twice
            // gives back the original value.
            return (ushort)(((value & 0xFFU) << 8) | ((value & 0xFF00U) >> 8));
        }

        /// <summary>
        /// This address is used only as a marker that sends requests to the battery functions
        /// instead of the generic module functions. It is never passed to the native module check
        /// or the system information calls in the wrapped methods below.
        /// </summary>
        const ushort BATTERY_I2C_ADDRESS = 0xFE;

        [DllImport("LibSystemMX.dll")]
        public static extern uint I2CModuleCheckMX(byte i2CAddress);

        [DllImport("LibSystemMX.dll", SetLastError = true)]
        public static extern uint I2CGetSystemInformationMX(byte byI2cSlave, ref I2CSystemDataStruct i2cSystemData);

        [DllImport("LibSystemMX.dll", SetLastError = true)]
        public static extern uint I2CGetSystemInformationExMX(byte byI2cSlave, ref I2CSystemDataExStruct i2cSystemDataEx, uint dwDataLengthInBytes);

        [DllImport("LibSystemMX.dll")]
        public static extern uint I2CReadDataMX(byte i2CSlaveAddr, byte readStartAdr, byte readLengthInByte, IntPtr pData, byte dataLengthInByte);

        [DllImport("LibSystemMX.dll")]
        public static extern uint I2CWriteDataMX(byte i2CSlaveAddr, byte writeStartAdr, byte writeLengthInByte, IntPtr pData, byte dataLengthInByte);

        [DllImport("LibSystemMX.dll")]
        public static extern uint SetPinMX(uint pin, uint command);

        [DllImport("LibSystemMX.dll")]
        public static extern uint GetPinMX(uint pin, IntPtr pStatus);

        [DllImport("LibSystemMX.dll")]
        public static extern uint GetBatterySerialNumber(IntPtr pData, byte dataLengthInByte);

        [DllImport("LibSystemMX.dll")]
        public static extern uint GetBatteryManufacturerDate(IntPtr pData, byte dataLengthInByte);

        [DllImport("LibSystemMX.dll")]
        public static extern uint GetBatteryHardwareRevision(IntPtr pData);

        [DllImport("LibSystemMX.dll")]
        public static extern uint GetBatteryInitID(IntPtr pData, byte dataLengthInByte);

        /// <Summary> Checks for the existence of a device particular I²C address. </Summary>
        /// <param name="i2CAddress">I2C Address</param>
        /// <returns>If the function succeeds, respond with 0 (ERROR_SUCCESS) else respond with 65535 </returns>
        public uint I2CModuleCheckMx(byte i2CAddress)
        {
            // The battery is reported as present (0) without any bus access, so this result says
            // nothing about whether a battery actually answers.
            if (i2CAddress == BATTERY_I2C_ADDRESS)
                return 0;
            else
                return I2CModuleCheckMX(i2CAddress);
        }

        /// <Summary> Returns the infomation of main block of device. </Summary>
        /// <param name="  i2CAddress ">I2C Address </param>
        /// <param name=" i2CSystemDataBlock">Use buffer for receiveing data</param> 
        /// <returns> If the function succeeds, respond with 0 (ERROR_SUCCESS) or 1 else respond with 65535; Define by user. </returns>
        public uint I2CGetSystemInformationMx(byte i2CAddress, ref I2CSystemData i2CSystemDataBlock)
        {
            // Both branches overwrite this value, so 0xFFFF is only a starting value and is never
            // returned unchanged.
            uint dwReturn = 0xFFFF;
            I2CSystemDataStruct i2cSysData = new I2CSystemDataStruct();
            if (i2CAddress != BATTERY_I2C_ADDRESS)
            {
                dwReturn = I2CGetSystemInformationMX(i2CAddress, ref i2cSysData);

                // BitConverter reads in the platform's byte order. On a little-endian target the
                // bytes {0x12, 0x34} give 0x3412, and the swap turns that into 0x1234, so the
                // first stored byte becomes the high byte.
                i2CSystemDataBlock.InitId = ReverseBytes(BitConverter.ToUInt16(i2cSysData.InitId, 0));
                i2CSystemDataBlock.ModuleId = ReverseBytes(BitConverter.ToUInt16(i2cSysData.ModuleId, 0));
                i2CSystemDataBlock.HwMajorVersion = i2cSysData.HwMajorVersion;
                i2CSystemDataBlock.HwMinorVersion = i2cSysData.HwMinorVersion;
                i2CSystemDataBlock.HwBuildNumber = i2cSysData.HwBuildNumber;

                Encoding enc = Encoding.UTF8;
                // Exactly 12 bytes are decoded, including any trailing zero bytes. A shorter
                // serial number therefore keeps embedded NUL characters in the string.
                i2CSystemDataBlock.SerialNumber = enc.GetString(i2cSysData.SerialNumber, 0, 12);
                // The 14 raw bytes are split into fields of 2, 2, 4, 2, 2 and 2 characters, at
                // offsets 0, 2, 4, 8, 10 and 12. They are joined as "AA/BB/CCCC DD:EE:FF", and no
                // value is parsed or checked.
                i2CSystemDataBlock.DataOfProduction = String.Format("{0}/{1}/{2} {3}:{4}:{5}",
                    enc.GetString(i2cSysData.DataOfProduction, 0, 2),
                    enc.GetString(i2cSysData.DataOfProduction, 2, 2),
                    enc.GetString(i2cSysData.DataOfProduction, 4, 4),
                    enc.GetString(i2cSysData.DataOfProduction, 8, 2),
                    enc.GetString(i2cSysData.DataOfProduction, 10, 2),
                    enc.GetString(i2cSysData.DataOfProduction, 12, 2));
            }
            else
            {
                byte bufferSize;
                IntPtr buffer;
                byte[] tmpBuffer;

                // Serial Number
                bufferSize = 12;
                // Each battery item gets its own unmanaged buffer, which is freed before the next
                // item is read. If a read fails, that field keeps whatever value the caller passed
                // in.
                buffer = Marshal.AllocHGlobal(bufferSize);
                // dwReturn is overwritten by every battery call, so the method returns only the
                // status of the hardware revision read. Earlier failures are visible only as
                // fields that were left unchanged.
                dwReturn = GetBatterySerialNumber(buffer, bufferSize);
                if (dwReturn == 0)
                {
                    tmpBuffer = new byte[bufferSize];
                    Marshal.Copy(buffer, tmpBuffer, 0, bufferSize);
                    Encoding enc = Encoding.UTF8;
                    i2CSystemDataBlock.SerialNumber = enc.GetString(tmpBuffer, 0, 12);
                }
                Marshal.FreeHGlobal(buffer);

                // Date Of Production
                bufferSize = 14;
                buffer = Marshal.AllocHGlobal(bufferSize);
                dwReturn = GetBatteryManufacturerDate(buffer, bufferSize);
                if (dwReturn == 0)
                {
                    tmpBuffer = new byte[bufferSize];
                    Marshal.Copy(buffer, tmpBuffer, 0, bufferSize);

                    // Only the time part (offsets 8 to 13) has zero bytes replaced with the
                    // character '0'. A date without a time then prints as "00:00:00" instead of
                    // NUL characters, while zero bytes in the date part are left as they are.
                    for (int i = 8; i < bufferSize; i++)
                    {
                        tmpBuffer[i] = tmpBuffer[i] == 0 ? (byte)'0' : tmpBuffer[i];
                    }

                    Encoding enc = Encoding.UTF8;
                    i2CSystemDataBlock.DataOfProduction = String.Format("{0}/{1}/{2} {3}:{4}:{5}",
                        enc.GetString(tmpBuffer, 0, 2),
                        enc.GetString(tmpBuffer, 2, 2),
                        enc.GetString(tmpBuffer, 4, 4),
                        enc.GetString(tmpBuffer, 8, 2),
                        enc.GetString(tmpBuffer, 10, 2),
                        enc.GetString(tmpBuffer, 12, 2));
                }
                Marshal.FreeHGlobal(buffer);

                // Init ID
                bufferSize = 2;
                buffer = Marshal.AllocHGlobal(bufferSize);
                dwReturn = GetBatteryInitID(buffer, bufferSize);
                if (dwReturn == 0)
                {
                    tmpBuffer = new byte[bufferSize];
                    Marshal.Copy(buffer, tmpBuffer, 0, bufferSize);
                    // Same byte order handling as for modules, so the first byte read from the
                    // battery ends up as the high byte of InitId.
                    i2CSystemDataBlock.InitId = ReverseBytes(BitConverter.ToUInt16(tmpBuffer, 0));
                }
                Marshal.FreeHGlobal(buffer);

                // Hardware Revision;
                bufferSize = 3;
                // The native call takes no length. The 3 bytes allocated here are read as major
                // version, minor version and build number, in that order.
                buffer = Marshal.AllocHGlobal(bufferSize);
                dwReturn = GetBatteryHardwareRevision(buffer);
                if (dwReturn == 0)
                {
                    tmpBuffer = new byte[bufferSize];
                    Marshal.Copy(buffer, tmpBuffer, 0, bufferSize);
                    i2CSystemDataBlock.HwMajorVersion = tmpBuffer[0];
                    i2CSystemDataBlock.HwMinorVersion = tmpBuffer[1];
                    i2CSystemDataBlock.HwBuildNumber = tmpBuffer[2];
                }
                Marshal.FreeHGlobal(buffer);

                // The battery has no module id of its own, so it is given the battery address
                // value 0xFE. This value is set even if every read above failed.
                i2CSystemDataBlock.ModuleId = 0xFE;
            }

            return dwReturn;
        }

        /// <Summary> Returns the infomation of main block of device. </Summary>
        /// <param name="  i2CAddress ">I2C Address </param>
        /// <param name=" i2CSystemDataBlock">Use buffer for receiveing data</param> 
        /// <returns> If the function succeeds, respond with 0 (ERROR_SUCCESS) or 1 else respond with 65535; Define by user. </returns>
        public uint I2CGetSystemInformationExMx(byte i2CAddress, ref I2CSystemDataEx i2CSystemDataBlock)
        {
            uint dwReturn = 0xFFFF;
            I2CSystemDataExStruct i2cSysDataEx = new I2CSystemDataExStruct();
            if (i2CAddress != BATTERY_I2C_ADDRESS)
            {
                // The buffer size passed to the native call is the marshaled size of the
                // structure, so it follows any change to the structure's layout.
                dwReturn = I2CGetSystemInformationExMX(i2CAddress, ref i2cSysDataEx, (uint)Marshal.SizeOf(i2cSysDataEx));

                // Same byte swap as in the basic variant. InitId and ModuleId are stored with
                // their first byte as the high byte.
                i2CSystemDataBlock.InitId = ReverseBytes(BitConverter.ToUInt16(i2cSysDataEx.InitId, 0));
                i2CSystemDataBlock.ModuleId = ReverseBytes(BitConverter.ToUInt16(i2cSysDataEx.ModuleId, 0));
                i2CSystemDataBlock.HwMajorVersion = i2cSysDataEx.HwMajorVersion;
                i2CSystemDataBlock.HwMinorVersion = i2cSysDataEx.HwMinorVersion;
                i2CSystemDataBlock.HwBuildNumber = i2cSysDataEx.HwBuildNumber;

                Encoding enc = Encoding.UTF8;
                i2CSystemDataBlock.SerialNumber = enc.GetString(i2cSysDataEx.SerialNumber, 0, 12);
                // The module serial number is a fixed 15-byte field, unlike the 12-byte serial
                // number. Trailing zero bytes are kept in the string.
                i2CSystemDataBlock.ModuleSerialNumber = enc.GetString(i2cSysDataEx.ModuleSerialNumber, 0, 15);
                // Uses the same 14-byte date layout as the basic variant. For modules, zero bytes
                // in the time part are not replaced.
                i2CSystemDataBlock.DataOfProduction = String.Format("{0}/{1}/{2} {3}:{4}:{5}",
                    enc.GetString(i2cSysDataEx.DataOfProduction, 0, 2),
                    enc.GetString(i2cSysDataEx.DataOfProduction, 2, 2),
                    enc.GetString(i2cSysDataEx.DataOfProduction, 4, 4),
                    enc.GetString(i2cSysDataEx.DataOfProduction, 8, 2),
                    enc.GetString(i2cSysDataEx.DataOfProduction, 10, 2),
                    enc.GetString(i2cSysDataEx.DataOfProduction, 12, 2));
            }
            else
            {
                byte bufferSize;
                IntPtr buffer;
                byte[] tmpBuffer;

                // Serial Number
                bufferSize = 12;
                // Battery path identical to the basic variant. The returned status again comes
                // only from the last (hardware revision) call.
                buffer = Marshal.AllocHGlobal(bufferSize);
                dwReturn = GetBatterySerialNumber(buffer, bufferSize);
                if (dwReturn == 0)
                {
                    tmpBuffer = new byte[bufferSize];
                    Marshal.Copy(buffer, tmpBuffer, 0, bufferSize);
                    Encoding enc = Encoding.UTF8;
                    i2CSystemDataBlock.SerialNumber = enc.GetString(tmpBuffer, 0, 12);
                }
                Marshal.FreeHGlobal(buffer);

                // Date Of Production
                bufferSize = 14;
                buffer = Marshal.AllocHGlobal(bufferSize);
                dwReturn = GetBatteryManufacturerDate(buffer, bufferSize);
                if (dwReturn == 0)
                {
                    tmpBuffer = new byte[bufferSize];
                    Marshal.Copy(buffer, tmpBuffer, 0, bufferSize);

                    // Replaces zero bytes with '0' only at offsets 8 to 13, so that a missing time
                    // is shown as zeros.
                    for (int i = 8; i < bufferSize; i++)
                    {
                        tmpBuffer[i] = tmpBuffer[i] == 0 ? (byte)'0' : tmpBuffer[i];
                    }

                    Encoding enc = Encoding.UTF8;
                    i2CSystemDataBlock.DataOfProduction = String.Format("{0}/{1}/{2} {3}:{4}:{5}",
                        enc.GetString(tmpBuffer, 0, 2),
                        enc.GetString(tmpBuffer, 2, 2),
                        enc.GetString(tmpBuffer, 4, 4),
                        enc.GetString(tmpBuffer, 8, 2),
                        enc.GetString(tmpBuffer, 10, 2),
                        enc.GetString(tmpBuffer, 12, 2));
                }
                Marshal.FreeHGlobal(buffer);

                // Init ID
                bufferSize = 2;
                buffer = Marshal.AllocHGlobal(bufferSize);
                dwReturn = GetBatteryInitID(buffer, bufferSize);
                if (dwReturn == 0)
                {
                    tmpBuffer = new byte[bufferSize];
                    Marshal.Copy(buffer, tmpBuffer, 0, bufferSize);
                    i2CSystemDataBlock.InitId = ReverseBytes(BitConverter.ToUInt16(tmpBuffer, 0));
                }
                Marshal.FreeHGlobal(buffer);

                // Hardware Revision;
                bufferSize = 3;
                buffer = Marshal.AllocHGlobal(bufferSize);
                dwReturn = GetBatteryHardwareRevision(buffer);
                if (dwReturn == 0)
                {
                    tmpBuffer = new byte[bufferSize];
                    Marshal.Copy(buffer, tmpBuffer, 0, bufferSize);
                    i2CSystemDataBlock.HwMajorVersion = tmpBuffer[0];
                    i2CSystemDataBlock.HwMinorVersion = tmpBuffer[1];
                    i2CSystemDataBlock.HwBuildNumber = tmpBuffer[2];
                }
                Marshal.FreeHGlobal(buffer);
                
                // Fixed id, set even when the battery reads fail, so callers can recognise the
                // battery entry.
                i2CSystemDataBlock.ModuleId = 0xFE;
            }
            return dwReturn;
        }

        /// <Summary> Returns the infomation of main block of device. </Summary>
        /// <param name="  i2CAddress ">I2C Address </param>
        /// <param name="  i2CSystemDataBlock ">Use buffer for receiveing data </param>
        /// <returns> If the function succeeds, respond with 0(ERROR_SUCCESS) else respond with 65535; Define by user. </returns>
        public uint I2CGetSystemInformationMx(byte i2CAddress, ref I2CSystemDataStruct i2CSystemDataBlock)
        {
            // This overload has no battery handling. Address 0xFE goes straight to the native
            // call, and the raw structure is returned without byte swapping or string decoding.
            return I2CGetSystemInformationMX(i2CAddress, ref i2CSystemDataBlock);
        }

        /// <Summary> Returns the infomation of main block of device. (Extension) </Summary>
        /// <param name="  i2CAddress ">I2C Address </param>
        /// <param name="  i2CSystemDataBlockEx ">Use buffer for receiveing data </param>
        /// <param name="  dwDataSizeInBytes ">Size of the receive buffer in bytes </param>
        /// <returns> If the function succeeds, respond with 0(ERROR_SUCCESS) else respond with 65535; Define by user. </returns>
        public uint I2CGetSystemInformationExMx(byte i2CAddress, ref I2CSystemDataExStruct i2CSystemDataBlockEx, uint dwDataSizeInBytes)
        {
            // Like the other raw overload, there is no battery routing and no conversion. The
            // caller supplies the size, which should match the marshaled size of the structure.
            return I2CGetSystemInformationExMX(i2CAddress, ref i2CSystemDataBlockEx, dwDataSizeInBytes);
        }

        /// <Summary> Gets sequential bytes from I²C device </Summary>
        /// <param name="i2CSlaveAddr">Address of I²C device</param>
        /// <param name="readStartAdr">Byte address inside device</param>
        /// <param name="readLengthInByte">Length of Data in Byte</param>
        /// <param name="pData">Pointer to receive buffer</param>
        /// <param name="dataLengthInByte">Length of receive buffer in byte</param>
        /// <returns>
        /// 0 : Data successfully transferred
        /// otherwise : Error occured
        ///     0x3230:   I²C conditions error
        /// </returns>
        public uint I2CReadDataMx(byte i2CSlaveAddr, byte readStartAdr, byte readLengthInByte, IntPtr pData, byte dataLengthInByte)
        {
            // The caller owns pData and must allocate at least dataLengthInByte bytes.
            // readLengthInByte is the number of bytes requested from the device, and both values
            // are limited to 255 by their byte type.
            return I2CReadDataMX(i2CSlaveAddr, readStartAdr, readLengthInByte, pData, dataLengthInByte);
        }

        /// <Summary> Writes sequential bytes to I²C device </Summary>
        /// <param name="i2CSlaveAddr">Address of I²C device </param>
        /// <param name="writeStartAdr">Byte address inside device</param>
        /// <param name="writeLengthInByte">Length of Data</param>
        /// <param name="pData">Pointer to buffer</param>
        /// <param name="dataLengthInByte">Length of buffer</param>
        /// <returns>
        /// 0 : Data successfully transferred
        /// otherwise : Error occured
        ///     0x3230:   I²C conditions error
        /// </returns>
        public uint I2CWriteDataMx(byte i2CSlaveAddr, byte writeStartAdr, byte writeLengthInByte, IntPtr pData, byte dataLengthInByte)
        {
            // The caller owns pData, which must hold writeLengthInByte bytes to send. Start
            // address and lengths are bytes, so at most 255 bytes can be written per call.
            return I2CWriteDataMX(i2CSlaveAddr, writeStartAdr, writeLengthInByte, pData, dataLengthInByte);
        }

        /// <Summary> Sets pin values based on 'PIN' structure</Summary>
        /// <param name="pin">Pin bit to set</param>
        /// <param name="command">PIN_SET_HIGH, PIN_SET_LOW or PIN_SET_TOGGLE</param>
        /// <returns>
        /// 0 : Success
        /// 1 : Unsupported pin</returns>
        public uint SetPinMx(uint pin, uint command)
        {
            // The pin and command values are passed through unchanged, so checking them is left to
            // the native library.
            return SetPinMX(pin, command);
        }

        /// <Summary> Gets pin status</Summary>
        /// <param name="pin">Pin bit to get status</param>
        /// <param name="pStatus">Pointer</param>
        /// <returns>
        /// 0 : Success
        /// 1 : Unsupported pin</returns>
        public uint GetPinMx(uint pin, IntPtr pStatus)
        {
            // pStatus must point to caller-allocated memory for the status value. It is written
            // only by the native call.
            return GetPinMX(pin, pStatus);
        }
    }
}
