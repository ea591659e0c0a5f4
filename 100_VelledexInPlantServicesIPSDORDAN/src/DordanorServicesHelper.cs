/*
 * Builds the request header, credentials and client-machine context sent with service requests,
 * and offers small helpers for reading the Encrypt setting, substring tests and TLS setup.
 * GetRequestHeader stamps each header with a new Guid and a UTC time and attaches credentials from
 * GetDordanorAuthenticationCredentials. GetDordanorUserContext fills its fields from the machine
 * lookups below (IP, OS, time zone, MAC, language). The one static Settings instance is shared by
 * every IsEncryptionOn call.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Common
{
	public static class DordanorServicesHelper
	{
	    /// <summary>
	    /// Created once, when the class is first used, and read by IsEncryptionOn.
	    /// </summary>
	    private static readonly ISettings Settings = new AppConfigSettings(Configuration.Dordanor);
        
        public static DordanorAuthenticationCredentials GetDordanorAuthenticationCredentials()
		{
			DordanorAuthenticationCredentials dordanorCredentials = new DordanorAuthenticationCredentials();

		    // Credentials are always blank, and a new object is returned per call, so changing one
		    // does not affect later headers.
		    dordanorCredentials.UserName = string.Empty;
            dordanorCredentials.Password = string.Empty;

		    return dordanorCredentials;
		}

		public static DordanorUserContext GetDordanorUserContext()
		{
			DordanorUserContext userContext = new DordanorUserContext();

			userContext.ClientIPAddress = GetLanIp();
			userContext.ClientMachineOperatingSystem = GetOsInfo();
			// StandardName is the non-daylight name, so the value stays the same across
			// daylight-saving changes.
			userContext.ClientMachineTimeZone = TimeZone.CurrentTimeZone.StandardName;
			userContext.ClientMachineMacAddress = GetMacAddress();
			userContext.ClientMachineLanguage = GetOsLanguage();
			
			return userContext;
		}

		public static DordanorRequestHeader GetRequestHeader(DordanorRequestType requestType)
		{
			// RequestId comes from Guid.NewGuid, so every header gets its own id.
			DordanorRequestHeader header = new DordanorRequestHeader
			{
				RequestId = Guid.NewGuid(),
				RequestType = requestType,
				AuthenticationCredentials = GetDordanorAuthenticationCredentials(),
				IsResposeRequired = true,
				TimeStamp = DateTime.UtcNow
			};
			return header;
		}

		public static string GetLanIp()
		{
			// Stays empty if the DNS lookup throws or the host has no IPv4 address.
			var localIp = "";
			try
			{
				var host = Dns.GetHostName();
				var ipHostEntry = Dns.GetHostEntry(host);

				// The loop does not stop at a match, so with several IPv4 addresses the last one
				// in AddressList is returned.
				foreach (var ipAddress in ipHostEntry.AddressList)
				{
					if (ipAddress.AddressFamily.ToString() == AddressFamily.InterNetwork.ToString())
					{
						localIp = ipAddress.ToString();
					}
				}
			}
			catch (Exception)
			{
			}
			return localIp;
		}

		public static string GetOsInfo()
		{
			var os = Environment.OSVersion;
			var version = os.Version;
			var operatingSystem = String.Empty;

			// Major 5 and 6 get a friendly name; e.g. version 6.1 on a 64-bit OS gives "Windows 7
			// 64-bit". Other majors fall back to VersionString, and a 6.x minor above 2 leaves the
			// name empty before the suffix is added.
			switch (version.Major)
			{
				case 5:
					operatingSystem = os.Version.Minor == 0 ? "Windows 2000" : "Windows XP";
					break;
				case 6:
					if (version.Minor == 0)
						operatingSystem = "Windows Vista";
					else if (version.Minor == 1)
						operatingSystem = "Windows 7";
					else if (version.Minor == 2)
						operatingSystem = "Windows 8";
					break;
				default:
					operatingSystem = os.VersionString;
					break;
			}
			// The bitness suffix is added in every branch, with a leading space.
			operatingSystem += Environment.Is64BitOperatingSystem ? " 64-bit" : " 32-bit";
			return operatingSystem;
		}

		public static string GetAppLanguage()
		{
            return CultureInfo.CurrentUICulture.DisplayName;
		}

		/// <summary>
		/// Uses the culture installed with the OS, so changing the thread's CurrentUICulture (which
		/// GetAppLanguage reads) does not change this value.
		/// </summary>
		public static string GetOsLanguage()
		{
			
            return CultureInfo.InstalledUICulture.DisplayName;
		}

		public static string GetMacAddress()
		{
			 
			var macAddress = "";

			// The break stops at the first Ethernet adapter that is up, so += adds at most one
			// address; the result is empty when there is no such adapter.
			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet && nic.OperationalStatus == OperationalStatus.Up)
				{
					macAddress += nic.GetPhysicalAddress().ToString();
					nic.GetIPProperties();
					break;
				}
			}
			return macAddress;
		}

		public static  bool  IsEncryptionOn()
		{
			bool shouldEncryptionBeOn;
            try
            {
		        // If the value is missing or is not "true"/"false" (case ignored), TryParse sets
		        // false; a ConfigurationException from the lookup also gives false.
		        bool.TryParse(Settings.GetValue("Encrypt"), out shouldEncryptionBeOn);

            }
            catch (System.Configuration.ConfigurationException)
            {
                shouldEncryptionBeOn = false;
            }
            return shouldEncryptionBeOn;
		}


	    /// <summary>
	    /// Works on any type through ToString, so a null source throws. The match ignores case,
	    /// while DordanorStringContainsExact is case-sensitive.
	    /// </summary>
	    public static bool DordanorStringContains<T>(this T sourceString, string whatToFind)
	    {
	        var source = sourceString.ToString();
	        // An empty whatToFind always matches, since IndexOf returns 0 for it.
	        return source.IndexOf(whatToFind, StringComparison.OrdinalIgnoreCase) >= 0;
	    }
        
        public static bool DordanorStringContainsExact<T>(this T sourceString, string whatToFind)
        {
            var source = sourceString.ToString();
            return source.IndexOf(whatToFind, StringComparison.Ordinal) >= 0;
        }

        public static void SetServiceSEcurityProtocol()
        {
            // Sets the process-wide default, so it affects HTTP connections made after the call;
            // TLS 1.0, 1.1 and 1.2 are all allowed.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }
    }
}
