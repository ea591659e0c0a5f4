/*
 * Declares one call that returns a time server as a string.
 */
namespace Velledex.PlatformComm.Enrollment.Local.Management
{
  public interface ITimeServerProvider
  {
    string GetTimeServer();
  }
}
