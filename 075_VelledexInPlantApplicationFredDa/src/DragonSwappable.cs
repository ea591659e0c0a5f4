namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    using System.Collections.Generic;
    using Common.Interfaces;
    
    /// <summary>
    /// This is a plain data holder. Applications stays null until assigned, so check it before
    /// enumerating. The other members are strings with no format check, and they default to null.
    /// </summary>
    public class DragonSwappable : ISwappable
    {
        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the type of the module.
        /// </summary>
        /// <value>
        /// The type of the module.
        /// </value>
        public string ModuleType { get; set; }

        /// <summary>
        /// Gets or sets the name of the model.
        /// </summary>
        /// <value>
        /// The name of the model.
        /// </value>
        public string ModelName { get; set; }

        /// <summary>
        /// Gets or sets the model revision.
        /// </summary>
        /// <value>
        /// The model revision.
        /// </value>
        public string ModelRevision { get; set; }

        /// <summary>
        /// Gets or sets the applications firmwares.
        /// </summary>
        /// <value>
        /// The applications firmwares.
        /// </value>
        public List<IContent> Applications { get; set; }
    }
}
