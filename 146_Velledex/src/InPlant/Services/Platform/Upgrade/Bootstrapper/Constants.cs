namespace Velledex.InPlant.Services.Platform.Upgrade.Bootstrapper
{
    public static class Constants
    {
        public static class DragonRuntime
        {
            /// <summary>
            /// Verbatim string, so each backslash stays as a single character in the value.
            /// </summary>
            public const string DragonRuntimeId = @"HKEY_LOCAL_MACHINE\Software\DragonRuntime";
            public const string ProcessGuidKeyName = @"ProcessGuid";
            public const string ProcessGuidDefaultValue = "00000000-0000-0000-0000-000000000000";
        }

        public static class RegKeyDefaultValue
        {
            /// <summary>
            /// Relative paths; the caller decides which root they are joined to.
            /// </summary>
            public const string DevicesFolder = "SDMemory\\DD\\";
            public const string MasterManufacturerIdTableFile = "SDMemory\\DD\\ManufacturerIDTable.xml";
        }
    }
}
