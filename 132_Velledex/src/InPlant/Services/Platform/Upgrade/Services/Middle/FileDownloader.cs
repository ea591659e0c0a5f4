namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
	using System;
	using System.Net;

	/// <summary>
	/// Copies the resource at a URI (file, http or ftp) to a local file.
	/// </summary>
	public static class FileDownloader
	{
		/// <summary>
		/// Returns false when the resource cannot be read or the file cannot be written.
		/// </summary>
		public static bool DownloadFile(Uri uri, string fileName)
		{
			try
			{
				using (var client = new WebClient())
				{
					client.DownloadFile(uri, fileName);
				}
				return true;
			}
			catch (WebException)
			{
				return false;
			}
		}
	}
}
