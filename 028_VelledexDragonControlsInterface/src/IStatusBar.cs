using System;
using System.Collections.Generic;
using System.Drawing;
using Velledex.Dragon.Device.Interface;
using Velledex.Dragon.Scheduler.Periodic.Interface;

namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Exposes Invoke, BeginInvoke, EndInvoke and InvokeRequired with the same signatures as
    /// Control, so updates from other threads can be marshalled to the UI thread, as Windows Forms
    /// requires.
    /// </summary>
    public interface IStatusBar
    {
        event EventHandler Closing;

        event EventHandler Opening;

        event EventHandler Exit;

        /// <summary>
        /// Gets or sets the application name.
        /// </summary>
        /// <value>
        /// The application name.
        /// </value>
        string AppName { get; set; }

        BatteryLevel Battery { get; set; }

        BluetoothLevel Bluetooth { get; set; }

        /// <summary>
        /// Gets or sets the time.
        /// </summary>
        DateTime CurrentTime { get; set; }

        /// <summary>
        /// Gets a value indicating whether the interface only manages updates.
        /// </summary>
        /// <value>
        /// <c>true</c> if the interface only manages updates; otherwise, <c>false</c>.
        /// </value>
        bool DynamicMode { get; }

        /// <summary>
        /// Gets value indicating is dynamic updating is required.
        /// </summary>
        /// <value>
        /// <c>true</c> if the interface requires dynamic updating; otherwise, <c>false</c>.
        /// </value>
        bool InvokeRequired { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the status bar is opened.
        /// </summary>
        bool IsOpened { get; set; }

        WiFiLevel WiFi { get; set; }

        /// <summary>
        /// Each glyph is supplied as a list of images keyed by the name that StartGlyph takes.
        /// </summary>
        void LoadGlyph(IDictionary<string, List<Image>> images);

        void StartGlyph(string name, int timePeriod);

        /// <summary>
        /// Adds a TimeSpan duration, which the two-argument overload does not have.
        /// </summary>
        void StartGlyph(string name, int timePeriod, TimeSpan duration);

        void StopGlyph();

        /// <summary>
        /// Collapse the StatusBar.
        /// </summary>
        void Collapse(bool overrideSender = true);

        /// <summary>
        /// Expand the StatusBar.
        /// </summary>
        void Expand();

        object Invoke(Delegate d);

        object Invoke(Delegate method, params object[] args);

        IAsyncResult BeginInvoke(Delegate method);

        IAsyncResult BeginInvoke(Delegate method, params object[] args);

        /// <summary>
        /// Pairs with BeginInvoke: pass it the IAsyncResult that BeginInvoke returned to collect
        /// the result.
        /// </summary>
        object EndInvoke(IAsyncResult asyncResult);

        /// <summary>
        /// Battery, Bluetooth and WiFi also have settable properties of the same level types as
        /// these update methods.
        /// </summary>
        void UpdateBattery(BatteryLevel level);

        void UpdateBluetooth(BluetoothLevel level);

        void UpdateGlyph(int imageIndex, bool showGlyph);

        /// <summary>
        /// Update the Time-elapsed indicator on the status bar.
        /// </summary>
        /// <param name="elapsedTime">Elapsed run time of this app.</param>
        void UpdateClock(DateTime elapsedTime);

        void UpdateWiFi(WiFiLevel level);
    }
}
