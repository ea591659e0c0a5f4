/*
 * Wraps a Microsoft.Win32 RegistryKey, remembers whether it was opened for writing and refuses
 * writes on read-only handles. Static factories resolve a full path such as
 * HKEY_LOCAL_MACHINE\Software\X to one of four hives and open or create the key below it,
 * returning null when opening finds nothing. Instance calls first check that the wrapper has not
 * been disposed, then forward to the wrapped key. Subkeys come back as new wrappers that the
 * caller owns and must dispose.
 */
namespace Velledex.Dragon.Utility
{
   using System;
   using Microsoft.Win32;

   public class SecureRegistryKey : IDisposable
   {
      private RegistryKey _key;

      public bool Writable { get; private set; }

      /// <summary>
      /// Strips the hive name and any leading backslashes before opening. For example,
      /// HKEY_CURRENT_USER\Software\A loses its 17-character prefix and opens Software\A under
      /// CurrentUser. Returns null when the subkey is missing, while a path naming none of the four
      /// hives throws.
      /// </summary>
      public static SecureRegistryKey GetKey(string keyName, bool writable = false)
      {
         if (string.IsNullOrEmpty(keyName))
            throw new ArgumentException("The key name cannot be null", "keyName");

         if (keyName.HasPrefix(Registry.ClassesRoot.Name))
            return SecureRegistryKey.ClassesRoot(keyName.Remove(0, Registry.ClassesRoot.Name.Length).TrimStart('\\'), writable);

         if (keyName.HasPrefix(Registry.CurrentUser.Name))
            return SecureRegistryKey.CurrentUser(keyName.Remove(0, Registry.CurrentUser.Name.Length).TrimStart('\\'), writable);

         if (keyName.HasPrefix(Registry.LocalMachine.Name))
            return SecureRegistryKey.LocalMachine(keyName.Remove(0, Registry.LocalMachine.Name.Length).TrimStart('\\'), writable);

         if (keyName.HasPrefix(Registry.Users.Name))
            return SecureRegistryKey.Users(keyName.Remove(0, Registry.Users.Name.Length).TrimStart('\\'), writable);

         throw new ArgumentException("Unknown registry root key", "keyName");
      }

      /// <summary>
      /// Splits at the first backslash into hive and subpath, then creates the subpath under a
      /// writable handle to the hive, so the result is always writable. The name needs at least one
      /// backslash once trailing ones are trimmed; otherwise IndexOf gives -1 and Substring throws
      /// ArgumentOutOfRangeException.
      /// </summary>
      public static SecureRegistryKey CreateKey(string keyName)
      {
         if (string.IsNullOrEmpty(keyName))
            throw new ArgumentException("The key name cannot be null", "keyName");

         keyName = keyName.TrimEnd('\\');

         var part0pos = keyName.IndexOf('\\');
         var part0 = keyName.Substring(0, part0pos);
         var part1 = keyName.Substring(part0pos + 1);
         if (part0.Cmp(Registry.ClassesRoot.Name))
            return SecureRegistryKey.ClassesRoot(string.Empty, true).CreateSubKey(part1);
         if (part0.Cmp(Registry.CurrentUser.Name))
            return SecureRegistryKey.CurrentUser(string.Empty, true).CreateSubKey(part1);
         if (part0.Cmp(Registry.LocalMachine.Name))
            return SecureRegistryKey.LocalMachine(string.Empty, true).CreateSubKey(part1);
         if (part0.Cmp(Registry.Users.Name))
            return SecureRegistryKey.Users(string.Empty, true).CreateSubKey(part1);

         throw new ArgumentException("Unknown registry root key", "keyName");
      }

      /// <summary>
      /// Works on a full path through Registry.SetValue without opening a wrapper, so the Writable
      /// flag plays no part.
      /// </summary>
      public static void SetValue(string keyName, string valueName, object value)
      {
         Registry.SetValue(keyName, valueName, value);
      }

      public static object GetValue(string keyName, string valueName, object defaultValue)
      {
         // Registry.GetValue returns null when the key itself is missing, so the coalesce makes
         // the default cover that case too.
         return Registry.GetValue(keyName, valueName, defaultValue) ?? defaultValue;
      }

      public void DeleteValue(string valueName)
      {
         // A missing value is ignored rather than raising an exception.
         _key.DeleteValue(valueName, throwOnMissingValue: false);
      }

      /// <summary>
      /// An empty name opens the hive itself, and CreateKey relies on this to get a writable root
      /// handle. The other three hive factories follow the same pattern.
      /// </summary>
      public static SecureRegistryKey LocalMachine(string name, bool writable = false)
      {
         if (name == null)
            throw new ArgumentNullException("name");

         RegistryKey registryKey = global::Microsoft.Win32.Registry.LocalMachine.OpenSubKey(name, writable);
         return registryKey != null ? new SecureRegistryKey(registryKey, writable) : null;

      }

      public static SecureRegistryKey ClassesRoot(string name, bool writable = false)
      {
         if (name == null)
            throw new ArgumentNullException("name");

         RegistryKey registryKey = global::Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(name, writable);
         return registryKey != null ? new SecureRegistryKey(registryKey, writable) : null;

      }

      public static SecureRegistryKey CurrentUser(string name, bool writable = false)
      {
         if (name == null)
            throw new ArgumentNullException("name");

         RegistryKey registryKey = global::Microsoft.Win32.Registry.CurrentUser.OpenSubKey(name, writable);
         return registryKey != null ? new SecureRegistryKey(registryKey, writable) : null;

      }

      public static SecureRegistryKey Users(string name, bool writable = false)
      {
         if (name == null)
            throw new ArgumentNullException("name");

         RegistryKey registryKey = global::Microsoft.Win32.Registry.Users.OpenSubKey(name, writable);
         return registryKey != null ? new SecureRegistryKey(registryKey, writable) : null;

      }

      private SecureRegistryKey(RegistryKey key, bool writable)
      {
         Writable = writable;
         _key = key;
      }

      public void SetValue(string name, object value)
      {
         EnsureNotDisposed();

         // Writes are refused here rather than left to the registry, so a read-only wrapper fails
         // with InvalidOperationException.
         if (!Writable)
            throw new InvalidOperationException("Unable to write to the readonly RegistryKey");

         _key.SetValue(name, value);
      }

      public void SetValue(string name, object value, RegistryValueKind valueKind)
      {
         EnsureNotDisposed();

         if (!Writable)
            throw new InvalidOperationException("Unable to write to the readonly RegistryKey");

         _key.SetValue(name, value, valueKind);
      }

      public object GetValue(string name)
      {
         EnsureNotDisposed();

         return _key.GetValue(name);
      }

      public object GetValue(string name, object defaultValue)
      {
         EnsureNotDisposed();

         return _key.GetValue(name, defaultValue);
      }

      public SecureRegistryKey OpenSubKey(string name, bool writable)
      {
         EnsureNotDisposed();

         if (name == null)
            throw new ArgumentNullException("name");

         RegistryKey registryKey = _key.OpenSubKey(name, writable);
         // The child wrapper's Writable follows the argument, not this key's own flag.
         return registryKey != null ? new SecureRegistryKey(registryKey, writable) : null;
      }

      public string[] GetSubKeyNames()
      {
         EnsureNotDisposed();
         // On any exception the read is tried once more; if that also fails, the second exception
         // propagates.
         try { return _key.GetSubKeyNames(); }
         catch (Exception) { return _key.GetSubKeyNames(); }
      }

      public string[] GetValueNames()
      {
         EnsureNotDisposed();
         try { return _key.GetValueNames(); }
         catch (Exception) { return _key.GetValueNames(); }
      }

      public SecureRegistryKey CreateSubKey(string subkey)
      {
         EnsureNotDisposed();

         if (subkey == null)
            throw new ArgumentNullException("subkey");

         // An empty subkey returns this same instance, so disposing the result also disposes this
         // wrapper.
         if (subkey.Length == 0)
            return this;

         // The registry's CreateSubKey opens the key if it already exists, so the result is
         // writable either way.
         return new SecureRegistryKey(_key.CreateSubKey(subkey), true);
      }

      public void DeleteSubKey(string subkey, bool throwOnMissingSubKey)
      {
         EnsureNotDisposed();

         if (subkey == null)
            throw new ArgumentNullException("subkey");

         _key.DeleteSubKey(subkey, throwOnMissingSubKey);
      }

      public void DeleteSubKeyTree(string subkey)
      {
         EnsureNotDisposed();

         if (subkey == null)
            throw new ArgumentNullException("subkey");

         _key.DeleteSubKeyTree(subkey);
      }

      public void Dispose()
      {
         // Clearing _key marks the wrapper disposed; a second Dispose throws
         // ObjectDisposedException from this check.
         EnsureNotDisposed();
         _key.Dispose();
         _key = null;
      }

      public void Close()
      {
         // Releases the handle but, unlike Dispose, leaves _key set. RegistrySettings calls this
         // on subkey wrappers it drops straight after.
         _key.Close();
      }

      private void EnsureNotDisposed()
      {
         if (_key == null)
            throw new ObjectDisposedException("SecureRegistryKey");
      }
   }
}
