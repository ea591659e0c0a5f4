/*
 * Copies a content item's identifying fields into a content type detail as key/value Data entries,
 * removes them again, and tags contents with a Flag/Certificate entry. The add and remove methods
 * use the same eight keys, so removing undoes adding. Each method rebuilds Items as a new array
 * and changes the passed detail in place.
 */
using System;
using System.Linq;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel.Content;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using ContentTypeDetail = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.ContentTypeDetail;
using Data = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Data;
using Content = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.Domain
{
    public static class ContentDetailService
    {
        /// <summary>
        /// Appends one entry for each non-empty field in a fixed order, then always appends IsCore
        /// as its ToString text. Existing entries are kept and nothing is deduplicated, so two
        /// calls with no removal in between leave each key twice. Items must be non-null, because
        /// ToList on null throws.
        /// </summary>
        public static ContentTypeDetail AddContentRedundancy(ContentTypeDetail contentTypeDetail, ContentItem content)
        {
            var contentDetail = contentTypeDetail.Items.ToList();

            if (!String.IsNullOrEmpty(content.Name))
            {
                contentDetail.Add(new Data("ContentName", content.Name, null));
            }

            if (!String.IsNullOrEmpty(content.ContentId))
            {
                contentDetail.Add(new Data("ContentId", content.ContentId, null));
            }


            if (!String.IsNullOrEmpty(content.Version.ToString()))
            {
                contentDetail.Add(new Data("Version", content.Version.ToString(), null));
            }

            if (!String.IsNullOrEmpty(content.AppId))
            {
                contentDetail.Add(new Data("AppId", content.AppId, null));
            }

            if (!String.IsNullOrEmpty(content.PartNumber))
            {
                contentDetail.Add(new Data("PartNumber", content.PartNumber, null));
            }

            if (!String.IsNullOrEmpty(content.Description))
            {
                contentDetail.Add(new Data("Description", content.Description, null));
            }

            if (!String.IsNullOrEmpty(content.Publisher))
            {
                contentDetail.Add(new Data("Publisher", content.Publisher, null));
            }

           contentDetail.Add(new Data("IsCore", content.IsCore.ToString(), null));

            contentTypeDetail.Items = new Data[contentDetail.Count];
            contentTypeDetail.Items = contentDetail.ToArray();

            return contentTypeDetail;
        }

        /// <summary>
        /// Removes every entry with any of the eight keys, including entries that were there before
        /// the add method ran. Other entries keep their order. The same instance it was given is
        /// returned.
        /// </summary>
        public static ContentTypeDetail RemoveContentRedundancy(ContentTypeDetail contentTypeDetail)
        {
            var contentDetail = contentTypeDetail.Items.ToList();
            contentDetail.RemoveAll(x => x.Key == "ContentName");
            contentDetail.RemoveAll(x => x.Key == "ContentId");
            contentDetail.RemoveAll(x => x.Key == "Version");
            contentDetail.RemoveAll(x => x.Key == "AppId");
            contentDetail.RemoveAll(x => x.Key == "PartNumber");
            contentDetail.RemoveAll(x => x.Key == "Description");
            contentDetail.RemoveAll(x => x.Key == "Publisher");
            contentDetail.RemoveAll(x => x.Key == "IsCore");

            contentTypeDetail.Items = contentDetail.ToArray();

            return contentTypeDetail;
        }

        public static void AddUncertifiedTag(Content[] contents)
        {
            foreach (var content in contents)
            {

                var contentTypeDetail = content.ContentTypeDetail;
                // Null Items become an empty array, so the ToList call below cannot throw.
                if (contentTypeDetail.Items == null)
                {
                    contentTypeDetail.Items = new Data[0];
                }

                var contentDetail = contentTypeDetail.Items.ToList();
                // Any existing Flag/Certificate entry is dropped before one is added. Each content
                // then holds exactly one, however often this runs, and other Flag values stay
                // untouched.
                contentDetail.RemoveAll(x=>x.Key == "Flag" && x.Value == "Certificate");
                contentDetail.Add(new Data("Flag", "Certificate", null));
                contentTypeDetail.Items = contentDetail.ToArray();

            }
        }
    }
}
