using System;
using System.Collections.Generic;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;

namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    /// <summary>
    /// This is a plain data holder. Unlike DragonContent, it raises no PropertyChanged, so bound
    /// views do not see later changes. AvailableConnectionTypes, InstalledContents,
    /// EntitledContents, Swappables and History stay null until assigned, so check or assign them
    /// before adding items or enumerating. TotalSizeOfInstalledContents and
    /// TotalSizeOfEntitledContents are stored values and are not worked out from the lists. Adding
    /// content to a list leaves its total unchanged unless the caller updates it.
    /// AvailableMemoryStorage and MaxMemoryStorage are strings with no unit or format check, so
    /// compare them only after parsing. DisconnectionCount starts at 0, and nothing in this type
    /// changes it.
    /// </summary>
    public class DragonProduct : IPlatform
    {
        #region IPlatform interface

        /// <summary>
        ///  Gets or sets the Id.
        /// </summary>
        /// <value>
        ///    The Id.
        /// </value>
        public string Id { get; set; }

        /// <summary>
        ///   Gets or sets the Name.
        /// </summary>
        /// <value>
        ///   The Name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        ///   Gets or sets the Model.
        /// </summary>
        /// <value>
        ///  The Model.
        /// </value>
        public string Model { get; set; }

        /// <summary>
        ///  Gets or sets the Processor.
        /// </summary>
        /// <value>
        ///  The Processor.
        /// </value>
        public string Processor { get; set; }

        /// <summary>
        /// Gets or sets the Disk Drive.
        /// </summary>
        /// <value>
        ///  The Disk Driver.
        /// </value>
        public string DiskDrive { get; set; }

        /// <summary>
        /// Gets or sets the Os Build.
        /// </summary>
        /// <value>
        /// The Os Build.
        /// </value>
        public string OsBuild { get; set; }

        /// <summary>
        /// Gets or sets the Os Name.
        /// </summary>
        /// <value>
        /// The Os Name.
        /// </value>
        public string OsName { get; set; }

        /// <summary>
        /// Gets or sets the Available Connection Types.
        /// </summary>
        /// <value>
        /// The Available Connection Types.
        /// </value>
        public List<PlatformConnectionType> AvailableConnectionTypes { get; set; }

        /// <summary>
        /// Gets or sets the connection type.
        /// </summary>
        public PlatformConnectionType ConnectionType { get; set; }

        /// <summary>
        /// Gets or sets the Connection State.
        /// </summary>
        /// <value>
        /// The Connection States.
        /// </value>
        public PlatformConnectionState ConnectionState { get; set; }

        /// <summary>
        /// Gets or sets the Enrollment State.
        /// </summary>
        /// <value>
        /// The Enrollment States.
        /// </value>
        public PlatformFleetEnrollmentState EnrollmentState { get; set; }

        /// <summary>
        /// Gets or sets the Activation State.
        /// </summary>
        /// <value>
        /// The Activation States.
        /// </value>
        public PlatformActivationState ActivationState { get; set; }

        /// <summary>
        /// Gets or sets the IpAddress.
        /// </summary>
        /// <value>
        /// The IpAddress.
        /// </value>
        public string IpAddress { get; set; }

        /// <summary>
        /// Gets or sets the Available Memory Storage.
        /// </summary>
        /// <value>
        /// The Available Memory Storage.
        /// </value>
        public string AvailableMemoryStorage { get; set; }

        /// <summary>
        /// Gets or sets the Max Memory Storage.
        /// </summary>
        /// <value>
        /// The Max Memory Storage.
        /// </value>
        public string MaxMemoryStorage { get; set; }

        /// <summary>
        ///     Gets or sets a list of installed contents.
        /// </summary>
        /// <value>
        ///     The installed content collection.
        /// </value>
        public List<IContent> InstalledContents { get; set; }

        /// <summary>
        ///     Gets or sets the total size of installed contents.
        /// </summary>
        /// <value>
        ///     The total size of content.
        /// </value>
        public double TotalSizeOfInstalledContents { get; set; }

        /// <summary>
        /// Gets or sets the number of entitled contents.
        /// </summary>
        /// <value>
        /// The entitled content collection.
        /// </value>
        public List<IContent> EntitledContents { get; set; }

        /// <summary>
        /// Gets or sets the total size of entitled contents.
        /// </summary>
        /// <value>
        /// The total size of content.
        /// </value>
        public double TotalSizeOfEntitledContents { get; set; }

        /// <summary>
        /// Gets or sets the swappables.
        /// </summary>
        /// <value>
        /// The swappables.
        /// </value>
        public List<ISwappable> Swappables { get; set; }
        
        /// <summary>
        /// Gets or sets the History.
        /// </summary>
        /// <value>
        /// The History.
        /// </value>
        public List<ChangeLog> History { get; set; }

        /// <summary>
        /// Gets or sets the Service Contract Details.
        /// </summary>
        /// <value>
        /// The Service Contract Details.
        /// </value>
        public ServiceContractDetails ServiceContractDetails { get; set; }

        /// <summary>
        ///  Gets or sets the Disconnection Count.
        /// </summary>
        /// <value>
        /// The Disconnection Count.
        /// </value>
        public int DisconnectionCount { get; set; }

        #endregion
    }
}
