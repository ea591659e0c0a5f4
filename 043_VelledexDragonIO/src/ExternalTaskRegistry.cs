/*
 * Builds the base task record for an external application from caller values and fixes the rest:
 * four empty strings, Autostart, Visible, -1 and ApplicationType.External.
 */
namespace Velledex.Dragon.IO
{
    using Common.Interface;
    using Microsoft.Win32;
    using Runtime.Interface;

    public class ExternalTaskRegistry : ApplicationTaskRegistry
    {
        public ExternalTaskRegistry(string guid, string assembly, string display,
            string focusedImage, string normalImage, string pressedImage, string path, string arguements)
            : base(string.Empty, guid, assembly, string.Empty, HostStart.Autostart, HostState.Visible,
            display, -1, ApplicationType.External, focusedImage, normalImage, pressedImage,
            string.Empty, string.Empty, path, arguements)
        {
        }
    }
}
