/*
 * Implements the registration service with a method that returns a successful result holding a
 * new, empty RegistrationFile once an awaited zero delay has checked cancellation. Private helpers
 * read machine details through WMI queries: system attributes, operating system, service packs and
 * installed applications. Composite helpers build objects from the single-value getters.
 * GetApplications updates the two progress fields, so its percentage continues from the instance's
 * current value. Most getters keep the value from the last WMI instance returned, and the WMI
 * getters log exceptions through Trace and then rethrow them.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService.Interface;
using System.Threading;

namespace Velledex.InPlant.Services.Platform.PlatformRegistrationService.Test.Mock
{
    public class WmiPlatformRegistrationService : IPlatformRegistrationService
    {
        /// <summary>
        /// One object, created per instance, that is mutated and reported for every application
        /// processed.
        /// </summary>
        private RegistrationProgressResult _progressResult;
        /// <summary>
        /// Running percentage that GetApplications adds to. Nothing resets it after the
        /// constructor, so a second call starts where the first ended.
        /// </summary>
        private double _dpercentProgress;

        public WmiPlatformRegistrationService()
        {
            _dpercentProgress = 0;
            _progressResult = new RegistrationProgressResult();
        }

        /// <summary>
        /// Builds its result without reading the specifier or reporting progress, and leaves
        /// ExceptionMessage unset.
        /// </summary>
        public async Task<PlatformRegistrationServiceResult> GenerateRegistrationFileAsync(PlatformRegistrationServiceSpecifierBase specifier, CancellationToken cancellationToken, IProgress<RegistrationProgressResult> progress)
        {
            PlatformRegistrationServiceResult result = null;            

            // A zero delay completes at once, but an already cancelled token yields a cancelled
            // task. The await then throws TaskCanceledException before any result is built.
            await Task.Delay(0, cancellationToken);

            result = new PlatformRegistrationServiceResult
            {
                RegistrationFile = new RegistrationFile(),
                IsSuccessful = true
            };

            return result;
        }

        private string GetSystemTimestamp()
        {
            // Date only, formatted with the current culture's short date pattern.
            return DateTime.Now.ToShortDateString();
        }

        private string GetSystemTimezone()
        {
            try
            {
                // When several Win32_TimeZone instances come back, the last one's Caption wins,
                // and none gives an empty string.
                ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_TimeZone");

                string szTimezoneCaption = string.Empty;
                foreach (ManagementObject wmi in searcher.Get())
                {
                    szTimezoneCaption = wmi["Caption"].ToString();
                }

                return szTimezoneCaption;
            }
            catch (ManagementException ex)
            {
                // Logs the full exception, and the bare throw keeps the original stack trace for
                // the caller.
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        private string GetSystemRegionalSettings()
        {
            return null;
        }

        private string GetSystemId()
        {   
            string MACAddress = string.Empty;

            try
            {
                ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_NetworkAdapter");

                foreach (ManagementObject wmi in searcher.Get())
                {
                    // Only adapters with a non-empty MACAddress count. The last such adapter wins
                    // and gets the "T001_" prefix, and with none the result is an empty string.
                    if (wmi["MACAddress"] != null && wmi["MACAddress"].ToString() != "")
                    {
                         MACAddress = "T001_" + wmi["MACAddress"].ToString();                      
                    }
                }
            }
            catch (ManagementException ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                throw;
            }

            return MACAddress;
        }


        private SystemAttribute GetStSystemAttributes()
        {
            // Each property runs its own WMI query in turn, so one query that throws aborts
            // building the whole object.
            SystemAttribute stSystemAttr = new SystemAttribute
            {
                Name = GetSaName(),
                Model = GetSaModel(),
                SerialNumber = GetSaSerialNumber(),
                TagNumber = GetSaTagNumber(),
                BiosVersion = GetSaBiosVersion(),
                Processor = GetSaProcessor(),
                Memory = GetSaMemory(),
                DiskDrive = GetSaHarddrive()
            };
            return stSystemAttr;
        }

        private string GetSaName()
        {
            try
            {
                ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_ComputerSystem");

                // Name of the last Win32_ComputerSystem instance, or empty when none is returned.
                // Model below follows the same rule.
                string szNameName = string.Empty;
                foreach (ManagementObject wmi in searcher.Get())
                {
                    szNameName = wmi["Name"].ToString();
                }

                return szNameName;
            }
            catch (ManagementException ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        private string GetSaModel()
        {
            try
            {
                ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_ComputerSystem");

                string szModelName = string.Empty;
                foreach (ManagementObject wmi in searcher.Get())
                {
                    szModelName = wmi["Model"].ToString();
                }

                return szModelName;
            }
            catch (ManagementException ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        private string GetSaSerialNumber()
        {
            try
            {
                ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_SystemEnclosure");

                // Serial number of the last Win32_SystemEnclosure instance returned.
                string szSerialNumber = string.Empty;
                foreach (ManagementObject wmi in searcher.Get())
                {
                    szSerialNumber = wmi["SerialNumber"].ToString();
                }

                return szSerialNumber;
            }
            catch (ManagementException ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        private string GetSaTagNumber()
        {
            // Fixed text, not read from the machine.
            return "TEST TAG NUMBER";
        }

        private string GetSaBiosVersion()
        {
            try
            {
                ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_BIOS");

                string szBiosVersionCaption = string.Empty;
                foreach (ManagementObject wmi in searcher.Get())
                {
                    if (wmi["BIOSVersion"] == null)
                    {
                        szBiosVersionCaption = wmi["BIOSVersion"].ToString();
                    }
                    else
                    {
                        // BIOSVersion is cast to a string array, and each entry is appended with a
                        // "BIOSVersion: " prefix and no separator. {"A","B"} becomes "BIOSVersion:
                        // ABIOSVersion: B", and entries from later BIOS instances keep appending.
                        String[] arrBIOSVersion = (String[])wmi["BIOSVersion"];
                        foreach (string arrVal in arrBIOSVersion)
                        {
                            szBiosVersionCaption = szBiosVersionCaption + "BIOSVersion: " + arrVal;
                        }
                    }

                }
                return szBiosVersionCaption;
            }
            catch (ManagementException ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        private string GetSaProcessor()
        {
            try
            {
                ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_Processor");

                string szProcessorName = string.Empty;
                foreach (ManagementObject wmi in searcher.Get())
                {
                    szProcessorName = wmi["Name"].ToString();
                }

                return szProcessorName;
            }
            catch (ManagementException ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        private string GetSaMemory()
        {
            try
            {
                ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_PhysicalMemory");

                string szTotalMemoryInBytes = string.Empty;
                foreach (ManagementObject wmi in searcher.Get())
                {
                    // Holds the Capacity of the last physical memory module returned, as a string,
                    // not a sum across modules.
                    szTotalMemoryInBytes = wmi["Capacity"].ToString();
                }

                return szTotalMemoryInBytes;
            }
            catch (ManagementException ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        private string GetSaHarddrive()
        {
            try
            {
                ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_DiskDrive");

                string szDiskDetail = string.Empty;
                int i = 0;
                foreach (ManagementObject wmi in searcher.Get())
                {
                    i = i + 1;
                    // Builds a 1-based numbered list with no separator between disks, so sizes 500
                    // and 1000 give "1 : 5002 : 1000".
                    szDiskDetail = szDiskDetail + i + " : " + wmi["Size"].ToString();
                }

                return szDiskDetail;
            }
            catch (ManagementException ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        private Software GetSystemSoftwares(IProgress<RegistrationProgressResult> progress)
        {
            // The OS queries run before the application scan, so progress is only reported during
            // the second part.
            var ssoftware = new Software
            {
                InstalledOs = GetInstalledOs(),
                Applications = GetApplications(progress)
            };

            return ssoftware;
        }

        private Os GetInstalledOs()
        {
            var oOs = new Os
            {
                OsName = GetOsName(),
                Build = GetOsBuild(),
                ServicePacks = GetServicePacks(),
                Hotfixes = GetHotfixes()
            };
            return oOs;
        }

        private string GetOsName()
        {
            try
            {
                ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_OperatingSystem");

                string szOsName = string.Empty;
                foreach (ManagementObject wmi in searcher.Get())
                {
                    szOsName = wmi["Name"].ToString();
                }

                return szOsName;
            }
            catch (ManagementException ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        private string GetOsBuild()
        {
            try
            {
                ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_OperatingSystem");

                string szOsver = string.Empty;
                foreach (ManagementObject wmi in searcher.Get())
                {
                    szOsver = wmi["Version"].ToString();
                }

                return szOsver;
            }
            catch (ManagementException ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        private List<ServicePack> GetServicePacks()
        {
            // No namespace is passed here, unlike the other queries, so the searcher's default
            // scope is used.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM  Win32_OperatingSystem");
            List<ServicePack> listServicePack = new List<ServicePack>();
            string strOsdesc = "";
            try
            {
                foreach (ManagementObject wmi in searcher.Get())
                {
                    ServicePack oServicePack = new ServicePack();
                    object propertyOSName = wmi.GetPropertyValue("Caption");
                    if (propertyOSName != null)
                    {
                        // The caption is cut to letters, digits and spaces, and then a leading
                        // "Microsoft" (9 chars) and "Windows" (7 chars) are removed. "Microsoft
                        // Windows 10 Pro" becomes "10 Pro".
                        string strOSCaptionReplaced = Regex.Replace(propertyOSName.ToString(),"[^A-Za-z0-9 ]","");

                        if (strOSCaptionReplaced.StartsWith("Microsoft"))
                        {
                            strOSCaptionReplaced = strOSCaptionReplaced.Substring(9);
                        }
                        if (strOSCaptionReplaced.Trim().StartsWith("Windows"))
                        {
                            strOSCaptionReplaced = strOSCaptionReplaced.Trim().Substring(7);
                        }
                        strOsdesc = strOSCaptionReplaced.Trim();

                        // The trimmed description only decides whether a service pack lookup runs;
                        // it is not stored on the ServicePack.
                        if (!String.IsNullOrEmpty(strOsdesc))
                        {
                            object propervalue = null;

                            try
                            {
                                propervalue = wmi.GetPropertyValue("ServicePackMajorVersion");

                                // A non-zero major version appends " Service Pack N" and takes
                                // InstallDate. A zero or missing version appends the Environment
                                // text instead.
                                if (propervalue != null && propervalue.ToString() != "0")
                                {
                                    oServicePack.ServicePackName = oServicePack.ServicePackName + " Service Pack " + propervalue.ToString();
                                    oServicePack.InstalledDate = DateTime.Parse(wmi.GetPropertyValue("InstallDate").ToString());
                                }
                                else
                                {
                                    oServicePack.ServicePackName += getOSServicePackLegacy();
                                }
                            }
                            catch (Exception)
                            {
                                // Any exception, including one from parsing InstallDate after the
                                // name was appended, adds the fallback text as well.
                                oServicePack.ServicePackName += getOSServicePackLegacy();
                            }
                        }

                    }
                    // Adds one entry per OS instance, even when the caption is null or the
                    // description is empty; such an entry keeps its defaults.
                    listServicePack.Add(oServicePack);
                }

                return listServicePack;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                throw;
            }
        }


        private List<Hotfix> GetHotfixes()
        {
            // Always returns an empty list, and no hotfix query is made.
            return new List<Hotfix>();
        }

        private Hotfix GetHotfix()
        {
            // An empty name and the current local time, neither read from the machine.
            Hotfix oHotfix = new Hotfix
            {
                HotfixName = GetHotFixName(),
                InstalledDate = GetHfInstalledDate()
            };
            return oHotfix;
        }

        private string GetHotFixName()
        {
            return string.Empty;
        }

        private DateTime GetHfInstalledDate()
        {
            return DateTime.Now;
        }

        private List<Application> GetApplications(IProgress<RegistrationProgressResult> progress)
        {
            var listApplication = new List<Application>();

            try
            {
                ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_Product");

                // Get() runs the query once for the count and again for the loop. The remaining
                // share of 100 is split evenly: at 40 percent with 30 products, each adds 2,
                // reaching 100 after the last.
                double nTotTobeProcessed = searcher.Get().Count;
                double avail = 100 - _dpercentProgress;
                // With zero products this divides to infinity without throwing, but the loop then
                // never runs, so nothing is reported.
                double eachPercentage = avail / nTotTobeProcessed;
                int nCount = 0;



                foreach (ManagementObject wmi in searcher.Get())
                {
                    nCount++;

                    Console.WriteLine("Querying Application Detail : " + nCount + " out of " + nTotTobeProcessed);

                    string strName = string.Empty,
                         strInstalledDate = string.Empty,
                         strPublisher = string.Empty,
                         strVersion = string.Empty;


                    // Properties that are missing stay empty strings rather than null.
                    if (wmi["Name"] != null)
                        strName = wmi["Name"].ToString();


                    if (wmi["InstallDate"] != null)
                        strInstalledDate = wmi["InstallDate"].ToString();


                    if (wmi["Vendor"] != null)
                        strPublisher = wmi["Vendor"].ToString();


                    if (wmi["Version"] != null)
                        strVersion = wmi["Version"].ToString();


                    Application sApplication = new Application
                    {
                        Name = strName,
                        InstalledDate = strInstalledDate,
                        Publisher = strPublisher,
                        Version = strVersion
                        
                    };

                    listApplication.Add(sApplication);


                    _dpercentProgress = _dpercentProgress + eachPercentage;
                    _progressResult.PercentCompletedValue = _dpercentProgress;
                    _progressResult.State = PlatformRegistrationServiceState.Running;

                    // The same object is reported each time with the new percentage and the
                    // Running state, and Completed is never set here.
                    progress.Report(_progressResult);


                }

                return listApplication;
            }
            catch (ManagementException ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        private string getOSServicePackLegacy()
        {
            // Returns the runtime's service pack text with a leading space, or empty when it is
            // null, empty or a single space.
            var ServicePack = System.Environment.OSVersion.ServicePack;
            if (((ServicePack != null)) && ServicePack.ToString() != "" && ServicePack.ToString() != " ")
                return " " + ServicePack.ToString();
            else
                return "";
        }
    }
}
