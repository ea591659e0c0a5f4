namespace Velledex.Dragon.Shell.Interface.Settings
{
    #region Shortcut Bar Events

    /// <summary>
    /// The event args for a shortcut bar event.
    /// </summary>
    public class ShortcutBarAppsEventArgs : ShortcutBarEventArgs
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShortcutBarAppsEventArgs"/> class.
        /// </summary>
        public ShortcutBarAppsEventArgs()
            : base("apps")
        {
        }

        #endregion Constructors
    }

    /// <summary>
    /// The event args for a shortcut bar event.
    /// </summary>
    public class ShortcutBarBluetoothEventArgs : ShortcutBarEventArgs
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShortcutBarBluetoothEventArgs"/> class.
        /// </summary>
        public ShortcutBarBluetoothEventArgs()
            : base("bluetooth")
        {
        }

        #endregion Constructors
    }

    /// <summary>
    /// The event args for a shortcut bar event.
    /// </summary>
    public class ShortcutBarBrightnessEventArgs : ShortcutBarEventArgs
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShortcutBarBrightnessEventArgs"/> class.
        /// </summary>
        public ShortcutBarBrightnessEventArgs()
            : base("brightness")
        {
        }

        #endregion Constructors
    }

    /// <summary>
    /// The event args for a shortcut bar event.
    /// </summary>
    public class ShortcutBarHomeEventArgs : ShortcutBarEventArgs
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShortcutBarHomeEventArgs"/> class.
        /// </summary>
        public ShortcutBarHomeEventArgs()
            : base("home")
        {
        }

        #endregion Constructors
    }

    /// <summary>
    /// The event args for a shortcut bar event.
    /// </summary>
    public class ShortcutBarMoreEventArgs : ShortcutBarEventArgs
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShortcutBarMoreEventArgs"/> class.
        /// </summary>
        public ShortcutBarMoreEventArgs()
            : base("setting")
        {
        }

        #endregion Constructors
    }

    /// <summary>
    /// The event args for a shortcut bar event.
    /// </summary>
    public class ShortcutBarWifiEventArgs : ShortcutBarEventArgs
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShortcutBarWifiEventArgs"/> class.
        /// </summary>
        public ShortcutBarWifiEventArgs()
            : base("wifi")
        {
        }

        #endregion Constructors
    }

    #endregion Shortcut Bar Events
}
