/*
 * Carries the section and key of a changed setting to SettingChanged handlers.
 */
namespace Velledex.Dragon.Utility.Settings {
   using System;

   [Serializable]
   public class SettingChangedEventArgs : EventArgs {
      public string Section { get; private set; }

      public string Key { get; private set; }

      /// <summary>
      /// Leaves Section and Key null. The other constructor requires both to be non-empty, so
      /// NotifySettingChanged throws on an empty section or key.
      /// </summary>
      public SettingChangedEventArgs() {
      }

      public SettingChangedEventArgs(string section, string key) {
         if (string.IsNullOrEmpty(section))
            throw new ArgumentException("The section must not be empty", "section");
         if (string.IsNullOrEmpty(key))
            throw new ArgumentException("The key must not be empty", "key");
         Section = section;
         Key = key;
      }
   }
}
