using Velledex.PlatformComm.Enrollment.Shared;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.Requests;
using ELS = Velledex.PlatformComm.Enrollment.Local.Storage;
using log = Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility;
using System.Collections.Generic;
using System;
using System.IO;

namespace Velledex.PlatformComm.Enrollment.Local.DataProviders
{
    /// <summary>
    /// Builds the local enrollment record by merging the values of every registered data provider
    /// into the stored record.
    /// </summary>
    public class EnrollmentInfoProvider : IEnrollmentInfoProvider
    {
        #region Members
        private readonly log.ILog _log;

        readonly List<IEnrollmentDataProvider> _providers = new List<IEnrollmentDataProvider>();
        readonly ELS.IEnrollmentStorage _enrollmentStorage;
        #endregion

        #region Constructors and Factory Functions
        /// <summary>
        /// Initializes a new instance of the <see cref="EnrollmentInfoProvider"/> class.
        /// </summary>
        /// <param name="enrollmentStorage">The enrollment storage.</param>
        public EnrollmentInfoProvider(ELS.IEnrollmentStorage enrollmentStorage)
        {
            if (enrollmentStorage == null)
                throw new ArgumentNullException("enrollmentStorage");

            _log = log.LogManager.Logger;
            _enrollmentStorage = enrollmentStorage;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the local platform record.
        /// </summary>
        /// <returns>Local platform record</returns>
        public EnrollmentRecord Get()
        {
            // Locks on the storage object, the same lock SupportedTopics takes, so a record read
            // here is not interleaved with a topic update.
            lock (_enrollmentStorage)
            {
                EnrollmentRecord local = GetLocalEnrollmentRecord();
                // The stored Data is replaced by freshly collected values, so anything not
                // produced by a provider is dropped from the returned record.
                local.Data = CollectData();

                return local;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets the local enrollment record from the enrollment storage.
        /// </summary>
        /// <returns>Local enrollment record</returns>
        /// <exception cref="InvalidDataException">if there are two or more enrollment records with the same platform id in enrollment storage</exception>
        private EnrollmentRecord GetLocalEnrollmentRecord()
        {
            // get local enrollment record from the storage
            EnrollmentRecord[] localEnrollmentRecords = _enrollmentStorage.GetEnrollmentRecords("PLATFORM_ID", PlatformManager.LocalPlatformName);

            // validation
            if (localEnrollmentRecords.Length > 1)
            {
                // if more than one local enrollment record in the enrollment storage, an exception is thrown
                string message = string.Format("EnrollmentInfoProvider. There are more than one platform with the same PlatformId={0} in the Enrollment storage", PlatformManager.LocalPlatformName);
                _log.Error(message);
                // Several records for the local platform id cannot be resolved to one, so the call
                // fails instead of picking one.
                throw new InvalidDataException(message);
            }

            EnrollmentRecord localEnrollmentRecord;
            // check if there is the local enrollment record
            if (localEnrollmentRecords.Length == 0)
            {
                // if there is no local enrollment record create one, add it to the storage
                localEnrollmentRecord = new EnrollmentRecord
                {
                    PlatformId = new PlatformId(PlatformManager.LocalPlatformName),
                    State = EnrollmentState.Unknown,
                    TimeStamp = SystemTimeProvider.GetSystemTime(),
                    Data = new EnrollmentData()
                };
                // A missing local record is created and saved at once, so later reads find exactly
                // one record.
                _enrollmentStorage.SetEnrollmentRecord(localEnrollmentRecord);
            }
            else
            {
                // otherwise assign the record from the storage to the local record
                localEnrollmentRecord = localEnrollmentRecords[0];
            }

            return localEnrollmentRecord;
        }

        /// <summary>
        /// Providers are queried in the order they were added.
        /// </summary>
        public void AddProvider(IEnrollmentDataProvider provider)
        {
            // Guards against a provider being added while CollectData enumerates the list.
            lock (_providers)
            {
                _providers.Add(provider);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Collect local enrollment record data from the data providers.
        /// </summary>
        /// <returns>Enrollment data</returns>
        private EnrollmentData CollectData()
        {
            EnrollmentData enrolledData = new EnrollmentData();

            // fill in the Values with values from each provider
            lock (_providers)
            {
                foreach (IEnrollmentDataProvider provider in _providers)
                {
                    // A failing provider is logged and skipped so the others still contribute.
                    try
                    {
                        foreach (KeyValuePair<string, string> record in provider.Get().Values)
                        {
                            // Add throws on a duplicate key, so a second provider repeating a key
                            // lands in the catch below and its remaining values are lost.
                            enrolledData.Values.Add(record.Key, record.Value);
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Error("Getting data from the enrollment data provider error: {0}", e);
                    }
                }
            }
            return enrolledData;
        }
        #endregion

    }
}
