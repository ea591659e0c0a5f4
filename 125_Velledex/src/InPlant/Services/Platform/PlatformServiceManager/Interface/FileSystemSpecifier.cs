/*
 * Carries the arguments of one file-system request: target platform, path and one extra parameter.
 */
using System;


namespace Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface
{
    public class FileSystemSpecifier
    {
        public String PlatformId { get; set; }

        public String Path { get; set; }

        public String AdditionalParameter { get; set; }
    }
}
