/*
 * Names the config files; Application appends ".config" to the AppDomain's friendly name when the
 * type initializes.
 */
using System;

namespace Velledex.InPlant.Common.Configurations
{
    public static class Configuration
    {
        public static string Dordanor = "Dordanor.config";
        public static string Application = AppDomain.CurrentDomain.FriendlyName + ".config";
        public static string User = "User.config";
    }
}
