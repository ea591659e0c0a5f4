/*
 * Holds descriptive text about one piece of installed software as four string properties. Each
 * property reads and writes its own field directly, with no checks or conversion, and
 * [Serializable] lets the runtime serialize the object by its fields.
 */
using System;

namespace CommonLibraries.DataTransferObjects
{
    [Serializable]
    public class Application
    {
        String _name;
        String _publisher;
        String _installedDate;
        String _version;

        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public String Publisher
        {
            get { return _publisher; }
            set { _publisher = value; }
        }
        /// <summary>
        /// Kept as a string rather than a DateTime, so no date format is enforced and any text,
        /// null included, is accepted.
        /// </summary>
        public String InstalledDate
        {
            get { return _installedDate; }
            set { _installedDate = value; }
        }
        public String Version
        {
            get { return _version; }
            set { _version = value; }
        }
        public Application() { }
    }
}
