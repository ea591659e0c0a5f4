/*
 * Kinds of content item, several with a matching Update kind; IContent.ContentType holds one.
 */
using System;

namespace CommonLibraries.Types
{
    [Serializable()]
    public enum Content
    {
        DeviceDescription,
        DeviceDescriptionUpdate,
        Firmware,
        FirmwareUpdate,
        Application,
        ApplicationUpdate,
        OsUpdate,
        KBA,
        Manuals
    }
}
