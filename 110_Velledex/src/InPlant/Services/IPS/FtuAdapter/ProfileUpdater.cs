/*
 * Sets the file path only on a profile that lists exactly one file; otherwise it returns the same
 * profile instance unchanged.
 */
using Velledex.Dragon.FileTransferUtility.Plugin.Api;

namespace Velledex.InPlant.Services.IPS.FtuAdapter
{
	public static class ProfileUpdater
	{
		public static Profile UpdateFile(Profile profile, string filePath)
		{
			if(profile.Files.Count == 1)
				profile.Files[0].FilePath = filePath;
			return profile;
		}
	}
}
