using System;

namespace Velledex.InPlant.Common.Configurations
{
    /// <summary>
    /// Contains all variables that relate to 'timeout' values.
    /// Currently contains all variables that need to support configurable Dordanor Timeout
    /// </summary>
    public class TimeoutVariables
    {
        #region Private Data

        private const int DFLT_DORDANOR_SHORT_TIMEOUT = 1;
        private const int DFLT_DORDANOR_LONG_TIMEOUT = 2;
        private const int DFLT_DORDANOR_MAX_TIMEOUT = 5;

        private TimeSpan _dordanorCurrentTimeout = new TimeSpan(0, 1, 0);
        private TimeSpan _dordanorShortTimeout = new TimeSpan(0, 2, 0);
        private TimeSpan _dordanorLongTimeout = new TimeSpan(0, 5, 0);

        #endregion

        #region Public Set Get Variable Functions

        /// <summary>
        /// Gets a timeout value.
        /// </summary>
        /// <param name="setTimeout">The timeout.</param>
        /// <param name="configKey">The configuration key.</param>
        /// <returns>The configuration timeout value.</returns>
        public TimeSpan GetTimeout(int setTimeout, string configKey)
        {
            // Fallback in seconds. It is used when reading or converting the setting throws.
            var timeout = 5;

            try
            {
                if (!string.IsNullOrEmpty(configKey))
                {
                    // The config file is reopened on every call, so edits to Dordanor.config take
                    // effect without restarting.
                    var appConfigSettings = new AppConfigSettings(Configuration.Dordanor);
                    // The value is read from the entry named by configKey. If that entry
                    // is missing, GetValue returns null and Convert.ToInt32 turns it into 0, which
                    // gives a zero timeout.
                    timeout = Convert.ToInt32(appConfigSettings.GetValue(configKey));
                }
                else
                {
                    timeout = setTimeout;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // The number is treated as seconds. For example, 30 becomes 00:00:30, and the 5-second
            // fallback becomes 00:00:05.
            return new TimeSpan(0, 0, timeout);
        }

        #region DordanorShortTimeout
        /// <summary>
        /// Sets the DORDANOR request short timeout.
        /// </summary>
        /// <param name="configkey">The configuration key.</param>
        public void SetDordanorRequestShortTimeout(string configkey)
        {
            _dordanorShortTimeout = GetTimeout(DFLT_DORDANOR_SHORT_TIMEOUT, configkey);
        }

        /// <summary>
        /// Sets the DORDANOR request short timeout.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        public void SetDordanorRequestShortTimeout(int timeout)
        {
            // An empty key skips the config read, so the given value is used.
            _dordanorShortTimeout = GetTimeout(timeout, string.Empty);
        }
        #endregion

        #region DordanorLongTimeout
        /// <summary>
        /// Sets the DORDANOR request long timeout.
        /// </summary>
        /// <param name="configkey">The configuration key.</param>
        public void SetDordanorRequestLongTimeout(string configkey)
        {
            _dordanorLongTimeout = GetTimeout(DFLT_DORDANOR_LONG_TIMEOUT, configkey);
        }

        /// <summary>
        /// Sets the DORDANOR request long timeout.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        public void SetDordanorRequestLongTimeout(int timeout)
        {
            _dordanorLongTimeout = GetTimeout(timeout, string.Empty);
        }
        #endregion

        #region DordanorCurrenttimeout
        /// <summary>
        /// Gets the DORDANOR current timeout.
        /// </summary>
        /// <value>
        /// The DORDANOR current timeout.
        /// </value>
        public TimeSpan DordanorCurrentTimeout
        {
            get
            {
                // The file is re-read on each get, so this value is always current and never
                // cached between calls.
                _dordanorCurrentTimeout = GetTimeout(DFLT_DORDANOR_LONG_TIMEOUT, "DordanorDefaultTimeout");
                return _dordanorCurrentTimeout;
            }
        }
        #endregion

        #region DordanorShortTimeout
        /// <summary>
        /// Gets the DORDANOR short timeout.
        /// </summary>
        /// <value>
        /// The DORDANOR short timeout.
        /// </value>
        public TimeSpan DordanorShortTimeout
        {
            get { return _dordanorShortTimeout; }
        }
        #endregion

        #region DordanorLongTimeout
        /// <summary>
        /// Gets the DORDANOR long timeout.
        /// </summary>
        /// <value>
        /// The DORDANOR long timeout.
        /// </value>
        public TimeSpan DordanorLongTimeout
        {
            get { return _dordanorLongTimeout; }
        }
        #endregion

        #endregion

    }
}
