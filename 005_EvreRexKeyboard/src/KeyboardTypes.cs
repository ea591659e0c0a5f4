namespace EvreRex.Keyboard
{
    /// <summary>
    /// What a key does when pressed: sends its key, latches as a modifier until the next normal
    /// key, or toggles.
    /// </summary>
    public enum Type
    {
        Normal,
        Modifier,
        CheckBox
    }

    /// <summary>
    /// Keys with a function of their own instead of a mapped character.
    /// </summary>
    public enum SpecialKey
    {
        None,
        Shift,
        Ctrl,
        Alt,
        CapsLock,
        Enter,
        Backspace,
        Escape,
        PageUp,
        PageDown
    }

    /// <summary>
    /// Whether moving the selection past the last key of a row or column wraps to the first.
    /// </summary>
    public enum NavigationType
    {
        Circular,
        NonCircular
    }

    public enum ArrowKey
    {
        Up,
        Down,
        Left,
        Right
    }

    /// <summary>
    /// Windows virtual-key codes the keyboard sends through keybd_event.
    /// </summary>
    public enum VirtualKeyMappings : byte
    {
        Shift = 0x10,
        Control = 0x11,
        Alt = 0x12,
        CapsLock = 0x14,
        End = 0x23,
        Home = 0x24,
        Left = 0x25,
        Up = 0x26,
        Right = 0x27,
        Down = 0x28,
        Insert = 0x2D,
        Delete = 0x2E,
        Multiply = 0x6A,
        Divide = 0x6F,
        F1 = 0x70,
        F2 = 0x71,
        F3 = 0x72,
        F4 = 0x73,
        F5 = 0x74,
        F6 = 0x75,
        F7 = 0x76,
        F8 = 0x77,
        F9 = 0x78,
        F10 = 0x79,
        F11 = 0x7A,
        F12 = 0x7B,
        OemSemiColon = 0xBA,
        OemPlus = 0xBB,
        OemComma = 0xBC,
        OemMinus = 0xBD,
        OemPeriod = 0xBE,
        OemQuestion = 0xBF,
        Oem3 = 0xC0,
        OemOpenBrackets = 0xDB,
        OemSlash = 0xDC,
        OemCloseBrackets = 0xDD,
        OemQuote = 0xDE,
    }
}
