using System;
using Velledex.Dragon.Licensing;
using Velledex.Dragon.Licensing.Interface;
using Velledex.Dragon.Swappable;
using Velledex.Dragon.TOA.Implementation;
using Velledex.Dragon.TOA.Interface;
using Velledex.Dragon.Utility.Settings;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.LibSystemMX.Interfaces;
using Velledex.Dragon.LibSystemMX.Implementation;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Middle;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Top;

namespace Velledex.Dragon.TOA.Bootstrapper
{
	/// <summary>
	/// The main class of the assembly
	/// </summary>
	public static class Bootstrapper
	{		
		/// <summary>
		/// Create the platform runtime authority with all requirements.
		/// </summary>
		/// <returns>A ready to use platform runtime authority</returns>
		public static ITargetOperationAuthority Build()
		{
			RegistrySettings settings = new RegistrySettings(Velledex.Dragon.Utility.Settings.RegistrySettings.RootPath, false);
            		// Every authorization check made by the platform authority passes with this
            		// mock.
            		AuthorizationMockForBootstrapper authorization = new AuthorizationMockForBootstrapper();

			// Build Activation Manager
			ILicenseChecking2 license = Licensing.Bootstrapper2.Build();
			// Needs the license built just above, so that line must come first.
			IDeviceActivationChecking activationManager = new DeviceActivationChecking(LogManager.Logger, license);

			// Build Browse Service
			ContentRegistryMock instanceContentRegistry = new ContentRegistryMock(settings);
			var tempContentRegistry = ContentRegistryMock.Create("Temp\\ContentRegistry\\");
			RegistryService registryService = new RegistryService(instanceContentRegistry, tempContentRegistry);
			BrowseService browseService = new BrowseService(registryService);

			// Build Dependency Checking
			IModuleChecking moduleChecking = new ModuleChecking(new PersonalityModulesEnumerator(new LibSystemMx()));
			DependencyChecking dependencyChecking = new DependencyChecking(browseService, moduleChecking);

			// Build metadata Accessor
			IContentMetadataAccessor metadata = new ContentMetadataAccessor(settings);

			// Get Platform Id
			string platformId = GetPlatformId();

			// Build Runtime Authority
			PlatformRuntimeAuthority platformAuthority = new PlatformRuntimeAuthority(platformId, authorization, activationManager, dependencyChecking, license, metadata);
			UserDeviceAuthority userDeviceAuthority = new UserDeviceAuthority();
			TargetOperationAuthority authority = new TargetOperationAuthority(platformAuthority, userDeviceAuthority);

			// Return Target Operation Authority
			return authority;

		}

		/// <summary>
		/// Get the platform id (esn), read the serial number of the processor module.
		/// </summary>
		/// <returns>The CPU (ImxCpu) serial number.</returns>
		private static String GetPlatformId()
		{
			string platformId = string.Empty;
			// Only the address selects the module; the name argument is never read.
			Swappable.Module cpuModule = GetModule("ImxCpu", LibSystemMX.Interfaces.Module.Address.ImxCpu);

			if (cpuModule != null)
			{
				platformId = cpuModule.SerialNumber;
			}

			return platformId;
		}

		/// <summary>
		/// Get information of the module. Module Type, Module Version, Serial Number.
		/// </summary>
		/// <param name="moduleName">A module name. (Parameter unused)</param>
		/// <param name="moduleAddress">An I2C address</param>
		/// <returns>A module object. Null if the module is not connected.</returns>
		private static Swappable.Module GetModule(string moduleName, byte moduleAddress)
		{
			// Stays null on either failure; errors are only traced, never thrown.
			Swappable.Module module = null;
			ILibSystemMx manager = new LibSystemMx();

			// Zero means success; the system data block is read only after the presence check
			// passes.
			uint result = manager.I2CModuleCheckMx(moduleAddress);
			if (result == 0u)
			{
				I2CSystemDataEx data = new I2CSystemDataEx();
				result = manager.I2CGetSystemInformationExMx(moduleAddress, ref data);
				if (result == 0u)
				{
					ushort moduleId = data.ModuleId;
					// Type is Cpu whatever ModuleId holds; the only caller reads the CPU address.
					ModuleType moduleType = ModuleType.Cpu;
					// For example, major 2, minor 1 and build 7 give "2.1.7".
					string moduleVersion = string.Format("{0}.{1}.{2}", data.HwMajorVersion, data.HwMinorVersion, data.HwBuildNumber);
					// Strips NUL characters from both ends, e.g. "AB12\0\0" becomes "AB12".
					string moduleSerialNumber = data.ModuleSerialNumber.Trim('\0');

					module = new Swappable.Module(moduleId, moduleType, moduleVersion, moduleSerialNumber, data.DataOfProduction);
				}
				else
				{
					LogManager.Logger.Trace("Failed to read the system data block of the module. Error code: {0}", result);
				}
			}
			else
			{
				LogManager.Logger.Trace("Module presence check failed. Error code: {0}", result);
			}

			return module;			
		}
	}
}
