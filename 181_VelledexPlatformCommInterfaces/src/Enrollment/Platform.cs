/*
 * Plain description of one platform: its id, the connection types it offers and its platform type.
 * Neither constructor validates, so null arguments are stored as given. The two-argument
 * constructor sets PlatformType.Unknown. The connection-type sequence is kept as passed, not
 * copied.
 */
using System.Collections.Generic;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;

namespace Velledex.PlatformComm.Interfaces.Enrollment
{
    public class Platform
    {
        public Requests.PlatformId Id { get; private set; }
        public IEnumerable<ConnectionType> AvailableConnectionTypes { get; private set; }
        public PlatformType PlatformType { get; private set; }

        public Platform(Requests.PlatformId id, IEnumerable<ConnectionType> availableConnectionTypes) : this(id, availableConnectionTypes, PlatformType.Unknown)
        {}

        public Platform(Requests.PlatformId id, IEnumerable<ConnectionType> availableConnectionTypes, PlatformType platformType)
        {
            Id = id;
            AvailableConnectionTypes = availableConnectionTypes;
            PlatformType = platformType;
        }
    }
}
