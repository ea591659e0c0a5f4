/*
 * Stores settings under one registry key, with each section a subkey and each setting a string
 * value inside it. The root key is opened, or created if missing, when the object is built, and it
 * is held until Dispose. Reads and writes open the section subkey per call and close it
 * afterwards. Writes raise SettingChanged through the base class.
 */
namespace Velledex.Dragon.Utility.Settings {
   using Microsoft.Win32;
   using System;

   public class RegistrySettings : BaseSettings, IDisposable {
      public static string RootPath {
         get {
            // The path differs by platform: Windows CE gets a key under Software, other systems
            // one under SOFTWARE\Classes.
            return Environment.OSVersion.Platform == PlatformID.WinCE ? @"HKEY_LOCAL_MACHINE\Software\Velledex_Process_Management\PlatformCommunications" : @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\HCP\Velledex_Process_Management\PlatformCommunications";
         }
      }

      private readonly SecureRegistryKey _key;

      public RegistrySettings(string rootRegistryKey, bool writable = false) {
         if (string.IsNullOrEmpty(rootRegistryKey))
            throw new ArgumentException("The rootRegistryKey name cannot be null", "rootRegistryKey");
         // GetKey returns null only when the key is missing; CreateKey then makes it, and that
         // handle is writable whatever writable says.
         _key = SecureRegistryKey.GetKey(rootRegistryKey, writable) ?? SecureRegistryKey.CreateKey(rootRegistryKey);
      }

      public override string[] GetSections() {
         return _key.GetSubKeyNames();
      }

      public override string[] GetKeys(string sectionName) {
         return GetValueNames(sectionName);
      }

      public string[] GetValueNames(string sectionName) {
         if (sectionName == null)
            throw new ArgumentNullException("sectionName");
         using (SecureRegistryKey secureRegistryKey = _key.OpenSubKey(sectionName, false))
            return secureRegistryKey != null ? secureRegistryKey.GetValueNames() : new string[0];
      }

      public void DeleteValue(string sectionName, string valueName) {
         if (sectionName == null)
            throw new ArgumentNullException("sectionName");
         if (valueName == null)
            throw new ArgumentNullException("valueName");
         // After the null check, this rejects only the empty string. A missing section or value
         // leaves nothing to do.
         if (string.IsNullOrEmpty(valueName))
            throw new ArgumentException("valueName");
         using (SecureRegistryKey secureRegistryKey = _key.OpenSubKey(sectionName, true))
            if (secureRegistryKey != null)
               secureRegistryKey.DeleteValue(valueName);
      }

      public void Dispose() {
         _key.Dispose();
      }

      protected override string ReadValue(string sectionName, string key) {
         SecureRegistryKey secureRegistryKey = _key.OpenSubKey(sectionName, false);
         if (secureRegistryKey == null)
            return null;
         object value;
         try {
            value = secureRegistryKey.GetValue(key); }
         finally {
            secureRegistryKey.Close(); }
         // Non-string values come back through ToString, so a stored DWORD 5 reads as "5".
         return value != null ? value.ToString() : null;
      }

      protected override void WriteValue(string sectionName, string key, string stringValue) {
         // A missing section is created on first write, and the value is always stored as a
         // string.
         SecureRegistryKey secureRegistryKey = _key.OpenSubKey(sectionName, true) ?? _key.CreateSubKey(sectionName);
         secureRegistryKey.SetValue(key, stringValue);
         secureRegistryKey.Close();
         NotifySettingChanged(sectionName, key);
      }
   }
}
