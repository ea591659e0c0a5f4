// Stand-in for the link between the PC and the TREX handhelds attached to it, through which TDC
// (232) finds the attached devices of a model and copies their files. No handheld can be attached
// here: each subfolder of the folder that TDC's TrexDeviceFolder setting names stands for one
// attached device, named <model>_<serial number> (e.g. TREX3_1001), and the files under it,
// subfolders included, are that device's files. An empty or missing setting attaches none.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace TrexLink
{
    public class DeviceLink
    {
        private readonly string m_Folder = ConfigurationManager.AppSettings["TrexDeviceFolder"];

        /// <summary>
        /// The attached devices of the model, in the order of their serial numbers.
        /// </summary>
        public IList<AttachedDevice> GetAttachedDevices(string model)
        {
            List<AttachedDevice> devices = new List<AttachedDevice>();
            if (String.IsNullOrEmpty(m_Folder))
            {
                return devices;
            }
            string[] folders = Directory.GetDirectories(m_Folder);
            Array.Sort(folders, StringComparer.Ordinal);
            foreach (string folder in folders)
            {
                string name = Path.GetFileName(folder);
                int cut = name.IndexOf('_');
                string folderModel = cut < 0 ? name : name.Substring(0, cut);
                if (String.Equals(folderModel, model, StringComparison.OrdinalIgnoreCase))
                {
                    devices.Add(new AttachedDevice(folder, cut < 0 ? String.Empty : name.Substring(cut + 1)));
                }
            }
            return devices;
        }
    }

    public class AttachedDevice
    {
        private readonly string m_Folder;

        internal AttachedDevice(string folder, string serialNumber)
        {
            m_Folder = folder;
            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; private set; }

        /// <summary>
        /// The device's files, as paths relative to its root.
        /// </summary>
        public IList<string> GetFiles()
        {
            string[] files = Directory.GetFiles(m_Folder, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            List<string> relative = new List<string>();
            foreach (string file in files)
            {
                relative.Add(file.Substring(m_Folder.Length).TrimStart(Path.DirectorySeparatorChar));
            }
            return relative;
        }

        /// <summary>
        /// Copies one of the device's files to a file on the PC, replacing it.
        /// </summary>
        public void CopyFile(string deviceFile, string destination)
        {
            File.Copy(Path.Combine(m_Folder, deviceFile), destination, true);
        }
    }
}
