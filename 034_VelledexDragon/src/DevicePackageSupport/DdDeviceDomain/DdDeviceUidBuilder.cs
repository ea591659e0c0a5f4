using System;

using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DdDeviceIM;


namespace Velledex.Dragon.DevicePackageSupport.DdDeviceDomain
{
	/// <summary>
	/// This class builds a unique string that can be used to a device in the DD file system. 
	/// <para />
	/// The unique string is built from protocol, manufacturer ID, device type, and device revision.
	/// <para />
	/// For the DdDeviceUid this method returns the protocol + manufacturer ID + device type + device revision.
	/// <para />
	/// It is considered a best practice for an application to call the methods in a builder class to get the items's 
	/// UID rather than hard code it to support consistency.
	/// </summary>
	public class DdDeviceUidBuilder
	{
		/// <summary>
		/// This method returns the unique identifier for the DD device construct.
		/// <para />
		/// The method constructs it using the protocol, manufacturer ID, device type, and device revision.
		/// </summary>
		/// <param name="ddDevice">the object for which the caller is trying to get the UID</param>
		/// <returns>the unique identifier for the input object</returns>
		public static string GetDdDeviceUid(DdDevice ddDevice)
		{
			// Forwards to the field-based overload so that a device object and its loose values
			// always yield the same UID; a null device throws before any formatting.
			return GetDdDeviceUid(ddDevice.Protocol, ddDevice.ManufacturerId, ddDevice.DeviceType, ddDevice.DeviceRevision);
		}


		/// <summary>
		/// This method returns the unique identifier for the DD device construct.
		/// <para />
		/// The method constructs it using the protocol, manufacturer ID, device type, and device revision.
		/// </summary>
		/// <param name="protocol">the protocol of the device</param>
		/// <param name="manufacturerId">the manufacturer ID of the device</param>
		/// <param name="deviceType">the device type of the device</param>
		/// <param name="deviceRevision">the device revision of the device</param>
		/// <returns>the unique identifier for the DD device construct</returns>
		public static string GetDdDeviceUid(DdProtocol protocol, UInt64 manufacturerId, UInt64 deviceType, UInt64 deviceRevision)
		{
			// Fields are joined with '|' in fixed order, so protocol HART, manufacturer 38, type
			// 4, revision 2 gives "HART|38|4|2". The numbers use default decimal formatting, and
			// changing the order or separator changes every key built before.
			return string.Format("{0}|{1}|{2}|{3}", protocol, manufacturerId, deviceType, deviceRevision);
		}
	}
}
