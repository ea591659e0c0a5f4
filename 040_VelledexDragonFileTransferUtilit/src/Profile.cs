/*
 * Describes a transfer job as data: a profile-level destination plus lists of single files and
 * directory patterns, each with its own transfer type and destination. GetDestination picks one
 * destination, falling back from the profile to the first file and then to the first pattern.
 * GetAbsoluteDestination turns a possibly relative destination into an absolute one, anchored at
 * the profile's Destination or at the working directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Velledex.Dragon.FileTransferUtility.Plugin.Api
{
	[Serializable]
	public class Profile
	{
		/// <summary>
		/// The lists start empty rather than null, so the FirstOrDefault calls in GetDestination
		/// work on a fresh profile.
		/// </summary>
		public Profile()
		{
			Files = new List<FileItem>();
			Patterns = new List<PatternItem>();
		}

		public String Destination { get; set; }
		public List<FileItem> Files { get; set; }
		public List<PatternItem> Patterns { get; set; }
		public string AssemblyName { get; set; }
		public bool AssemblyLoadUseGac { get; set; }
		public string ProfileUserFriendlyName { get; set; }
		public string ProfileGuid {get;set;}
		public bool GuiSupport { get; set; }

		public string GetDestination()
		{
			// Stays empty when no destination is found; a blank profile Destination is skipped in
			// favour of the first file or pattern.
			string currentDestination = string.Empty;
			if (!string.IsNullOrWhiteSpace(Destination))
				currentDestination = Destination;
			else {
				var file = Files.FirstOrDefault();
				if (file != null)
					currentDestination = file.Destination;
				else {
					var pattern = Patterns.FirstOrDefault();
					if (pattern != null)
						currentDestination = pattern.Destination;
				}
			}

			return currentDestination;
		}

		public string GetAbsoluteDestination(string currentDestination)
		{
			// Blank input returns the profile Destination as is, which may be null. For example,
			// with Destination D:\base and input sub on Windows, the input becomes sub\, fails Uri
			// parsing as not absolute, and is combined to D:\base\sub\.
			if (string.IsNullOrWhiteSpace(currentDestination)) {
				currentDestination = Destination;
			} else {
				if (!currentDestination.EndsWith(Path.DirectorySeparatorChar.ToString()))
					currentDestination += Path.DirectorySeparatorChar;

				bool isAbsolute = false;
				try {
					var uri = new Uri(currentDestination);
					isAbsolute = uri.IsAbsoluteUri;
				} catch(UriFormatException) {
				}

				if (!isAbsolute) {
					currentDestination = !string.IsNullOrWhiteSpace(Destination) ?
						Path.Combine(Destination, currentDestination) : Path.GetFullPath(currentDestination);
				}
			}

			return currentDestination;
		}
	}

	[Serializable]
	public class FileItem
	{
		public TransferType TransferType { get; set; }
		public String FilePath { get; set; }
		public String Destination { get; set; }
	}

	[Serializable]
	public class PatternItem
	{
		public TransferType TransferType { get; set; }
		public String DirectoryPath { get; set; }
		public String Pattern { get; set; }
		public String Destination { get; set; }
	}
}
