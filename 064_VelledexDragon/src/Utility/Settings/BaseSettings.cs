/*
 * Typed settings access is layered over a string-only store: subclasses supply the raw storage
 * through GetSections, GetKeys and the protected string ReadValue and WriteValue, and this class
 * converts between those strings and bool, double, int or string values. Reads pass through
 * argument checks, then the protected ReadValue, then ConvertToObject. Writes pass through
 * ConvertToString, then the protected WriteValue. Doubles are converted with en-US culture both
 * ways, so stored text does not depend on the machine's culture. SettingChanged is raised only
 * when a subclass calls NotifySettingChanged.
 */
using System;
using Velledex.Dragon.Utility.Log;
using System.Globalization;

namespace Velledex.Dragon.Utility.Settings
{
    public abstract class BaseSettings : ISettings, ISettingsWriter, ISettingsEnumerator, ISettingsRemote
    {
        public abstract string[] GetSections();
        public abstract string[] GetKeys(string sectionName);

        /// <summary>
        /// Implementations must return null for an absent section-key pair, because the public
        /// overloads treat null as "missing" and either throw or fall back to the default.
        /// </summary>
        protected abstract string ReadValue(string sectionName, string key);
        protected abstract void WriteValue(string sectionName, string key, string stringValue);
        /// <summary>
        /// Returns null when parsing fails, because FormatException and OverflowException are
        /// swallowed, and also for an unlisted kind; callers treat that null as a type mismatch.
        /// The caller must pass a non-null string, since the Boolean branch reads its Length.
        /// </summary>
        static object ConvertToObject(string stringValue, SettingsValueKind valueKind)
        {
            object value = null;

            try
            {
                switch (valueKind)
                {
                    case SettingsValueKind.Boolean:
                        // A single digit goes through an integer, so "0" gives false and "1" to
                        // "9" give true. Any other text must be a boolean literal: "True" parses,
                        // while "10" or "yes" raise FormatException and end as null.
                        if(stringValue.Length == 1 && Char.IsDigit(stringValue[0]))
                        {
                            value = Convert.ToBoolean(Convert.ToInt32(stringValue));
                        }
                        else
                        {
                            value = Convert.ToBoolean(stringValue);
                        }
                        break;
                    case SettingsValueKind.Double:
                        value = Convert.ToDouble(stringValue, new CultureInfo("en-US"));
                        break;
                    case SettingsValueKind.Integer:
                        // Out-of-range text such as "3000000000" raises OverflowException, so the
                        // method yields null rather than a wrapped value.
                        value = Convert.ToInt32(stringValue);
                        break;
                    case SettingsValueKind.String:
                        value = stringValue;
                        break;
                }
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
            return value;
        }
        /// <summary>
        /// The value is formatted first and the text is thrown away unless the runtime type exactly
        /// matches the kind. For example, a boxed int 5 with Double returns null and is not
        /// widened; a bool true becomes "True", which ConvertToObject reads back.
        /// </summary>
        static string ConvertToString(object value, SettingsValueKind valueKind)
        {
            var stringValue = Convert.ToString(value, new CultureInfo("en-US"));

            switch (valueKind)
            {
                case SettingsValueKind.Boolean:
                    if (!(value is bool))
                    {
                        stringValue = null;
                    }
                    break;
                case SettingsValueKind.Double:
                    if (!(value is double))
                    {
                        stringValue = null;
                    }
                    break;
                case SettingsValueKind.Integer:
                    if (!(value is int))
                    {
                        stringValue = null;
                    }
                    break;
                case SettingsValueKind.String:
                    if (!(value is string))
                    {
                        stringValue = null;
                    }
                    break;
            }

            return stringValue;
        }

        #region ISettings Implementation

        public event EventHandler<SettingChangedEventArgs> SettingChanged;

        #endregion

        #region ISettingsReader Implementation

        /// <summary>
        /// Both failures throw ArgumentException: a missing pair is logged as a warning first and
        /// has no parameter name, while an unparsable value names "valueKind".
        /// </summary>
        public object ReadValue(string sectionName, string key, SettingsValueKind valueKind)
        {
            if (sectionName == null)
            {
                throw new ArgumentNullException("sectionName");
            }
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            var stringValue = ReadValue(sectionName, key);
            if (stringValue == null)
            {
                var message = string.Format("The specified section-key pair {0}\\{1} does not exist", sectionName, key);
                LogManager.Logger.Warn(message);
                throw new ArgumentException(message);
            }

            var value = ConvertToObject(stringValue, valueKind);
            if (value == null)
            {
                throw new ArgumentException(
                    string.Format("The specified type {0} does not match the type of the contained value: {1}", valueKind, stringValue),
                    "valueKind");
            }

            return value;
        }

        /// <summary>
        /// Only bool, double, int and string are mapped; any other T, such as long, throws
        /// NotSupportedException before storage is touched. The boxed result's type always equals T
        /// here, so the cast unboxes directly.
        /// </summary>
        public T ReadValue<T>(string sectionName, string key)
        {
            SettingsValueKind valueKind;

            if (typeof(T) == typeof(bool))
            {
                valueKind = SettingsValueKind.Boolean;
            }
            else if (typeof(T) == typeof(double))
            {
                valueKind = SettingsValueKind.Double;
            }
            else if (typeof(T) == typeof(int))
            {
                valueKind = SettingsValueKind.Integer;
            }
            else if (typeof(T) == typeof(string))
            {
                valueKind = SettingsValueKind.String;
            }
            else
            {
                throw new NotSupportedException(string.Format("The specified type {0} is not valid", typeof(T)));
            }

            T value = (T)ReadValue(sectionName, key, valueKind);
            return value;
        }

        /// <summary>
        /// When the pair is absent, defaultValue is returned unchanged, without conversion or a
        /// check against valueKind. Because a null default is rejected, a successful call never
        /// returns null.
        /// </summary>
        public object ReadValue(string sectionName, string key, SettingsValueKind valueKind, object defaultValue)
        {
            if (sectionName == null)
            {
                throw new ArgumentNullException("sectionName");
            }
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            if (defaultValue == null)
            {
                throw new ArgumentNullException("defaultValue");
            }

            object value;

            string stringValue = ReadValue(sectionName, key);
            if (stringValue == null)
            {
                value = defaultValue;
            }
            else
            {
                value = ConvertToObject(stringValue, valueKind);
                if (value == null)
                {
                    throw new ArgumentException(
                        string.Format("The specified type {0} does not match the type of the contained value: {1}", valueKind, stringValue),
                        "valueKind");
                }
            }
            return value;
        }

        /// <summary>
        /// For T string, a null default reaches the object overload as null and is rejected there
        /// with ArgumentNullException.
        /// </summary>
        public T ReadValue<T>(string sectionName, string key, T defaultValue)
        {
            SettingsValueKind valueKind;

            if (typeof(T) == typeof(bool))
            {
                valueKind = SettingsValueKind.Boolean;
            }
            else if (typeof(T) == typeof(double))
            {
                valueKind = SettingsValueKind.Double;
            }
            else if (typeof(T) == typeof(int))
            {
                valueKind = SettingsValueKind.Integer;
            }
            else if (typeof(T) == typeof(string))
            {
                valueKind = SettingsValueKind.String;
            }
            else
            {
                throw new NotSupportedException(string.Format("The specified type {0} is not valid", typeof(T)));
            }

            T value = (T)ReadValue(sectionName, key, valueKind, defaultValue);
            return value;
        }

        /// <summary>
        /// Uses the overload without a default, so a missing pair throws instead of returning null.
        /// </summary>
        public string ReadStringValue(string sectionName, string key)
        {
            return ReadValue<string>(sectionName, key);
        }

        #endregion

        #region ISettingsWriter Implementation

        public void WriteValue(string sectionName, string key, SettingsValueKind valueKind, object value)
        {
            if (sectionName == null)
            {
                throw new ArgumentNullException("sectionName");
            }
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Conversion is checked before the store is written, so a kind mismatch leaves stored
            // data unchanged.
            var stringValue = ConvertToString(value, valueKind);
            if (stringValue == null)
            {
                throw new ArgumentException(
                    string.Format("The specified type {0} does not match the type of the specified value: {1}", valueKind, value),
                    "valueKind");
            }

            // SettingChanged is not raised here; subclasses decide when to call
            // NotifySettingChanged.
            WriteValue(sectionName, key, stringValue);
        }

        #endregion

        #region Notifier and Notifications

        protected void NotifySettingChanged(string section, string key)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a NullReferenceException.
            var ev = SettingChanged;
            if (ev != null)
            {
                ev(this, new SettingChangedEventArgs(section, key));
            }
        }

        #endregion
    }
}
