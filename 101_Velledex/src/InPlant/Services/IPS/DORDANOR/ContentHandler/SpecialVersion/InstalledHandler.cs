/*
 * Reads the same handled-contents XML as the other handlers. It fetches the platform's RFs, takes
 * the applications of the first RF, and drops an update when that entry matches it by Id and
 * version. The update is dropped only if an installed application with the same Id was installed
 * after the entry's creation date. An empty RF list throws a marked exception that the catch
 * swallows without logging. Other exceptions are logged. In every case the caller's list is
 * returned, changed in place.
 */
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.ContentHandlerModel;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Helpers;

namespace Velledex.InPlant.Services.IPS.DORDANOR.ContentHandler.SpecialVersion
{
    public class InstalledHandler : IContentListHandler
    {
        private readonly IDordanorLogger _logger = new DordanorLogger();

        public async Task<List<Content>> SetListException(string platformId, List<Content> contentUpdates)
        {
            try
            {
                var studioRepository = new IpsContentRepo();

                var handledContentsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HandledContents.SpecialVersion.xml");

                if (File.Exists(handledContentsPath))
                {

                    string handledContentsXml = Helper.ReadAllText(handledContentsPath);

                    DordanorHandledContentsList SPContent = XmlToolkit.ConvertXmlToObject<DordanorHandledContentsList>(handledContentsXml);


                    // RFs are fetched once, before the XML result is checked for null. The
                    // repository is therefore queried even when the file yields no entries.
                    var rfs = await studioRepository.GetAllRfs(platformId);
                    var rfList = rfs.ToList();
                    if (rfList.Count == 0)
                    {
                        // The "No RF" prefix is what the catch block tests to skip logging, so
                        // changing this text makes the case logged.
                        throw new Exception("No RF to compare." + platformId);
                    }

                    // Only the first RF's applications are consulted, and any further RFs are
                    // ignored.
                    var applications = rfList.ToList()[0].Software.Applications;

                    if (SPContent != null && SPContent.Contents != null)
                        foreach (var c in SPContent.Contents)
                        {
                            var update = contentUpdates.SingleOrDefault(orig => orig.Id == c.Id & new Version(orig.Version) == new Version(c.Version));
                            if (update != null)
                            {
                                // && short-circuits, so dates are parsed only for applications
                                // with the matching Id. The comparison is strict: an application
                                // installed a day after the entry's creation date leads to
                                // removal, and identical timestamps keep the update.
                                var app = applications.SingleOrDefault(cfr => cfr.Id == c.Id &&
                                   DateTime.Compare(Convert.ToDateTime(cfr.InstalledDate), Convert.ToDateTime(c.CreationDate)) > 0);

                                if (app != null)
                                {
                                    contentUpdates.Remove(update);
                                }
                            }
                        }
                }
            }
            catch (Exception ex)
            {
                // Matching is on message text, so any exception whose message contains "No RF" is
                // also silenced.
                if (!ex.Message.Contains("No RF")){
                    _logger.LogException("SpecialVersionHandling", ex);
                }    
            }

            return contentUpdates;
        }
    }
}
