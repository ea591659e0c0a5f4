using System;
using System.Collections.Generic;
using System.IO;

using Velledex.Dragon.DevicePackageSupport.Common;
using Velledex.Dragon.DevicePackageSupport.DdDeviceData;
using Velledex.Dragon.DevicePackageSupport.DdDeviceIM;


namespace Velledex.Dragon.DevicePackageSupport.DdDeviceDomain
{
	/// <summary>
	/// This class is a utility class to help manage the DD file systems.
	/// </summary>
	public class DdFileSystemManager
	{
		/// <summary>
		/// This method copies the DdDevices & DdDictionaries from source file system to the target file system.
		/// </summary>
		/// <param name="ddFileSystemReaderSource">the reader for the source file system</param>
		/// <param name="ddFileSystemTarget">the writer for the target file system</param>
		public static void Copy(IDdFileSystemReader ddFileSystemReaderSource, IDdFileSystemWriter ddFileSystemTarget)
		{
			// handle the DdDictionaries.
			DdDictionary ddHartDictionary = ddFileSystemReaderSource.GetDdDictionary(DdProtocol.HART, "HartDictionary");
			// Only these two fixed dictionary names are read, one per protocol; any other
			// dictionary in the source is not copied.
			DdDictionary ddFfDictionary = ddFileSystemReaderSource.GetDdDictionary(DdProtocol.FoundationFieldbus, "FfDictionary");

			// handle the DdDevices.
			List<DdDevice> ddHartDevices = ddFileSystemReaderSource.GetDdDevices(DdProtocol.HART);
			// Only HART and FF devices are gathered, so devices of any other protocol stay behind.
			List<DdDevice> ddFfDevices = ddFileSystemReaderSource.GetDdDevices(DdProtocol.FoundationFieldbus);

			// copy the hart dictionary.
			string ddHartDictionaryPath = DdItemConversion.GetFullPath(ddHartDictionary, ddFileSystemReaderSource.Ddrootpath);
			// Full paths are built against the source root, so the writer receives source file
			// locations and must read from them while the source still exists.
			ddFileSystemTarget.Update(ddHartDictionary, ddHartDictionaryPath);

			// copy the ff dictionary.
			string ddFfDictionaryPath = DdItemConversion.GetFullPath(ddFfDictionary, ddFileSystemReaderSource.Ddrootpath);
			ddFileSystemTarget.Update(ddFfDictionary, ddFfDictionaryPath);

			// copy the hart DD devices.
			foreach (DdDevice ddDevice in ddHartDevices)
			{
				string ddImageFilePath = DdItemConversion.GetFullPath(ddDevice, ddFileSystemReaderSource.Ddrootpath);
				ddFileSystemTarget.Update(ddDevice, ddImageFilePath);
			}

			// copy the ff DD devices.
			foreach (DdDevice ddDevice in ddFfDevices)
			{
				string ddImageFilePath = DdItemConversion.GetFullPath(ddDevice, ddFileSystemReaderSource.Ddrootpath);
				ddFileSystemTarget.Update(ddDevice, ddImageFilePath);
			}
		}


		/// <summary>
		/// This method deletes the DdDevices & DdDictionaries from a target file system.
		/// </summary>
		/// <param name="ddFileSystemTarget">the writer for the target file system</param>
		public static void Delete(IDdFileSystemWriter ddFileSystemTarget)
		{
			// nuke the root.
			if (Directory.Exists(ddFileSystemTarget.Ddrootpath))
			{
				// Recursive delete removes the whole root, including files the writer did not
				// create; the existence check keeps a missing root from throwing.
				Directory.Delete(ddFileSystemTarget.Ddrootpath, true);
			}
		}


        /// <summary>
        /// The overwrite flag decides whether existing target files are replaced, and copy results
        /// are not reflected in the return value, which is always 0.
        /// </summary>
        public static int CopyDevicePathFiles(string devicePathSource, string devicePathTarget, bool overwriteDdFiles)
        {
            int returnValue = 0;

			// copy the installer path files to the control device/ddfile system path.
			CopyFolderContents(devicePathSource, devicePathTarget, overwriteDdFiles);

            return returnValue;
        }

		private static bool CopyFolderContents(string SourcePath, string DestinationPath, bool overwrite = true)
		{
			// A trailing separator is forced on both paths so later concatenation with a child
			// name yields a valid path.
			SourcePath = SourcePath.EndsWith(string.Format("{0}", Path.DirectorySeparatorChar)) ? SourcePath : SourcePath + string.Format("{0}", Path.DirectorySeparatorChar);
			DestinationPath = DestinationPath.EndsWith(string.Format("{0}", Path.DirectorySeparatorChar)) ? DestinationPath : DestinationPath + string.Format("{0}", Path.DirectorySeparatorChar);

			try
			{
				if (Directory.Exists(SourcePath))
				{
					if (!Directory.Exists(DestinationPath))
					{
						Directory.CreateDirectory(DestinationPath);
					}

                    // Files are copied before subfolders, and existing target files are replaced
                    // only when overwrite is true.
                    foreach (string fls in Directory.GetFiles(SourcePath))
					{
						FileInfo flinfo = new FileInfo(fls);
						// The destination already ends in a separator, so adding another gives a
						// doubled separator between folder and file name.
						string targetFile = string.Format("{0}{1}{2}", DestinationPath, Path.DirectorySeparatorChar, flinfo.Name);
						if (!overwrite && File.Exists(targetFile))
						{
							continue;
						}
						flinfo.CopyTo(targetFile, true);
					}

					foreach (string drs in Directory.GetDirectories(SourcePath))
					{
						DirectoryInfo drinfo = new DirectoryInfo(drs);
						// Recursion stops at the first subfolder that fails, leaving whatever was
						// already copied in place.
						if (CopyFolderContents(drs, DestinationPath + drinfo.Name, overwrite) == false)
						{
							return false;
						}
					}
				}

				// A missing source counts as success, with nothing copied and no target folder
				// created.
				return true;
			}
			catch (Exception)
			{
				// Any exception is turned into false, so callers learn only that the copy failed,
				// not why.
				return false;
			}
		}

    }
}
