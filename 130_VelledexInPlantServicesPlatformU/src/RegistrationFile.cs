using System;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Device registration is done using this type of file. Device will send registration file with all product configuration data
    /// including applications and OS installed with versions to the server.
    /// </summary>
    [Serializable]
    public class RegistrationFile
    {
        ///<summary>
        /// Default CTOR
        ///</summary>
        public RegistrationFile()
        {
            // Every member starts non-null, so a new registration can be filled in place. Only the
            // setters can make these members null again.
            SystemAttributes = new SystemAttribute();
            // Software builds its own Os and application list, so a new registration already holds
            // a complete, empty software tree.
            Software = new Software();
            // An array cannot grow in place. To add swappables, assign a new array; an empty array
            // means the device has no swappables.
            Swappables = new Swappable[] {};
        }

        /// <summary>
        /// Flag for registration
        /// </summary>
        public bool RegistrationFlag { get; set; }
        /// <summary>
        /// Current time 
        /// </summary>
        public string TimeStamp { get; set; }
        /// <summary>
        /// Time Zone 
        /// </summary>
        public string TimeZone { get; set; }
        /// <summary>
        /// Regional Settings 
        /// </summary>
        public string RegionalSettings { get; set; }
        /// <summary>
        /// The machines Serial Number 
        /// </summary>
        public string SystemId { get; set; }
        /// <summary>
        /// System Attributes
        /// </summary>
        public SystemAttribute SystemAttributes { get; set; }
        /// <summary>
        /// Software Attributes
        /// </summary>
        public Software Software { get; set; }
        /// <summary>
        /// Swappables unique to the machine
        /// </summary>
        public Swappable[] Swappables { get; set; }
    }
}
