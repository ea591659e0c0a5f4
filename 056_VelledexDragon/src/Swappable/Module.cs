namespace Velledex.Dragon.Swappable
{
    /// <summary>
    ///     Contains information about a module.
    /// </summary>
    public class Module
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="modelType"> Model type. </param>
        /// <param name="type"> Module type. </param>
        /// <param name="hardwareVersion"> Board hardware version. </param>
        /// <param name="serialNumber"> Board serial number. </param>
        /// <param name="productionDate"> Board production date. </param>
        public Module(int modelType, ModuleType type, string hardwareVersion, string serialNumber, string productionDate)
        {
            // None is the zero default of ModuleType, so a module must name a real kind; Unknown
            // is still accepted.
            if (type == ModuleType.None)
            {
                throw new System.ArgumentException("The module type cannot be empty", "type");
            }

            // Null and empty strings are both rejected, but whitespace-only values pass these
            // checks.
            if (string.IsNullOrEmpty(hardwareVersion))
            {
                throw new System.ArgumentException("The hardware version cannot be empty", "hardwareVersion");
            }

            if (string.IsNullOrEmpty(serialNumber))
            {
                throw new System.ArgumentException("The serial number cannot be empty", "serialNumber");
            }

            if (string.IsNullOrEmpty(productionDate))
            {
                throw new System.ArgumentException("The production date cannot be empty", "productionDate");
            }

            // The model type is not validated, so zero or negative values are stored as given.
            this.ModelType = modelType;
            this.Type = type;
            this.HardwareVersion = hardwareVersion;
            // Only trailing NUL characters are stripped, so a fixed-length buffer value like
            // "AB12\0\0" becomes "AB12"; a string of only NULs passes the empty check and ends up
            // empty.
            this.SerialNumber = serialNumber.TrimEnd('\0');
            this.ProductionDate = productionDate;
        }

        /// <summary>
        ///     Module model type.
        /// </summary>
        public int ModelType { get; private set; }

        /// <summary>
        ///     Module type.
        /// </summary>
        public ModuleType Type { get; private set; }

        /// <summary>
        ///     Module hardware version.
        /// </summary>
        public string HardwareVersion { get; private set; }

        /// <summary>
        ///     Module serial number.
        /// </summary>
        public string SerialNumber { get; private set; }

        /// <summary>
        ///     Module production date.
        /// </summary>
        public string ProductionDate { get; private set; }
    }
}
