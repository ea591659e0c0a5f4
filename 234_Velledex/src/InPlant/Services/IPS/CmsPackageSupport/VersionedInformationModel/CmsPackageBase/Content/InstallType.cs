using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content
{
	/// <summary>
	/// Enumerates how the content is installed or removed from the system.
	/// </summary>
	[Serializable]
	[SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames")]
	public enum InstallType
	{
		/// <summary>
		/// None (no installation or other action is to be performed by the Upgrade Service)
		/// </summary>
		None,

		/// <summary>
		/// Normal install/remove/upgrade
		/// </summary>
		Normal,

		/// <summary>
		/// Install/remove/upgrade indicating a reboot is required
		/// </summary>
		Reboot
	}
}
