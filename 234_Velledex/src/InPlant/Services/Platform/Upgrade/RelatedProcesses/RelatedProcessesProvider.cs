using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;

namespace Velledex.InPlant.Services.Platform.Upgrade.RelatedProcesses
{
    /// <summary>
    /// Reads the map from package file name parts to the processes related to those packages;
    /// the map ships as the embedded RelatedProcesses.xml.
    /// </summary>
    internal class RelatedProcessesProvider
    {
        private const string ResourceName = "Velledex.InPlant.Services.Platform.Upgrade.RelatedProcesses.RelatedProcesses.xml";

        internal RelatedProcessesProvider()
        {
            RelatedProcessesInfoMap = new Dictionary<string, RelatedProcessesInfo>();
        }

        /// <summary>
        /// Stays empty until DeserializeInfo succeeds.
        /// </summary>
        internal IDictionary<string, RelatedProcessesInfo> RelatedProcessesInfoMap { get; private set; }

        /// <exception cref="InvalidOperationException">The resource is missing or is not valid.</exception>
        internal void DeserializeInfo()
        {
            using (Stream stream = typeof(RelatedProcessesProvider).Assembly.GetManifestResourceStream(ResourceName))
            {
                if (stream == null)
                {
                    throw new InvalidOperationException("The related processes resource is missing: " + ResourceName);
                }

                var list = (RelatedProcessesList)new XmlSerializer(typeof(RelatedProcessesList)).Deserialize(stream);
                var map = new Dictionary<string, RelatedProcessesInfo>();
                foreach (RelatedProcessesInfo info in list.Packages ?? new RelatedProcessesInfo[0])
                {
                    map[info.Key] = info;
                }
                RelatedProcessesInfoMap = map;
            }
        }
    }

    /// <summary>
    /// The root element of RelatedProcesses.xml.
    /// </summary>
    [XmlRoot("RelatedProcesses")]
    public class RelatedProcessesList
    {
        [XmlElement("Package")]
        public RelatedProcessesInfo[] Packages { get; set; }
    }
}
