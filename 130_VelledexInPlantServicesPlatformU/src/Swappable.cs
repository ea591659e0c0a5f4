using System;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Represents the type of Swappable that can be added or removed from device and the details of the Swappable.
    /// </summary>
    public enum SwappableType
    {
        /// <summary>
        /// No Expansion card installed
        /// </summary>
        None = 0,
        /// <summary>
        /// An Expansion Module, can be used for adding more memory to the device or as additional data storage.
        /// </summary>
        ExpansionModule = 1,
        /// <summary>
        /// A Personality Module, contains operating system and required applications based on what the user wants to use the device as.
        /// </summary>
        PersonalityModule = 2,
        /// <summary>
        /// Backup battery for device.
        /// </summary>
        Battery = 3,
        CoreBoard = 4,
        Io = 5,
        Other = 6
    }

    /// <summary>
    /// Represents a file, which is a part of registration, that contains details about the Swappable (e.g. SerialNumber, Applications,
    /// ModuleType, ModelType, ModelName and ModelRevision) added or removed from the device.
    /// </summary>
    [Serializable]
    public class Swappable
    {
        /// <summary>
        /// Default CTOR
        /// </summary>
        public Swappable()
        {
            // An array cannot grow in place. To add applications, assign a new array; the default
            // is an empty array, not null.
            Applications = new Application[] {};
        }

        /// <summary>
        /// Specify the Swappable SerialNumber
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Specify the Swappable ModuleType: None, ExpansionModule, PersonalityModule, Battery
        /// </summary>
        public SwappableType ModuleType { get; set; }

        /// <summary>
        /// Specify the Swappable Model No.
        /// </summary>
        public int ModelType { get; set; }

        /// <summary>
        /// Specify the Swappable Model Name.
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// Specify the Swappable Model Revision.
        /// </summary>
        public string ModelRevision { get; set; }

        /// <summary>
        /// Specify the Application available with this Swappable
        /// </summary>
        public Application[] Applications { get; set; }

        /// <summary>
        /// Applications and SerialNumber are left out, so two modules of the same model and
        /// revision print the same.
        /// </summary>
        public override string ToString()
        {
            // ModuleType prints as its enum name, for example "PersonalityModule". ModelType
            // prints as a plain number, so a module gives a line like "SWAPPABLE:
            // PersonalityModule - PM3 - 12 - B".
            return String.Format("SWAPPABLE: {0} - {1} - {2} - {3}", ModuleType, ModelName, ModelType, ModelRevision);
        }
    }
}
