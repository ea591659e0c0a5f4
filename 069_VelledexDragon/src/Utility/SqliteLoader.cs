/*
 * Loads the System.Data.SQLite assembly, by code base alone on Windows CE and otherwise from the
 * entry assembly's directory. For the second case it switches the process's current directory,
 * runs a deployer's static Deploy method if that DLL is present, and loads the assembly from a
 * relative path. A finally block then restores the previous directory.
 */
using System;
using System.IO;
using System.Reflection;
namespace Velledex.Dragon.Utility
{
	public static class SqliteLoader
	{
		public static Assembly LoadSqliteAssembly()
		{
			if (Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				return Assembly.Load(new AssemblyName
				{
					CodeBase = "System.Data.SQLite.dll"
				});
			}
			string currentDirectory = Directory.GetCurrentDirectory();
			Assembly result;
			try
			{
				// If the runtime has no such method, it is null and the directory stays unchanged.
				MethodInfo method = typeof(Assembly).GetMethod("GetEntryAssembly");
				if (method != null)
				{
					Assembly assembly = (Assembly)method.Invoke(null, null);
					// A host without an entry assembly (such as a test runner's domain) keeps its
					// current directory.
					if (assembly != null)
					{
						Module module = assembly.GetModules()[0];
						// Cutting the module's file name out of its full path leaves its
						// directory, so C:\App\app.exe becomes C:\App\.
						string entryAssemblyDirectory = module.FullyQualifiedName.Replace(module.Name, string.Empty);
						Directory.SetCurrentDirectory(entryAssemblyDirectory);
					}
				}
				if (File.Exists("Velledex.Dragon.Utility.SqliteDeployer.dll"))
				{
					Assembly deployerAssembly = Assembly.Load("Velledex.Dragon.Utility.SqliteDeployer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=c647dbb851a32114");
					Type type = deployerAssembly.GetType("Velledex.Dragon.Utility.SqliteDeployer");
					MethodInfo deployMethod = type.GetMethod("Deploy", BindingFlags.Static | BindingFlags.Public);
					deployMethod.Invoke(null, new object[0]);
				}
				result = Assembly.Load(new AssemblyName
				{
					CodeBase = ".\\System.Data.SQLite.dll"
				});
			}
			finally
			{
				// The restore also runs when the deployer or the load throws, so callers keep
				// their working directory.
				Directory.SetCurrentDirectory(currentDirectory);
			}
			return result;
		}
	}
}
