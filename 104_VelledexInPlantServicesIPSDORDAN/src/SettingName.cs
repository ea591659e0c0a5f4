namespace Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository
{
    /// <summary>
    /// Names of the User.config settings the tasks read by name.
    /// </summary>
    public enum SettingName
    {
        IpsContentRepository
    }
}
