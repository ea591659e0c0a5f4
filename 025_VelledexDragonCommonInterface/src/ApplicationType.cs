/*
 * Kinds of application held by IApplicationTask.Kind; Chooser, as value 0, is the default.
 */
namespace Velledex.Dragon.Common.Interface
{
    public enum ApplicationType
    {
        #region Constants and Fields
        Chooser,
        Launcher,
        Security,
        ShellLauncher,
        Shell,
        External
        #endregion
    }
}
