namespace Velledex.Dragon.Swappable
{
    /// <summary>
    ///     Enum of valid module types.
    /// </summary>
    public enum ModuleType
    {
        /// <summary>
        ///     Empty.
        /// </summary>
        None = 0,

        /// <summary>
        ///     CPU module.
        /// </summary>
        Cpu,

        /// <summary>
        ///     Base board module.
        /// </summary>
        Baseboard,

        /// <summary>
        ///     Wireless module.
        /// </summary>
        Wireless,

        /// <summary>
        ///     Camera module.
        /// </summary>
        Camera,

        /// <summary>
        ///     Cellular module.
        /// </summary>
        Cellular,

        /// <summary>
        ///     CDB module.
        /// </summary>
        Cdb,

        /// <summary>
        ///     CDB+ module.
        /// </summary>
        CdbPlus,

        /// <summary>
        ///     Battery module.
        /// </summary>
        Battery,

        /// <summary>
        ///     Debug module.
        /// </summary>
        Debug,

        /// <summary>
        ///     Unknown module.
        /// </summary>
        Unknown,

        /// <summary>
        ///     Extended battery module.
        /// </summary>
        eBattery,

        /// <summary>
        ///     NFC module.
        /// </summary>
        Nfc,

        /// <summary>
        ///     Core board module.
        /// </summary>
        CoreBoard,

        /// <summary>
        ///     Core module.
        /// </summary>
        Core,

        /// <summary>
        ///     I/O module.
        /// </summary>
        Io
    }
}
