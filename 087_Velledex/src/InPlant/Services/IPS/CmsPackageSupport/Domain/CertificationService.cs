/*
 * Writes, reads and checks package certificates, which are text files listing content ids and
 * versions as id#version@ entries. CreateCertificateText builds that text from contents.
 * CreateCertificate stores it under a CertificateCms folder in the constructor's temp path and
 * remembers the file. GetCertificate reads it back, and ValidateCertificateText compares it with a
 * content list. Cleanup deletes the file last written by this instance, so it needs a prior
 * CreateCertificate call.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
using CmsPackageBase = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;


namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.Domain
{
  public class CertificationService
  {
    public CertificationService(string tempPath)
    {
      _path = tempPath;
    }

    private static char _pds = Path.DirectorySeparatorChar;
    private string _path;
    private string _certificateLocation;

    /// <summary>
    /// The archive folder that takes the certificate: the package root, where the Reader
    /// extracts it from.
    /// </summary>
    public string CertificateRootDirectory
    {
      get { return string.Empty; }
    }

    // format is contentid#version@contentid#version@
    public CmsPackageBase.Certificate CreateCertificate(string certificateName, string certificateText)
    {
      var result = new CmsPackageBase.Certificate();
      var certificatePath = _path + _pds + "CertificateCms";
      certificatePath.DirectoryCreateIfMissing();

      // The file lands at <tempPath>/CertificateCms/<name>.cmspkgCertificate, and an existing file
      // of that name is overwritten; only this latest location is kept for Cleanup.
      var location = certificatePath + _pds + certificateName + ".cmspkgCertificate";
      _certificateLocation = location;
      using (StreamWriter outfile = File.CreateText(location))
      {
        outfile.WriteLine(certificateText);
      }

      result.FileName = Path.GetFileName(location);
      result.Location = location;

      return result;
    }


    public static KeyValuePair<CmsPackageBase.Certificate, string> GetCertificate(string certificateFullName)
    {
      // The caller passes the full path without the extension, which is added here to match the
      // name CreateCertificate writes. Only the first line is read, so text containing a line
      // break comes back cut short.
      certificateFullName += ".cmspkgCertificate";
      var cert = new CmsPackageBase.Certificate(Path.GetFileName(certificateFullName), certificateFullName);

      string certText;
      using (StreamReader certReader = File.OpenText(certificateFullName))
      {
        certText = certReader.ReadLine();
      }

      return new KeyValuePair<CmsPackageBase.Certificate, string>(cert, certText);
    }



    public static string CreateCertificateText(CmsPackageBase.Content.Content[] contents)
    {
      var result = string.Empty;

      // Example: contents (A,1) and (B,2) give "A#1@B#2@", and an empty array gives an empty
      // string.
      foreach (var content in contents)
      {
        result += content.Id + "#" + content.Version + "@";
      }

      return result;
    }

    public static bool ValidateCertificateText(CmsPackageBase.Content.Content[] contents, string certificateText)
    {
      List<CmsPackageBase.Content.Content> vContents = new List<CmsPackageBase.Content.Content>();
      var splitText = certificateText.Split('@');
      // Empty pieces, such as the one after the trailing '@', are dropped. Within an entry, the
      // first two non-empty '#' parts are taken as id and version.
      var strMaterial = from s in splitText where !string.IsNullOrEmpty(s) select s;
      foreach (string str in strMaterial)
      {
        CmsPackageBase.Content.Content vContent = new CmsPackageBase.Content.Content();
        string[] strID = str.Split('#');
        var strSinglePart = strID.Where(s => !string.IsNullOrEmpty(s)).ToArray();
        vContent.Id = strSinglePart[0];
        vContent.Version = strSinglePart[1];
        vContents.Add(vContent);
      }

      foreach (var content in contents)
      {
        bool bIsMaterialFlag = true;
        foreach (var vcontent in vContents)
        {
          if (content.Id == vcontent.Id && content.Version == vcontent.Version)
          {
            bIsMaterialFlag = false;
            break;
          }
        }
        // Returns true as soon as a content has no entry with the same id and version, and false
        // only when every content is matched, including when contents is empty.
        if (bIsMaterialFlag)
        {
          return true;
        }
      }

      return false;
    }


    public static string CreateCertificateText(InformationModel.Content.ContentItem content)
    {
      return content.ContentId + "#" + content.Version + "@";
    }

    public void Cleanup()
    {
      File.Delete(_certificateLocation);
    }
  }
}
