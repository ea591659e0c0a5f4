/*
 * Collects a snapshot of the local machine into one registration record held by the service and
 * then completes an update check with a default result. CheckForUpdatesAsync fills the record in
 * order: system id, hardware attributes, operating system, then one application entry per assembly
 * loaded in the current domain. The hardware and OS values come from WMI queries against
 * root\CIMV2, each in its own private helper that rethrows ManagementException after tracing it.
 * The record lives in a field, so its application list is shared across calls to the check.
 */
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using log4net;


using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;

using Velledex.InPlant.Common.DataTransferObjects;
using Software = Velledex.InPlant.Common.DataTransferObjects.Software;


namespace Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks
{
    using Application = Velledex.InPlant.Common.DataTransferObjects.Application;

    /// <summary>
    /// Implements IComponentUpdateService without contacting any server; its only effect is filling
    /// _registrationFile.
    /// </summary>
    public class FredComponentUpdateService : IComponentUpdateService
    {
     

        /// <summary>
        /// Holds state between calls, so applications added by one check remain when the next check
        /// runs.
        /// </summary>
        RegistrationFile _registrationFile;
       

        /// <summary>
        /// Builds the object graph up front so the check can assign and append to nested members
        /// without null checks.
        /// </summary>
        public FredComponentUpdateService()
        {
            _registrationFile = new RegistrationFile();
            _registrationFile.SystemAttributes = new SystemAttribute();
            _registrationFile.Software = new Software();
            // The check appends to this list, and this is the only place it is created.
            _registrationFile.Software.Applications = new List<Application>();
            
        }
        /// <summary>
        /// The returned task completes with a default result once the record is filled; the token
        /// and progress are not used.
        /// </summary>
        public Task<ComponentUpdateServiceResult> CheckForUpdatesAsync(CancellationToken cts, IProgress<ServiceRequestProgressResult> progress)
        {

            // The method does its work synchronously, and this source just wraps the outcome as an
            // already completed task.
            TaskCompletionSource<ComponentUpdateServiceResult> tcs = new TaskCompletionSource<ComponentUpdateServiceResult>();

            // Any exception thrown by a step is caught and dropped below. Fields assigned before
            // the failing step keep their new values, and the task still completes.
            try
            {
              

                // The steps run in a fixed order, so a failure in an early query leaves every
                // later part of the record unchanged.
                _registrationFile.SystemId = GetSystemId();
              
                _registrationFile.SystemAttributes = GetStSystemAttributes();
                _registrationFile.Software.InstalledOs = GetInstalledOs();

                var referencedAssemblies = GetReferencedAssemblies();

                foreach (var assembly in referencedAssemblies)
                {

                    var nameParts = assembly.FullName.Split(',');
                    var applicationName = nameParts[0].Trim();
                    var key = nameParts[1].Trim();
                    var arrValues = key.Split('=');
                    var applicationVersion = arrValues[1];
                    nameParts[2].Trim();
                    nameParts[3].Trim();

                    // A repeated check adds the same assemblies again, because the list is never
                    // cleared.
                    _registrationFile.Software.Applications.Add(new Application() { Name = applicationName, Version = applicationVersion });

                }

             
               
            }
            catch (Exception)
            {
            }

            // TrySetResult is used with default, which gives null for a reference type, so callers
            // get no update details from this result.
            tcs.TrySetResult(default(ComponentUpdateServiceResult));



            return tcs.Task;
        }


        /// <summary>
        /// Returns every assembly already loaded in the current AppDomain, not only those the
        /// program references. It also writes header lines to the console.
        /// </summary>
        private IEnumerable<Assembly> GetReferencedAssemblies()
        {
            var assemblyList = new List<Assembly>();
            try
            {

                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                Console.WriteLine("Application Version:");
                Console.WriteLine(AppDomain.CurrentDomain.FriendlyName);

                Console.WriteLine("References :");

                assemblyList.AddRange(assemblies);
            }
            catch (Exception ex)
            {

                throw ex;
            }




            return assemblyList;
        }



        /// <summary>
        /// Reads every network adapter from WMI and keeps the last one with a non-empty MACAddress.
        /// With no such adapter it returns an empty string.
        /// </summary>
        private string GetSystemId()
        {
            string sysId = string.Empty;

            try
            {
                ManagementObjectSearcher mo;
                mo = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_NetworkAdapter");

                foreach (ManagementObject mng in mo.Get())
                {
                    // Both checks are needed because adapters without an address may report null
                    // or an empty string.
                    if (mng["MACAddress"] != null && mng["MACAddress"].ToString() != "")
                    {
                        sysId = mng["MACAddress"].ToString();
                    }
                }
            }
            catch (ManagementException)
            {

                throw;
            }


            return sysId;
        }

        /// <summary>
        /// Runs the eight lookups in initializer order. A ManagementException from any of them
        /// propagates, and the constructor's SystemAttributes stays in place.
        /// </summary>
        private SystemAttribute GetStSystemAttributes()
        {
            var sysAttributes = new SystemAttribute()
            {
                Name = GetSaName(),
                Model = GetSaModel(),
                SerialNumber = GetSaSerialNumber(),
                TagNumber = GetSaTagNumber(),
                BiosVersion = GetSaBiosVersion(),
                Processor = GetSaProcessor(),
                Memory = GetSaMemory(),
                DiskDrive = GetSaHarddrive(),
            };


            return sysAttributes;
        }

        /// <summary>
        /// Like the other single-value helpers, this loops over all returned instances and keeps
        /// the value from the last one.
        /// </summary>
        private string GetSaName()
        {

            try
            {


                ManagementObjectSearcher mo;
                mo = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_ComputerSystem");
                string value = String.Empty;

                foreach (ManagementObject mng in mo.Get())
                {

                    // A null property makes ToString throw NullReferenceException, which this
                    // catch does not handle, so it reaches the caller's catch.
                    value = mng["Name"].ToString();

                }

                return value;
            }
            catch (ManagementException e)
            {
                Trace.WriteLine(e.ToString());
                throw;
            }
        }
        private string GetSaModel()
        {
            try
            {


                ManagementObjectSearcher mo;
                mo = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_ComputerSystem");
                string value = String.Empty;

                foreach (ManagementObject mng in mo.Get())
                {

                    value = mng["Model"].ToString();

                }

                return value;
            }
            catch (ManagementException e)
            {
                Trace.WriteLine(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Reads SerialNumber from Win32_SystemEnclosure, keeping the last enclosure's value.
        /// </summary>
        private string GetSaSerialNumber()
        {
            try
            {


                ManagementObjectSearcher mo;
                mo = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_SystemEnclosure");
                string value = String.Empty;

                foreach (ManagementObject mng in mo.Get())
                {

                    value = mng["SerialNumber"].ToString();

                }

                return value;
            }
            catch (ManagementException e)
            {
                Trace.WriteLine(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Returns a fixed text and queries nothing.
        /// </summary>
        private string GetSaTagNumber()
        {
            return "TEST TAG NUMBER";
        }
        /// <summary>
        /// Builds the result by prefixing each entry of the BIOSVersion string array. For entries
        /// "A" and "B" this gives "BIOSVersion: ABIOSVersion: B", with no separator between
        /// entries.
        /// </summary>
        private string GetSaBiosVersion()
        {
            try
            {


                ManagementObjectSearcher mo;
                mo = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BIOS");
                string value = String.Empty;

                foreach (ManagementObject mng in mo.Get())
                {

                    if (mng["BIOSVersion"] == null)
                    {
                        value = mng["BIOSVersion"].ToString();
                    }
                    else
                    {
                        // The cast assumes WMI returns this property as a string array.
                        var arrVersion = (string[])mng["BIOSVersion"];
                        foreach (var version in arrVersion)
                        {
                            value += "BIOSVersion: " + version;
                        }
                    }
                }

               

                return value;
            }
            catch (ManagementException e)
            {
                Trace.WriteLine(e.ToString());
                throw;
            }
        }
        private string GetSaProcessor()
        {
            try
            {


                ManagementObjectSearcher mo;
                mo = new ManagementObjectSearcher("root\\CIMV2",
                                        "SELECT * FROM Win32_Processor");
                string value = String.Empty;

                foreach (ManagementObject mng in mo.Get())
                {

                    value = mng["Name"].ToString();

                }

                return value;
            }
            catch (ManagementException e)
            {
                Trace.WriteLine(e.ToString());
                throw;
            }
        }
        /// <summary>
        /// Keeps only the Capacity of the last physical memory module returned, not a total across
        /// modules.
        /// </summary>
        private string GetSaMemory()
        {
            try
            {


                ManagementObjectSearcher mo;
                mo = new ManagementObjectSearcher("root\\CIMV2",
                                        "SELECT * FROM Win32_PhysicalMemory");
                string value = String.Empty;

                foreach (ManagementObject mng in mo.Get())
                {

                    value = mng["Capacity"].ToString();

                }

                return value;
            }
            catch (ManagementException e)
            {
                Trace.WriteLine(e.ToString());
                throw;
            }
        }
        /// <summary>
        /// Numbers each disk from 1 and concatenates "n : size" with no separator. Sizes 100 and
        /// 200 give "1 : 1002 : 200".
        /// </summary>
        private string GetSaHarddrive()
        {
            try
            {


                ManagementObjectSearcher mo;
                mo = new ManagementObjectSearcher("root\\CIMV2",
                                        "SELECT * FROM Win32_DiskDrive");
                string value = String.Empty;
                int drivecounter = 0;
                foreach (ManagementObject mng in mo.Get())
                {
                    drivecounter++;
                    value += drivecounter + " : " + mng["Size"].ToString();

                }


                return value;
            }
            catch (ManagementException e)
            {
                Trace.WriteLine(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Runs two separate WMI queries on the same class, one for the name and one for the build.
        /// </summary>
        private Os GetInstalledOs()
        {
            var os = new Os()
            {
                OsName = GetOsName(),
                Build = GetOsBuild()
            };


            return os;
        }


        /// <summary>
        /// Returns the Name of the last Win32_OperatingSystem instance as reported by WMI, without
        /// trimming.
        /// </summary>
        private string GetOsName()
        {
            try
            {


                ManagementObjectSearcher mo;
                mo = new ManagementObjectSearcher("root\\CIMV2",
                                        "SELECT * FROM Win32_OperatingSystem");
                string value = String.Empty;

                foreach (ManagementObject mng in mo.Get())
                {

                    value = mng["Name"].ToString();

                }


                

                return value;
            }
            catch (ManagementException e)
            {

                Trace.WriteLine(e.ToString());
                throw;
            }
        }
        /// <summary>
        /// Uses the Version property, such as "10.0.19045", as the build value stored in the Os
        /// record.
        /// </summary>
        private string GetOsBuild()
        {
            try
            {


                ManagementObjectSearcher mo;
                mo = new ManagementObjectSearcher("root\\CIMV2",
                                        "SELECT * FROM Win32_OperatingSystem");
                string value = String.Empty;

                foreach (ManagementObject mng in mo.Get())
                {

                    value = mng["Version"].ToString();

                }

                

                return value;
            }
            catch (ManagementException e)
            {
                Trace.WriteLine(e.ToString());
                throw;
            }
        }



      
    }
}
