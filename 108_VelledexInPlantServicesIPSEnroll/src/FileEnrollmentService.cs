/*
 * Reads enrollment records kept as one XML file per platform in the directory named by the
 * "EnrolledPlatformRepository" user setting, and answers platform queries from them. Each public
 * method looks up that directory on every call, parses every file into a RegistrationFile and
 * collects either its SystemId or its SystemAttributes.Name. Exceptions are logged through the
 * injected logger instead of being thrown, so callers always get a list, which may be empty or
 * hold only the records read before the failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Services.IPS.EnrollmentService.Interface;

namespace Velledex.InPlant.Services.IPS.EnrollmentService.Mock
{
    public class FileEnrollmentService : IEnrollmentService, IEnrollmentResolver, IEnrolledPlatforms
    {
        /// <summary>
        /// Set once in the constructor and never null, so the catch blocks can log without a check.
        /// </summary>
        private readonly ILogger _logger;

        public FileEnrollmentService(ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _logger = logger;
        }

        /// <summary>
        /// Returns one SystemId per file in the order Directory.GetFiles yields them; the same
        /// SystemId in two files appears twice.
        /// </summary>
        public List<string> GetEnrolledPlatforms()
        {
            List<string> platformList = new List<string>();

            ISettings kSettings = new AppConfigSettings(Configuration.User);
            string serviceRepository = kSettings.GetValue("EnrolledPlatformRepository");

            try {

                // Every file in the directory is parsed, whatever its extension; an exception from
                // any file ends the loop, and entries already added stay in the returned list.
                string[] files = Directory.GetFiles(serviceRepository);
                foreach (string file in files) {
                    string text = File.ReadAllText(file, Encoding.UTF8);
                    RegistrationFile record = XmlToolkit.ConvertXmlToObject<RegistrationFile>(text);
                    platformList.Add(record.SystemId);
                }

            } catch (Exception e) {                
                // Only the exception message is logged, not the file that caused it.
                _logger.Log(new LogEntry(string.Format("Fetching enrollment records not successful: {0}", e.Message)));
            }
            
            return platformList;
        }

        public List<string> Resolve(string keyFrom, string valueFrom, string keyTo)
        {
            List<string> resolvedKeyList = new List<string>();

            ISettings kSettings = new AppConfigSettings(Configuration.User);
            string serviceRepository = kSettings.GetValue("EnrolledPlatformRepository");

            try {

                string[] files = Directory.GetFiles(serviceRepository);
                foreach (string file in files) {
                    string text = File.ReadAllText(file, Encoding.UTF8);
                    RegistrationFile record = XmlToolkit.ConvertXmlToObject<RegistrationFile>(text);

                    // If desired query value in targeted field, append value 
                    if ((valueFrom == record.SystemId)) {
                        // Reached only on an exact, case-sensitive match: valueFrom "PLANT1"
                        // matches SystemId "PLANT1" but not "plant1" or "PLANT10".
                        resolvedKeyList.Add(record.SystemAttributes.Name);
                    }
                }

            } catch (Exception e) {                
                _logger.Log(new LogEntry(string.Format("Resolving of enrollment records not successful: {0}", e.Message)));
            }
            
            return resolvedKeyList;
        }

        public List<string> ResolveBySubstring(string keyFrom, string valueFromSubstring, string keyTo)
        {
            List<string> resolvedKeyList = new List<string>();

            ISettings kSettings = new AppConfigSettings(Configuration.User);
            string serviceRepository = kSettings.GetValue("EnrolledPlatformRepository");

            try {

                string[] files = Directory.GetFiles(serviceRepository);
                foreach (string file in files) {
                    string text = File.ReadAllText(file, Encoding.UTF8);
                    RegistrationFile record = XmlToolkit.ConvertXmlToObject<RegistrationFile>(text);

                    // If desired query value in targeted field, append value 
                    if (record.SystemId.Contains(valueFromSubstring)) {
                        // Contains is ordinal and case-sensitive, so "PLANT" matches SystemIds
                        // "PLANT1" and "PLANT10", and an empty substring matches every record; a
                        // null substring throws, which the catch logs, leaving an empty list.
                        resolvedKeyList.Add(record.SystemAttributes.Name);
                    }
                }

            } catch (Exception e) {                
                _logger.Log(new LogEntry(string.Format("Resolving of enrollment records not successful: {0}", e.Message)));
            }
            
            return resolvedKeyList;
        }
    }
}
