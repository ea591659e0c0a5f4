using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DdDeviceIM;


namespace Velledex.Dragon.DevicePackageSupport.DdDeviceDomain
{
	/// <summary>
	/// This class builds a unique string that can be used to identify a dictionary in the DD file system. 
	/// <para />
	/// The unique string is built from protocol and dictionary name.
	/// <para />
	/// For the DdDictionaryUid this method returns the protocol + dictionary name.
	/// <para />
	/// It is considered a best practice for an application to call the methods in a builder class to get the items's 
	/// UID rather than hard code it to support consistency.
	/// </summary>
	public static class DdDictionaryUidBuilder
	{
		/// <summary>
		/// This method returns the unique identifier for the DD dictionary construct.
		/// <para />
		/// The method constructs it using the protocol + dictionary name.
		/// </summary>
		/// <param name="ddDictionary">the object for which the caller is trying to get the UID</param>
		/// <returns>the unique identifier for the input object</returns>
		public static string GetDdDictionaryUid(DdDictionary ddDictionary)
		{
			// Goes through the two-argument overload so both ways of naming a dictionary give one
			// key; a null dictionary throws here.
			return GetDdDictionaryUid(ddDictionary.Protocol, ddDictionary.DictionaryName);
		}


		/// <summary>
		/// This method returns the unique identifier for the DD dictionary construct.
		/// <para />
		/// The method constructs it using protocol and dictionary name.
		/// </summary>
		/// <param name="protocol">the protocol of the DD dictionary</param>
		/// <param name="dictionaryName">the name of the DD dictionary</param>
		/// <returns>the unique identifier for the DD dictionary construct</returns>
		public static string GetDdDictionaryUid(DdProtocol protocol, string dictionaryName)
		{
			// Produces "protocol|name", for example "FoundationFieldbus|FfDictionary". A null name is formatted as
			// empty, which leaves "FoundationFieldbus|", so the caller should pass a real name.
			return string.Format("{0}|{1}", protocol, dictionaryName);
		}
	}
}
