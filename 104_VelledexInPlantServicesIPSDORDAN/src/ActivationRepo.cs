/*
 * Manages activation keys and license keys on disk. The constructors read a local repository
 * directory and an IPS repository directory from the user app settings. Incoming key files are
 * moved into the local repository, and license keys are decoded and checked against a platform id
 * and app id. Keys are generated and content is built into CMS packages through
 * Helper.CreateCmsPackage. PlatformId and ActivationKeyFileName are never set by this class, so
 * callers must assign them before Insert or MoveActivationKeyFileToRepo. Errors are handled in
 * different ways: key validation and config reads rethrow, while key generation and service
 * contract packaging log the error and return null or the unchanged input.
 */
using Dordanor.License.Business;
using Dordanor.License.Entities;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository
{
    /// <summary>
    /// Repository for Activation as our DORDANOR Entitites
    /// A simple lightweight Repository pattern that abstracts away the details
    /// to deal with our Content  Entities.
    /// </summary>
    public class ActivationRepo
    {
        /// <summary>
        /// Source tag passed to the logger with every message this class writes.
        /// </summary>
        private const string _infoId = "ActivationRepo";
        /// <summary>
        /// Connection STring To Local File Content
        /// </summary>
        public string ConnectionString { get; set; }
        public string IpsConnectionString { get; set; }
        /// <summary>
        /// Used only as the folder segment of the path that MoveActivationKeyFileToRepo returns.
        /// </summary>
        public string PlatformId { get; set; }
        /// <summary>
        /// File name that Insert gives the copied key; Path.Combine throws ArgumentNullException if
        /// it is still null.
        /// </summary>
        public string ActivationKeyFileName { get; set; }

        /// <summary>
        /// Logger
        /// </summary>
        static DordanorLogger _logger = new DordanorLogger();

        /// <summary>
        /// Reads the app settings from the configuration file.
        /// </summary>
        private readonly ISettings _settings = new AppConfigSettings(Configuration.User);

        /// <summary>
        /// Constructor
        /// </summary>
        public ActivationRepo()
        {
            // Reads both repository paths at construction, so a missing setting surfaces here
            // rather than on first use.
            ConnectToPath();
        }

        /// <summary>
        /// Intializes all the pahts from app.config
        /// </summary>
        public void ConnectToPath()
        {
            //Intialize directory paths
            try
            {
                // A ConfigurationException from reading either setting is rethrown to the caller.
                ConnectionString = this._settings.GetValue("DordanorLocalContentRepository");
                IpsConnectionString = this._settings.GetValue("IpsContentRepository");
            }
            catch (System.Configuration.ConfigurationException ex)
            {
                throw ex;
            }
            // After the try block both settings are read again, and each directory is passed to
            // Helper.VerifyDirectoryExist.
            ConnectionString = this._settings.GetValue("DordanorLocalContentRepository");
            IpsConnectionString = this._settings.GetValue("IpsContentRepository");
            Helper.VerifyDirectoryExist(ConnectionString);
            Helper.VerifyDirectoryExist(IpsConnectionString);
        }
        /// <summary>
        /// Constructor which takes a connection string
        /// </summary>
        /// <param name="connectionString">string connectionString</param>
        public ActivationRepo(string connectionString)
        {
            // ConnectToPath, called next, reassigns ConnectionString from the settings, so the
            // value passed in is replaced.
            this.ConnectionString = connectionString;
            ConnectToPath();
        }

        /// <summary>
        /// Inserts a new entity.
        /// </summary>
        /// <param name="entity">T entity</param>
        public void Insert(Content entity)
        {
            // Copies the source into ConnectionString under ActivationKeyFileName, then deletes
            // the source.
            string destDirectory = ConnectionString;
            string sourceFileName = entity.Location;

            Helper.VerifyDirectoryExist(destDirectory);
            destDirectory = Path.Combine(destDirectory, ActivationKeyFileName);

            // moving file from background directory to content queue directory
            FileHelper.Copy(sourceFileName, destDirectory);
            // Delete runs only after Copy returns, so a Copy that throws leaves the source in
            // place.
            FileHelper.Delete(sourceFileName);
        }

        public string MoveActivationKeyFileToRepo(Content content)
        {
            Insert(content);
            // Adds a PlatformId folder to the path, e.g. repo root R, platform P1 and name k gives
            // R\P1\k.
            return Path.Combine(ConnectionString, PlatformId, ActivationKeyFileName);
        }

        /// <summary>
        /// Execute the Package Creation duty of this class
        /// </summary>
        public async Task<string> CreateActivationKeyPackage(Content contentItem, string platformId)
        {
            // Create The Content Package
            var destinationDir = Path.Combine(ConnectionString, platformId ?? string.Empty);
            // The package goes into ConnectionString\platformId, or the root itself when
            // platformId is null, and the system temp folder serves as scratch space.
            var temDirectory = Path.GetTempPath();
            var creationResult = await Helper.CreateCmsPackage(contentItem, platformId,
                destinationDir, temDirectory);
            // The source content file is removed once the package call has completed, and the
            // string from CreateCmsPackage is returned.
            FileHelper.Delete(contentItem.Location);
            return creationResult;
        }

        /// <summary>
        /// Packages a license only when Location contains the license extension and the file
        /// exists; otherwise it returns an empty string.
        /// </summary>
        public async Task<string> CreateLicensePackage(Content contentItem, string platformId)
        {
            var result = string.Empty;
            // Create The Content Package
            if (Helper.DordanorStringContains(contentItem.Location, Helper.LicenseFileExtension))
            {
                // Path.Combine returns Location unchanged when it is rooted; a relative Location
                // resolves under the temp folder.
                var licenseFileName = Path.Combine(Path.GetTempPath(), contentItem.Location);

                // With no AppId, one is derived from the lowercased file name by stripping
                // "platformId_" and the package, info and license extensions. For example, with
                // platformId p1, a file named p1_app7 plus the license extension gives app7.
                // Replace is case-sensitive, so the prefix is stripped only when platformId is
                // lowercase.
                contentItem.AppId = (string.IsNullOrEmpty(contentItem.AppId)) ? Path.GetFileName(contentItem.Location).ToLower().Replace(platformId + "_", string.Empty).Replace(Helper.CmsPackageExtention, string.Empty).Replace(Helper.CmsContentInfoFileExtention, string.Empty).Replace(Helper.LicenseFileExtension, string.Empty) : contentItem.AppId;
                contentItem.Description = contentItem.Description;
                contentItem.Version = string.Empty;
                if (File.Exists(licenseFileName))
                {
                    var licKey = Helper.ReadAllText(licenseFileName);
                    // IsValidKey also replaces ContentTypeDetail with the decoded key fields,
                    // which then go into the package.
                    var isValidKey = IsValidKey(contentItem, licKey, platformId);
                    if (isValidKey)
                    {
                        var destinationDir = Path.Combine(ConnectionString, platformId ?? string.Empty);
                        var temDirectory = Path.GetTempPath();
                        var creationResult = await Helper.CreateCmsPackage(contentItem, platformId,
                            destinationDir, temDirectory);
                        result = creationResult;
                        // Deletes contentItem.Location as given, not the combined licenseFileName
                        // path.
                        FileHelper.Delete(contentItem.Location);
                    }
                    else
                        result = string.Format(DordanorResponseMessages.ParseCode(DordanorResponseMessages.InvalidLicenseKey) + " for {0}:{1}", platformId, contentItem.AppId);
                }
            }
            // Result is the package result, the invalid-key message, or an empty string.
            return result;
        }

        /// <summary>
        /// An empty key returns false. A null key throws NullReferenceException, which is rethrown.
        /// </summary>
        public bool IsValidKey(Content content, string key, string platformId)
        {
            bool result = false;
            try
            {
                // check if value is in fact a key
                if (key.Length > 0)
                {
                    var LicenseParts = new LicenseParts();

                    LicenseParts =  LicenseKey.GetKeyData(key);
                   // Leading zeros are trimmed to undo the PadLeft(10, '0') applied in
                   // GenerateLicenseKey, e.g. 0000000042 becomes 42.
                   LicenseParts.AppId = LicenseParts.AppId.TrimStart(new Char[] { '0' });
                    // DurationDays is formatted as plain digits and StartDate in the sortable "s"
                    // format.
                    var contentTypeDetailItems = new[]
                        {
                        new Data {Key = "AppId", Value = LicenseParts.AppId},
                        new Data {Key = "SerialNumber", Value = LicenseParts.SerialNumber},
                        new Data {Key = "DurationDays", Value = LicenseParts.DurationDays.ToString("D")},
                         new Data {Key = "StartDate", Value = LicenseParts.StartDate.ToString("s")}
                        };


                    // An activation key is valid only when its serial equals platformId and its
                    // AppId equals Helper.ActivationDefaultAppId; content types other than
                    // Activation and License return false.
                    if (content.ContentTypeDetail.ContentType == ContentType.Activation)
                    {
                        // check to see if the key has already been created or is a newly licensed IPS
                        if (LicenseParts.SerialNumber == platformId)
                        {
                            if (LicenseParts.AppId == Helper.ActivationDefaultAppId)
                            {
                                result = true;
                            }
                        }

                    }
                    else if(content.ContentTypeDetail.ContentType == ContentType.License)
                    {
                        // A license key must carry both the platform serial and the content's own
                        // AppId.
                        if(LicenseParts.SerialNumber == platformId)
                            if(LicenseParts.AppId == content.AppId)
                        {
                            result = true;
                        }
                        // The detail is replaced whether or not the key matched.
                        content.ContentTypeDetail = new ContentTypeDetail() { ContentType = ContentType.License, Items = contentTypeDetailItems };
                        
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// Generates a Key corresponding to the input Application Id and System Serial id
        /// </summary>
        /// <param name="appId">Application ID</param>
        /// <param name="serialNumber">System Serial id</param>
        /// <returns>License Key</returns>
        public async Task<string> GenerateLicenseKey(string appId, string serialNumber, long duration, DateTime startDate)
        {
            // Returns null when generation fails; the exception is logged instead of thrown.
            string keyResult = null;
            try
            {
                // Short app ids are padded to ten characters with leading zeros, e.g. 42 becomes
                // 0000000042; longer ids stay unchanged.
                var licenseParts = new LicenseParts
                {
                    AppId = appId.PadLeft(10, '0'),
                    SerialNumber = serialNumber,
                    DurationDays = duration,
                    StartDate = startDate
                };

                // Task.Run moves the key generation onto a thread pool thread so the method can be
                // awaited.
                var result = await Task.Run(() => LicenseKey.GenerateKey(licenseParts));
                keyResult = result;
            }
            catch (Exception ex)
            {
                _logger.LogInfo(_infoId, ex.Message);
            }

            return keyResult;
        }

        /// <summary>
        /// Creates the Service Pac
        /// </summary>
        public async Task<Content> CreateServiceContractPackage(Content scContent, string targetLocation)
        {
            // Builds a license from the service contract details, writes it to a temp file and
            // packages it.
            Data[] contentTypeDetailItems = scContent.ContentTypeDetail.Items;
            var items = new List<Data>();
            var serviceContractContent = new Content();
            bool conentTypeProcessResult = true;
            string platformId = string.Empty;
            try
            {
                // create the items

                items.AddRange(contentTypeDetailItems.Select(d => new Data { Key = d.Key, Value = d.Value }));
                // A missing duration is treated as "0" when converting the service name.
                string duration = DataMapper.GetDataFromContentDetails(items, "DurationDays").Value;
                if (duration == null)
                    duration = "0";
                var licenseSastData = DataMapper.ConvertScServiceName(DataMapper.GetDataFromContentDetails(items, "ServiceName").Value, Convert.ToInt32(duration));
                // The app id joins the first two dash-separated parts, e.g. AB-12-X gives AB12;
                // fewer than two parts throws, and the throw is caught below.
                string[] LicenseDataParts = licenseSastData.Split('-');
                string appId = string.Format("{0}{1}", LicenseDataParts[0], LicenseDataParts[1]);

                // serial numer to be used as the inputKey
                platformId = DataMapper.GetDataFromContentDetails(items, "SerialNumber").Value;
                // Read again without a default; Convert.ToInt32(null) yields 0 and
                // Convert.ToDateTime(null) yields DateTime.MinValue.
                string licenseDuration = DataMapper.GetDataFromContentDetails(items, "DurationDays").Value;
                string licenseStartDate = DataMapper.GetDataFromContentDetails(items, "StartDate").Value;
                // The license file is written to temp\platformId\<license content name> plus the
                // license extension.
                string licenseFileName = Path.Combine(Path.GetTempPath(), platformId, Helper.GetLicenseContentName(platformId, appId)) + Helper.LicenseFileExtension;
                // The new instance runs the parameterless constructor, which reads the settings
                // again.
                var key = await new ActivationRepo().GenerateLicenseKey(appId, platformId, Convert.ToInt32(licenseDuration),
                        Convert.ToDateTime(licenseStartDate));
                string keyResult = key;
                // create the license file
                Helper.CreateTextFile(licenseFileName, keyResult, true);

                // merge it to the package
                serviceContractContent.AppId = appId;
                serviceContractContent.FileName = Path.GetFileName(licenseFileName);
                serviceContractContent.Description = DataMapper.GetDataFromContentDetails(items, "ServiceDescription").Value;
                serviceContractContent.Id = Path.GetFileNameWithoutExtension(licenseFileName);
                serviceContractContent.Location = licenseFileName;
                // License packages always carry version 0.0.
                serviceContractContent.Version = "0.0";
                serviceContractContent.ContentTypeDetail = new ContentTypeDetail() { ContentType = ContentType.License, Items = items.ToArray() };
            }
            catch (Exception ex)
            {
                // Any failure while building the license skips packaging below, and scContent is
                // returned unchanged.
                conentTypeProcessResult = false;
                _logger.LogInfo(_infoId, ex.Message);
            }

            // only preceed to other processes if the license was processed successfuly
            if (conentTypeProcessResult == true)
            {
                // Packaging failures are only logged, so the caller must check scContent.Location
                // to tell whether a package was made.
                try
                {
                    // redirect the content repo to the main content repository
                    if (string.IsNullOrEmpty(targetLocation))
                        targetLocation = new IpsContentRepo().ConnectionString;
                    // create the location of the service contract
                    var contentRepoLocation = Path.Combine(targetLocation, platformId);
                    // The package is built under target\platformId, using the license file's temp
                    // folder as scratch space.
                    var licensePackageName = await Helper.CreateCmsPackage(serviceContractContent, platformId, contentRepoLocation,
                         Path.GetDirectoryName(serviceContractContent.Location));
                    // Only Location of the caller's object changes, and it then points at the new
                    // package.
                    scContent.Location = Path.Combine(contentRepoLocation, licensePackageName);
                }
                catch (Exception ex)
                {
                    _logger.LogInfo(_infoId, ex.Message);
                }
            }
            // Returns the same instance passed in, not the serviceContractContent built above.
            return scContent;
        }
    }
}
