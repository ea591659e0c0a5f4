/*
 * Holds one DD file name, fixed at construction; DdFiles enumerates a list of these.
 */
using System;

namespace Velledex.Dragon.DevicePackageSupport.DdDeviceIM
{
    public class DdFile
    {
        public DdFile(String filename)
        {
            Filename = filename;
        }

        /// <summary>
        /// Name of the DD file
        /// </summary>
        public String Filename { get; private set; }

        public override String ToString()
        {
            // A null Filename prints as just "DD FILE: " with nothing after it.
            return String.Format("DD FILE: {0}", Filename);
        }
    }
}
