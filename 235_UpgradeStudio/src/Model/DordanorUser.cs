namespace UpgradeStudio.Model
{
    /// <summary>
    /// A representation of the credentials required to authenticate the user in DORDANOR
    /// </summary>
    public class DordanorUser
    {
        /// <summary>
        /// Gets or sets the Username used to authenticate a user in DORDANOR.
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// Gets or sets the Password used to authenticate a user in DORDANOR.
        /// </summary>
        public string Password { get; set; }
    }
}
