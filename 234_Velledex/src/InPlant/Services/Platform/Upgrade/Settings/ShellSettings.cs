/*
 * Keeps settings in memory in a dictionary filled by AddValue and keyed by key alone; every read
 * ignores sectionName apart from its null check. Reads return stored objects as they are, without
 * conversion, and SettingChanged is raised only through NotifySettingChanged.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade.Settings {
   using Velledex.Dragon.Utility.Settings;
   using System;
   using System.Collections.Generic;

   public class ShellSettings : ISettings {
      private readonly Dictionary<string, object> values;

      public ShellSettings() {
         values = new Dictionary<string, object>();
      }

      public event EventHandler<SettingChangedEventArgs> SettingChanged;

      /// <summary>
      /// Returns an empty string for any non-null arguments without consulting values.
      /// </summary>
      public object ReadValue(string sectionName, string key, SettingsValueKind valueKind) {
         if (sectionName == null)
            throw new ArgumentNullException("sectionName");
         if (key == null)
            throw new ArgumentNullException("key");
         return string.Empty;
      }

      public void AddValue<T>(string key, T value) {
         if (key == null)
            throw new ArgumentNullException("key");
         // Dictionary.Add throws ArgumentException on a duplicate key, so each key can be added
         // once.
         values.Add(key, value);
      }

      public T ReadValue<T>(string sectionName, string key) {
         if (sectionName == null)
            throw new ArgumentNullException("sectionName");
         if (key == null)
            throw new ArgumentNullException("key");
         // A missing key throws ArgumentNullException naming key, not a lookup exception. The
         // final cast throws InvalidCastException if the stored object is not a T, for example an
         // int read as double.
         if (!values.ContainsKey(key)) {
            throw new ArgumentNullException("key");
         }
         object value;
         values.TryGetValue(key, out value);
         return (T) value;
      }

      public object ReadValue(string sectionName, string key, SettingsValueKind valueKind, object defaultValue) {
         if (sectionName == null)
            throw new ArgumentNullException("sectionName");
         if (key == null) throw new ArgumentNullException("key");
         if (defaultValue == null) throw new ArgumentNullException("defaultValue");
         object value;
         // valueKind is not used here. The stored object is returned unconverted, and the default
         // is returned only when the key is absent.
         if (!values.TryGetValue(key, out value))
            return defaultValue;
         return value;
      }

      public T ReadValue<T>(string sectionName, string key, T defaultValue) {
         SettingsValueKind valueKind;
         if (typeof(T) == typeof(bool))
            valueKind = SettingsValueKind.Boolean;
         else if (typeof(T) == typeof(double))
            valueKind = SettingsValueKind.Double;
         else if (typeof(T) == typeof(int))
            valueKind = SettingsValueKind.Integer;
         else if (typeof(T) == typeof(string))
            valueKind = SettingsValueKind.String;
         else
            throw new NotSupportedException(string.Format("The specified type {0} is not valid", typeof(T)));
         // The type check limits T to bool, double, int or string, even though the stored object
         // is not converted to match.
         return (T) ReadValue(sectionName, key, valueKind, defaultValue);
      }

      public string ReadStringValue(string sectionName, string key) {
         return this.ReadValue<string>(sectionName, key);
      }

      protected void NotifySettingChanged(string section, string key) {
         var local = SettingChanged;
         if (local == null)
            return;
         local(this, new SettingChangedEventArgs(section, key));
      }
   }
}
