/*
 * Shows an on-screen keyboard built from a layout file and turns taps or programmatic clicks on
 * its keys into KeyDown, KeyPress and KeyUp events plus native input sent through coredll.dll.
 * Assigning BKDFile resolves the file, next to the executing assembly at run time or in the active
 * project through the designer's DTE service, deserializes it into KeyboardData and builds the
 * KeyNavigator for arrow-key selection. Painting is composed in a lazily created offscreen bitmap
 * that the mouse handlers also draw single keys into. Latched Alt, Ctrl and Shift flags modify
 * raised events until a Normal key's release lets go of every Modifier key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using EvreRex.Common;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using EvreRex.Keyboard;
using EnvDTE;
using EvreRex.Common.Drawing;


namespace EvreRex.Keyboard
{
    #region KeyboardControl
    /// <summary>
    /// Keeps the loaded layout in KeyboardData, the keyboard-navigation selection in m_KeyNavigator
    /// and the latched modifier flags in m_IsShift, m_IsAlt, m_IsCtrl and m_IsCapsLock; these
    /// fields are shared by the real mouse handlers, the simulated click halves and the native send
    /// helpers.
    /// </summary>
    public class KeyboardControl : UserControl
    {
        #region DLL Inports for keybd_event method

        /// <summary>
        /// Flag values passed as the dwFlags argument of keybd_event by the Send helpers;
        /// KEYEVENT_KEYPRESS is used for the press step that SendMappedKeyPress places between down
        /// and up.
        /// </summary>
        private const byte KEYEVENT_EXTENDEDKEY = 1;
        private const byte KEYEVENT_KEYUP = 2;
        private const byte KEYEVENT_KEYDOWN = 0;
        private const byte KEYEVENT_KEYPRESS = 3;
        /// <summary>
        /// Window-message ids that SendCustomCharacter sends through SendMessage to the window that
        /// currently has focus.
        /// </summary>
        private const int WM_KEYUP = 0x101;
        private const int WM_KEYDOWN = 0x100;
        private const int WM_KEYCHAR = 0x102;

        /// <summary>
        /// Native key injection from coredll.dll; every call in this class reaches it through the
        /// private keybd_event overloads, which widen VirtualKeyMappings members and byte flags to
        /// this signature.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern void keybd_event(
            byte bVk,
            byte bScan,
            int dwFlags,
            int dwExtraInfo
        );

        /// <summary>
        /// Used only by SendCustomCharacter, together with GetFocus, to deliver text straight to
        /// the focused window instead of injecting virtual keys.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "SendMessage")]
        private static extern uint SendMessageCE(IntPtr hwnd, uint msg,
            uint wparam, uint lparam);

        [DllImport("coredll.dll")]
        private static extern IntPtr GetFocus();

        #endregion

        /// <summary>
        /// Value that the ShouldSerialize and Reset methods of both navigation properties compare
        /// against and restore.
        /// </summary>
        private const NavigationType KDefaultNavigationType = NavigationType.Circular;

        /// <summary>
        /// Optional hook invoked after a key image is drawn, both in DrawKeys and when the mouse
        /// handlers redraw a single key, so a host can paint on top of the key image with the same
        /// Graphics.
        /// </summary>
        public DrawKeyExtensionDelegate DrawKeyExtension;

        public delegate void DrawKeyExtensionDelegate(Graphics aGraphics, Key aKey);
        public delegate void MovingSelectionFailedEventHandler(object sender, MovingSelectionFailedEventArgs e);
        /// <summary>
        /// Offscreen buffer and its Graphics, created lazily through BmpOffscreen and GrOffScreen
        /// at the control's current size and released together by DisposeOffscreen on resize and on
        /// dispose.
        /// </summary>
        private Bitmap m_BmpOffscreen;
        private Graphics m_GrOffscreen;
        private string m_BkdDesign;
        /// <summary>
        /// Passed as dwExtraInfo on every keybd_event call; SendSpecialKeyDown and SendSpecialKeyUp
        /// set it to zero only for the caps lock call and restore it to 4 right after sending.
        /// </summary>
        private int m_Silent = 4;
        /// <summary>
        /// Point of the last left-button press; OnMouseUp hit-tests with it instead of the release
        /// point unless it is still Point.Empty.
        /// </summary>
        private Point m_LastPosition = Point.Empty;
        private string m_LastPressedKey;
        private Keyboard m_Keyboard;
        /// <summary>
        /// Latched modifier flags. SendSpecialKeyDown sets Alt, Ctrl and Shift, SendSpecialKeyUp
        /// and SetSpecialKeyState set caps lock, ApplySpecialKeys and SendMappedKeyDown read them,
        /// and ResetSpecialKeys clears the first three.
        /// </summary>
        private bool m_IsShift;
        private bool m_IsAlt;
        private bool m_IsCtrl;
        private bool m_IsCapsLock;
        /// <summary>
        /// Forms timer that repeats the design-time load of BKDFile every 500 ms; DesignPath stops
        /// it once an active project is found, and the tick handler stops it when its loop budget
        /// runs out.
        /// </summary>
        private Timer m_TimerWaitForActiveDocument = new Timer();

        [DllImport("coredll.dll", CharSet = CharSet.Auto)]
        internal static extern short GetKeyState(int virtualKeyCode);

        /// <summary>
        /// Built from KeyboardData.Keys whenever BKDFile changes to a layout with at least one key,
        /// otherwise null; selection, SelectedKey and arrow navigation do nothing while it is null.
        /// </summary>
        private KeyNavigator m_KeyNavigator;
        private bool m_SelectionVisible;
        /// <summary>
        /// Static, so the tick budget is shared by every instance, and each constructor's
        /// InitializeTimer resets it to 5 for all of them.
        /// </summary>
        private static int s_MaxLoops = 5;

        private NavigationType m_NavigationTypeHorizontal;
        private NavigationType m_NavigationTypeVertical;
        private MovingSelectionFailedEventHandler m_MovingSelectionFailed;
        private Color KDefaultSelectionColor = Color.Red;
        /// <summary>
        /// Milliseconds PerformClick sleeps between the simulated press and the simulated release.
        /// </summary>
        private int m_ClickTimeout = 100;
        /// <summary>
        /// Control that receives focus while key input is sent; PerformClick refuses to run without
        /// it, while the mouse handlers just skip the focus switch.
        /// </summary>
        private Control m_DestinationControl;
        private Color m_SelectionColor = Color.Red;
        private int m_SelectionWidth = 3;
        private bool disposed;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Gets or sets the last pressed key
        /// </summary>
        public string LastPressedKey
        {
            get { return m_LastPressedKey; }
            // Written by the mouse handlers and the simulated press with the text from
            // GetLastPressedKey, so a host can read which key was hit last; the setter stores the
            // value without raising anything.
            set
            {
                if (m_LastPressedKey != value)
                {
                    m_LastPressedKey = value;
                }
            }
        }

        /// <summary>
        /// Lets the designer persist the property only once a key has been pressed.
        /// </summary>
        protected virtual bool ShouldSerializeLastPressedKey()
        {
            return (LastPressedKey != null);
        }

        /// <summary>
        /// Gets or sets the name of the BKD file.
        /// </summary>
        /// <value>The BKD file.</value>
        public string BKDFile
        {
            get { return m_BkdDesign; }
            // A changed non-null value triggers a reload; null is stored as an empty string
            // without reloading, and assigning the current value does nothing at all.
            set
            {
                if (value != m_BkdDesign)
                {
                    if (value != null)
                    {
                        string oldVal = m_BkdDesign;
                        m_BkdDesign = value;

                        // At design time loading goes through TryToRefresh and the project lookup;
                        // at run time the name is resolved by RuntimePath, and only a file that
                        // exists replaces the current layout.
                        if (this.Site != null && this.Site.DesignMode == true)
                        {
                            TryToRefresh(value, oldVal);
                        }
                        else
                        {
                            // RuntimePath returns an empty string when the file is found neither
                            // as given nor under AppPath, and then the previous layout and latched
                            // flags stay as they are. The constructor's empty assignment ends
                            // here, since neither File.Exists check accepts an empty name or the
                            // bare AppPath directory.
                            string path = RuntimePath(value);
                            if (path != string.Empty)
                            {                                
                                // Latched modifiers and caps lock are released on the system
                                // before the new layout replaces the keys that would otherwise
                                // release them.
                                ResetAndSendSpecialKeys();
                                DeserializeBKD(path);
                                
                                Invalidate();
                            }
                        }

                        // The navigator is rebuilt on every accepted value, even when no file was
                        // loaded, so it matches KeyboardData as it stands after the load attempt
                        // and picks up the current navigation types.
                        m_KeyNavigator = null;
                        if (KeyboardData != null && 
                            KeyboardData.Keys != null && KeyboardData.Keys.Count > 0)
                        {
                            m_KeyNavigator = new KeyNavigator(KeyboardData.Keys,
                                m_NavigationTypeHorizontal, m_NavigationTypeVertical);
                        }

                        // Brings the CapsLock keys of the new layout in line with the system caps
                        // lock state.
                        SetSpecialKeyState();
                    }
                    else
                    {
                        // A null assignment only normalizes the stored name; the loaded layout and
                        // navigator are kept.
                        m_BkdDesign = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Compares with the empty string, so any non-empty name is persisted; null cannot be
        /// stored through the setter because it becomes an empty string.
        /// </summary>
        protected bool ShouldSerializeBKDFile()
        {
            return BKDFile != string.Empty;
        }

        /// <summary>
        /// Goes through the setter, so at design time this clears KeyboardData via TryToRefresh and
        /// the control paints its placeholder text.
        /// </summary>
        protected virtual void ResetBKDFile()
        {
            BKDFile = string.Empty;
        }

        /// <summary>
        /// Design-time reload for a new BKDFile value. An empty value drops the layout; a value
        /// that DesignPath rejects is replaced in m_BkdDesign by oldVal, which is then reloaded, so
        /// the property shows the previous name again. Example: changing from a valid name to one
        /// that is not a matching project item leaves both the old layout and the old name in
        /// place.
        /// </summary>
        private void TryToRefresh(string value, string oldVal)
        {
            if (value == string.Empty)
            {
                KeyboardData = null;
                Invalidate();
                return;
            }

            string path;
            path = DesignPath(value);

            if (path != string.Empty)
            {                
                DeserializeBKD(path);
                Invalidate();
            }
            else
            {
                // invalid value has been set so set back the oldValue and try to refrash keyboard control
                m_BkdDesign = oldVal;
                path = DesignPath(m_BkdDesign);

                if (path != string.Empty)
                {                    
                    DeserializeBKD(path);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets and sets a value indicating whether the selection of a key is visible.
        /// </summary>
        public bool SelectionVisible
        {
            get { return m_SelectionVisible; }
            set
            {
                // Repaints on change because DrawKeys uses the flag both for the focussed key
                // image and for the selection rectangle; OnMouseDown clears it and the arrow keys
                // in OnKeyDown set it.
                if (m_SelectionVisible != value)
                {
                    m_SelectionVisible = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets and sets the color of the selection border
        /// </summary>
        public Color SelectionColor
        {
            get { return m_SelectionColor; }
            // Stored without repainting, so a new color shows from the next paint;
            // Color.Transparent turns the selection rectangle off in DrawSelectionRectangle.
            set
            {
                if (m_SelectionColor != value)
                {
                    m_SelectionColor = value;
                }
            }
        }
        protected virtual void ResetSelectionColor()
        {
            m_SelectionColor = KDefaultSelectionColor;
        }
        protected virtual bool ShouldSerializeSelectionColor()
        {
            return m_SelectionColor != KDefaultSelectionColor;
        }

        /// <summary>
        /// Gets and sets width of the selection border
        /// </summary>
        public int SelectionWidth
        {
            get { return m_SelectionWidth; }
            // Pen width handed to DrawRoundedRect; like the color, it takes effect only on the
            // next paint.
            set
            {
                if (m_SelectionWidth != value)
                {
                    m_SelectionWidth = value;
                }
            }
        }

        /// <summary>
        /// Returns the currently selected key
        /// </summary>
        public Key SelectedKey
        {
            // Null when no layout with keys is loaded.
            get
            {
                if (m_KeyNavigator == null)
                {
                    return null;
                }

                return m_KeyNavigator.CurrentKey;
            }
            // Ignored while no navigator exists; otherwise assigns CurrentKey directly, without
            // the Invalidate that SelectKeyByName performs.
            set
            {
                if (m_KeyNavigator != null && m_KeyNavigator.CurrentKey != value)
                {
                    m_KeyNavigator.CurrentKey = value;
                }
            }
        }
        /// <summary>
        /// Selection is runtime state, so the designer never writes it.
        /// </summary>
        protected virtual bool ShouldSerializeSelectedKey()
        {
            return false;
        }


        /// <summary>
        /// Gets or sets the navigation vertical type
        /// </summary>
        public NavigationType NavigationTypeVertical
        {
            get { return m_NavigationTypeVertical; }
            // Forwarded to an existing navigator at once; a navigator built later by the BKDFile
            // setter takes the field value.
            set
            {
                if (m_NavigationTypeVertical != value)
                {
                    m_NavigationTypeVertical = value;
                    if (m_KeyNavigator != null)
                    {
                        m_KeyNavigator.NavigationTypeVertical = value;
                    }
                }
            }
        }
        protected virtual void ResetNavigationTypeVertical()
        {
            m_NavigationTypeVertical = KDefaultNavigationType;
        }
        protected virtual bool ShouldSerializeNavigationTypeVertical()
        {
            return m_NavigationTypeVertical != KDefaultNavigationType;
        }

        /// <summary>
        /// Gets or sets the navigation horizontal type
        /// </summary>
        public NavigationType NavigationTypeHorizontal
        {
            get { return m_NavigationTypeHorizontal; }
            // Same pass-through as NavigationTypeVertical, for left and right moves; MoveSelection
            // also reads this field to decide whether a failed move raises MovingSelectionFailed.
            set
            {
                if (m_NavigationTypeHorizontal != value)
                {
                    m_NavigationTypeHorizontal = value;
                    if (m_KeyNavigator != null)
                    {
                        m_KeyNavigator.NavigationTypeHorizontal = value;
                    }
                }
            }
        }
        protected virtual void ResetNavigationTypeHorizontal()
        {
            m_NavigationTypeHorizontal = KDefaultNavigationType;
        }
        protected virtual bool ShouldSerializeNavigationTypeHorizontal()
        {
            return m_NavigationTypeHorizontal != KDefaultNavigationType;
        }
            

        /// <summary>
        /// Gets or sets the click timeout
        /// </summary>
        public int ClickTimeout
        {
            // Blocks the calling thread for this many milliseconds inside PerformClick.
            get { return m_ClickTimeout; }
            set
            {
                if (m_ClickTimeout != value)
                {
                    m_ClickTimeout = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the destination control, i.e. the control that 
        /// will reveice events when keyboard is active
        /// </summary>
        public Control DestinationControl
        {
            get { return m_DestinationControl; }
            set
            {
                if (m_DestinationControl != value)
                {
                    m_DestinationControl = value;
                }
            }
        }
        /// <summary>
        /// Persisted only when set; the reset clears it, after which PerformClick returns false.
        /// </summary>
        protected virtual bool ShouldSerializeDestinationControl()
        {
            return DestinationControl != null;
        }
        protected virtual void ResetDestinationControl()
        {
            DestinationControl = null;
        }

        /// <summary>
        /// Internal access to the layout; it becomes null after a design-time clear, which makes
        /// OnPaint show the placeholder text.
        /// </summary>
        internal Keyboard KeyboardData
        {
            get { return m_Keyboard; }
            set { m_Keyboard = value; }
        }
        internal string AppPath
        {
            get
            {
                // Directory of the executing assembly's code base, used by RuntimePath to resolve
                // relative layout names.
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            }
        }

        #region Constructor
        /// <summary>
        /// Order matters: the timer starts before SetDefaultValues, and SetDefaultValues assigns
        /// BKDFile before creating the empty Keyboard, so the setter finds no layout yet and builds
        /// no navigator.
        /// </summary>
        public KeyboardControl()
        {
            InitializeComponent();
            InitializeTimer();
            SetDefaultValues();
        }

        #region private void InitializeTimer()
        /// <summary>
        /// Starts the 500 ms timer right away, at run time too; there each tick only decrements the
        /// shared budget because the design-mode check fails.
        /// </summary>
        private void InitializeTimer()
        {
            if( m_TimerWaitForActiveDocument != null)
            {
                s_MaxLoops = 5;
                m_TimerWaitForActiveDocument.Interval = 500;
                m_TimerWaitForActiveDocument.Tick += new EventHandler(tmrWaitForActiveDocument_Tick);
                m_TimerWaitForActiveDocument.Enabled = true;
            }
        }
        #endregion

        #region private void tmrWaitForActiveDocument_Tick( object sender, EventArgs e ) 
        private void tmrWaitForActiveDocument_Tick( object sender, EventArgs e ) 
        {
            // Trace from 5: ticks one to five count down to 0, the sixth tick sees 0, disables the
            // timer and still makes its load attempt, so there are at most six attempts unless
            // DesignPath stops the timer earlier.
            if( s_MaxLoops <= 0 )
            {
                m_TimerWaitForActiveDocument.Enabled = false;
            }
            s_MaxLoops--;

            // Only in design mode; each tick whose DesignPath result is not empty reloads the
            // layout from it and repaints, so a load that could not resolve the project earlier is
            // repeated.
            if ( Site != null && Site.DesignMode == true )
            {
                string pathDesigner;

                pathDesigner = DesignPath(BKDFile);

                if( pathDesigner != string.Empty )
                {
                    DeserializeBKD( pathDesigner );
                    Invalidate();
                }
            }            
        }
        #endregion

        /// <summary>
        /// Runs Dispose(false), which skips MyDispose and the components container and only calls
        /// the base disposal.
        /// </summary>
        ~KeyboardControl()
        {
            Dispose(false);
        }

        /// <summary>
        /// Calls Dispose(true) and suppresses finalization, as Component.Dispose does; callers
        /// holding a base-class reference reach the same Dispose(bool) override through
        /// Component.Dispose.
        /// </summary>
        public new void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Frees the offscreen buffer, the lazily created DrawingHelper and the loaded layout,
        /// nulling each field so a second call finds nothing left to free.
        /// </summary>
        internal virtual void MyDispose()
        {
            DisposeOffscreen();
            if (m_DrawingHelperInstance != null)
            {
                m_DrawingHelperInstance.Dispose();
                m_DrawingHelperInstance = null;
            }
            if (m_Keyboard != null)
            {
                m_Keyboard.Dispose();
                m_Keyboard = null;
            }
        }
        #endregion

        /// <summary>
        /// Created on first use with the current Width and Height; OnResize discards it so the next
        /// paint recreates it at the new size.
        /// </summary>
        private Bitmap BmpOffscreen
        {
            get
            {
                if (m_BmpOffscreen == null)
                {
                    m_BmpOffscreen = new Bitmap(Width, Height);
                }
                return m_BmpOffscreen;
            }
        }

        /// <summary>
        /// Bound to the bitmap that exists when it is created, which is why DisposeOffscreen
        /// discards both together.
        /// </summary>
        private Graphics GrOffScreen
        {
            get
            {
                if (m_GrOffscreen == null)
                {
                    m_GrOffscreen = Graphics.FromImage(BmpOffscreen);
                }
                return m_GrOffscreen;
            }
        }

        /// <summary>
        /// Copies the whole offscreen buffer to the screen through a temporary Graphics; going
        /// through BmpOffscreen creates the buffer first if it does not exist yet.
        /// </summary>
        private void DrawOffScreenOnControl()
        {
            Graphics gr = CreateGraphics();
            gr.DrawImage(BmpOffscreen, 0, 0);
            gr.Dispose();
        }

        /// <summary>
        /// Each paint rebuilds the full image offscreen: clear with BackColor, the layout
        /// background at the origin, then keys and selection; without a background image only the
        /// placeholder text is drawn. Touching GrOffScreen first guarantees m_BmpOffscreen exists
        /// before the final copy reads the field directly.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            GrOffScreen.Clear(BackColor);

            if (KeyboardData != null && KeyboardData.KeyboardBackground != null)
            {
                GrOffScreen.DrawImage(KeyboardData.KeyboardBackground, 0, 0);                            
                DrawKeys(GrOffScreen);
            }
            else
            {
                DrawDesignerString(GrOffScreen);
            }

            e.Graphics.DrawImage(m_BmpOffscreen, 0, 0);
            base.OnPaint(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // do nothing here as control bacground is already drawn in OnPaintMethod of the control
        }

        /// <summary>
        /// Only drops the buffer; the repaint that follows recreates it at the new size.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            DisposeOffscreen();
            base.OnResize(e);
        }

        private void DisposeOffscreen()
        {
            if (m_BmpOffscreen != null)
            {
                m_BmpOffscreen.Dispose();
                m_BmpOffscreen = null;
            }
            if (m_GrOffscreen != null)
            {
                m_GrOffscreen.Dispose();
                m_GrOffscreen = null;
            }
        }

        /// <summary>
        /// Any press hides the keyboard-navigation selection. Only the left button is handled; the
        /// first key in KeyboardData.Keys whose rectangle contains the point wins, and the loop
        /// stops there whether or not a handler handled the event.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            SelectionVisible = false;

            Capture = true;
            base.OnMouseDown(e);
            bool redraw = false;

            if (e.Button != MouseButtons.Left)
                return;

            // Remembered for OnMouseUp, which hit-tests with this point so a release that drifts
            // slightly still acts on the same key.
            m_LastPosition = new Point(e.X, e.Y);
            foreach (Key key in KeyboardData.Keys)
            {
                Rectangle keyDimension = new Rectangle(key.Location.X, key.Location.Y, key.Size.Width,
                                                       key.Size.Height);

                if (keyDimension.Contains(new Point(e.X, e.Y)))
                {
                    // The pressed image goes into the offscreen buffer only and is copied to the
                    // screen once after the loop when redraw is set.
                    if (key.PressedImage != null)
                    {
                        GrOffScreen.DrawImage(key.PressedImage, key.Location.X, key.Location.Y);
                        CallDrawKeyExtension(GrOffScreen, key);
                        redraw = true;
                    }

                    // Numpad keys are remapped to digit keys on a clone, so the shared Key in the
                    // layout keeps its NumPad mapping. Example: a key mapped to NumPad7 is handled
                    // as D7.
                    Keys mappedKey = GetRealKey(key.MappedKey);

                    Key keyToUse = key;

                    if (mappedKey != key.MappedKey)
                    {
                        keyToUse = key.Clone();
                        keyToUse.MappedKey = mappedKey;
                    }

                    // A zero mapping is raised as Keys.NoName; ApplySpecialKeys then adds Shift
                    // for Shift or caps lock, plus Alt and Control. Example: with Ctrl latched, a
                    // key mapped to C is raised as C with Control.
                    Keys dataToSend = keyToUse.MappedKey == 0 ? Keys.NoName : keyToUse.MappedKey;
                    LastPressedKey = GetLastPressedKey(keyToUse);

                    dataToSend = ApplySpecialKeys(dataToSend);
                    KeyEventArgs ev = new KeyEventArgs(dataToSend);

                    // CheckBox and Modifier keys raise no KeyDown. Because OnKeyDown is
                    // overridden, a raised arrow or Enter code also moves the selection or clicks
                    // the selected key unless a KeyDown handler marks it handled.
                    if (keyToUse.Type != Type.CheckBox && keyToUse.Type != Type.Modifier)
                    {
                        OnKeyDown(ev);
                    }

                    // A handled event stops here, so nothing is sent to the system for this press.
                    if (ev.Handled)
                    {
                        break;
                    }

                    // Focus moves to DestinationControl only while the native key-down is sent,
                    // and RestoreFocus hands it back after pumping messages.
                    SetFocusToDestinationControl();

                    SendKeyDownOutside(keyToUse);

                    RestoreFocus();

                    break;
                }

            }

            // One copy of the whole buffer to the screen after the loop, made only when a pressed
            // image was drawn.
            if (redraw)
            {
                Graphics gr = CreateGraphics();
                gr.DrawImage(m_BmpOffscreen, 0, 0);
                gr.Dispose();
            }
        }

        /// <summary>
        /// Press half of PerformClick: the same mapping and KeyDown event as OnMouseDown, but the
        /// pressed image reaches the screen at once, focus is left as PerformClick set it, and the
        /// CheckBox or Modifier state is toggled here rather than on release.
        /// </summary>
        private void OnMouseDownSimulate(Key aKey)
        {
            if (aKey != null)
            {


                if (aKey.PressedImage != null)
                {
                    Graphics gr = CreateGraphics();
                    GrOffScreen.DrawImage(aKey.PressedImage, aKey.Location.X, aKey.Location.Y);
                    CallDrawKeyExtension(GrOffScreen, aKey);

                    gr.DrawImage(m_BmpOffscreen, 0, 0);
                    gr.Dispose();
                }



                Keys mappedKey = GetRealKey(aKey.MappedKey);

                Key keyToUse = aKey;

                if (mappedKey != aKey.MappedKey)
                {
                    keyToUse = aKey.Clone();
                    keyToUse.MappedKey = mappedKey;
                }

                Keys dataToSend = keyToUse.MappedKey == 0 ? Keys.NoName : keyToUse.MappedKey;
                LastPressedKey = GetLastPressedKey(keyToUse);

                dataToSend = ApplySpecialKeys(dataToSend);
                KeyEventArgs ev = new KeyEventArgs(dataToSend);

                if (keyToUse.Type != Type.CheckBox && keyToUse.Type != Type.Modifier)
                {
                    OnKeyDown(ev);
                }

                if (!ev.Handled)
                {
                    SendKeyDownOutside(keyToUse);
                }

                // simulate mouse up
                InvertModifierCheckBoxState(keyToUse);
            }
        }

        /// <summary>
        /// Release half of PerformClick. Normal keys raise KeyPress and KeyUp, send each to the
        /// system unless handled, then release every Modifier key. A Modifier left checked by the
        /// press half sends nothing and stays latched; a Modifier turned off, or any CheckBox,
        /// sends its key-up and gets its normal image drawn on the screen, a CheckBox only when it
        /// is now unchecked.
        /// </summary>
        private void OnMouseUpSimulate( Key key)
        {
            if (key != null)
            {
                // Restores the focussed image if the key has focus, otherwise the normal one, and
                // copies the buffer to the screen at once.
                if (key.NormalImage != null && key.Type == Type.Normal)
                {
                    Graphics gr = CreateGraphics();

                    if (key.Focussed && key.FocussedImage != null)
                    {
                        GrOffScreen.DrawImage(key.FocussedImage, key.Location.X, key.Location.Y);
                    }
                    else
                    {
                        GrOffScreen.DrawImage(key.NormalImage, key.Location.X, key.Location.Y);
                    }
                    CallDrawKeyExtension(GrOffScreen, key);
                        gr.DrawImage(m_BmpOffscreen, 0, 0);
                   
                    gr.Dispose();
                }

                Keys mappedKey = GetRealKey(key.MappedKey);
                Key keyToUse = key;

                if (mappedKey != key.MappedKey)
                {
                    keyToUse = key.Clone();
                    keyToUse.MappedKey = mappedKey;
                }

                if (keyToUse.Type == Type.Normal)
                {

                    Keys dataToSend = keyToUse.MappedKey == 0 ? Keys.NoName : keyToUse.MappedKey;
                    dataToSend = ApplySpecialKeys(dataToSend);

                    // The cast keeps the low 16 bits of the Keys value, so modifier bits are
                    // dropped; Keys.A gives the character A.
                    KeyPressEventArgs evp = new KeyPressEventArgs((Char) keyToUse.MappedKey);
                    OnKeyPress(evp);

                    if (!evp.Handled)
                    {
                        SendKeyPressOutside(keyToUse);
                    }

                    KeyEventArgs ev = new KeyEventArgs(dataToSend);
                    OnKeyUp(ev);

                    if (!ev.Handled)
                    {
                        SendKeyUpOut(keyToUse);
                    }

                    // Clears the latched flags and sends key-up for every Modifier key; their
                    // images go to the offscreen buffer only and reach the screen with the next
                    // paint or copy.
                    ProcessModifierButtons();

                    return;
                }

                // Reached by Modifier and CheckBox keys; IsChecked here already holds the value
                // toggled by the press half.
                if ((keyToUse.Type == Type.Modifier && keyToUse.IsChecked == false) || keyToUse.Type == Type.CheckBox)
                {
                    SendKeyUpOut(keyToUse);

                    if (keyToUse.NormalImage != null)
                    {
                        if (keyToUse.Type != Type.CheckBox || (keyToUse.Type == Type.CheckBox && keyToUse.IsChecked == false))
                        {
                            Graphics gr = CreateGraphics();
                            gr.DrawImage(keyToUse.NormalImage, keyToUse.Location.X, keyToUse.Location.Y);
                            gr.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Priority: special-key name, then custom text, then the mapped key name, else empty.
        /// Example: a key whose SpecialKey is Enter yields Enter even if it also has custom text.
        /// </summary>
        private string GetLastPressedKey(Key key)
        {
            if (key.SpecialKey != SpecialKey.None)
            {
                return key.SpecialKey.ToString();
            }

            if (!string.IsNullOrEmpty(key.CustomText))
            {
                return key.CustomText;
            }

            if (key.MappedKey != Keys.None)
            {
                return key.MappedKey.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Only ORs modifier bits into the value used for raised events; the native send helpers
        /// get the Key itself and read the flags on their own.
        /// </summary>
        private Keys ApplySpecialKeys(Keys keyData)
        {
            if (m_IsShift || m_IsCapsLock)   
            {
                keyData |= Keys.Shift;
            }

            if (m_IsAlt)
            {
                keyData |= Keys.Alt;
            }

            if (m_IsCtrl)
            {
                keyData |= Keys.Control;
            }

            return keyData;
        }

        /// <summary>
        /// Matches on the lowercased enum name, so combined values count too: NumPad3 with Shift
        /// prints as numpad3, shift and returns D3 with the Shift bit dropped. Any other value
        /// comes back unchanged, which callers test to decide whether to clone the key.
        /// </summary>
        private Keys GetRealKey(Keys keys)
        {
            string key = keys.ToString().ToLower();

            if (key.Contains("numpad0"))
            {
                return Keys.D0;
            }

            if (key.Contains("numpad1"))
            {
                return Keys.D1;
            }

            if (key.Contains("numpad2"))
            {
                return Keys.D2;
            }

            if (key.Contains("numpad3"))
            {
                return Keys.D3;
            }

            if (key.Contains("numpad4"))
            {
                return Keys.D4;
            }

            if (key.Contains("numpad5"))
            {
                return Keys.D5;
            }

            if (key.Contains("numpad6"))
            {
                return Keys.D6;
            }

            if (key.Contains("numpad7"))
            {
                return Keys.D7;
            }

            if (key.Contains("numpad8"))
            {
                return Keys.D8;
            }

            if (key.Contains("numpad9"))
            {
                return Keys.D9;
            }

            return keys;
        }

        /// <summary>
        /// Null-tolerant, case-insensitive substring test: two nulls match, a single null never
        /// matches. Example: NumPad5 contains numpad.
        /// </summary>
        private bool Contains(string str, string cmpString)
        {
            if (str == null && cmpString == null)
            {
                return true;
            }
            if (str == null)
            {
                return false;
            }
            if (cmpString == null)
            {
                return false;
            }

            return (str.IndexOf(cmpString, StringComparison.InvariantCultureIgnoreCase) > -1);
        }

        /// <summary>
        /// ASCII encoding replaces every character outside ASCII with a question mark, so a
        /// question mark after the round trip marks such characters; one already in the input
        /// counts too. The decode length equals the input length because ASCII uses one byte per
        /// character.
        /// </summary>
        private bool ContainsMysteriousCharacters(string str)
        {
            string decoded = System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(str),
                                                                  0, str.Length);
            return (decoded.Contains("?"));

        }

        /// <summary>
        /// Flips IsChecked only for Modifier and CheckBox keys; Normal keys are left alone.
        /// </summary>
        private void InvertModifierCheckBoxState(Key key)
        {
            if (key.Type == Type.Modifier || key.Type == Type.CheckBox)
            {
                key.IsChecked = !key.IsChecked;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {          
            // due to the slow operation on WindowsCE, the location in e (MouseUpEventArgs) slighty differes from
            // the one in OnMouseDown (MouseDownEventArgs). This results in a wrong invert back of checkbox or modifier.
            // the m_LastPosition points to correct location
            Point p = new Point(e.X, e.Y);

            // Point.Empty doubles as no recorded press, so a press exactly at (0,0) falls back to
            // the release point.
            if (m_LastPosition != Point.Empty)
            {
                p.X = m_LastPosition.X;
                p.Y = m_LastPosition.Y;
            }

            // Returning before base.OnMouseUp means MouseUp is raised only for the left button.
            if (e.Button != MouseButtons.Left)
                return;

            foreach (Key key in KeyboardData.Keys)
            {
                Rectangle keyDimension = new Rectangle(key.Location.X, key.Location.Y, key.Size.Width,
                                                       key.Size.Height);

                // Only the first key containing the press point is processed, and every path
                // leaves the loop after it.
                if (keyDimension.Contains(p))
                {
                    // The Normal key's image is restored and copied to the screen even when the
                    // release point turns out to lie outside the key.
                    if (key.NormalImage != null && key.Type == Type.Normal)
                    {
                        Graphics gr = CreateGraphics();
                        GrOffScreen.DrawImage(key.NormalImage, key.Location.X, key.Location.Y);
                        CallDrawKeyExtension(GrOffScreen, key);
                        gr.DrawImage(m_BmpOffscreen, 0, 0);
                        gr.Dispose();
                    }

                    // Releasing outside the pressed key cancels the rest: no KeyPress, KeyUp,
                    // key-up to the system or state toggle follows.
                    if (!keyDimension.Contains(new Point(e.X, e.Y)))
                        break;
                                        
                    Keys mappedKey = GetRealKey(key.MappedKey);

                    Key keyToUse = key;

                    if (mappedKey != key.MappedKey)
                    {
                        keyToUse = key.Clone();
                        keyToUse.MappedKey = mappedKey;
                    }

                    Keys dataToSend = keyToUse.MappedKey == 0 ? Keys.NoName : keyToUse.MappedKey;
                    LastPressedKey = GetLastPressedKey(keyToUse);

                    dataToSend = ApplySpecialKeys(dataToSend);

                    // The toggle comes before the type checks, so below IsChecked already holds
                    // the new state. Trace for a Shift Modifier: the first tap turns it on and
                    // sends nothing here, leaving Shift held; the next Normal key's release calls
                    // ProcessModifierButtons, which sends Shift up and unchecks it; tapping Shift
                    // again instead turns it off and sends its key-up.
                    InvertModifierCheckBoxState(keyToUse);
                    
                    bool dirty = false;
                    
                    // Normal keys raise KeyPress then KeyUp; the key-up is sent with focus on
                    // DestinationControl, while the key-press is sent without moving focus.
                    if (keyToUse.Type == Type.Normal)
                    {
                        KeyPressEventArgs evp = new KeyPressEventArgs((Char)keyToUse.MappedKey);
                        OnKeyPress(evp);

                        if (!evp.Handled)
                        {
                            SendKeyPressOutside(keyToUse);
                        }

                        KeyEventArgs ev = new KeyEventArgs(dataToSend);
                        OnKeyUp(ev);

                        if (!ev.Handled)
                        {
                            SetFocusToDestinationControl();

                            SendKeyUpOut(keyToUse);

                            RestoreFocus();
                        }
                        ProcessModifierButtons();
                        dirty = true;
                    }
                    else if ((keyToUse.Type == Type.Modifier && keyToUse.IsChecked == false) || keyToUse.Type == Type.CheckBox)
                    {
                        // A CheckBox sends its key-up on every release; its normal image is drawn
                        // only when it is now unchecked, leaving the pressed image from
                        // OnMouseDown in place while checked.
                        SendKeyUpOut(keyToUse);

                        if (keyToUse.NormalImage != null)
                        {
                            if (keyToUse.Type != Type.CheckBox || (keyToUse.Type == Type.CheckBox && keyToUse.IsChecked == false))
                            {
                                GrOffScreen.DrawImage(keyToUse.NormalImage, keyToUse.Location.X, keyToUse.Location.Y);
                                dirty = true;
                            }
                        }
                    }

                    // Nothing was drawn into the buffer, so the copy to the screen is skipped.
                    if (!dirty)
                    {
                        break;
                    }
                    
                    Graphics controlGraphics = CreateGraphics();
                    controlGraphics.DrawImage(m_BmpOffscreen, 0, 0);
                    controlGraphics.Dispose();

                    break;
                }
            }
             
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Runs after each Normal key release: clears the Alt, Ctrl and Shift flags but not caps
        /// lock, and for every Modifier key in the layout sends its key-up, unchecks it and draws
        /// its normal image offscreen, whether it was latched or not.
        /// </summary>
        private void ProcessModifierButtons()
        {
            ResetSpecialKeys();

            foreach (Key key in KeyboardData.Keys)
            {
                if (key.Type == Type.Modifier)
                {
                    SendKeyUpOut(key);
                    key.IsChecked = false;

                    if (key.NormalImage != null)
                    {
                        GrOffScreen.DrawImage(key.NormalImage, key.Location.X, key.Location.Y);
                    }
                }
            }
        }


        /// <summary>
        /// Picks one route per key in the same priority as GetLastPressedKey: a special key through
        /// SendSpecialKeyDown, custom text typed character by character to the focused window, or
        /// the mapped key through keybd_event. A key with none of these sends nothing.
        /// </summary>
        private void SendKeyDownOutside(Key key)
        {
            if (key.SpecialKey != SpecialKey.None)
            {
                SendSpecialKeyDown(key.SpecialKey, key.IsChecked);
            }
            else if (!string.IsNullOrEmpty(key.CustomText))
            {
                SendCustomText(key.CustomText);
            }
            else if (key.MappedKey != Keys.None)
            {
                SendMappedKeyDown(key.MappedKey);
            }
        }

        /// <summary>
        /// Custom text was delivered in full on press, so it gets no press step; only a mapped key
        /// reaches SendMappedKeyPress.
        /// </summary>
        private void SendKeyPressOutside(Key key)
        {
            if ((key.CustomText != null) && (key.CustomText != string.Empty))
            {
                return;
            }   
            else if (key.MappedKey != Keys.None)
            {
                SendMappedKeyPress(key.MappedKey);
            }
        }

        /// <summary>
        /// Same priority as the down path; custom text needs no release because SendCustomCharacter
        /// already sent its own key-up messages.
        /// </summary>
        private void SendKeyUpOut(Key key)
        {
            if (key.SpecialKey != SpecialKey.None)
            {
                SendSpecialKeyUp(key.SpecialKey, key.IsChecked);
            }
            else if ((key.CustomText != null) && (key.CustomText != string.Empty))
            {
                return;
            }            
            else if (key.MappedKey != Keys.None)
            { 
                SendMappedKeyUp(key.MappedKey);
            }
        }

        /// <summary>
        /// Works from the lowercased enum name. Names with non-ASCII characters are typed as text,
        /// upper-cased while Shift or caps lock is on. Otherwise SendNonCharDown presses every
        /// modifier, function, navigation or punctuation key named in the string, then letters,
        /// digits and space are pressed by their upper-case character code. Example: A with Shift
        /// prints as a, shift, so Shift goes down first, then A.
        /// </summary>
        private void SendMappedKeyDown(Keys keys)
        {
            string key = Convert.ToString(keys).ToLower();

            if (ContainsMysteriousCharacters(key) == true)
            {
                if (m_IsShift || m_IsCapsLock)
                {
                    SendCustomText(key.ToUpper());
                }
                else
                {
                    SendCustomText(key);
                }
            }
            else
            {
                SendNonCharDown(key);

                Char chrKey = Char.ToUpper((Char)keys);

                // Casting to byte keeps only the low 8 bits, so modifier bits do not affect the
                // range test; Keys.Space and Keys.D0 to D9 share their codes with the space and
                // the digit characters.
                byte asciiCode = (byte)(keys);

                if (
                    (asciiCode >= (byte)'A' && asciiCode <= (byte)'Z') ||
                    (asciiCode >= (byte)'0' && asciiCode <= (byte)'9') ||
                    (asciiCode == (byte)' ')
                    )
                {
                    SendCharDown(chrKey);
                }
            }
        }

        /// <summary>
        /// Injects a key-down using the character's code as the virtual key; callers only pass A to
        /// Z, 0 to 9 and space, where character and key code coincide.
        /// </summary>
        private void SendCharDown(Char chrKey)
        {
            keybd_event(Convert.ToByte(chrKey), 0x0, KEYEVENT_KEYDOWN, m_Silent);
        }

        /// <summary>
        /// Plain case-sensitive substring test, meant for the lowercased key names used throughout.
        /// </summary>
        private bool ContainsAlt(string strKeys)
        {
            return strKeys.Contains("alt");
        }

        /// <summary>
        /// Tests the lowercased name by substring, so several keys can fire for one value.
        /// Modifiers are matched as the first or last part of a combined name: a, alt ends with ,
        /// alt and presses Alt. F1 is skipped when F10 to F12 match because their names contain f1.
        /// The punctuation tests parse the name back into Keys and compare only the low byte.
        /// </summary>
        private void SendNonCharDown(string strKeys)
        {
            if (strKeys.Contains("alt,") || (strKeys.Length >= 5 && strKeys.Substring(strKeys.Length - 5, 5) == ", alt"))
            {
                keybd_event(VirtualKeyMappings.Alt, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("control,") || (strKeys.Length >= 9 && strKeys.Substring(strKeys.Length - 9, 9) == ", control"))
            {
                keybd_event(VirtualKeyMappings.Control, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("shift,") || (strKeys.Length >= 5 && strKeys.Substring(strKeys.Length - 5, 5) == "shift"))
            {
                keybd_event(VirtualKeyMappings.Shift, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("f1") && !strKeys.Contains("f10") && !strKeys.Contains("f11") && !strKeys.Contains("f12"))
            {
                keybd_event(VirtualKeyMappings.F1, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("f2"))
            {
                keybd_event(VirtualKeyMappings.F2, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("f3"))
            {
                keybd_event(VirtualKeyMappings.F3, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("f4"))
            {
                keybd_event(VirtualKeyMappings.F4, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("f5"))
            {
                keybd_event(VirtualKeyMappings.F5, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("f6"))
            {
                keybd_event(VirtualKeyMappings.F6, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("f7"))
            {
                keybd_event(VirtualKeyMappings.F7, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("f8"))
            {
                keybd_event(VirtualKeyMappings.F8, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("f9"))
            {
                keybd_event(VirtualKeyMappings.F9, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("f10"))
            {
                keybd_event(VirtualKeyMappings.F10, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("f11"))
            {
                keybd_event(VirtualKeyMappings.F11, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("f12"))
            {
                keybd_event(VirtualKeyMappings.F12, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("insert"))
            {
                keybd_event(VirtualKeyMappings.Insert, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("delete"))
            {
                keybd_event(VirtualKeyMappings.Delete, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("home"))
            {
                keybd_event(VirtualKeyMappings.Home, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("end"))
            {
                keybd_event(VirtualKeyMappings.End, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("left"))
            {
                keybd_event(VirtualKeyMappings.Left, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("up"))
            {
                keybd_event(VirtualKeyMappings.Up, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("right"))
            {
                keybd_event(VirtualKeyMappings.Right, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys.Contains("down"))
            {
                keybd_event(VirtualKeyMappings.Down, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            // Shift goes down before OemQuestion, and SendNonCharUp releases them in the opposite
            // order.
            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemQuestion)
            {
                keybd_event(VirtualKeyMappings.Shift, 0x0, KEYEVENT_KEYDOWN, m_Silent);
                keybd_event(VirtualKeyMappings.OemQuestion, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemPeriod)
            {
                keybd_event(VirtualKeyMappings.OemPeriod, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemComma)
            {
                keybd_event(VirtualKeyMappings.OemComma, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemSlash)
            {
                keybd_event(VirtualKeyMappings.OemSlash, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemSemiColon)
            {
                keybd_event(VirtualKeyMappings.OemSemiColon, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemQuote)
            {
                keybd_event(VirtualKeyMappings.OemQuote, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemOpenBrackets)
            {
                keybd_event(VirtualKeyMappings.OemOpenBrackets, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemCloseBrackets)
            {
                keybd_event(VirtualKeyMappings.OemCloseBrackets, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemPlus)
            {
                keybd_event(VirtualKeyMappings.OemPlus, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys == "192")
            {
                keybd_event(VirtualKeyMappings.Oem3, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if (strKeys == "65728")
            {
                keybd_event(VirtualKeyMappings.Shift, 0x0, KEYEVENT_KEYDOWN, m_Silent);
                keybd_event(VirtualKeyMappings.Oem3, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            // Add is sent as Shift plus OemPlus, and Subtract below goes out like OemMinus.
            if ((Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == Keys.Add)
            {
                keybd_event(VirtualKeyMappings.Shift, 0x0, KEYEVENT_KEYDOWN, m_Silent);
                keybd_event(VirtualKeyMappings.OemPlus, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)Keys.Subtract || (byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemMinus)
            {
                keybd_event(VirtualKeyMappings.OemMinus, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if ((Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == Keys.Multiply)
            {
                keybd_event(VirtualKeyMappings.Multiply, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }

            if ((Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == Keys.Divide)
            {
                keybd_event(VirtualKeyMappings.Divide, 0x0, KEYEVENT_KEYDOWN, m_Silent);
            }
        }

        /// <summary>
        /// Press step for letters, digits and space only, using the KEYEVENT_KEYPRESS flag value;
        /// names with non-ASCII characters were typed as text on press, so nothing is sent for
        /// them.
        /// </summary>
        private void SendMappedKeyPress(Keys keys)
        {
            string key = Convert.ToString(keys).ToLower();

            if (ContainsMysteriousCharacters(key) == true)
                return;

            Char chrKey = Char.ToUpper((Char)keys);

            byte asciiCode = (byte)(keys);

            if (
                (asciiCode >= (byte)'A' && asciiCode <= (byte)'Z') ||
                (asciiCode >= (byte)'0' && asciiCode <= (byte)'9') ||
                (asciiCode == (byte)' ')
                )
            {
                SendCharPress(chrKey);
            }
        }

        private void SendCharPress(Char chrKey)
        {
            keybd_event(Convert.ToByte(chrKey), 0x0, KEYEVENT_KEYPRESS, m_Silent);
        }

        /// <summary>
        /// Mirror of SendMappedKeyDown for release: SendNonCharUp first, which lets go of modifiers
        /// at its end, then the character key. Names with non-ASCII characters send nothing because
        /// their text already carried its own key-up messages.
        /// </summary>
        private void SendMappedKeyUp(Keys keys)
        {
            string key = Convert.ToString(keys).ToLower();

            if (ContainsMysteriousCharacters(key) == true)
            {
                return;
            }

            SendNonCharUp(key);

            Char chrKey = Char.ToUpper((Char)keys);

            byte asciiCode = (byte)(keys);

            if (
                (asciiCode >= (byte)'A' && asciiCode <= (byte)'Z') ||
                (asciiCode >= (byte)'0' && asciiCode <= (byte)'9') ||
                (asciiCode == (byte)' ')
                )
            {
                SendCharUp(chrKey);
            }
        }

        private void SendCharUp(Char chrKey)
        {
            keybd_event(Convert.ToByte(chrKey), 0x0, KEYEVENT_KEYUP, m_Silent);
        }

        /// <summary>
        /// Releases what SendNonCharDown pressed, with paired keys in reverse order, the key before
        /// Shift, and Alt, Control and Shift released last. The Alt test here matches alt anywhere
        /// in the name.
        /// </summary>
        private void SendNonCharUp(string strKeys)
        {
            if (strKeys.Contains("f1") && !strKeys.Contains("f10") && !strKeys.Contains("f11") && !strKeys.Contains("f12"))
            {
                keybd_event(VirtualKeyMappings.F1, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("f2"))
            {
                keybd_event(VirtualKeyMappings.F2, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("f3"))
            {
                keybd_event(VirtualKeyMappings.F3, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("f4"))
            {
                keybd_event(VirtualKeyMappings.F4, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("f5"))
            {
                keybd_event(VirtualKeyMappings.F5, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("f6"))
            {
                keybd_event(VirtualKeyMappings.F6, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("f7"))
            {
                keybd_event(VirtualKeyMappings.F7, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("f8"))
            {
                keybd_event(VirtualKeyMappings.F8, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("f9"))
            {
                keybd_event(VirtualKeyMappings.F9, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("f10"))
            {
                keybd_event(VirtualKeyMappings.F10, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("f11"))
            {
                keybd_event(VirtualKeyMappings.F11, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("f12"))
            {
                keybd_event(VirtualKeyMappings.F12, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("insert"))
            {
                keybd_event(VirtualKeyMappings.Insert, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("delete"))
            {
                keybd_event(VirtualKeyMappings.Delete, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("home"))
            {
                keybd_event(VirtualKeyMappings.Home, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("end"))
            {
                keybd_event(VirtualKeyMappings.End, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("left"))
            {
                keybd_event(VirtualKeyMappings.Left, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("up"))
            {
                keybd_event(VirtualKeyMappings.Up, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("right"))
            {
                keybd_event(VirtualKeyMappings.Right, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys.Contains("down"))
            {
                keybd_event(VirtualKeyMappings.Down, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemQuestion)
            {
                keybd_event(VirtualKeyMappings.OemQuestion, 0x0, KEYEVENT_KEYUP, m_Silent);
                keybd_event(VirtualKeyMappings.Shift, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemPeriod)
            {
                keybd_event(VirtualKeyMappings.OemPeriod, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemComma)
            {
                keybd_event(VirtualKeyMappings.OemComma, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemSlash)
            {
                keybd_event(VirtualKeyMappings.OemSlash, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemSemiColon)
            {
                keybd_event(VirtualKeyMappings.OemSemiColon, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemQuote)
            {
                keybd_event(VirtualKeyMappings.OemQuote, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemOpenBrackets)
            {
                keybd_event(VirtualKeyMappings.OemOpenBrackets, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemCloseBrackets)
            {
                keybd_event(VirtualKeyMappings.OemCloseBrackets, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemPlus)
            {
                keybd_event(VirtualKeyMappings.OemPlus, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys == "192")
            {
                keybd_event(VirtualKeyMappings.Oem3, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if (strKeys == "65728")
            {
                keybd_event(VirtualKeyMappings.Oem3, 0x0, KEYEVENT_KEYUP, m_Silent);
                keybd_event(VirtualKeyMappings.Shift, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if ((Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == Keys.Add)
            {
                keybd_event(VirtualKeyMappings.OemPlus, 0x0, KEYEVENT_KEYUP, m_Silent);
                keybd_event(VirtualKeyMappings.Shift, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if ((byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)Keys.Subtract || (byte)(Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == (byte)VirtualKeyMappings.OemMinus)
            {
                keybd_event(VirtualKeyMappings.OemMinus, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if ((Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == Keys.Multiply)
            {
                keybd_event(VirtualKeyMappings.Multiply, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

            if ((Keys)(Enum.Parse(typeof(Keys), strKeys, true)) == Keys.Divide)
            {
                keybd_event(VirtualKeyMappings.Divide, 0x0, KEYEVENT_KEYUP, m_Silent);
            }

			if (strKeys.Contains("alt"))
			{
				keybd_event(VirtualKeyMappings.Alt, 0x0, KEYEVENT_KEYUP, m_Silent);
			}

			if (strKeys.Contains("control,") || strKeys.Contains(", control"))
			{
				keybd_event(VirtualKeyMappings.Control, 0x0, KEYEVENT_KEYUP, m_Silent);
			}

			if (strKeys.Contains("shift,") || (strKeys.Length >= 5 && strKeys.Substring(strKeys.Length - 5, 5) == "shift"))
			{
				keybd_event(VirtualKeyMappings.Shift, 0x0, KEYEVENT_KEYUP, m_Silent);
			}
        }

        /// <summary>
        /// Sends each character in turn with table 0; each goes to whichever window holds focus at
        /// that moment.
        /// </summary>
        private void SendCustomText(string customString)
        {
            foreach (Char c in customString)
            {
                SendCustomCharacter(0, c);
            }
        }
        /// <summary>
        /// Sends a fixed key-down, key-down, character, key-up, key-up sequence to the focused
        /// window, with the character code in the character message and combined with 0x10 in the
        /// inner key messages.
        /// </summary>
        private void SendCustomCharacter(uint table,uint charCode)
        {
            IntPtr handle = GetFocus();
            SendMessageCE(handle, WM_KEYDOWN, 0x10, 1);
            SendMessageCE(handle, WM_KEYDOWN, charCode | 0x10, 1);
            SendMessageCE(handle, WM_KEYCHAR, charCode, 1);
            SendMessageCE(handle, WM_KEYUP, (charCode | 0x10), 0x80000001);
            SendMessageCE(handle, WM_KEYUP, 0x10, 0x80000001);
        }

        /// <summary>
        /// Overloads that let callers pass VirtualKeyMappings members and byte flags; each widens
        /// its arguments and forwards until the native signature is reached.
        /// </summary>
        private void keybd_event(VirtualKeyMappings virtualKey, byte scan, byte KEYEVENT, int exInfo)
        {
            keybd_event((byte) virtualKey, scan, KEYEVENT, exInfo);
        }

        private void keybd_event(byte virtualKey, byte scan, byte KEYEVENT, int exInfo)
        {
            keybd_event(virtualKey, scan, (int) KEYEVENT, exInfo);
        }

        /// <summary>
        /// Presses one special key. Alt, Ctrl and Shift also set their latched flag, which
        /// ApplySpecialKeys adds to later events until ResetSpecialKeys runs. For caps lock the
        /// call uses flags 1, extra info 0 and a second argument of 1 while the key was unchecked,
        /// 0 otherwise; other special keys are sent with flags 0.
        /// </summary>
        private void SendSpecialKeyDown(SpecialKey sc, bool isChecked)
        {
            byte vk = 0x0;
            byte evSilent = 0x0;
            byte KEYEVENT = KEYEVENT_KEYDOWN;

            switch (sc)
            {
                case SpecialKey.CapsLock:
                    vk = (byte)VirtualKeyMappings.CapsLock;              
                    evSilent = 0x1;
                    m_Silent = 0x0;
                    KEYEVENT = isChecked == false ? (byte)0x1 : (byte)0x0;
                    break;
                case SpecialKey.Alt:
                    vk = (byte)VirtualKeyMappings.Alt;
                    m_IsAlt = true;
                    break;
                case SpecialKey.Ctrl:
                    vk = (byte)VirtualKeyMappings.Control;
                    m_IsCtrl = true;
                    break;
                case SpecialKey.Shift:
                    vk = (byte)VirtualKeyMappings.Shift;
                    m_IsShift = true;
                    break;
                case SpecialKey.PageDown:
                    vk = (byte)Keys.PageDown;
                    break;
                case SpecialKey.PageUp:
                    vk = (byte)Keys.PageUp;
                    break;
                case SpecialKey.Backspace:
                    vk = (byte)Keys.Back;
                    break;
                case SpecialKey.Enter:
                    vk = (byte)Keys.Enter;
                    break;
                case SpecialKey.Escape:
                    vk = (byte)Keys.Escape;
                    break;
            }
            keybd_event(vk, KEYEVENT, evSilent, m_Silent);

            // Restored after each call so later keybd_event calls carry the default extra info
            // again.
            m_Silent = 4;
        }

        /// <summary>
        /// Caps lock is kept; it follows the system state and is cleared only by
        /// ResetAndSendSpecialKeys or a caps lock key-up.
        /// </summary>
        private void ResetSpecialKeys()
        {
            m_IsShift = false;
            m_IsAlt = false;
            m_IsCtrl = false;
        }

        /// <summary>
        /// Releases one special key with the KEYEVENT_KEYUP flag; the Alt, Ctrl and Shift flags
        /// stay set here. For caps lock it uses flag value 0x3 and extra info 0, and m_IsCapsLock
        /// takes the key's IsChecked value. Example: OnMouseUp toggles a CapsLock CheckBox before
        /// this call, so the first tap sets m_IsCapsLock and the second clears it.
        /// </summary>
        private void SendSpecialKeyUp(SpecialKey sc, bool isChecked)
        {
            byte vk = 0x0;
            byte evSilent = KEYEVENT_KEYUP;
            byte KEYEVENT = 0x0;

            switch (sc)
            {
                case SpecialKey.CapsLock:
                    vk = (byte)VirtualKeyMappings.CapsLock;                    
                    evSilent = 0x3;
                    m_Silent = 0x0;

                    KEYEVENT = isChecked == true ? (byte)1 : (byte)0;
                    m_IsCapsLock = isChecked;
                    break;
                case SpecialKey.Alt:
                    vk = (byte)VirtualKeyMappings.Alt;
                    break;
                case SpecialKey.Ctrl:
                    vk = (byte)VirtualKeyMappings.Control;
                    break;
                case SpecialKey.Shift:
                    vk = (byte)VirtualKeyMappings.Shift;
                    break;
                case SpecialKey.PageDown:
                    vk = (byte)Keys.PageDown;
                    break;
                case SpecialKey.PageUp:
                    vk = (byte)Keys.PageUp;
                    break;
                case SpecialKey.Backspace:
                    vk = (byte)Keys.Back;
                    break;
                case SpecialKey.Enter:
                    vk = (byte)Keys.Enter;
                    break;
                case SpecialKey.Escape:
                    vk = (byte)Keys.Escape;
                    break;
            }

            keybd_event(vk, KEYEVENT, evSilent, m_Silent);

            m_Silent = 4;
        }


        /// <summary>
        /// MouseMove is raised only while the left button is held, since other moves return before
        /// the base call.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            base.OnMouseMove(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Called before a new layout is loaded at run time. Latched Alt, Shift and Ctrl and an
        /// active caps lock are sent to the system, then the flags are cleared.
        /// </summary>
        private void ResetAndSendSpecialKeys()
        {
            if (m_IsAlt == true)
            {
                // SendSpecialKeyDown sets the flag again for Alt, Shift and Ctrl, so
                // ResetSpecialKeys has to run after all three pairs.
                SendSpecialKeyDown(SpecialKey.Alt, false);
                SendSpecialKeyUp(SpecialKey.Alt, false);
            }

            if (m_IsShift == true)
            {
                SendSpecialKeyDown(SpecialKey.Shift, false);
                SendSpecialKeyUp(SpecialKey.Shift, false);
            }
            
            if (m_IsCtrl == true)
            {
                SendSpecialKeyDown(SpecialKey.Ctrl, false);
                SendSpecialKeyUp(SpecialKey.Ctrl, false);
            }

            if ((m_IsCapsLock == true))
            {
                // Passing false makes the key-up leave m_IsCapsLock false as well; the explicit
                // assignment follows regardless.
                SendSpecialKeyDown(SpecialKey.CapsLock, false);
                SendSpecialKeyUp(SpecialKey.CapsLock, false);
                m_IsCapsLock = false;
            }

            ResetSpecialKeys();
        }

        #region private string RuntimePath(string path) 
        /// <summary>
        /// This method returns path to the input file currently running assembly
        /// </summary>
        /// <param name="path">A source path</param>
        /// <returns>A new path</returns>
        private string RuntimePath(string path)
        {
            // Example: for keys.bkd the name is tried as given, which File.Exists resolves against
            // the current directory, then as AppPath combined with keys.bkd; a name found nowhere
            // yields the empty string the BKDFile setter treats as no load.
            if (File.Exists(path) == true)
            {
                return path;
            }

            if (File.Exists(Path.Combine(AppPath, path)) == true)
            {
                return Path.Combine(AppPath, path);
            }

            // path is invalid
            return string.Empty;
        }
        #endregion

        #region private string DesignPath(string path)
        /// <summary>
        /// This method returns path to the input file currently active on designer.
        /// The method checks if source path exists and if so the current 
        /// active document is checked to belong to the same project as the source file
        /// at the same time
        /// If both conditions are met the source path is returned. The method return
        /// empty string otherwise
        /// </summary>
        /// <param name="path">A source path</param>
        /// <returns>A new path</returns>
        private string DesignPath(string path)
        {
            // Site must be non-null here; callers reach this only after checking Site and
            // DesignMode.
            DTE dte = (DTE)this.Site.GetService(typeof(DTE));

            if (dte != null)
            {
                Document doc = dte.ActiveDocument;
                // Without an active document or project the name comes back unchanged, and
                // DeserializeBKD then loads it only if it exists relative to the current
                // directory.
                if (doc != null)
                {
                    Project activeProject = doc.ProjectItem.ContainingProject;
                    if( ( activeProject != null ) && ( activeProject.FullName != null ) && ( activeProject.FullName != string.Empty ) )
                    {
                        // Finding the active project ends the retry timer whether or not the file
                        // is accepted.
                        m_TimerWaitForActiveDocument.Enabled = false;

                        string projectPath = Path.GetDirectoryName(activeProject.FullName);
                        // The name is taken relative to the project directory and accepted only if
                        // the file exists and GetCurrentProjectItem finds a matching project item;
                        // otherwise the empty result makes TryToRefresh fall back to the old name.
                        string assemblyPath = Path.Combine(projectPath, path); //get the absolute path

                        ProjectItem  pi = GetCurrentProjectItem(activeProject, assemblyPath);
                        if (File.Exists(assemblyPath) == true && pi != null)
                        {
                            return assemblyPath;
                        }

                        return string.Empty;
                    }
                    else
                    {
                        // probably LinkedBKDDesigner is open hence the doc.ProjectItem.ContainingProject is null
                        return path;
                    }
                }
                else
                {
                    // active document could not be found - do nothing and return the original path
                    return path;
                }
            }

            // this should not be the case, because this method is only called in design time, nevertheless ...
            return path;
        }

        /// <summary>
        /// Depth-first search through the project's items, which the automation collection indexes
        /// from 1. An item matches when its FullPath equals the path, its BuildAction is 2 and
        /// CopyToOutputDirectory is 1 or 2; items whose FullPath is a directory are searched
        /// through GetCurrentPIFromPI. The first match is returned, else null.
        /// </summary>
        private ProjectItem GetCurrentProjectItem(Project proj, string assebmlyPath)
        {
            ProjectItem returnPI = null;

            if (proj == null) return null;

            int count = proj.ProjectItems.Count;

            for (int i = 1; i <= count; i++)
            {
                ProjectItem pi = proj.ProjectItems.Item(i);
                if( pi.Properties.Item("FullPath").Value.ToString() == assebmlyPath &&
                    pi.Properties.Item("BuildAction").Value.ToString() == "2" ) // 0 None, 1 Compile, 2 Content, 3 EmbeddedResource
                {
                    if (pi.Properties.Item("CopyToOutputDirectory").Value.ToString() == "2" ||
                        pi.Properties.Item("CopyToOutputDirectory").Value.ToString() == "1")
                    {
                        return pi;
                    }
                }

                FileInfo fileInfo = new FileInfo(pi.Properties.Item("FullPath").Value.ToString());
                if (Directory.Exists(fileInfo.FullName) == true)
                {
                    returnPI = GetCurrentPIFromPI(pi, assebmlyPath);
                    if (returnPI != null)
                    {
                        return returnPI;
                    }
                }
            }
            return returnPI;
        }

        /// <summary>
        /// Same test as GetCurrentProjectItem applied to a folder item's children, recursing into
        /// nested folders.
        /// </summary>
        private ProjectItem GetCurrentPIFromPI(ProjectItem aProjectItem, string anAssebmlyPath)
        {
            ProjectItem returnPI = null;

            if (aProjectItem == null) return null;

            int count = aProjectItem.ProjectItems.Count;

            for (int i = 1; i <= count; i++)
            {
                ProjectItem  pi = aProjectItem.ProjectItems.Item(i);
                if( pi.Properties.Item("FullPath").Value.ToString() == anAssebmlyPath &&
                    pi.Properties.Item("BuildAction").Value.ToString() == "2" ) // 0 None, 1 Compile, 2 Content, 3 EmbeddedResource
                {
                    if (pi.Properties.Item("CopyToOutputDirectory").Value.ToString() == "2" ||
                        pi.Properties.Item("CopyToOutputDirectory").Value.ToString() == "1")
                    {
                        return pi;
                    }
                }

                FileInfo fileInfo = new FileInfo(pi.Properties.Item("FullPath").Value.ToString());
                if (Directory.Exists(fileInfo.FullName) == true)
                {
                    returnPI = GetCurrentPIFromPI(pi, anAssebmlyPath);
                    if (returnPI != null)
                    {
                        return returnPI;
                    }
                }
            }
            return returnPI;
        }
        #endregion

        #region private void SetKeyboardSizesPosition()
        /// <summary>
        /// Docks the control to the top and takes the layout's height; a width that differs from
        /// the layout's only produces a warning box, and the width itself is not changed.
        /// </summary>
        private void SetKeyboardSizesPosition()
        {
            Dock = DockStyle.Top;

            Height = KeyboardData.Size.Height;

            if (Width != KeyboardData.Size.Width)
            {
                MessageBox.Show("This keyboard layout was not designed for that screen size.\n" +
                                "Please check your design file. Keyboard probably will not be painted correctly.");
            }
        }
        #endregion

        #region Serialization method(s)
        #region private void DeserializeBKD(string filePath)

        /// <summary>
        /// Chooses the reader from the first eight characters. Trace: a file starting with &lt;?xml
        /// ve keeps both flags true, is read with XmlSerializer and then overwritten in place in
        /// SharpSerializer binary; one starting with &lt;Complex is read by SharpSerializer as XML;
        /// anything else, including a file shorter than eight characters whose unread slots stay
        /// spaces, is read as SharpSerializer binary. A null, empty or missing path returns without
        /// touching KeyboardData.
        /// </summary>
        private void DeserializeBKD(string filePath)
        {
            if ((string.IsNullOrEmpty(filePath) == true) || (File.Exists(filePath) == false))
            {
                return;
            }

            bool isXmlOldWay = true;
            bool isXmlNewWay = true;

            TextReader reader = File.OpenText(filePath);
            char[] refArray = {' ', ' ', ' ', ' ', ' ', ' ', ' ', ' '};
            
            reader.ReadBlock(refArray, 0, 8);

            if (new string(refArray) == "<Complex")
            {
                isXmlNewWay = false;
            }
            else if (refArray == null || new string(refArray) != "<?xml ve")
            {
                isXmlNewWay = false;
                isXmlOldWay = false;
            }

            // The reader is closed before any deserializer or CovnertToNewFormat opens the same
            // file.
            reader.Close();
            reader.Dispose();
            reader = null;

            if (isXmlNewWay == true)
            {
                DeserializeInOldWay(filePath);
                CovnertToNewFormat(filePath);
            }
            else
            {
                DeserializeInNewWay(filePath, isXmlOldWay);
            }

        }

        /// <summary>
        /// Writes KeyboardData to filePath in size-optimized binary with short type names,
        /// replacing the file's contents, so the next load takes the binary branch of
        /// DeserializeBKD.
        /// </summary>
        private void CovnertToNewFormat(string filePath)
        {
            SharpSerializer sharpSerializer;

            SharpSerializerBinarySettings settings = new SharpSerializerBinarySettings 
                (BinarySerializationMode.SizeOptimized);

            settings.IncludeAssemblyVersionInTypeName = false;

            settings.IncludeCultureInTypeName = false;

            settings.IncludePublicKeyTokenInTypeName = false;

            sharpSerializer = new SharpSerializer(settings);
            sharpSerializer.Serialize(KeyboardData, filePath);
        }

        /// <summary>
        /// CanDeserialize checks the root element with one reader; the stream is then rewound and
        /// the StreamReader's buffer discarded so a second reader starts at the first byte. When
        /// the root does not match, KeyboardData is left unchanged.
        /// </summary>
        private void DeserializeInOldWay(string filePath)
        {
            XmlSerializer xmlDeserializer = new XmlSerializer(typeof(Keyboard));

            StreamReader reader = new StreamReader(filePath);
            XmlReader xmlReader = XmlReader.Create(reader);

            if (xmlDeserializer.CanDeserialize(xmlReader))
            {
                reader.BaseStream.Position = 0;
                reader.DiscardBufferedData();

                XmlReader contentReader = XmlReader.Create(reader);
                KeyboardData = (Keyboard) xmlDeserializer.Deserialize(contentReader);
                contentReader.Close();
            }

            xmlReader.Close();
            reader.Close();
            reader.Dispose();
            reader = null;
        }

        /// <summary>
        /// Both modes use BeeTypeNameConverter as the type name converter; the binary branch uses
        /// the same SizeOptimized mode that CovnertToNewFormat writes.
        /// </summary>
        private void DeserializeInNewWay(string filePath, bool isXML)
        {
            SharpSerializer sharpSerializer;

            if (isXML == true)
            {
                SharpSerializerXmlSettings settings = new SharpSerializerXmlSettings();
                settings.AdvancedSettings.TypeNameConverter = new BeeTypeNameConverter();
                sharpSerializer = new SharpSerializer(settings);
            }
            else
            {
                SharpSerializerBinarySettings settings = new SharpSerializerBinarySettings();
                settings.Mode = BinarySerializationMode.SizeOptimized;
                settings.AdvancedSettings.TypeNameConverter = new BeeTypeNameConverter();
                sharpSerializer = new SharpSerializer(settings);
            }

            KeyboardData = (Keyboard)sharpSerializer.Deserialize(filePath);
        }
        #endregion
        #endregion

        #region private void SetDefaultValues()
        /// <summary>
        /// Leaves an empty key list rather than null, so the mouse handlers' loops over
        /// KeyboardData.Keys have a list to iterate before any file is loaded.
        /// </summary>
        private void SetDefaultValues()
        {
            BKDFile = string.Empty;
            KeyboardData = new Keyboard();
            KeyboardData.Keys = new List<Key>();
        }
        #endregion

        /// <summary>
        /// Placeholder that OnPaint draws whenever no layout or no background image is loaded: one
        /// centered, unwrapped line on the system control color.
        /// </summary>
        private void DrawDesignerString(Graphics gr)
        {
            gr.Clear(SystemColors.Control);

            using (Brush br = new SolidBrush(Color.Black))
            {
                StringFormat stringFormat = new StringFormat();
                stringFormat.Alignment = StringAlignment.Center;
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.FormatFlags |= StringFormatFlags.NoWrap;

                gr.DrawString("No keyboard layout loaded", Font, br, ClientRectangle, stringFormat);

                stringFormat.Dispose();
                stringFormat = null;
            }
        }

        /// <summary>
        /// Draws at most one image per key: the focussed image while the selection is visible, else
        /// the normal image for Normal keys and unchecked CheckBox or Modifier keys, else the
        /// pressed image for checked keys; the last two are skipped when the key's origin lies
        /// outside the client area. The extension hook runs for every key, and the selection
        /// rectangle comes last so it lies on top.
        /// </summary>
        private void DrawKeys(Graphics gr)
        {
            if (KeyboardData == null)
            {
                return;
            }
            if (KeyboardData.Keys == null)
            {
                return;
            }
            if (KeyboardData.Keys.Count <= 0)
            {
                return;
            }

            foreach (Key key in KeyboardData.Keys)
            {
                if (key.Focussed && key.FocussedImage != null && SelectionVisible)
                {
                    gr.DrawImage(key.FocussedImage, key.Location.X, key.Location.Y);
                }
                else if (key.NormalImage != null && (
                    key.Type == Type.Normal ||
                    (
                      (key.Type == Type.CheckBox || key.Type == Type.Modifier) && key.IsChecked == false
                    ) )            
                    && ClientRectangle.Width > key.Location.X && ClientRectangle.Height > key.Location.Y)
                {                    
                    gr.DrawImage(key.NormalImage, key.Location.X, key.Location.Y);
                }
                else if (key.PressedImage != null && key.IsChecked == true && 
                    ClientRectangle.Width > key.Location.X && ClientRectangle.Height > key.Location.Y)
                {                    
                    gr.DrawImage(key.PressedImage, key.Location.X, key.Location.Y);
                }

                CallDrawKeyExtension(gr, key);
            }
            
            DrawSelectionRectangle(gr);
        }

        /// <summary>
        /// DrawKeyExtension is a public field holding whatever the host assigned; null skips the
        /// call.
        /// </summary>
        private void CallDrawKeyExtension(Graphics gr, Key key)
        {
            if (DrawKeyExtension != null)
            {
                DrawKeyExtension(gr, key);
            }
        }

        #region MovingSelectionFailedEvent
        /// <summary>
        /// Custom accessors update the delegate field without a lock: each attempt combines or
        /// removes against a snapshot, and CompareExchange stores the result only if the field
        /// still holds that snapshot; if another thread changed it meanwhile, the loop retries with
        /// the value it found.
        /// </summary>
        public event MovingSelectionFailedEventHandler MovingSelectionFailed
        {
            add
            {
                MovingSelectionFailedEventHandler handler = m_MovingSelectionFailed;
                MovingSelectionFailedEventHandler _handler;

                do
                {
                    _handler = handler;

                    MovingSelectionFailedEventHandler newHandler =
                        (MovingSelectionFailedEventHandler)Delegate.Combine(_handler, value);

                    handler = System.Threading.Interlocked.CompareExchange(
                                       ref m_MovingSelectionFailed, newHandler, _handler);

                }
                while (handler != _handler);
            }

            remove
            {
                MovingSelectionFailedEventHandler handler = m_MovingSelectionFailed;
                MovingSelectionFailedEventHandler _handler;

                do
                {
                    _handler = handler;

                    MovingSelectionFailedEventHandler newHandler =
                        (MovingSelectionFailedEventHandler)Delegate.Remove(_handler, value);

                    handler = System.Threading.Interlocked.CompareExchange(
                                       ref m_MovingSelectionFailed, newHandler, _handler);
                }
                while (handler != _handler);
            }
        }

        /// <summary>
        /// Raised by MoveSelection when the navigator cannot move and that axis is NonCircular.
        /// </summary>
        protected virtual void OnMovingSelectionFailed(MovingSelectionFailedEventArgs e)
        {
            if (m_MovingSelectionFailed != null)
            {
                m_MovingSelectionFailed(this, e);
            }
        }

        #endregion

        #region public
        /// <summary>
        /// Selects the first key whose Name equals aKeyName, passing null to the navigator when
        /// none matches. Repaints only when the navigator reports success, and returns false
        /// without a loaded layout or navigator.
        /// </summary>
        public bool SelectKeyByName(string aKeyName)
        {
            if (KeyboardData != null && KeyboardData.Keys != null)
            {
                Key key = KeyboardData.Keys.Find(delegate(Key key1) { return key1.Name == aKeyName; });

                if (m_KeyNavigator != null && m_KeyNavigator.SelectKey(key))
                {
                    Invalidate();
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Tries the move through the navigator; a failed move raises MovingSelectionFailed only if
        /// that axis is NonCircular, so with circular navigation a failure stays silent. Always
        /// repaints and returns whether the selection changed.
        /// </summary>
        public bool MoveSelection(ArrowKey anArrowKey)
        {
            bool changeSelection = false;

            if( m_KeyNavigator != null )
            {
                changeSelection = m_KeyNavigator.Navigate( anArrowKey );
            }
            
            if (!changeSelection)
            {
                switch (anArrowKey)
                {
                    case ArrowKey.Left:
                    case ArrowKey.Right:
                        if (m_NavigationTypeHorizontal == NavigationType.NonCircular)
                        {
                            OnMovingSelectionFailed(new MovingSelectionFailedEventArgs(anArrowKey));
                        }
                        break;
                    case ArrowKey.Up:
                    case ArrowKey.Down:
                        if (m_NavigationTypeVertical == NavigationType.NonCircular)
                        {
                            OnMovingSelectionFailed(new MovingSelectionFailedEventArgs(anArrowKey));
                        }
                        break;
                }
            }
            Invalidate();
            return changeSelection;
        }

        /// <summary>
        /// Full click on aKey as if tapped: focuses DestinationControl, runs the press half, pumps
        /// messages, sleeps ClickTimeout milliseconds on the calling thread, runs the release half,
        /// pumps again and takes focus back. Returns false, sending nothing, when there is no
        /// destination or it does not accept focus; a null key passes through both halves without
        /// effect.
        /// </summary>
        public bool PerformClick(Key aKey)
        {
            if( m_DestinationControl == null )
                return false;

            bool hasFocus = m_DestinationControl.Focus();
                
            if (hasFocus)
            {
                OnMouseDownSimulate(aKey);
                Application.DoEvents();
                System.Threading.Thread.Sleep(m_ClickTimeout);
                OnMouseUpSimulate(aKey);
                Application.DoEvents();
                Focus();
            }
            return hasFocus;
        }
        #endregion

        #region private methods
        
        /// <summary>
        /// Draws a rounded border around the navigator's current key from its Rectangle and Radius,
        /// only while the selection is visible, a navigator exists and the color is not
        /// Transparent.
        /// </summary>
        private void DrawSelectionRectangle(Graphics gr)
        {
            if (m_SelectionVisible &&
                m_KeyNavigator != null &&
                m_SelectionColor != Color.Transparent)
            {
                Key key = m_KeyNavigator.CurrentKey;
                if (key != null)
                {
                    DrawingHelperInstance.DrawRoundedRect(gr, key.Rectangle, key.Radius, m_SelectionColor, m_SelectionWidth);
                }
            }
        }

        private DrawingHelper m_DrawingHelperInstance;
        /// <summary>
        /// Created on first use and disposed by MyDispose.
        /// </summary>
        private DrawingHelper DrawingHelperInstance
        {
            get
            {
                if (m_DrawingHelperInstance == null)
                {
                    m_DrawingHelperInstance = new DrawingHelper();
                }
                return m_DrawingHelperInstance;
            }
        }

        #region SetSpecialKeyState
        /// <summary>
        /// Reads the system caps lock state through GetKeyState, treating any non-zero result as
        /// enabled, stores it in m_IsCapsLock and checks or unchecks every CapsLock key to match.
        /// If the native call throws, flag and keys keep their state.
        /// </summary>
        private void SetSpecialKeyState()
        {
            if (KeyboardData == null || KeyboardData.Keys == null)
            {
                return;
            }
            bool capsLockEnabled;
            try
            {
                // get state of the caps lock key from the system
                capsLockEnabled = GetKeyState((int) VirtualKeyMappings.CapsLock) != 0;
            }
            catch (Exception)
            {
                return;
            }
            m_IsCapsLock = capsLockEnabled;
            foreach (Key key in KeyboardData.Keys)
            {
                // update the state
                if (key.SpecialKey == SpecialKey.CapsLock)
                {
                    key.IsChecked = capsLockEnabled;
                }
            }
        }
        #endregion


        /// <summary>
        /// Control that held focus before SetFocusToDestinationControl moved it; RestoreFocus
        /// refocuses it and clears the field.
        /// </summary>
        private Control m_PreviouslyFocusedControl;
        

        #region FindFocusedControl
        /// <summary>
        /// Checks the direct children first, then searches each child's subtree in order, returning
        /// the first focused control found or null.
        /// </summary>
        private static Control FindFocusedControl(Control container)
        {
            foreach (Control childControl in container.Controls)
            {
                if (childControl.Focused)
                {
                    return childControl;
                }
            }

            foreach (Control childControl in container.Controls)
            {
                Control focusedControl = FindFocusedControl(childControl);
                if (focusedControl != null)
                {
                    return focusedControl;
                }
            }

            return null;
        }
        #endregion
        
        /// <summary>
        /// Moves focus only when some control under Parent currently has focus, so RestoreFocus has
        /// a control to return to.
        /// </summary>
        private void SetFocusToDestinationControl()
        {
            if (m_DestinationControl == null)
            {
                return;
            }

            m_PreviouslyFocusedControl = FindFocusedControl(Parent);

            if (m_PreviouslyFocusedControl != null)
            {
                m_DestinationControl.Focus();
            }
        }

        /// <summary>
        /// DoEvents lets the focus change and the sent input be processed before focus is handed
        /// back.
        /// </summary>
        private void RestoreFocus()
        {
            Application.DoEvents();
            if (m_PreviouslyFocusedControl != null)
            {
                m_PreviouslyFocusedControl.Focus();
                m_PreviouslyFocusedControl = null;
            }
        }
        #endregion

        #region protected overrides
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // you have to set it this way to enable drawing selected key 
            if (e.KeyCode == Keys.Up ||
                e.KeyCode == Keys.Down ||
                e.KeyCode == Keys.Left ||
                e.KeyCode == Keys.Right)
            {
                SelectionVisible = true;
            }
            
            // Base.OnKeyDown will handle the key if some controls on form
            // handle it otherwise control will handle it
            base.OnKeyDown(e);

            // Arrow keys move the selection and Enter clicks the selected key through
            // PerformClick; this runs both for real key input and for events raised by the mouse
            // handlers.
            if (e.Handled)
            {
                return;
            }
            switch (e.KeyCode)
            {
                case Keys.Up:
                    MoveSelection(ArrowKey.Up);
                    break;
                case Keys.Down:
                    MoveSelection(ArrowKey.Down);
                    break;
                case Keys.Left:
                    MoveSelection(ArrowKey.Left);
                    break;
                case Keys.Right:
                    MoveSelection(ArrowKey.Right);
                    break;
                case Keys.Enter:
                    PerformClick(SelectedKey);
                    break;
                default:
                    return;
            }
        }
        #endregion
        
        #region IDisposable Members

        /// <summary>
        /// The disposed flag makes repeated calls do nothing; MyDispose and the components
        /// container are freed only when disposing is true.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( !disposed)
            {
                if (disposing)
                {
                    MyDispose();
                }
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                // Release the native unmanaged resources.
                base.Dispose(disposing);
            }
            disposed = true;
        }
        #endregion // IDisposable Members
            
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        }

        #endregion

         
    }
    #endregion
}
