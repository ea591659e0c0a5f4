/*
 * Supplies the enrollment values that describe the local platform: its identity from
 * PlatformManager, its resolved IP endpoints, its domain when one is set, and the topics already
 * recorded for it in enrollment storage. Get builds a new EnrollmentData on each call and reads
 * storage only through an EnrollmentResolver, so the provider keeps no state beyond the storage
 * reference.
 */
using System;
using ELS = Velledex.PlatformComm.Enrollment.Local.Storage;
using System.Collections.Generic;
using Velledex.PlatformComm.Enrollment.Shared;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.Requests;
using Velledex.PlatformComm.Enrollment.Local;

namespace Velledex.PlatformComm.Enrollment.Local.DataProviders
{
    #region Common Provider
    public class CommonEnrollmentDataProvider : IEnrollmentDataProvider
    {
        #region Members
        private readonly ELS.IEnrollmentStorage _enrollmentStorage;
        #endregion

        #region Constructors and Factory Functions
        /// <summary>
        /// A null storage is rejected here so that Get can use it without checking.
        /// </summary>
        public CommonEnrollmentDataProvider(ELS.IEnrollmentStorage enrollmentStorage)
        {
            if(null == enrollmentStorage) 
                throw new ArgumentNullException("enrollmentStorage");

            _enrollmentStorage = enrollmentStorage;
        }
        #endregion

        #region Public Methods
        public EnrollmentData Get()
        {
            EnrollmentData values = new EnrollmentData();

            values.Values.Add("PLATFORM_ID", PlatformManager.LocalPlatformName);
            values.Values.Add("PLATFORM_FRIENDLY_NAME", PlatformManager.LocalFriendlyPlatformName);
            values.Values.Add("DORDANOR_SYSTEM_ID", PlatformManager.DordanorSystemId);

            LocalPlatformResolver platformResolver = new LocalPlatformResolver();
            IEnumerable<IpEndPoint> ipAddresses = platformResolver.ResolvePlatformIp(null);
            string ipAddressesString = string.Empty;
            foreach (IpEndPoint ipEndPoint in ipAddresses)
            {
                ipAddressesString += string.Format("{0}:{1};", ipEndPoint.Address, ipEndPoint.Port);
            }
            values.Values.Add("IP_ADDRESSES", ipAddressesString);

            string domain = PlatformManager.DomainName;
            // The DOMAIN key is left out entirely when no domain is set, so readers of this data
            // must not expect it.
            if (false == string.IsNullOrEmpty(domain))
            {
                values.Values.Add("DOMAIN", domain);
            }

            EnrollmentResolver enrollmentResolver = new EnrollmentResolver(_enrollmentStorage);
            // Topics are looked up under the same local platform name that is stored as
            // PLATFORM_ID.
            IEnumerable<TopicEndPoint> topics = enrollmentResolver.GetTopics(new PlatformId(PlatformManager.LocalPlatformName));
            values.Values.Add("TOPICS", EnrollmentResolver.TopicsToString(topics));

            return values;
        }
        #endregion
    }
    #endregion
}
