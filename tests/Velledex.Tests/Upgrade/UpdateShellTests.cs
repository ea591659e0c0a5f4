using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Velledex.InPlant.Services.IPS.CmsPackageSupport;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.Platform.Upgrade;
using Xunit;
using ContentType = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.ContentType;

namespace Velledex.Tests.Upgrade
{
    /// <summary>
    /// Runs UpdateShell.exe under Mono over folders of a temporary folder, with its registry
    /// section written into a registry of its own (MONO_REGISTRY_PATH), on packages written by the
    /// CMS writer: through UpdateShellLogic, as the PlatformComm upgrade receiver (146) runs it, or
    /// directly where the exit code itself is checked.
    /// </summary>
    public class UpdateShellTests : IDisposable
    {
        private const string PcId = "8EF8AA7D-07FA-45AD-ADA4-62341F0D1AA7";
        private const int InvalidArguments = 1, InternalError = 2;

        private readonly string _work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _registryPath = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
        private readonly UpdateShellLogic _updateShellLogic =
            new UpdateShellLogic(Path.GetDirectoryName(typeof(ShellLog).Assembly.Location));
        private string _error;

        public UpdateShellTests()
        {
            WriteSection(_work);
        }

        /// <summary>
        /// Makes the folders under the work folder and writes UpdateShell's registry section naming
        /// them into a registry of its own, which the child processes read (MONO_REGISTRY_PATH).
        /// </summary>
        internal static void WriteSection(string work)
        {
            // UpdateShellLogic's child processes inherit this process's environment.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(work, "registry"));
            var section = Path.Combine(work, "registry", "LocalMachine", "software", "classes", "hcp",
                "velledex_process_management", "platformcommunications", PcId.ToLowerInvariant());
            Directory.CreateDirectory(section);
            var values = new[] { "Incoming", "Temp", "Contents", "Audit", "UnloadFiles" }.Select(key =>
            {
                Directory.CreateDirectory(Path.Combine(work, key));
                return string.Format("<value name=\"{0}Folder\" type=\"string\">{1}{2}</value>", key, Path.Combine(work, key), Path.DirectorySeparatorChar);
            });
            File.WriteAllText(Path.Combine(section, "values.xml"),
                "<values>" + string.Concat(values) + "<value name=\"OverrideMode\" type=\"string\">False</value></values>");
            File.WriteAllText(Path.Combine(work, "Audit", "AuditRepository.txt"), string.Empty);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", _registryPath);
            Directory.Delete(_work, true);
        }

        private string AuditFile
        {
            get { return Path.Combine(_work, "Audit", "AuditRepository.txt"); }
        }

        private string ContentsFolder
        {
            get { return Path.Combine(_work, "Contents"); }
        }

        private int UpdateShell(params string[] args)
        {
            var startInfo = new ProcessStartInfo("mono",
                "\"" + typeof(ShellLog).Assembly.Location + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true
            };
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(startInfo))
            {
                process.StandardOutput.ReadToEnd();
                _error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Writes a one-content package into the incoming folder, named by its package ID as the
        /// upgrade services expect, and returns its URI.
        /// </summary>
        private string WritePackage(string packageId, string contentId, ContentType contentType, InstallType installType, params Data[] details)
        {
            return WritePackage(_work, packageId, ToolContent(_work, contentId, contentType, installType, details));
        }

        internal static Content ToolContent(string work, string contentId, ContentType contentType, InstallType installType, params Data[] details)
        {
            var source = Path.Combine(work, "source");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "tool.exe"), "tool bytes");
            return new Content
            {
                Id = contentId, FileName = "tool.exe", Version = "3.2", Description = "Tool", Publisher = "Maker",
                Location = Path.Combine(source, "tool.exe"), InstallType = installType, ContentDependency = new ContentDependency(),
                ContentTypeDetail = new ContentTypeDetail(contentType, details.Length > 0 ? details : new[] { new Data("CreationDate", "2024-05-01") })
            };
        }

        internal static string WritePackage(string work, string packageId, params Content[] contents)
        {
            var package = new CmsPackageVersion1(contents, new PackageInformation(packageId + ".zip", packageId, "5.0"));
            var fileName = new Writer().CreatePackage(package, Path.Combine(work, "Incoming"), Path.Combine(work, "writeTemp"));
            return new Uri(Path.Combine(work, "Incoming", fileName)).AbsoluteUri;
        }

        private bool Update(string uri)
        {
            bool restartRequired, exitRequired;
            _updateShellLogic.Update(uri, out restartRequired, out exitRequired);
            return restartRequired;
        }

        /// <summary>
        /// Every content of a package is installed: an application and a PC content are copied
        /// into their folders, a KBA is only registered; each is audited.
        /// </summary>
        [Fact]
        public void EveryContentOfAPackageIsInstalled()
        {
            Update(WritePackage(_work, "ToolSuite", ToolContent(_work, "APP-7", ContentType.Application, InstallType.None),
                ToolContent(_work, "PC-3", ContentType.PcContent, InstallType.None),
                ToolContent(_work, "KBA-1", ContentType.KBA, InstallType.None)));

            Assert.Equal("tool bytes", File.ReadAllText(Path.Combine(ContentsFolder, "APP-7", "tool.exe")));
            Assert.Equal("tool bytes", File.ReadAllText(Path.Combine(ContentsFolder, "PC-3", "tool.exe")));
            Assert.True(File.Exists(Path.Combine(ContentsFolder, "KBA-1.xml")));
            Assert.Contains("KBA-1 Install Success", File.ReadAllText(AuditFile));
            Assert.False(File.Exists(Path.Combine(_work, "Incoming", "ToolSuite.cmspkg")));
        }

        [Fact]
        public void OnlyAnApplicationOrARebootStepAsksForARestart()
        {
            Assert.True(Update(WritePackage("ToolPackage", "APP-7", ContentType.Application, InstallType.None)));
            Assert.False(Update(WritePackage("Article", "KBA-1", ContentType.KBA, InstallType.None)));
            Assert.True(Update(WritePackage("RebootArticle", "KBA-2", ContentType.KBA, InstallType.Reboot)));

            Assert.True(File.Exists(Path.Combine(ContentsFolder, "KBA-1.xml")));
            Assert.True(File.Exists(Path.Combine(ContentsFolder, "KBA-2.xml")));
        }

        /// <summary>
        /// The PC has no repository for DD and firmware contents, nor for an OS content other than
        /// a cab: UpdateShell ends with exit code 2 before anything is registered or audited.
        /// </summary>
        [Fact]
        public void DdFirmwareAndOtherOsContentsAreRefused()
        {
            foreach (var contentType in new[] { ContentType.DD, ContentType.Firmware, ContentType.OS })
            {
                var uri = WritePackage(contentType + "Package", contentType + "-1", contentType, InstallType.None);

                Assert.Equal(InternalError, UpdateShell("update", uri));
                Assert.Contains(contentType == ContentType.OS ? "Installing Os content for PC is not implemented" : "The content kind is not supported", _error);
            }

            Assert.Empty(Directory.GetFileSystemEntries(ContentsFolder));
            Assert.Equal(string.Empty, File.ReadAllText(AuditFile));
        }

        [Fact]
        public void UninstallRemovesTheFilesAndTheRegistrationAndAuditsIt()
        {
            Update(WritePackage("ToolPackage", "APP-7", ContentType.Application, InstallType.None));

            bool restartRequired;
            _updateShellLogic.Uninstall(new[] { "APP-7" }, out restartRequired);

            Assert.True(restartRequired);

            Assert.False(Directory.Exists(Path.Combine(ContentsFolder, "APP-7")));
            Assert.False(File.Exists(Path.Combine(ContentsFolder, "APP-7.xml")));
            Assert.Contains("APP-7 Remove Success", File.ReadAllText(AuditFile));
        }

        [Fact]
        public void MissingOrMalformedArgumentsAreRefused()
        {
            Assert.Equal(InvalidArguments, UpdateShell());
            Assert.Equal(InvalidArguments, UpdateShell("update"));
            Assert.Equal(InvalidArguments, UpdateShell("update", "not a URI"));
            Assert.Equal(InvalidArguments, UpdateShell("uninstall"));
            Assert.Equal(InvalidArguments, UpdateShell("remove", "APP-7"));
        }
    }
}
