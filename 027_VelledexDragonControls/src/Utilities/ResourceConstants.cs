namespace Velledex.Dragon.Controls.Utilities
{
    using Interface;

    /// <summary>
    /// ResourceConstants is a class that contains only static constants that are
    /// used for the Device Controls. The names of the string constants in this
    /// class do not correlate to the actual string literal because the full
    /// file names are so long. The name of the string constant represents which
    /// device property the resource constant will be assigned to, and the actual
    /// resource filename is shortened to these three possible states:
    /// 
    /// _&lt;value&gt;: Device is on, and the property has discrete states.
    /// _On: Device is on, but the property has no values to represent.
    /// _Off: Device is off, and a property cannot be checked for values.
    /// 
    /// NOTE: The names of the string constants should be as descriptive as possible
    /// for easier management of the filenames.
    /// </summary>
    public static class ResourceConstants
    {
        #region Battery Resources

        /// <summary>
        /// Contains the list of resource names dedicated to the Battery Resources
        /// </summary>
        public struct BatteryResources
        {
            /// <summary>
            /// The file names follow the pattern Battery_&lt;percent&gt;_16x16.png, and the image
            /// for a level can only be found while the names stay in that form.
            /// </summary>
            public const string TenPercentCharged = "Battery_10_16x16.png";
            public const string TwentyPercentCharged = "Battery_20_16x16.png";
            public const string FortyPercentCharged = "Battery_40_16x16.png";
            public const string SixtyPercentCharged = "Battery_60_16x16.png";
            public const string EightyPercentCharged = "Battery_80_16x16.png";
            public const string Charged = "Battery_100_16x16.png";
            /// <summary>
            /// Dead and Default name the same file, so a battery in an unknown state looks the same
            /// as a dead one.
            /// </summary>
            public const string Dead = "Battery_10red_16x16.png";
            public const string Charging = "Battery_Charging2_16x16.png";
            public const string Default = "Battery_10red_16x16.png";
        }

        #endregion
                
        #region Bluetooth Resources

        /// <summary>
        /// Contains the list of resource names dedicated to the Bluetooth Resources
        /// </summary>
        public struct BluetoothResources
        {
            public const string Off = "BlueTooth_Off_16x16.png";
            public const string Disconnected = "BlueTooth_Disconnected_16x16.png";
            public const string Connected = "BlueTooth_Connected_16x16.png";

            /// <summary>
            /// When the state is unknown, the Bluetooth icon is shown as off.
            /// </summary>
            public const string Default = Off;
        }

        #endregion
               
        #region Keyboard
        
        public struct Keyboard
        {                             
            /// <summary>
            /// These paths are relative, so they are resolved against the process's current
            /// directory and not against the location of the executable.
            /// </summary>
            public const string KeyboardLowerBKDFile = @".\DependentFiles\keyboardLowerVGA.bkd";
            public const string KeyboardNumberBKDFile = @".\DependentFiles\keyboardNumberVGA.bkd";          
            /// <summary>
            /// The upper case layout has its own file, separate from the number layout, so the two
            /// show different keys.
            /// </summary>
            public const string KeyboardUpperBKDFile = @".\DependentFiles\keyboardUpperVGA.bkd";
        }

        public struct KeyboardPage
        {
            /// <summary>
            /// The page name is used as a key, so it has to match the name that the keyboard page
            /// is registered under.
            /// </summary>
            public const string PageName = "KeyboardPage";
        }

        #endregion

        #region WiFi

        /// <summary>
        /// Contains the list of resource names dedicated to the WiFi Resources
        /// </summary>
        public struct WiFiResources
        {
            public const string Off = "WiFi_Off_16x16.png";
            public const string Disconnected = "WiFi_Disconnected_16x16.png";
            public const string Poor = "WiFi_33_16x16.png";
            public const string Good = "WiFi_66_16x16.png";
            public const string Excellent = "WiFi_100_16x16.png";

            /// <summary>
            /// When the state is unknown, the WiFi icon is shown as off.
            /// </summary>
            public const string Default = Off;
        }

        #endregion

        public struct ApplicationBar
        {
            /// <summary>
            /// The default bar is 480 pixels wide and 74 pixels high, and the mode, alignment and
            /// button size below are the values it starts with.
            /// </summary>
            public const int DefaultHeight = 74;
            public const int DefaultWidth = 480;
            public const ApplicationBarMode DefaultMode = ApplicationBarMode.Default;
            public const ApplicationBarVAlign DefaultVerticalAlignment = ApplicationBarVAlign.Top;
            public const ApplicationBarButtonSize DefaultButtonSize = ApplicationBarButtonSize.Dynamic;
        }

        public struct DialogButtons {
            /// <summary>
            /// The width of the button border in pixels, which is laid out alongside the 76 pixel
            /// button height.
            /// </summary>
            public const int PixelBoarder = 1;  
            public const int Height = 76;
        }
    }
}
