/*
 * Converts a CMS package between three shapes: the domain CmsPackageBase, the XML manifest model
 * (ManifestData) and the versioned package model. MapXmlObjectToCmsObject reads a parsed manifest
 * into the domain package, and MapCmsObjectToXmlObject writes one back. MapXmlObjectToNewCmsObject
 * first runs MapXmlObjectToCmsObject and then projects that result into a versioned package with a
 * single content, while MapNewCmsObjecttoOldCmsPackage maps such a package back to the domain
 * form. The methods are static and share no state. They do share two conventions: enum members
 * travel as their exact member names, and contacts are positional, with index 0 of
 * ContactDetailsList as the primary contact and index 1 as the secondary.
 */
namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using System.IO;
    using InformationModel = Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel;
    using InformationModelCmsPackage = InformationModel.CmsPackage;
    using InformationModelContent = InformationModel.Content;
    using VersionedInformationModel = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
    /// <summary>
    /// This class handles mapping between classes
    /// </summary>
    public static class MappingService
    {
        /// <summary>
        /// Map CMS object to XML object
        /// </summary>
        /// <param name="cmsPackage">CMS Package</param>
        /// <returns>XML object</returns>
        public static InformationModel.ManifestData MapCmsObjectToXmlObject(InformationModelCmsPackage.CmsPackageBase cmsPackage)
        {
            // Builds the XML manifest from the top down. cmsPackage, its PackageId, its Version
            // and its ContentItem are all dereferenced without checks, so each must be non-null.
            // Any field that a switch below does not match keeps whatever value a new ManifestData
            // holds.
            InformationModel.ManifestData xmlManifestData = new InformationModel.ManifestData();
            xmlManifestData.PackageId = cmsPackage.PackageId.ToString();
            xmlManifestData.PackageName = cmsPackage.PackageName;
            xmlManifestData.PackageVersion = cmsPackage.Version.ToString();
            // Each PackageType member is written as its own member name, for example
            // PackageType.Firmware becomes "Firmware". MapXmlObjectToCmsObject matches exactly
            // this text when reading back. A value outside the ten listed members falls to default
            // and leaves PackageType unset, so a new enum member needs a case here and a matching
            // case in the reverse switch.
            switch (cmsPackage.PackageType)
            {
                case InformationModelCmsPackage.PackageType.Application:
                    xmlManifestData.PackageType = "Application";
                    break;
                case InformationModelCmsPackage.PackageType.DD:
                    xmlManifestData.PackageType = "DD";
                    break;
                case InformationModelCmsPackage.PackageType.Help:
                    xmlManifestData.PackageType = "Help";
                    break;
                case InformationModelCmsPackage.PackageType.Firmware:
                    xmlManifestData.PackageType = "Firmware";
                    break;
                case InformationModelCmsPackage.PackageType.KBA:
                    xmlManifestData.PackageType = "KBA";
                    break;
                case InformationModelCmsPackage.PackageType.License:
                    xmlManifestData.PackageType = "License";
                    break;
                case InformationModelCmsPackage.PackageType.Media:
                    xmlManifestData.PackageType = "Media";
                    break;
                case InformationModelCmsPackage.PackageType.OS:
                    xmlManifestData.PackageType = "OS";
                    break;
                case InformationModelCmsPackage.PackageType.Activation:
                    xmlManifestData.PackageType = "Activation";
                    break;
                case InformationModelCmsPackage.PackageType.PcContent:
                    xmlManifestData.PackageType = "PcContent";
                    break;
                default:
                    break;
            }
            // Downloadable metadata
            xmlManifestData.ContentInformation = new InformationModel.ManifestDataContentInformation();
            // ContentId, ContentName and ContentDescription are copied as they are, null included.
            // AppId, PartNumber, ContentVersion and CreationDate below are assigned only when the
            // source is non-null, so a null there leaves the target's own default in place.
            xmlManifestData.ContentInformation.ContentId = cmsPackage.ContentItem.ContentId;
            if (cmsPackage.ContentItem.AppId != null)
            {
                xmlManifestData.ContentInformation.AppId = cmsPackage.ContentItem.AppId;
            }

            if (cmsPackage.ContentItem.PartNumber != null)
            {
                xmlManifestData.ContentInformation.PartNumber = cmsPackage.ContentItem.PartNumber;
            }
            
            xmlManifestData.ContentInformation.ContentName = cmsPackage.ContentItem.Name;
            if (cmsPackage.ContentItem.Version != null)
            {
                // Version is turned into text with ToString, so its type decides the format. The
                // null guard above prevents ToString from being called on a missing version.
                xmlManifestData.ContentInformation.ContentVersion = cmsPackage.ContentItem.Version.ToString();
            }
            
            xmlManifestData.ContentInformation.ContentDescription = cmsPackage.ContentItem.Description;
            if (cmsPackage.ContentItem.CreationDate != null)
                xmlManifestData.ContentInformation.CreationDate = cmsPackage.ContentItem.CreationDate;
            // Uses the same name-to-text convention as the package type, but for the content enum.
            // Unmatched values leave ContentType unset. MapXmlObjectToCmsObject reads these exact
            // strings back and compares them case-sensitively.
            switch (cmsPackage.ContentItem.ContentType)
            {
                case InformationModelContent.ContentType.Application:
                    xmlManifestData.ContentInformation.ContentType = "Application";
                    break;
                case InformationModelContent.ContentType.DD:
                    xmlManifestData.ContentInformation.ContentType = "DD";
                    break;
                case InformationModelContent.ContentType.Help:
                    xmlManifestData.ContentInformation.ContentType = "Help";
                    break;
                case InformationModelContent.ContentType.Firmware:
                    xmlManifestData.ContentInformation.ContentType = "Firmware";
                    break;
                case InformationModelContent.ContentType.KBA:
                    xmlManifestData.ContentInformation.ContentType = "KBA";
                    break;
                case InformationModelContent.ContentType.License:
                    xmlManifestData.ContentInformation.ContentType = "License";
                    break;
                case InformationModelContent.ContentType.Media:
                    xmlManifestData.ContentInformation.ContentType = "Media";
                    break;
                case InformationModelContent.ContentType.OS:
                    xmlManifestData.ContentInformation.ContentType = "OS";
                    break;
                case InformationModelContent.ContentType.Activation:
                    xmlManifestData.ContentInformation.ContentType = "Activation";
                    break;
                case InformationModelContent.ContentType.PcContent:
                    xmlManifestData.ContentInformation.ContentType = "PcContent";
                    break;
                default:
                    break;
            }

            // Both flags are stored as text. For bool values ToString gives "True" or "False",
            // which Boolean.Parse in MapXmlObjectToCmsObject accepts, so the pair survives a round
            // trip.
            xmlManifestData.ContentInformation.IsContentTargeted = cmsPackage.ContentItem.IsContentTargeted.ToString();
            xmlManifestData.ContentInformation.IsCore = cmsPackage.ContentItem.IsCore.ToString();
            // Without ManifestData the result carries only package and content fields, and
            // dependencies and contact information stay unset. Each later early return likewise
            // ends the mapping as soon as a level is missing, and it keeps everything filled so
            // far.
            if (cmsPackage.ManifestData == null)
                return xmlManifestData;
            if (cmsPackage.ManifestData.PackageDependencies != null)
            {
                // The array length equals PackageReferences.Count, so PackageReferences must be
                // non-null whenever PackageDependencies is set. An empty list gives an empty
                // array, not a null one. References keep their list order, so three references
                // become elements 0, 1 and 2.
                xmlManifestData.PackageDependencies = new InformationModel.ManifestDataPackageDependenciesPackageReference[cmsPackage.ManifestData.PackageDependencies.PackageReferences.Count];
                for (int i = 0; i < cmsPackage.ManifestData.PackageDependencies.PackageReferences.Count; i++)
                {
                    InformationModelCmsPackage.PackageReference packageReference = cmsPackage.ManifestData.PackageDependencies.PackageReferences[i];
                    xmlManifestData.PackageDependencies[i] = new InformationModel.ManifestDataPackageDependenciesPackageReference();
                    xmlManifestData.PackageDependencies[i].ReferenceName = packageReference.ReferenceName;
                    xmlManifestData.PackageDependencies[i].ReferenceVersion = packageReference.ReferenceVersion;
                }
            }

            // From here on, contact data is positional: first the company block, then
            // ContactDetailsList, where index 0 is the primary contact and index 1 the secondary
            // contact.
            if (cmsPackage.ManifestData.ContactInformation == null)
            {
                return xmlManifestData;
            }
            else
            {
                xmlManifestData.ContactInformation = new InformationModel.ManifestDataContactInformation();
                // The company fields are copied one by one. Without a company block,
                // CompanyInformation stays unset even though the ContactInformation object already
                // exists.
                if (cmsPackage.ManifestData.ContactInformation.CompanyInformation != null)
                {
                    xmlManifestData.ContactInformation.CompanyInformation = new InformationModel.ManifestDataContactInformationCompanyInformation();
                    xmlManifestData.ContactInformation.CompanyInformation.Name = cmsPackage.ManifestData.ContactInformation.CompanyInformation.Name;
                    xmlManifestData.ContactInformation.CompanyInformation.City = cmsPackage.ManifestData.ContactInformation.CompanyInformation.City;
                    xmlManifestData.ContactInformation.CompanyInformation.AddressPrimary = cmsPackage.ManifestData.ContactInformation.CompanyInformation.AddressPrimary;
                    xmlManifestData.ContactInformation.CompanyInformation.AddressSecondary = cmsPackage.ManifestData.ContactInformation.CompanyInformation.AddressSecondary;
                    xmlManifestData.ContactInformation.CompanyInformation.StateProvince = cmsPackage.ManifestData.ContactInformation.CompanyInformation.StateProvince;
                    xmlManifestData.ContactInformation.CompanyInformation.PostalCode = cmsPackage.ManifestData.ContactInformation.CompanyInformation.PostalCode;
                    xmlManifestData.ContactInformation.CompanyInformation.Country = cmsPackage.ManifestData.ContactInformation.CompanyInformation.Country;
                }

                if (cmsPackage.ManifestData.ContactInformation.ContactDetailsList == null)
                {
                    return xmlManifestData;
                }
                else
                {
                    // Index 1 is read only when the list has at least two entries. A list of one
                    // entry gives no SecondaryInformation, and entries after index 1 are never
                    // read. A null element at index 1 is also skipped.
                    // MapNewCmsObjecttoOldCmsPackage produces such an element when there is no
                    // secondary author, so the list [primary, null] yields only
                    // PrimaryInformation.
                    if (cmsPackage.ManifestData.ContactInformation.ContactDetailsList.Count > 1)
                    {
                        InformationModelCmsPackage.ContactDetails secondaryInformation;
                        secondaryInformation = cmsPackage.ManifestData.ContactInformation.ContactDetailsList[1];
                        if (secondaryInformation != null)
                        {
                            xmlManifestData.ContactInformation.SecondaryInformation = new InformationModel.ManifestDataContactInformationSecondaryInformation();
                            // Each contact field is copied only when it is non-null, so a missing
                            // name or phone leaves the XML field at its default instead of
                            // assigning null to it.
                            if (secondaryInformation.FirstName != null)
                            {
                                xmlManifestData.ContactInformation.SecondaryInformation.FirstName = secondaryInformation.FirstName;
                            }

                            if (secondaryInformation.MiddleInitial != null)
                            {
                                xmlManifestData.ContactInformation.SecondaryInformation.MiddleInitial = secondaryInformation.MiddleInitial;
                            }

                            if (secondaryInformation.LastName != null)
                            {
                                xmlManifestData.ContactInformation.SecondaryInformation.LastName = secondaryInformation.LastName;
                            }

                            if (secondaryInformation.PersonalTitle != null)
                            {
                                xmlManifestData.ContactInformation.SecondaryInformation.PersonalTitle = secondaryInformation.PersonalTitle;
                            }

                            if (secondaryInformation.AcademicTitle != null)
                            {
                                xmlManifestData.ContactInformation.SecondaryInformation.AcademicTitle = secondaryInformation.AcademicTitle;
                            }

                            if (secondaryInformation.Email != null)
                            {
                                xmlManifestData.ContactInformation.SecondaryInformation.Email = secondaryInformation.Email;
                            }

                            if (secondaryInformation.PhonePrimary != null)
                            {
                                xmlManifestData.ContactInformation.SecondaryInformation.PhonePrimary = secondaryInformation.PhonePrimary;
                            }

                            if (secondaryInformation.PhoneSecondary != null)
                            {
                                xmlManifestData.ContactInformation.SecondaryInformation.PhoneSecondary = secondaryInformation.PhoneSecondary;
                            }
                        }
                    }

                    // Count is never negative, so this branch handles the empty list. An empty
                    // ContactDetailsList ends the mapping with ContactInformation present but with
                    // no primary contact. The secondary block above runs first, but the two blocks
                    // are independent because each reads only its own index.
                    if (cmsPackage.ManifestData.ContactInformation.ContactDetailsList.Count <= 0)
                    {
                        return xmlManifestData;
                    }
                    else
                    {
                        // A null first element is skipped in the same way as the secondary one, so
                        // the list [null, contact] yields only SecondaryInformation.
                        InformationModelCmsPackage.ContactDetails primaryInformation = cmsPackage.ManifestData.ContactInformation.ContactDetailsList[0];
                        if (primaryInformation != null)
                        {
                            xmlManifestData.ContactInformation.PrimaryInformation = new InformationModel.ManifestDataContactInformationPrimaryInformation();
                            if (primaryInformation.FirstName != null)
                            {
                                xmlManifestData.ContactInformation.PrimaryInformation.FirstName = primaryInformation.FirstName;
                            }

                            if (primaryInformation.MiddleInitial != null)
                            {
                                xmlManifestData.ContactInformation.PrimaryInformation.MiddleInitial = primaryInformation.MiddleInitial;
                            }

                            if (primaryInformation.LastName != null)
                            {
                                xmlManifestData.ContactInformation.PrimaryInformation.LastName = primaryInformation.LastName;
                            }

                            if (primaryInformation.PersonalTitle != null)
                            {
                                xmlManifestData.ContactInformation.PrimaryInformation.PersonalTitle = primaryInformation.PersonalTitle;
                            }

                            if (primaryInformation.AcademicTitle != null)
                            {
                                xmlManifestData.ContactInformation.PrimaryInformation.AcademicTitle = primaryInformation.AcademicTitle;
                            }

                            if (primaryInformation.Email != null)
                            {
                                xmlManifestData.ContactInformation.PrimaryInformation.Email = primaryInformation.Email;
                            }

                            if (primaryInformation.PhonePrimary != null)
                            {
                                xmlManifestData.ContactInformation.PrimaryInformation.PhonePrimary = primaryInformation.PhonePrimary;
                            }

                            if (primaryInformation.PhoneSecondary != null)
                            {
                                xmlManifestData.ContactInformation.PrimaryInformation.PhoneSecondary = primaryInformation.PhoneSecondary;
                            }
                        }
                    }
                }
            }

            return xmlManifestData;
        }

        /// <summary>
        /// Map XML object to CMS object
        /// </summary>
        /// <param name="xmlManifestData">XML data</param>
        /// <returns>CMS package</returns>
        public static InformationModelCmsPackage.CmsPackageBase MapXmlObjectToCmsObject(InformationModel.ManifestData xmlManifestData)
        {
            // Builds the domain package from a parsed XML manifest.
            // xmlManifestData.ContactInformation and xmlManifestData.ContentInformation are
            // dereferenced without null checks, so both must be present. ManifestData and its
            // ContactInformation are always created on the result, and MapXmlObjectToNewCmsObject
            // relies on this when it reads them without checks.
            InformationModelCmsPackage.CmsPackageBase cmsPackage = new InformationModelCmsPackage.CmsPackageBase();
            
            if (xmlManifestData.PackageId != null)
            {
                cmsPackage.PackageId = xmlManifestData.PackageId;
            }

            // A null-coalescing operator whose fallback is null leaves the value unchanged, so
            // PackageName is copied as it is, null included.
            cmsPackage.PackageName = xmlManifestData.PackageName ?? null;
            if (xmlManifestData.PackageVersion != null)
            {
                cmsPackage.Version = xmlManifestData.PackageVersion;
            }

            // Matching is exact and case-sensitive against the names that MapCmsObjectToXmlObject
            // writes. "Firmware" maps to PackageType.Firmware, while "firmware" or a null
            // PackageType matches no case and leaves the property at the value of a new
            // CmsPackageBase.
            switch (xmlManifestData.PackageType)
            {
                case "Activation":
                    cmsPackage.PackageType = InformationModelCmsPackage.PackageType.Activation;
                    break;
                case "Application":
                    cmsPackage.PackageType = InformationModelCmsPackage.PackageType.Application;
                    break;
                case "DD":
                    cmsPackage.PackageType = InformationModelCmsPackage.PackageType.DD;
                    break;
                case "Help":
                    cmsPackage.PackageType = InformationModelCmsPackage.PackageType.Help;
                    break;
                case "Firmware":
                    cmsPackage.PackageType = InformationModelCmsPackage.PackageType.Firmware;
                    break;
                case "License":
                    cmsPackage.PackageType = InformationModelCmsPackage.PackageType.License;
                    break;
                case "KBA":
                    cmsPackage.PackageType = InformationModelCmsPackage.PackageType.KBA;
                    break;
                case "Media":
                    cmsPackage.PackageType = InformationModelCmsPackage.PackageType.Media;
                    break;
                case "OS":
                    cmsPackage.PackageType = InformationModelCmsPackage.PackageType.OS;
                    break;
                case "PcContent":
                    cmsPackage.PackageType = InformationModelCmsPackage.PackageType.PcContent;
                    break;
                default:
                    break;
            }

            cmsPackage.ManifestData = new InformationModelCmsPackage.ManifestData();
            cmsPackage.ManifestData.ContactInformation = new InformationModelCmsPackage.ContactInformation();
            if (xmlManifestData.ContactInformation.CompanyInformation != null)
            {
                cmsPackage.ManifestData.ContactInformation.CompanyInformation = new InformationModelCmsPackage.CompanyInformation
                {
                    AddressPrimary = xmlManifestData.ContactInformation.CompanyInformation.AddressPrimary,
                    AddressSecondary = xmlManifestData.ContactInformation.CompanyInformation.AddressSecondary,
                    City = xmlManifestData.ContactInformation.CompanyInformation.City,
                    Country = xmlManifestData.ContactInformation.CompanyInformation.Country,
                    Name = xmlManifestData.ContactInformation.CompanyInformation.Name,
                    PostalCode = xmlManifestData.ContactInformation.CompanyInformation.PostalCode,
                    StateProvince = xmlManifestData.ContactInformation.CompanyInformation.StateProvince
                };
            }

            // When a primary contact exists, a new list is started with that contact at index 0,
            // which keeps the primary-first order the other methods expect. When neither contact
            // is present, ContactDetailsList is not assigned by this method.
            if (xmlManifestData.ContactInformation.PrimaryInformation != null)
            {
                cmsPackage.ManifestData.ContactInformation.ContactDetailsList = new List<InformationModelCmsPackage.ContactDetails>();
                cmsPackage.ManifestData.ContactInformation.ContactDetailsList.Add(new InformationModelCmsPackage.ContactDetails
                {
                    AcademicTitle = xmlManifestData.ContactInformation.PrimaryInformation.AcademicTitle,
                    Email = xmlManifestData.ContactInformation.PrimaryInformation.Email,
                    FirstName = xmlManifestData.ContactInformation.PrimaryInformation.FirstName,
                    LastName = xmlManifestData.ContactInformation.PrimaryInformation.LastName,
                    MiddleInitial = xmlManifestData.ContactInformation.PrimaryInformation.MiddleInitial,
                    PersonalTitle = xmlManifestData.ContactInformation.PrimaryInformation.PersonalTitle,
                    PhonePrimary = xmlManifestData.ContactInformation.PrimaryInformation.PhonePrimary,
                    PhoneSecondary = xmlManifestData.ContactInformation.PrimaryInformation.PhoneSecondary
                });
            }

            if (xmlManifestData.ContactInformation.SecondaryInformation != null)
            {
                // The secondary contact is appended after the primary one, if any, so it lands at
                // index 1 when a primary contact exists.
                if (cmsPackage.ManifestData.ContactInformation.ContactDetailsList == null)
                {
                    cmsPackage.ManifestData.ContactInformation.ContactDetailsList = new List<InformationModelCmsPackage.ContactDetails>();
                }

                cmsPackage.ManifestData.ContactInformation.ContactDetailsList.Add(new InformationModelCmsPackage.ContactDetails
                {
                    AcademicTitle = xmlManifestData.ContactInformation.SecondaryInformation.AcademicTitle,
                    Email = xmlManifestData.ContactInformation.SecondaryInformation.Email,
                    FirstName = xmlManifestData.ContactInformation.SecondaryInformation.FirstName,
                    LastName = xmlManifestData.ContactInformation.SecondaryInformation.LastName,
                    MiddleInitial = xmlManifestData.ContactInformation.SecondaryInformation.MiddleInitial,
                    PersonalTitle = xmlManifestData.ContactInformation.SecondaryInformation.PersonalTitle,
                    PhonePrimary = xmlManifestData.ContactInformation.SecondaryInformation.PhonePrimary,
                    PhoneSecondary = xmlManifestData.ContactInformation.SecondaryInformation.PhoneSecondary
                });
            }

            // Each XML reference becomes a domain PackageReference through
            // XmlPackageReferencetoPackageReference, and list order is kept. The ToList copy is
            // needed because ConvertAll is called here as a List method. An empty array gives an
            // empty reference list.
            if (xmlManifestData.PackageDependencies != null)
            {
                cmsPackage.ManifestData.PackageDependencies = new InformationModelCmsPackage.PackageDependencies
                {
                    PackageReferences = new List<InformationModelCmsPackage.PackageReference>(xmlManifestData.PackageDependencies.ToList().ConvertAll(packageReference =>
                                  XmlPackageReferencetoPackageReference(packageReference)))
                }; 
            }
            
            // ContentItem is always created. The content type uses the same exact, case-sensitive
            // names as the package type, and an unknown or missing string leaves ContentType at
            // the new ContentItem's default.
            cmsPackage.ContentItem = new InformationModelContent.ContentItem();
            switch (xmlManifestData.ContentInformation.ContentType)
            {
                case "Activation":
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.Activation;
                    break;
                case "Application":
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.Application;
                    break;
                case "DD":
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.DD;
                    break;
                case "Help":
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.Help;
                    break;
                case "Firmware":
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.Firmware;
                    break;
                case "License":
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.License;
                    break;
                case "KBA":
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.KBA;
                    break;
                case "Media":
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.Media;
                    break;
                case "OS":
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.OS;
                    break;
                case "PcContent":
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.PcContent;
                    break;
                default:
                    break;
            }

            if (xmlManifestData.ContentInformation.ContentId != null)
            {
                cmsPackage.ContentItem.ContentId = xmlManifestData.ContentInformation.ContentId;
            }
            
            cmsPackage.ContentItem.IsCertified = cmsPackage.AuthenticationCertificate != null;
            cmsPackage.ContentItem.Name = xmlManifestData.ContentInformation.ContentName;
            cmsPackage.ContentItem.Version = xmlManifestData.ContentInformation.ContentId != null ? xmlManifestData.ContentInformation.ContentVersion : null;
            // PartNumber, AppId and CreationDate are assigned only when the XML provides them, so
            // a missing element keeps the default of the new ContentItem.
            if (xmlManifestData.ContentInformation.PartNumber != null)
            {
                cmsPackage.ContentItem.PartNumber = xmlManifestData.ContentInformation.PartNumber;
            }

            if (xmlManifestData.ContentInformation.AppId != null)
            {
                cmsPackage.ContentItem.AppId = xmlManifestData.ContentInformation.AppId;
            }

            if (xmlManifestData.ContentInformation.CreationDate != null)
            {
                cmsPackage.ContentItem.CreationDate = xmlManifestData.ContentInformation.CreationDate;
            }

            cmsPackage.ContentItem.Description = xmlManifestData.ContentInformation.ContentDescription;
            // The publisher is the company name. Without CompanyInformation the publisher is left
            // null, as the company block above is treated as optional.
            cmsPackage.ContentItem.Publisher = xmlManifestData.ContactInformation.CompanyInformation != null ? xmlManifestData.ContactInformation.CompanyInformation.Name : null;
            // Boolean.Parse accepts "True" or "False" in any letter case, so "true" and "FALSE"
            // both work. A missing flag (null) throws ArgumentNullException, and other text such
            // as "1" or "yes" throws FormatException. Both flags are therefore required in every
            // manifest passed here.
            cmsPackage.ContentItem.IsContentTargeted = Boolean.Parse(xmlManifestData.ContentInformation.IsContentTargeted);
            cmsPackage.ContentItem.IsCore = Boolean.Parse(xmlManifestData.ContentInformation.IsCore);
            return cmsPackage;
        }

        /// <summary>Method to map XML object to new cms package</summary>
        /// <param name="xmlManifestData">XML data</param>
        /// <returns>CMS package</returns>
        public static VersionedInformationModel.CmsPackageBase.CmsPackageBase MapXmlObjectToNewCmsObject(InformationModel.ManifestData xmlManifestData)
        {
            // Reuses MapXmlObjectToCmsObject and projects its result, so every rule of that method
            // applies first. Its exceptions surface here, and because it always creates
            // ManifestData and ContactInformation, the author mapping below can read them without
            // checks.
            InformationModelCmsPackage.CmsPackageBase oldCmsPackage = MappingService.MapXmlObjectToCmsObject(xmlManifestData);
            // The package name loses its directory and its last extension only, so "Viewer.pkg"
            // becomes "Viewer" and "Viewer.v2.pkg" becomes "Viewer.v2". A null name stays null.
            // The package version is turned into text with ToString, so PackageVersion must be
            // present in the XML. The result is a CmsPackageVersion1 returned as the base type.
            string packageName = System.IO.Path.GetFileNameWithoutExtension(oldCmsPackage.PackageName);
            VersionedInformationModel.CmsPackageBase.CmsPackageBase cmsPackage = new VersionedInformationModel.CmsPackageVersion1()
                        {
                            PackageInformation = new VersionedInformationModel.CmsPackageBase.PackageInformation(
                                packageName, packageName, oldCmsPackage.Version.ToString())
                        };
            // Map package contents fileds.
            var cmsContent = new VersionedInformationModel.CmsPackageBase.Content.Content
                                 {
                                     AppId = oldCmsPackage.ContentItem.AppId,
                                     Description = oldCmsPackage.ContentItem.Description,
                                     FileName = oldCmsPackage.ContentItem.Name,
                                     Id = oldCmsPackage.ContentItem.ContentId,
                                     IsCore = oldCmsPackage.ContentItem.IsCore,
                                 };
            // CreationDate is set only when the text is non-empty, so an empty string from the
            // manifest leaves the content's default in place instead of storing an empty date.
            if (!string.IsNullOrEmpty(oldCmsPackage.ContentItem.CreationDate))
            {
                cmsContent.CreationDate = oldCmsPackage.ContentItem.CreationDate;
            }

            // Content built from an XML manifest is always marked as not being an update.
            cmsContent.IsUpdate = false;
            cmsContent.PartNumber = oldCmsPackage.ContentItem.PartNumber;
            cmsContent.Publisher = oldCmsPackage.ContentItem.Publisher;
            // Version goes through ToString, so ContentItem.Version must be non-null at this
            // point. MapXmlObjectToCmsObject sets it only when the manifest has a ContentId.
            cmsContent.Version = oldCmsPackage.ContentItem.Version.ToString();
            if (!string.IsNullOrEmpty(oldCmsPackage.ContentItem.Description))
            {
                // The install type is taken from the free-text description. Any description
                // containing "reboot" in any letter case, for example "Requires Reboot after
                // install", gives Reboot, and all other text gives Normal. An empty or null
                // description leaves InstallType at its default.
                cmsContent.InstallType = oldCmsPackage.ContentItem.Description.ToUpper().Contains("REBOOT")
                                             ? VersionedInformationModel.CmsPackageBase.Content.InstallType.Reboot
                                             : VersionedInformationModel.CmsPackageBase.Content.InstallType.Normal;
            }

            // The versioned model holds an array of contents, but this mapping always produces
            // exactly one, and the code below fills it through Contents[0].
            cmsPackage.Contents = new[] { cmsContent };

            // Map content
            cmsPackage.Contents[0].ContentTypeDetail = new VersionedInformationModel.CmsPackageBase.Content.ContentTypeDetail();

            // Starts at Undefined, so any domain content type without a case below maps to
            // Undefined instead of to some other member. Each listed member maps to the member of
            // the same name in the versioned enum, and the resolved value is then passed to the
            // ContentTypeDetail constructor.
            VersionedInformationModel.CmsPackageBase.Content.ContentType contentType =
                VersionedInformationModel.CmsPackageBase.Content.ContentType.Undefined;
            switch (oldCmsPackage.ContentItem.ContentType)
            {
                case InformationModelContent.ContentType.Activation:
                    contentType = VersionedInformationModel.CmsPackageBase.Content.ContentType.Activation;
                    break;
                case InformationModelContent.ContentType.Application:
                    contentType = VersionedInformationModel.CmsPackageBase.Content.ContentType.Application;
                    break;
                case InformationModelContent.ContentType.DD:
                    contentType = VersionedInformationModel.CmsPackageBase.Content.ContentType.DD;
                    break;
                case InformationModelContent.ContentType.Help:
                    contentType = VersionedInformationModel.CmsPackageBase.Content.ContentType.Help;
                    break;
                case InformationModelContent.ContentType.Firmware:
                    contentType = VersionedInformationModel.CmsPackageBase.Content.ContentType.Firmware;
                    break;
                case InformationModelContent.ContentType.KBA:
                    contentType = VersionedInformationModel.CmsPackageBase.Content.ContentType.KBA;
                    break;
                case InformationModelContent.ContentType.License:
                    contentType = VersionedInformationModel.CmsPackageBase.Content.ContentType.License;
                    break;
                case InformationModelContent.ContentType.Media:
                    contentType = VersionedInformationModel.CmsPackageBase.Content.ContentType.Media;
                    break;
                case InformationModelContent.ContentType.OS:
                    contentType = VersionedInformationModel.CmsPackageBase.Content.ContentType.OS;
                    break;
                case InformationModelContent.ContentType.PcContent:
                    contentType = VersionedInformationModel.CmsPackageBase.Content.ContentType.PcContent;
                    break;
                default:
                    break;
            }
            
            cmsPackage.Contents[0].ContentTypeDetail = new VersionedInformationModel.CmsPackageBase.Content.ContentTypeDetail(contentType);

            // Map AuthorInfo
            VersionedInformationModel.CmsPackageBase.Content.CompanyInformation companyInformation = null;
            // ContactInformation is non-null here because MapXmlObjectToCmsObject always creates
            // it, so only the company block and the contact list can be missing. The company
            // fields are passed by position, so their order must stay aligned with the parameters
            // of that constructor.
            if (oldCmsPackage.ManifestData.ContactInformation.CompanyInformation != null)
            {
                companyInformation = new VersionedInformationModel.CmsPackageBase.Content.CompanyInformation(
                    oldCmsPackage.ManifestData.ContactInformation.CompanyInformation.AddressPrimary,
                    oldCmsPackage.ManifestData.ContactInformation.CompanyInformation.AddressSecondary,
                    oldCmsPackage.ManifestData.ContactInformation.CompanyInformation.City,
                    oldCmsPackage.ManifestData.ContactInformation.CompanyInformation.Country,
                    oldCmsPackage.ManifestData.ContactInformation.CompanyInformation.Name,
                    oldCmsPackage.ManifestData.ContactInformation.CompanyInformation.PostalCode,
                    oldCmsPackage.ManifestData.ContactInformation.CompanyInformation.StateProvince);
                
            }
            // Contacts are taken by position. Index 0 becomes the primary contact when the list
            // has at least one entry, and index 1 becomes the secondary contact when it has two or
            // more. A list of one entry leaves secondaryInformation null, and no list leaves both
            // null. Entries added by MapXmlObjectToCmsObject are never null objects, so their
            // fields are read directly.
            VersionedInformationModel.CmsPackageBase.Content.PrimaryInformation primaryInformation = null;
            if (oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList != null
                && oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList.Count > 0)
            {
                primaryInformation = new VersionedInformationModel.CmsPackageBase.Content.PrimaryInformation(
                    oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList[0].FirstName,
                    oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList[0].MiddleInitial,
                    oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList[0].LastName,
                    oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList[0].PersonalTitle,
                    oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList[0].AcademicTitle,
                    oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList[0].Email,
                    oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList[0].PhonePrimary,
                    oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList[0].PhoneSecondary);
            }
            // for the case that secondary content being configured
            VersionedInformationModel.CmsPackageBase.Content.SecondaryInformation secondaryInformation = null;
            if (oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList != null
                && oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList.Count > 1)
            {
                secondaryInformation = new VersionedInformationModel.CmsPackageBase.Content.SecondaryInformation(
                    oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList[1].FirstName,
                    oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList[1].MiddleInitial,
                    oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList[1].LastName,
                    oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList[1].PersonalTitle,
                    oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList[1].AcademicTitle,
                    oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList[1].Email,
                    oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList[1].PhonePrimary,
                    oldCmsPackage.ManifestData.ContactInformation.ContactDetailsList[1].PhoneSecondary);
            }

            // create author information    
                    
            cmsPackage.Contents[0].AuthorInformation = new VersionedInformationModel.CmsPackageBase.Content.AuthorInformation(
                companyInformation, primaryInformation, secondaryInformation);
            // The returned package has one content whose AuthorInformation is always set, although
            // any of its three parts may be null. MapNewCmsObjecttoOldCmsPackage reads that object
            // directly.
            return cmsPackage;
        }

        /// <summary>
        /// Map new cms package to old package
        /// </summary>
        /// <param name="newCmsPackage">New cms package</param>
        /// <returns>CMS package</returns>
        public static InformationModelCmsPackage.CmsPackageBase MapNewCmsObjecttoOldCmsPackage(VersionedInformationModel.CmsPackageBase.CmsPackageBase newCmsPackage)
        {
            // Maps the versioned model back to the domain package using only Contents[0].
            // newCmsPackage therefore needs at least one content, and any further contents are
            // ignored. PackageInformation and the content's ContentTypeDetail and
            // AuthorInformation are dereferenced, so each of them must be non-null.
            InformationModelCmsPackage.CmsPackageBase cmsPackage = new InformationModelCmsPackage.CmsPackageBase();
            
            cmsPackage.PackageId = newCmsPackage.PackageInformation.PackageId;
            // The file name loses its directory and last extension, so "Viewer.pkg" gives
            // "Viewer". This matches how MapXmlObjectToNewCmsObject strips the manifest's package
            // name.
            cmsPackage.PackageName = System.IO.Path.GetFileNameWithoutExtension(newCmsPackage.PackageInformation.PackageFileName); 
            if (!String.IsNullOrEmpty(newCmsPackage.PackageInformation.Version))
            {
                cmsPackage.Version = newCmsPackage.PackageInformation.Version;
            }
            
            VersionedInformationModel.CmsPackageBase.Content.Content content = newCmsPackage.Contents[0];
            cmsPackage.ContentItem = new InformationModelContent.ContentItem();
            cmsPackage.ContentItem.AppId = content.AppId;
            cmsPackage.ContentItem.ContentId = content.Id;
            cmsPackage.ContentItem.Description = content.Description;
            cmsPackage.ContentItem.Name = content.FileName;
            cmsPackage.ContentItem.CreationDate = content.CreationDate;
            cmsPackage.ContentItem.Publisher = content.Publisher;
            // This overwrites the package-information version set above. Both the package and its
            // content item end up with the content's version, null included.
            cmsPackage.Version = content.Version;
            cmsPackage.ContentItem.Version = content.Version;
            cmsPackage.ContentItem.Location = new Uri(content.Location);
            // IsContentTargeted is always false on this path, whatever the source content holds.
            cmsPackage.ContentItem.IsContentTargeted = false;
            cmsPackage.ContentItem.IsCore = content.IsCore;
            cmsPackage.ContentItem.OtherFileLocations = content.OtherFileLocations;
            cmsPackage.ContentItem.PartNumber = content.PartNumber;
            // Maps each member to the domain enum member of the same name. Undefined and any other
            // unlisted value leave ContentType at the default of the new ContentItem.
            switch (content.ContentTypeDetail.ContentType)
            {
                case VersionedInformationModel.CmsPackageBase.Content.ContentType.Activation:
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.Activation;
                    break;
                case VersionedInformationModel.CmsPackageBase.Content.ContentType.Application:
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.Application;
                    break;
                case VersionedInformationModel.CmsPackageBase.Content.ContentType.DD:
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.DD;
                    break;
                case VersionedInformationModel.CmsPackageBase.Content.ContentType.Help:
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.Help;
                    break;
                case VersionedInformationModel.CmsPackageBase.Content.ContentType.Firmware:
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.Firmware;
                    break;
                case VersionedInformationModel.CmsPackageBase.Content.ContentType.KBA:
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.KBA;
                    break;
                case VersionedInformationModel.CmsPackageBase.Content.ContentType.License:
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.License;
                    break;
                case VersionedInformationModel.CmsPackageBase.Content.ContentType.Media:
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.Media;
                    break;
                case VersionedInformationModel.CmsPackageBase.Content.ContentType.OS:
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.OS;
                    break;
                case VersionedInformationModel.CmsPackageBase.Content.ContentType.PcContent:
                    cmsPackage.ContentItem.ContentType = InformationModelContent.ContentType.PcContent;
                    break;
                default:
                    break;
            }

            // process content specific
            cmsPackage.ContentSpecific = new InformationModelCmsPackage.ContentSpecific(
                content.ContentTypeDetail, content.ContentDependency);
            
            // process manifest dat
            cmsPackage.ManifestData = new InformationModelCmsPackage.ManifestData();
            
            // process contact infromation
            InformationModelCmsPackage.CompanyInformation companyInformation = null;
            // The company block is copied field by field when it is present. Otherwise
            // companyInformation stays null and ends up as a null CompanyInformation on the
            // result.
            if (content.AuthorInformation.CompanyInformation != null)
            {
                companyInformation = new InformationModelCmsPackage.CompanyInformation
                {
                    AddressPrimary = content.AuthorInformation.CompanyInformation.AddressPrimary,
                    AddressSecondary = content.AuthorInformation.CompanyInformation.AddressSecondary,
                    City = content.AuthorInformation.CompanyInformation.City,
                    Country = content.AuthorInformation.CompanyInformation.Country,
                    Name = content.AuthorInformation.CompanyInformation.Name,
                    PostalCode = content.AuthorInformation.CompanyInformation.PostalCode,
                    StateProvince = content.AuthorInformation.CompanyInformation.StateProvince
                };
            }

            // Collects the contacts in the positional order that MapCmsObjectToXmlObject reads:
            // primary first, then secondary.
            var contactDetailList = new List<InformationModelCmsPackage.ContactDetails>();
            InformationModelCmsPackage.ContactDetails primaryInformation = null;
            // Each contact field is copied directly, null values included, so the domain contact
            // mirrors the versioned one exactly.
            if (content.AuthorInformation != null && content.AuthorInformation.PrimaryInformation != null)
            {
                primaryInformation = new InformationModelCmsPackage.ContactDetails
                                         {
                                             FirstName = content.AuthorInformation.PrimaryInformation.FirstName,
                                             MiddleInitial = content.AuthorInformation.PrimaryInformation.MiddleInitial,
                                             LastName = content.AuthorInformation.PrimaryInformation.LastName,
                                             PersonalTitle = content.AuthorInformation.PrimaryInformation.PersonalTitle,
                                             AcademicTitle = content.AuthorInformation.PrimaryInformation.AcademicTitle,
                                             Email = content.AuthorInformation.PrimaryInformation.Email,
                                             PhonePrimary = content.AuthorInformation.PrimaryInformation.PhonePrimary,
                                             PhoneSecondary = content.AuthorInformation.PrimaryInformation.PhoneSecondary,
                                         };
            }

            InformationModelCmsPackage.ContactDetails secondaryInformation = null;
            if (content.AuthorInformation.SecondaryInformation != null)
            {
                secondaryInformation = new InformationModelCmsPackage.ContactDetails
                                           {
                                               FirstName = content.AuthorInformation.SecondaryInformation.FirstName,
                                               MiddleInitial =
                                                   content.AuthorInformation.SecondaryInformation.MiddleInitial,
                                               LastName = content.AuthorInformation.SecondaryInformation.LastName,
                                               PersonalTitle =
                                                   content.AuthorInformation.SecondaryInformation.PersonalTitle,
                                               AcademicTitle =
                                                   content.AuthorInformation.SecondaryInformation.AcademicTitle,
                                               Email = content.AuthorInformation.SecondaryInformation.Email,
                                               PhonePrimary = content.AuthorInformation.SecondaryInformation.PhonePrimary,
                                               PhoneSecondary =
                                                   content.AuthorInformation.SecondaryInformation.PhoneSecondary,
                                           };
            }

            // Both slots are always added, even when null, so the list always has exactly two
            // entries and the secondary contact stays at index 1. For example, with no primary but
            // a secondary the list is [null, secondary], and MapCmsObjectToXmlObject then writes
            // only SecondaryInformation because it skips null elements.
            contactDetailList.Add(primaryInformation);
            contactDetailList.Add(secondaryInformation);
            cmsPackage.ManifestData.ContactInformation = new InformationModelCmsPackage.ContactInformation
                                                             {
                                                                 CompanyInformation = companyInformation,
                                                                 ContactDetailsList = contactDetailList
                                                             };
            return cmsPackage;
        }

        /// <summary>
        /// Method to check certificate
        /// </summary>
        /// <param name="certificateFullPath">Certificate full path</param>
        /// <returns>certificate or null</returns>
        private static string CheckCertificate(string certificateFullPath)
        {
            // A missing file returns null. File.Exists also returns false for a null or empty path
            // and when the caller cannot access the file, so those cases return null instead of
            // throwing.
            if (!File.Exists(certificateFullPath))
            {
                return null;
            }
            string certString;
            try
            {
                using (StreamReader objReader =
                    new StreamReader(certificateFullPath))
                {
                    // Reads the whole file and removes every CR LF pair, so text split over three
                    // lines with Windows line endings becomes a single line. A lone LF or CR is
                    // kept.
                    certString = objReader.ReadToEnd().Replace("\r\n", string.Empty);
                }
            }
            catch (Exception)
            {
                // Any failure while opening or reading, such as denied access or a file deleted
                // after the existence check, is replaced by an IOException with a fixed message.
                // The original exception is not attached as the inner exception.
                throw new IOException("The certificate file could not be read");
            }
            
            return certString;
        }

        /// <summary>
        /// Converts one XML dependency entry into a domain PackageReference by passing its name and
        /// version to the constructor. MapXmlObjectToCmsObject calls it for each element of the
        /// dependency array, in order.
        /// </summary>
        private static InformationModelCmsPackage.PackageReference XmlPackageReferencetoPackageReference(InformationModel.ManifestDataPackageDependenciesPackageReference packageReference)
        {
            return new InformationModelCmsPackage.PackageReference(packageReference.ReferenceName, packageReference.ReferenceVersion);
        }
    }
}
