/*
 * Loads a bin firmware image into memory and prepares it for the Hornet device's flash. Extract
 * first rejects the image if the device's software revision is too low for its flash maker or if
 * the extension is not .bin. It then reads the whole file, pads it to whole 128-byte pages and
 * checks that it fits the device's application area. Next it writes a checksum of the rest of the
 * image into the first two bytes and records the inclusive start and end flash addresses. GetData
 * returns this buffer, which stays null until Extract has read a file.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using Velledex.ChipsetServices.CdbUpdate.Interfaces;
using Velledex.Dragon.LibSystemMX.Interfaces;
using Velledex.Dragon.LibSystemMX.Implementation;

namespace Velledex.ChipsetServices.CdbUpdate.Implementation
{
    class BinImageData
    {

        /// <summary>
        /// Holds the padded image with its checksum in bytes 0 and 1, so it is ready to send only
        /// after Extract returns SUCCESS.
        /// </summary>
        private byte[] m_BinFileData;
        public const byte HORNET_PAGE_SIZE = 128;

        public uint m_StartAddress;
        /// <summary>
        /// Inclusive last address: for example, a 384-byte image at 0x10020000 ends at 0x1002017F.
        /// </summary>
        public uint m_EndAddress;

        public EStatus Extract( string binFilePath, HornetDeviceInfo hornetDeviceInfo )
        {
            CdbUpdateMgr.Log( "Extracting hornet bin image file", new Dictionary<string, object>() { { "File :", binFilePath } }, TraceEventType.Information, EVerbosity.MAJOR_STEP_LOG );
            FileInfo fileInfo = new FileInfo( binFilePath );
            // ST flash needs revision 6.8 or later, so 6.7 is rejected and 7.0 passes; makers
            // other than ST, AMD and Micron get no revision check.
            if( hornetDeviceInfo.m_SystemRomMfgId == HornetDeviceConfig.FLASH_MFG_ST )
            {
                if( ( hornetDeviceInfo.m_SoftwareRevMajor < 6 ) || ( ( hornetDeviceInfo.m_SoftwareRevMajor == 6 ) && ( hornetDeviceInfo.m_SoftwareRevMinor < 8 ) ) )
                {
                    return EStatus.WRONG_BBLK_VERSION;
                }

            }
            if( ( hornetDeviceInfo.m_SystemRomMfgId == HornetDeviceConfig.FLASH_MFG_AMD ) || ( hornetDeviceInfo.m_SystemRomMfgId == HornetDeviceConfig.FLASH_MFG_MICRON ) )
            {
                if( ( hornetDeviceInfo.m_SoftwareRevMajor < 6 ) || ( ( hornetDeviceInfo.m_SoftwareRevMajor == 6 ) && ( hornetDeviceInfo.m_SoftwareRevMinor < 9 ) ) )
                {
                    return EStatus.WRONG_BBLK_VERSION;
                }

            }

            if( fileInfo.Extension != ".bin" )
            {
                return EStatus.INVALID_IMAGE_FILE_FORMATE;
            }
            // Reads the entire file in one call into a buffer sized from the file length.
            BinaryReader reader = new BinaryReader( new FileStream( binFilePath, FileMode.Open, FileAccess.Read ) );
            //Read file data
            m_BinFileData = new byte[ fileInfo.Length ];
            reader.Read( m_BinFileData, 0, ( int ) fileInfo.Length );
            reader.Close();
            //Add padding to make it a multiple of HORNET_PAGE_SIZE
            Array.Resize( ref m_BinFileData, ( int ) ( m_BinFileData.Length + ( HORNET_PAGE_SIZE - ( fileInfo.Length % HORNET_PAGE_SIZE ) ) ) );
            // After padding, a 300-byte file (300 % 128 = 44) grows by 84 bytes to 384, so the
            // modulo test passes and the size is then compared with the maker's application size.
            if( ( m_BinFileData.Length > hornetDeviceInfo.SystemApplicationSize ) || ( ( m_BinFileData.Length % HORNET_PAGE_SIZE ) != 0 ) ) //Invalid file 
            {
                return EStatus.INVALID_IMAGE_FILE_SIZE;
            }

            //Calculate fletcher checksum and store it in the first two bytes
            ushort cdbChksum = ComputeFletcherChksum( ref m_BinFileData, 2 );
            // The checksum is stored high byte first, replacing the file's own first two bytes,
            // which the sum skipped.
            m_BinFileData[ 0 ] = ( byte ) ( ( cdbChksum & 0xff00 ) >> 8 );
            m_BinFileData[ 1 ] = ( byte ) ( cdbChksum & 0x00ff );


            m_StartAddress = hornetDeviceInfo.LowApplicationStartAddress;
            m_EndAddress = ( uint ) m_StartAddress + ( uint ) ( m_BinFileData.Length - 1 );

            CdbUpdateMgr.Log( "Bin image info", new Dictionary<string, object>()
                    { { "Size :", m_BinFileData.Length }, { "Start Address :", m_StartAddress }, { "Checksum :", cdbChksum } }, TraceEventType.Information, EVerbosity.MINOR_STEP_LOG );

            return EStatus.SUCCESS;

        }

        public byte[] GetData
        {
            get { return m_BinFileData; }
        }

        /// <summary>
        /// Sums from index to the end, with sum1 a running byte total and sum2 the total of those
        /// running totals, then folds both into two check bytes. For example, the bytes {1,2} give
        /// sum1=3 and sum2=4, then (4+3)&amp;0xff=7 and 256-7=249, then (3+249)&amp;0xff=252 and
        /// (256-252)&amp;0xff=4, so the result is 249*256+4=0xF904.
        /// </summary>
        private ushort ComputeFletcherChksum( ref byte[] data, uint index )
        {
            uint i;
            int sum1 = 0;
            long sum2 = 0;

            if( data == null )
                return ( 0 );

            for( i = index ; i < data.Length ; i++ )
            {
                sum1 = sum1 + ( data[ i ] & 0xff );
                sum2 = sum2 + sum1;
            }

            sum2 = ( sum2 + sum1 ) & 0xff;
            sum2 = 0x100 - sum2;
            sum1 = ( int ) ( sum1 + sum2 ) & 0xff;
            sum1 = 0x100 - sum1 & 0xff;
            sum2 = ( sum2 * 0x100 + sum1 );
            // If sum2 was 256 because the low byte was zero, the mask drops the overflow out of
            // the high byte.
            sum2 &= 0xffff;

            return ( ushort ) sum2;
        }


    }
}
