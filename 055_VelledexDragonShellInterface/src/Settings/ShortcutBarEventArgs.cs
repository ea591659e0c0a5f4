/*
 * Abstract base for shortcut bar event arguments; subclasses pass a fixed name through the
 * protected constructor, which Name then exposes.
 */
using System;

namespace Velledex.Dragon.Shell.Interface.Settings
{
    public abstract class ShortcutBarEventArgs : EventArgs, IShortcutBarEventArgs
    {
        private string name;

        public string Name { get { return name; } set { name = value; } }

        /// <summary>
        /// Stores the name as given, with no check, so null or empty names are kept unchanged.
        /// </summary>
        protected ShortcutBarEventArgs(string name)
        {
            Name = name;
        }
    }
}
