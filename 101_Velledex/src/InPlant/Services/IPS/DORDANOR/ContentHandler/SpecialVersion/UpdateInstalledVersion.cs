/*
 * Reads the handled-contents XML and, for each entry, looks for an update with the same Id, a
 * lower version and a later creation date. When one is found, the Version of every update with
 * that Id is overwritten with the entry's version. The Content objects are changed in place, and
 * the same list is returned. A missing file returns the list at once, and exceptions are logged.
 */
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.ContentHandlerModel;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.IPS.DORDANOR.ContentHandler.SpecialVersion
{
    public class UpdateInstalledVersion : IContentListHandler
    {
        private readonly IDordanorLogger _logger = new DordanorLogger();

        public async Task<List<Content>> SetListException(string platformId, List<Content> contentsToUpdate)
        {
            try
            {
                var studioRepository = new IpsContentRepo(); 

                var handledContentsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HandledContents.SpecialVersion.xml");
                if (!File.Exists(handledContentsPath))
                {
                    return contentsToUpdate;
                }

                string handledContentsXml = Helper.ReadAllText(handledContentsPath);

                DordanorHandledContentsList SPContent = XmlToolkit.ConvertXmlToObject<DordanorHandledContentsList>(handledContentsXml);

                if (SPContent != null && SPContent.Contents != null)
                {
                    foreach (var c in SPContent.Contents)
                    {
                        // For example, an update at 1.2 created after an entry at 1.5 matches, and
                        // its Version becomes "1.5". More than one match makes SingleOrDefault
                        // throw, which stops the loop.
                        var update = contentsToUpdate.SingleOrDefault(orig => orig.Id == c.Id 
                                               && new Version(orig.Version) < new Version(c.Version)
                                               && Helper.ParseToDateTime(orig.CreationDate).CompareTo(Helper.ParseToDateTime(c.CreationDate)) > 0);
                        if(update!=null)
                        {
                           // This rewrites every update with the Id, not only the matched one, and
                           // the caller sees the change through the shared objects.
                           contentsToUpdate.Where(ctu => ctu.Id == c.Id)
                                  .ToList()
                                  .ForEach(v => v.Version = c.Version);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Versions rewritten before the failure are kept.
                _logger.LogException("SpecialVersion",ex);
            }

            return contentsToUpdate;
        }
    }
}
