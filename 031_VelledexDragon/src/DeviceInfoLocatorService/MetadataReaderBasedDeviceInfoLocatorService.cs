using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DevicePackageData;
using Velledex.Dragon.DevicePackageSupport.DdDeviceData;
using Velledex.Dragon.DevicePackageSupport.DevicePackageDomain;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;
using Velledex.Dragon.DevicePackageSupport.DdDeviceCommon;
using Constants = Velledex.Dragon.DevicePackageSupport.DdDeviceCommon.Constants;
using Velledex.Dragon.Utility;
using Velledex.Dragon.DeviceInfoLocatorService.Interface;
namespace Velledex.Dragon.DeviceInfoLocatorService.Implementation
{
    /// <summary>
    /// This class implements IDeviceInfoLocatorService using the IMetadataReader class to access the metadata
    /// </summary>
    public class MetadataReaderBasedDeviceInfoLocatorService : IDeviceInfoLocatorService
     {
         private readonly IMetadataReader _metadataReader;
         private readonly IDdFileSystemReader _ddFileSystemReader;
         private readonly string _devicesMetadataPath;

         /// <summary>
         /// Returns the same names that ConvertStringProtocolToEnum accepts, so names listed by
         /// GetProtocols can be passed back into the other queries.
         /// </summary>
         private static string ConvertEnumProtocolToString( DdProtocol ddProtocol )
         {
             switch ( ddProtocol )
             {
                 case DdProtocol.HART:
                     return "HART";
                 case DdProtocol.FoundationFieldbus:
                     return "FF";
                 default:
                     // Enum values other than HART and FF come out as "NONE", and "NONE" does not
                     // convert back to a protocol, so passing it to the query methods throws.
                     return "NONE";
             }
         }

         private static DdProtocol ConvertStringProtocolToEnum( string protocolStr )
         {
             var deviceProtocol = DdProtocol.None;
             // Matching goes through the Cmp extension, so the accepted spellings and case are
             // whatever Cmp allows. Any other text maps to NONE.
             if ( protocolStr.Cmp( "HART" ) )
                 deviceProtocol = DdProtocol.HART;
             else if ( protocolStr.Cmp( "FF" ) )
                 deviceProtocol = DdProtocol.FoundationFieldbus;

             return deviceProtocol;
         }

         public MetadataReaderBasedDeviceInfoLocatorService( IMetadataReader metadataReader, IDdFileSystemReader ddFileSystemReader, string devicesMetadataPath )
         {
             // Both readers are required. The metadata path is stored without any check, and only
             // IsCertified uses it.
             if ( metadataReader == null )
                 throw new ArgumentNullException( "metadataReader" );
             if ( ddFileSystemReader == null )
                 throw new ArgumentNullException( "ddFileSystemReader" );

             _metadataReader = metadataReader;
             _ddFileSystemReader = ddFileSystemReader;
             _devicesMetadataPath = devicesMetadataPath;
        }
        
        /// <summary>
        /// This method returns a list of protocol names that are supported
        /// </summary>
        /// <returns> a list of protocol names, will be non-null, possibly empty </returns>
        public IEnumerable<string> GetProtocols( )
        {
            // This is a deferred LINQ projection, so the reader's sequence is converted each time
            // the result is enumerated.
            return _metadataReader.GetProtocols().Select( ConvertEnumProtocolToString );
        }

        /// <summary>
        /// This method returns a dictionary of protocol manufacturers and manufacturer IDs
        /// </summary>
        /// <param name="protocol"> The protocol name, e.g. HART, FF </param>
        /// <returns> A dictionary read from the file with key ManufacturerId and value Manufacturer name, will be non-null, possibly empty </returns>
        public IDictionary<ulong, string> GetProtocolManufacturers( string protocol )
        {
            var protocolAsEnum = ConvertStringProtocolToEnum( protocol );
            // NONE is the marker for an unrecognised name. Each protocol-based query rejects it
            // before it reaches the metadata reader.
            if ( protocolAsEnum == DdProtocol.None )
                throw new ArgumentException( "Could not parse the protocol name", "protocol" );

            return _metadataReader.GetManufacturers( protocolAsEnum );
        }

        /// <summary>
        /// Gets a list of device types available from the manufacturer for this protocol
        /// </summary>
        /// <param name="protocol"> Receive the protocol with with the desired manufacturer is associated </param>
        /// <param name="manufacturerId"> The manufacturer of interest </param>
        /// <returns> A dictionary read from the file with key Device Type and value Device Type Name, will be non-null, possibly empty </returns>
        public IDictionary<ulong, string> GetManufacturerDeviceTypes( string protocol, ulong manufacturerId )
        {
            var protocolAsEnum = ConvertStringProtocolToEnum( protocol );
            if ( protocolAsEnum == DdProtocol.None )
                throw new ArgumentException( "Could not parse the protocol name", "protocol" );

            return _metadataReader.GetDevices( protocolAsEnum, manufacturerId );
        }

         /// <summary>
         /// Get a list of revisions available for the device type with this protocol
         /// </summary>
         /// <param name="protocol"> The protocol into which the device is compatible </param>
         /// <param name="manufacturerId"> The 2-byte manufacturer id for the device of interest </param>
         /// <param name="deviceType"> The device type of interest </param>
         /// <returns> An IEnumerable of device revisions </returns>
         public IEnumerable<ulong> GetDeviceTypeDeviceRevisions( string protocol, ulong manufacturerId, ulong deviceType )
         {
             var protocolAsEnum = ConvertStringProtocolToEnum( protocol );
             if ( protocolAsEnum == DdProtocol.None )
                 throw new ArgumentException( "Could not parse the protocol name", "protocol" );

             // The reader's result is returned as is, with no null check or copy.
             return _metadataReader.GetDeviceRevisions( protocolAsEnum, manufacturerId, deviceType );
         }

         /// <summary>
         /// Get the DD Revision associated with the device type and device type
         /// </summary>
         /// <param name="protocol"> The protocol into which the device is compatible </param>
         /// <param name="manufacturerId"> The 2-byte manufacturer id for the device of interest </param>
         /// <param name="deviceType"> The device type of interest </param>
         /// <param name="deviceRevision"> The device revision of interest </param>
         /// <returns> The 1 byte DD Revision for the specified device </returns>
         public ulong GetDeviceRevisionDdRevision( string protocol, ulong manufacturerId, ulong deviceType,
             ulong deviceRevision )
         {
             var protocolAsEnum = ConvertStringProtocolToEnum( protocol );
             if ( protocolAsEnum == DdProtocol.None )
                 throw new ArgumentException( "Could not parse the protocol name", "protocol" );

             return _metadataReader.GetDdRevision( protocolAsEnum, manufacturerId, deviceType, deviceRevision );
         }

         /// <summary>
         /// This method returns the full directory path for the device type specific folder
         /// </summary>
         /// <param name="protocol"> The protocol into which the device is compatible </param>
         /// <param name="manufacturerId"> The manufacturer of interest </param>
         /// <param name="deviceType"> The device of interest </param>
         /// <param name="deviceRevision"> This input is ignored </param>
         /// <returns> The device folder path to the RegistrationDetailsForDD.xml and <deviceType>.revs files </returns>
         public string GetDeviceInfoFilePath( string protocol, ulong manufacturerId, ulong deviceType, ulong deviceRevision )
         {
             var protocolAsEnum = ConvertStringProtocolToEnum( protocol );
             if ( protocolAsEnum == DdProtocol.None )
                 throw new ArgumentException( "Could not parse the protocol name", "protocol" );

             // The device revision is not used here. Every revision of a device type shares the
             // one folder.
             return Constants.DeviceDirectoryPath( _ddFileSystemReader.Ddrootpath, protocolAsEnum, manufacturerId, deviceType );
         }

         /// <summary>
         /// This method returns true if the device has been VelledexMCCertified
         /// </summary>
         /// <param name="protocol"> The protocol </param>
         /// <param name="manufacturerId"> The manufacturer </param>
         /// <param name="deviceType"> The device type </param>
         /// <param name="deviceRevision"> The device Revision</param>
         /// <param name="ddRevision"> The Dd Revision </param>
         /// <returns> True if the device is VelledexMCCertified and is not expired </returns>
         public bool IsCertified( string protocol, ulong manufacturerId, ulong deviceType, ulong deviceRevision, ulong ddRevision )
         {
             // The protocol string goes into the name exactly as passed in, with no parsing or
             // check against HART or FF. A null protocol gives a name that starts with "_".
             var tempFileName = protocol;

             // Six hex digits for the manufacturer and four for the device type, zero-padded and
             // lowercase; for example manufacturer 0x26 and type 0x1A gives "_000026_001a".
             tempFileName += String.Format( "_{0:x6}_{1:x4}", manufacturerId, deviceType );
             // Revisions take two hex digits each, so 3 and 1 give "_03_01". Values above 0xFF are
             // written in full, so the name grows longer rather than being cut.
             tempFileName += String.Format( "_{0:x2}_{1:x2}", deviceRevision, ddRevision );
             // The full name looks like "HART_000026_001a_03_01.ddpkgCertificate" and is resolved
             // against the devices metadata path.
             var fileName = String.Format( "{0}.{1}", tempFileName, "ddpkgCertificate" );

             return DevicePackageValidator.PackageIsVelledexCertified(
                              new DevicePackageCertificate(fileName, _devicesMetadataPath));
         }
    }
}
