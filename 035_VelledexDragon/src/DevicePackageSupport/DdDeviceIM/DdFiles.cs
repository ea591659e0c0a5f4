using System;
using System.Collections.Generic;

namespace Velledex.Dragon.DevicePackageSupport.DdDeviceIM
{
    /// <summary>
    /// DD Files follows the Immutable pattern. Once this object has been formulated, its structure cannot be changed.
    /// </summary>
    public class DdFiles : IEnumerable<DdFile>
    {
        //Backing field for the collection of Ddfiles
        private readonly List<DdFile> _ddFiles;

        /// <summary>
        /// The caller's list is kept as is, not copied, so later changes to that list show through
        /// this set.
        /// </summary>
        public DdFiles(List<DdFile> ddFiles)
        {
            // A null list is rejected, so Count and enumeration never meet a null backing field.
            if (ddFiles == null)
            {
                throw new ArgumentNullException("ddFiles");
            }

            _ddFiles = ddFiles;
        }

        /// <summary>
        /// Provides the number of Ddfiles that have been defined.
        /// </summary>
        public Int32 Count()
        {
            return _ddFiles.Count;
        }

        /// <summary>
        /// Required method to make this class enumerable publicly.
        /// </summary>
        public IEnumerator<DdFile> GetEnumerator()
        {
            return _ddFiles.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator forwards to the typed one, so both walk the same list.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override String ToString()
        {
            // Reports the file count, not the file names.
            return String.Format("DD FILE SET: {0}", _ddFiles.Count);
        }
    }
}
