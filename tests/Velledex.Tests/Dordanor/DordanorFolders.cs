using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Service;

namespace Velledex.Tests.Dordanor
{
    /// <summary>
    /// The local folders and the Dordanor.config and User.config of one run, in a temp folder; the
    /// service endpoint is a free port on this machine.
    /// </summary>
    public sealed class DordanorFolders : IDisposable
    {
        private readonly string _dordanorConfiguration = Configuration.Dordanor;
        private readonly string _userConfiguration = Configuration.User;

        public DordanorFolders()
        {
            Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Root);
            var endpoint = string.Format("http://127.0.0.1:{0}/DordanorService", PlatformComm.MessageTransferTests.FreePort());
            WriteConfiguration(Root, "Dordanor.config", "DordanorServiceEndpoint", endpoint, "DordanorDefaultTimeout", "20");
            WriteConfiguration(Root, "User.config",
                "IpsContentRepository", Folder("IpsContent"),
                "IpsRegistrationFileRepository", Folder("IpsRegistrationFiles"),
                "IpsTranscribedPackagesRepository", Folder("Transcribed") + Path.DirectorySeparatorChar,
                "DordanorLocalContentRepository", Folder("DordanorContent"),
                "DordanorInstallBaseRepository", Folder("DordanorInstallBase"),
                "DordanorProductRepository", Folder("DordanorProducts"),
                "UsersRepository", Folder("Users"));
            Configuration.Dordanor = Path.Combine(Root, "Dordanor.config");
            Configuration.User = Path.Combine(Root, "User.config");
        }

        public string Root { get; }

        public string Folder(string name)
        {
            return Path.Combine(Root, name);
        }

        public void Dispose()
        {
            Configuration.Dordanor = _dordanorConfiguration;
            Configuration.User = _userConfiguration;
            Directory.Delete(Root, true);
        }

        /// <summary>
        /// A CMS package holding one content file, written into the folder; its source and the
        /// packing's temp folder go under the root.
        /// </summary>
        internal static string Package(string root, string folder, string id, string version, ContentType contentType = ContentType.Application)
        {
            var source = Path.Combine(root, "sources", id + "_" + version, id + ".bin");
            Directory.CreateDirectory(Path.GetDirectoryName(source));
            File.WriteAllText(source, id + " " + version);
            var content = new Content
            {
                Id = id, FileName = id + ".bin", Version = version, Location = source, Description = id,
                ContentTypeDetail = new ContentTypeDetail(contentType, new Data[0])
            };
            var name = Helper.CreateCmsPackage(content, null, folder, Path.Combine(root, "writeTemp")).Result;
            return Path.Combine(folder, name);
        }

        public static DordanorRequestHeader Header(DordanorRequestType requestType)
        {
            return new DordanorRequestHeader
            {
                RequestId = Guid.NewGuid(),
                RequestType = requestType,
                AuthenticationCredentials = new DordanorAuthenticationCredentials(),
                IsResposeRequired = true,
                TimeStamp = DateTime.Now
            };
        }

        public static DordanorResponse Send(IDordanorRequestSpecifier specifier)
        {
            return new DordanorRequestSender().ProcessRequest(specifier, CancellationToken.None, new Progress<DordanorRequestProgress>()).Result;
        }

        /// <summary>
        /// A configuration file of the folder, holding the appSettings given as key, value, ...
        /// </summary>
        internal static void WriteConfiguration(string root, string fileName, params string[] keysAndValues)
        {
            var settings = string.Empty;
            for (var i = 0; i < keysAndValues.Length; i += 2)
            {
                settings += string.Format("<add key=\"{0}\" value=\"{1}\" />", keysAndValues[i], keysAndValues[i + 1]);
            }

            File.WriteAllText(Path.Combine(root, fileName),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" + settings + "</appSettings></configuration>");
        }
    }
}
