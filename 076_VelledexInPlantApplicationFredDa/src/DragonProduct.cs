/*
 * Holds a platform's description as plain settable properties behind IPlatform, with no logic of
 * its own, so tests can build a platform in any state just by assigning values. Nothing is
 * initialised: the lists start null, the enum states start at their default values and
 * DisconnectionCount starts at zero.
 */
using System.Collections.Generic;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks
{
    public class DragonProduct : IPlatform
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Model { get; set; }
        public string Processor { get; set; }
        public string DiskDrive { get; set; }
        public string OsBuild { get; set; }
        public string OsName { get; set; }

        /// <summary>
        /// The list properties have no initialiser, so a caller must assign a list before adding to
        /// it.
        /// </summary>
        public List<PlatformConnectionType> AvailableConnectionTypes { get; set; }

        public PlatformConnectionType ConnectionType { get; set; }

        public PlatformConnectionState ConnectionState
        {
            get;
            set;
        }

        public PlatformFleetEnrollmentState EnrollmentState
        {
            get;
            set;
        }

        public PlatformActivationState ActivationState
        {
            get;
            set;
        }
        public string IpAddress { get; set; }
        public string AvailableMemoryStorage
        {
            get;
            set;
        }

        public string MaxMemoryStorage
        {
            get;
            set;
        }

        public List<IContent> InstalledContents { get; set; }

        /// <summary>
        /// This total is stored as it is set and is not computed from InstalledContents, so the two
        /// can disagree unless the caller keeps them matched.
        /// </summary>
        public double TotalSizeOfInstalledContents { get; set; }

        public List<IContent> EntitledContents { get; set; }

        public double TotalSizeOfEntitledContents { get; set; }

        public List<ISwappable> Swappables { get; set; }

        public List<ChangeLog> History
        {
            get;
            set;
        }

        public ServiceContractDetails ServiceContractDetails
        {
            get;
            set;
        }

        public int DisconnectionCount { get; set; }
    }
}
