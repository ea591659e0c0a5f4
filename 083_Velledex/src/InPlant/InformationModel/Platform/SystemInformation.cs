/*
 * PlatformInformation implements ISystemAttribute and adds a parent id and type fields, so it can
 * be passed wherever hardware attributes are expected and is the type RegistrationInformation
 * embeds; PlatformType gathers the platform category names as strings.
 */
using System;

namespace Velledex.InPlant.InformationModel.Platform
{
    /// <summary>
    ///     This will store the Platform information.
    /// </summary>
    [Serializable]
    public class PlatformInformation : ISystemAttribute
    {
        /// <summary>
        /// Not part of ISystemAttribute, so code holding only the interface cannot reach it.
        /// </summary>
        public string ParentPlatformId { get; set; }

        public string Name { get; set; }

        public string Model { get; set; }

        public string SerialNumber { get; set; }

        public string TagNumber { get; set; }

        public string BiosVersion { get; set; }

        public string Processor { get; set; }

        public string Memory { get; set; }

        public string DiskDrive { get; set; }

        /// <summary>
        /// A plain string; nothing here restricts it to the PlatformType constants.
        /// </summary>
        public string PlatformType { get; set; }

        public string ModuleType { get; set; }

        public string ModelRevision { get; set; }

        public string ModelType { get; set; }
    }

    /// <summary>
    ///     This will store the List of Platform types.
    /// </summary>
    [Serializable]
    public class PlatformType
    {
        /// <summary>
        /// Upper-case values; default string equality against them is case-sensitive.
        /// </summary>
        public const string Trex = "TREX";
        public const string Swappable = "SWAPPABLE";
        public const string Pc = "PC";
    }
}
