/*
 * Describes one content item behind IContent as plain settable properties with no logic. Its
 * values are only what callers assign, such as the Name and Location filled in by the file
 * repository lookup.
 */
using System;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Common.DataTransferObjects;
using Content = Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks
{
    public class VelledexContent : IContent
    {
        public string Id { get; set; }
        public string PartNumber { get; set; }
        public string Name { get; set; }
        public Content ContentType { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Version { get; set; }
        public CommunicationProtocol Protocol { get; set; }
        public string Details { get; set; }
        /// <summary>
        /// Size and HumanReadableFileSize are independent, so setting one does not update the
        /// other.
        /// </summary>
        public double Size { get; set; }
        public string HumanReadableFileSize { get; set; }
        public string Location { get; set; }
        public bool IsSelected { get; set; }
        public bool IsCertified
        {
            get;
            set;
        }
        public bool IsAnUpdate
        {
            get;
            set;
        }
        public bool DeleteAfterOperation { get; set; }
        public string TargetPlatform { get; set; }
        public string LastUpdateDate { get; set; }
        public string InstalledDate { get; set; }
        public String ExpirationDate
        {
            get;
            set;
        }
        /// <summary>
        /// Unless it is assigned, CreationDate holds DateTime.MinValue, while the string date
        /// properties stay null.
        /// </summary>
        public DateTime CreationDate
        {
            get;
            set;
        }
        /// <summary>
        /// SourceObject is typed as object, so readers must cast it to whatever type the caller
        /// stored.
        /// </summary>
        public object SourceObject
        {
            get;
            set;
        }
        public InstallType InstallType { get; set; }
        public ContentStatus ContentStatus { get; set; }

        public IDdDetails DdDetails { get; set; }

        public bool IsCriticalUpdate { get; set; }
    }
}
