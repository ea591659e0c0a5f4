/*
 * Turns a PdfInfo into a one-item CMS package and hands it to a package writer. Create derives the
 * package id and file name from the id and version, then wraps the file's metadata as a single PDF
 * content entry flagged as a certificate. The finished version-1 package goes to the writer with
 * the output path and a working folder under the system temp directory.
 */
using Velledex.InPlant.Services.IPS.CmsPackageSupport;
using System;
using System.IO;
using PackageModels = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
namespace Velledex.InPlant.Services.IPS.PackageBuilder
{
    public class PdfBuilder
    {
        IWriter _packageWriter;
       
        /// <summary>
        /// One writer is created per builder and reused by every Create call.
        /// </summary>
        public PdfBuilder()
        {
            _packageWriter = new Writer();           
        }
        public void Create(PdfInfo info)
        {
            PackageModels.CmsPackageBase.PackageInformation packageInformation = new PackageModels.CmsPackageBase.PackageInformation();
            // Dots in the version become underscores, so id "A" with version "1.2.3" gives
            // "A_1_2_3". A null Version throws here.
            packageInformation.PackageId = info.Id+"_"+info.Version.Replace('.','_');
            packageInformation.PackageFileName = info.Id + "_" + info.Version.Replace('.', '_');
            packageInformation.Version = info.Version;

            // The package always holds exactly one content entry, marked as neither update nor
            // core.
            PackageModels.CmsPackageBase.Content.Content[] contents = new PackageModels.CmsPackageBase.Content.Content[] { 
            new PackageModels.CmsPackageBase.Content.Content {
                Id = info.Id,
                FileName = info.Name,
                Description = info.Description,
                IsUpdate = false,
                IsCore = false,
                Location = info.Location,
                Version = info.Version,
                ContentTypeDetail = new PackageModels.CmsPackageBase.Content.ContentTypeDetail { 
                ContentType = PackageModels.CmsPackageBase.Content.ContentType.PdfFiles,
                Items = new PackageModels.CmsPackageBase.Content.Data[] {
                new PackageModels.CmsPackageBase.Content.Data("FileType","PDF", null),
                new PackageModels.CmsPackageBase.Content.Data("Flag","Certificate", null)}
                },
                AuthorInformation = new PackageModels.CmsPackageBase.Content.AuthorInformation { CompanyInformation = new PackageModels.CmsPackageBase.Content.CompanyInformation { Name = "Velledex" } } }
            };

            PackageModels.CmsPackageBase.CmsPackageBase package = new PackageModels.CmsPackageVersion1(contents,packageInformation);
            // Every call passes the same temp subfolder path.
            _packageWriter.CreatePackage(package, info.OutputPath, Path.Combine(Path.GetTempPath(), "UGSPDFTemp"));           
        }
    }
}
