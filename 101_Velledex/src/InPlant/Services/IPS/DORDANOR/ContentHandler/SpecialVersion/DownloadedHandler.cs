/*
 * Reads a handled-contents XML file from the application's base directory and takes content
 * updates out of the given list. An update is removed when the file lists its Id and version and
 * the local content repository already holds that Id and version. The caller's list is changed in
 * place and returned. If the file is missing, the list comes back unchanged. Any exception is
 * logged, and the list is returned as it stands at that point.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Linq;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.ContentHandlerModel;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;

namespace Velledex.InPlant.Services.IPS.DORDANOR.ContentHandler.SpecialVersion
{
    public class DownloadedHandler : IContentListHandler
    {
        private readonly IDordanorLogger _logger = new DordanorLogger();

        public async Task<List<Content>> SetListException(string platformId, List<Content> contentUpdates)
        {
            try
            {
                var studioRepository = new IpsContentRepo();

                // The path is fixed beside the executable, and its absence is not an error.
                var handledContentsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HandledContents.SpecialVersion.xml");

                if (File.Exists(handledContentsPath))
                {

                    string handledContentsXml = Helper.ReadAllText(handledContentsPath);

                    DordanorHandledContentsList SPContent = XmlToolkit.ConvertXmlToObject<DordanorHandledContentsList>(handledContentsXml);

                    if (SPContent != null && SPContent.Contents != null)
                    {
                        foreach (var c in SPContent.Contents)
                        {
                            // Both operands of & are evaluated, so the version strings are parsed
                            // on every comparison. An unparsable version, or more than one
                            // matching update, throws and ends the whole pass through the catch.
                            var update = contentUpdates.SingleOrDefault(orig => orig.Id == c.Id & new Version(orig.Version) == new Version(c.Version));
                            if (update != null)
                            {
                                // The repository is queried again for each matching entry, not
                                // once per call.
                                var all = await studioRepository.GetAll(platformId, CancellationToken.None, new Progress<DordanorRequestProgress>());
                                var holding =
                                   all.SingleOrDefault(cfr => cfr.Id == c.Id & new Version(cfr.Version) == new Version(c.Version));
                                if (holding != null)
                                {
                                    // Removing from contentUpdates inside the loop works because
                                    // the loop enumerates SPContent.Contents, not the list being
                                    // changed.
                                    contentUpdates.Remove(update);
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Updates removed before the failure stay removed.
                _logger.LogException("SpecialVersion", ex);
            }

            return contentUpdates;
        }
    }
}
