/*
 * Loads a swappable firmware plugin at run time from a DLL whose file name is built from the
 * swappable id. The DLL is looked up in the plugins folder next to the executing assembly and
 * loaded with Assembly.LoadFrom. The caller gets a new instance of the first exported type that
 * implements ISwappableFirmware. Each failure step throws instead of returning null.
 */
using System.IO;
using System.Reflection;
using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Swappables.Plugins
{
    /// <summary>
    ///     Provides a helper functionality to dynamically load ISwappableFirmware by particular swappable id.
    ///     Used to not bind swappables service application with particular plug-ins dll at compile time.
    /// </summary>
    public static class PluginLoader
    {
        private const string PluginsFolderName = "SwappablePlugins";

        private const string PluginFoldeNamePrefix = "Swappable_0x";

        public static ISwappableFirmware Load(byte swappableId)
        {
            // The byte is written as two uppercase hex digits, so id 10 gives
            // SwappablePlugins\Swappable_0x0A.dll under the current directory.
            string pluginPath = string.Format(
                @"{0}\{1}\{2}{3:X2}.dll",
                GetCurrentDirectory(),
                PluginsFolderName,
                PluginFoldeNamePrefix,
                swappableId);

            if (!File.Exists(pluginPath))
            {
                throw new DllNotFoundException(string.Format("File {0} was not found", pluginPath));
            }

            Assembly pluginsAssembly = Assembly.LoadFrom(pluginPath);

            if (pluginsAssembly == null)
            {
                throw new TypeLoadException(string.Format("Unable to load assembly from {0}", pluginPath));
            }

            var plugins = pluginsAssembly.GetTypes();

            foreach (var pluginType in plugins)
            {
                // The first assignable type is used. If it has no public parameterless
                // constructor, the method throws rather than trying later types.
                if (typeof(ISwappableFirmware).IsAssignableFrom(pluginType))
                {
                    ConstructorInfo ctor = pluginType.GetConstructor(new Type[0]);

                    if (ctor == null)
                    {
                        throw new MissingMethodException(string.Format("Unable to find ctor for {0}", pluginType)); 
                    }

                    var plugin = ctor.Invoke(null) as ISwappableFirmware;

                    if (plugin == null)
                    {
                        throw new TargetInvocationException(
                                string.Format("Plugin instance was not instantiated"),
                                null);
                    }

                    return plugin;
                }
            }

            // Reached only when no type in the assembly implements ISwappableFirmware.
            throw new TypeLoadException(string.Format("{0} type not found in {1}", typeof(ISwappableFirmware), pluginsAssembly));
        }

        private static string GetCurrentDirectory()
        {
            // Uses the directory of the assembly running this code, not the process working
            // directory.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
        }
    }
}
