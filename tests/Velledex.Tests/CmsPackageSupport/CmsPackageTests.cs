using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using Velledex.InPlant.Services.IPS.CmsPackageSupport;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Xunit;
using OldPackage = Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel.CmsPackage;
using OldContent = Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel.Content;

namespace Velledex.Tests.CmsPackageSupport
{
    public class CmsPackageTests : IDisposable
    {
        private readonly string _work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public CmsPackageTests()
        {
            Directory.CreateDirectory(Path.Combine(_work, "source", "firmware"));
        }

        public void Dispose()
        {
            Directory.Delete(_work, true);
        }

        private string SourceFile(string name, string text)
        {
            var path = Path.Combine(_work, "source", name);
            File.WriteAllText(path, text);
            return path;
        }

        private CmsPackageVersion1 TwoContentPackage()
        {
            var application = new Content
            {
                Id = "APP-7", FileName = "tool.cab", Version = "3.2", Location = SourceFile("tool.cab", "application bytes"),
                OtherFileLocations = new[] { SourceFile("tool.cfg", "setting=1") },
                ContentTypeDetail = new ContentTypeDetail(ContentType.Application, new[] { new Data(DetailConstants.CreationDate, "2024-05-01") }),
                AuthorInformation = new AuthorInformation(new CompanyInformation("Main St 1", null, "Town", "NL", "Maker", "1234", null), null, null)
            };
            var firmware = new Content
            {
                Id = "FW-1", FileName = "fw.bin", Version = "1.0", Location = SourceFile(Path.Combine("firmware", "fw.bin"), "firmware image"),
                ContentTypeDetail = new ContentTypeDetail(ContentType.Firmware, new Data[0])
            };
            return new CmsPackageVersion1(new[] { application, firmware }, new PackageInformation("Bundle.zip", "PKG-42", "5.0"));
        }

        private string Write(CmsPackageVersion1 package)
        {
            return new Writer().CreatePackage(package, Path.Combine(_work, "out"), Path.Combine(_work, "writeTemp"));
        }

        private static bool IsUncertified(Content content)
        {
            return content.ContentTypeDetail.Items != null && content.ContentTypeDetail.Items.Any(d => d.Key == "Flag" && d.Value == "Certificate");
        }

        [Fact]
        public void WrittenPackageIsReadBackWithTheSameContents()
        {
            var fileName = Write(TwoContentPackage());

            var read = new Reader().ReadAndExtractCmsPackage(Path.Combine(_work, "out"), fileName, Path.Combine(_work, "readTemp"),
                "manifest.xml", Path.Combine(_work, "extracted"));

            Assert.Equal("Bundle.cmspkg", fileName);
            Assert.Equal("PKG-42", read.PackageInformation.PackageId);
            Assert.Equal("5.0", read.PackageInformation.Version);
            Assert.Equal(new[] { "APP-7", "FW-1" }, read.Contents.Select(c => c.Id));
            Assert.Equal(new[] { ContentType.Application, ContentType.Firmware }, read.Contents.Select(c => c.ContentTypeDetail.ContentType).ToArray());
            Assert.Equal("application bytes", File.ReadAllText(read.Contents[0].Location));
            Assert.Equal("setting=1", File.ReadAllText(read.Contents[0].OtherFileLocations.Single()));
            Assert.Equal("firmware image", File.ReadAllText(read.Contents[1].Location));
            Assert.StartsWith(Path.Combine(_work, "extracted", "Bundle"), read.Contents[1].Location);
            Assert.Equal("Maker", read.Contents[0].AuthorInformation.CompanyInformation.Name);
            Assert.Equal("2024-05-01", read.Contents[0].ContentTypeDetail.Items.Single(d => d.Key == DetailConstants.CreationDate).Value);
            Assert.DoesNotContain(read.Contents, IsUncertified);
        }

        [Fact]
        public void ReadingWithoutExtractingTakesTheSizesFromTheArchive()
        {
            var fileName = Write(TwoContentPackage());

            var read = new Reader().ReadCmsPackage(Path.Combine(_work, "out"), fileName, Path.Combine(_work, "readTemp"));

            Assert.Equal(new long[] { "application bytes".Length, "firmware image".Length }, read.Contents.Select(c => c.FileSize));
            Assert.DoesNotContain(read.Contents, IsUncertified);
            Assert.False(Directory.Exists(Path.Combine(_work, "readTemp", "ReadCms", "Bundle")));
        }

        /// <summary>
        /// Clearing one extracted package removes its extraction folder; clearing them all leaves
        /// the rest of the temporary folder.
        /// </summary>
        [Fact]
        public void ClearingExtractedPackagesRemovesOnlyTheExtractionFolders()
        {
            var reader = new Reader();
            reader.ReadAndExtractCmsPackage(Path.Combine(_work, "out"), Write(TwoContentPackage()), Path.Combine(_work, "readTemp"));
            File.WriteAllText(Path.Combine(_work, "readTemp", "other.txt"), "kept");

            reader.ClearExtractedPackages("Bundle");
            Assert.False(Directory.Exists(Path.Combine(_work, "readTemp", "ReadCms", "Bundle")));

            reader.ClearExtractedPackages(null);
            Assert.True(File.Exists(Path.Combine(_work, "readTemp", "other.txt")));
        }

        [Fact]
        public void ContentChangedAfterWritingIsTaggedUncertified()
        {
            var fileName = Write(TwoContentPackage());
            var packagePath = Path.Combine(_work, "out", fileName);
            using (var zip = ZipFile.Read(packagePath))
            {
                zip.UpdateEntry("Contents/FW-1/fw.bin", "another firmware image");
                zip.Save();
            }

            var read = new Reader().ReadAndExtractCmsPackage(Path.Combine(_work, "out"), fileName, Path.Combine(_work, "readTemp"));

            Assert.True(read.Contents.All(IsUncertified));
        }

        [Fact]
        public void SingleContentPackageIsWrittenFromItsManifestAndReadBack()
        {
            var location = SourceFile("meter.dd", "device description");
            var package = new OldPackage.CmsPackageBase
            {
                PackageId = "Meter", PackageName = "Meter", Version = "2.4", PackageType = OldPackage.PackageType.DD,
                ContentItem = new OldContent.ContentItem
                {
                    ContentId = "DD-9", Name = "meter.dd", Version = "2.4", Description = "needs a reboot", IsCore = true,
                    ContentType = OldContent.ContentType.DD, Location = new Uri(location),
                    OtherFileLocations = new[] { SourceFile("meter.txt", "notes") }
                },
                ManifestData = new OldPackage.ManifestData
                {
                    ContactInformation = new OldPackage.ContactInformation
                    {
                        CompanyInformation = new OldPackage.CompanyInformation { Name = "Maker", City = "Town" },
                        ContactDetailsList = new List<OldPackage.ContactDetails> { new OldPackage.ContactDetails { FirstName = "Ann", Email = "ann@example.com" } }
                    }
                },
                ContentSpecific = new OldPackage.ContentSpecific(new ContentTypeDetail(ContentType.DD, new[] { new Data(DetailConstants.DdDeviceName, "Meter") }), null)
            };

            var fileName = new Writer().CreatePackage(package, Path.Combine(_work, "out"));
            var read = new Reader().ReadAndExtractCmsPackage(Path.Combine(_work, "out"), fileName, Path.Combine(_work, "readTemp"));

            var content = read.Contents.Single();
            Assert.Equal("Meter.cmspkg", fileName);
            Assert.Equal("2.4", read.PackageInformation.Version);
            Assert.Equal("DD-9", content.Id);
            Assert.Equal("meter.dd", content.FileName);
            Assert.Equal("device description", File.ReadAllText(content.Location));
            Assert.Equal("notes", File.ReadAllText(content.OtherFileLocations.Single()));
            Assert.Equal(InstallType.Reboot, content.InstallType);
            Assert.Equal("Ann", content.AuthorInformation.PrimaryInformation.FirstName);
            Assert.Equal(new[] { "Meter" }, content.ContentTypeDetail.Items.Where(d => d.Key == DetailConstants.DdDeviceName).Select(d => d.Value));
            Assert.False(IsUncertified(content));
        }

        [Fact]
        public void SingleContentPackageIsWrittenFromAFolderWithASpaceInItsName()
        {
            Directory.CreateDirectory(Path.Combine(_work, "source", "my files"));
            var package = new OldPackage.CmsPackageBase
            {
                PackageId = "Meter", PackageName = "Meter", Version = "2.4", PackageType = OldPackage.PackageType.DD,
                ContentItem = new OldContent.ContentItem
                {
                    ContentId = "DD-9", Name = "meter.dd", Version = "2.4", ContentType = OldContent.ContentType.DD,
                    Location = new Uri(SourceFile(Path.Combine("my files", "meter.dd"), "device description"))
                },
                ManifestData = new OldPackage.ManifestData { ContactInformation = new OldPackage.ContactInformation { CompanyInformation = new OldPackage.CompanyInformation { Name = "Maker" } } },
                ContentSpecific = new OldPackage.ContentSpecific(new ContentTypeDetail(ContentType.DD, new Data[0]), null)
            };

            Assert.Equal("Meter.cmspkg", new Writer().CreatePackage(package, Path.Combine(_work, "out")));
        }

        [Fact]
        public void WriterRefusesContentWhoseFileIsMissing()
        {
            var package = TwoContentPackage();
            package.Contents[1].Location = Path.Combine(_work, "source", "missing.bin");

            var error = Assert.Throws<ArgumentException>(() => Write(package));

            Assert.Equal("Invalid Content Location", error.Message);
            Assert.False(File.Exists(Path.Combine(_work, "out", "Bundle.cmspkg")));
        }

        [Fact]
        public void ReaderRefusesAMissingFolderOrPackage()
        {
            var fileName = Write(TwoContentPackage());
            var reader = new Reader();

            Assert.Throws<IOException>(() => reader.ReadAndExtractCmsPackage(Path.Combine(_work, "nowhere"), fileName, Path.Combine(_work, "readTemp")));
            Assert.Throws<FileNotFoundException>(() => reader.ReadAndExtractCmsPackage(Path.Combine(_work, "out"), "Other.cmspkg", Path.Combine(_work, "readTemp")));
        }

        [Theory]
        [InlineData("manifest.xml")]
        [InlineData("Contents/FW-1/")]
        public void PackageWithoutItsManifestOrAContentFolderIsRefused(string removedEntry)
        {
            var fileName = Write(TwoContentPackage());
            using (var zip = ZipFile.Read(Path.Combine(_work, "out", fileName)))
            {
                zip.RemoveEntries(zip.Entries.Where(e => e.FileName.StartsWith(removedEntry)).ToList());
                zip.Save();
            }

            Assert.ThrowsAny<IOException>(() => new Reader().ReadAndExtractCmsPackage(Path.Combine(_work, "out"), fileName, Path.Combine(_work, "readTemp")));
        }
    }
}
