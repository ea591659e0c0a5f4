namespace Velledex.InPlant.Services.Platform.Upgrade
{
  /// <summary>
  /// File Browser logic
  /// </summary>
  public interface IBrowseLogic
  {
    /// <summary>
    /// Generate registration file with installed content.
    /// </summary>
    /// <returns>File name that contain registration file</returns>
    string GenerateRegistrationFile();
  }
}
