/*
 * Wraps a Microsoft.Win32 RegistryKey in a disposable object that remembers whether it was opened
 * writable and rejects writes when it was not. Full key paths are resolved by testing them against
 * each hive name and then opening the remaining path under the matching Registry root. CreateKey
 * instead splits the path at the first backslash and creates the rest under a writable root.
 * Instance methods first call EnsureNotDisposed. Dispose clears the wrapped key so that later
 * calls throw ObjectDisposedException. The static SetValue and GetValue work on full paths through
 * Registry directly and never create a wrapper.
 */
using System;
using Velledex.Dragon.Utility;
using Microsoft.Win32;

namespace Velledex.Dragon.Utility
{
	public class SecureRegistryKey : IDisposable
	{
		private RegistryKey _key;

		/// <summary>
		/// Strips the matched hive name and any leading backslashes, so
		/// "HKEY_CURRENT_USER\Software\X" opens "Software\X" under CurrentUser. A bare hive name
		/// leaves an empty path, which opens the hive itself. A missing key comes back as null.
		/// </summary>
		public static SecureRegistryKey GetKey(String keyName, bool writable = false)
		{
			if (string.IsNullOrEmpty(keyName))
			{
				throw new ArgumentException("The key name cannot be null", "keyName");
			}
			if (keyName.HasPrefix(Registry.ClassesRoot.Name))
			{
				return ClassesRoot(keyName.Remove(0, Registry.ClassesRoot.Name.Length).TrimStart('\\'), writable);
			}
			if (keyName.HasPrefix(Registry.CurrentUser.Name))
			{
				return CurrentUser(keyName.Remove(0, Registry.CurrentUser.Name.Length).TrimStart('\\'), writable);
			}
			if (keyName.HasPrefix(Registry.LocalMachine.Name))
			{
				return LocalMachine(keyName.Remove(0, Registry.LocalMachine.Name.Length).TrimStart('\\'), writable);
			}
			if (keyName.HasPrefix(Registry.Users.Name))
			{
				return Users(keyName.Remove(0, Registry.Users.Name.Length).TrimStart('\\'), writable);
			}
			throw new ArgumentException("Unknown registry root key", "keyName");
		}

		public static SecureRegistryKey CreateKey(String keyName)
		{
			if (string.IsNullOrEmpty(keyName))
			{
				throw new ArgumentException("The key name cannot be null", "keyName");
			}
			// Trailing backslashes are trimmed first, so "HKEY_LOCAL_MACHINE\Software\A\" splits
			// into root "HKEY_LOCAL_MACHINE" and path "Software\A". A name with no backslash makes
			// IndexOf return -1, and Substring then throws ArgumentOutOfRangeException.
			keyName = keyName.TrimEnd('\\');
			int firstSlash = keyName.IndexOf('\\');
			string rootKeyName = keyName.Substring(0, firstSlash);
			string relativeKeyPath = keyName.Substring(firstSlash + 1);
			if (rootKeyName.Cmp(Registry.ClassesRoot.Name))
			{
				// The hive is opened writable with an empty path so that CreateSubKey can create
				// or open the relative path beneath it.
				return ClassesRoot(String.Empty, true).CreateSubKey(relativeKeyPath);
			}
			if (rootKeyName.Cmp(Registry.CurrentUser.Name))
			{
				return CurrentUser(String.Empty, true).CreateSubKey(relativeKeyPath);
			}
			if (rootKeyName.Cmp(Registry.LocalMachine.Name))
			{
				return LocalMachine(String.Empty, true).CreateSubKey(relativeKeyPath);
			}
			if (rootKeyName.Cmp(Registry.Users.Name))
			{
				return Users(String.Empty, true).CreateSubKey(relativeKeyPath);
			}
			throw new ArgumentException("Unknown registry root key", "keyName");
		}

		public static void SetValue(String keyName, String valueName, object value)
		{
			// Takes a full key path, including the hive name, and writes through Registry without
			// checking any Writable flag.
			Registry.SetValue(keyName, valueName, value);
		}

		public static object GetValue(String keyName, String valueName, object defaultValue)
		{
			// Registry.GetValue returns null when the key itself is missing, so the ?? also yields
			// defaultValue in that case, not only when the value is missing.
			return Registry.GetValue(keyName, valueName, defaultValue) ?? defaultValue;
		}

		public void DeleteValue(String valueName)
		{
			// Passing false makes a missing value a no-op rather than an exception.
			_key.DeleteValue(valueName, false);
		}

		/// <summary>
		/// Each hive factory returns null instead of a wrapper when the subkey does not exist, so
		/// callers must test the result. A null name is rejected, but an empty name opens the hive
		/// root.
		/// </summary>
		public static SecureRegistryKey LocalMachine(String name, bool writable = false)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			RegistryKey key = Registry.LocalMachine.OpenSubKey(name, writable);
			if (key == null)
			{
				return null;
			}
			return new SecureRegistryKey(key, writable);
		}

		public static SecureRegistryKey ClassesRoot(String name, bool writable = false)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			RegistryKey key = Registry.ClassesRoot.OpenSubKey(name, writable);
			if (key == null)
			{
				return null;
			}
			return new SecureRegistryKey(key, writable);
		}

		public static SecureRegistryKey CurrentUser(String name, bool writable = false)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			RegistryKey key = Registry.CurrentUser.OpenSubKey(name, writable);
			if (key == null)
			{
				return null;
			}
			return new SecureRegistryKey(key, writable);
		}

		public static SecureRegistryKey Users(String name, bool writable = false)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			RegistryKey key = Registry.Users.OpenSubKey(name, writable);
			if (key == null)
			{
				return null;
			}
			return new SecureRegistryKey(key, writable);
		}

		private SecureRegistryKey(RegistryKey key, bool writable)
		{
			// Records the access that was requested at open time; the two instance SetValue
			// overloads check it before touching the registry.
			Writable = writable;
			_key = key;
		}

		public bool Writable { get; private set; }

		public void SetValue(String name, Object value)
		{
			EnsureNotDisposed();
			if (!Writable)
			{
				throw new InvalidOperationException("Unable to write to the readonly RegistryKey");
			}
			_key.SetValue(name, value);
		}

		public void SetValue(String name, Object value, RegistryValueKind valueKind)
		{
			EnsureNotDisposed();
			if (!Writable)
			{
				throw new InvalidOperationException("Unable to write to the readonly RegistryKey");
			}
			_key.SetValue(name, value, valueKind);
		}

		public object GetValue(string name)
		{
			EnsureNotDisposed();
			return _key.GetValue(name);
		}

		public object GetValue(string name, Object defaultValue)
		{
			EnsureNotDisposed();
			return _key.GetValue(name, defaultValue);
		}

		public SecureRegistryKey OpenSubKey(String name, bool writable)
		{
			EnsureNotDisposed();
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			RegistryKey result = _key.OpenSubKey(name, writable);
			if (result == null)
			{
				return null;
			}
			// The child wrapper takes the writable flag passed here, not the parent's.
			return new SecureRegistryKey(result, writable);
		}

		public String[] GetSubKeyNames()
		{
			EnsureNotDisposed();
			// If the first enumeration throws, the exception is dropped and the call is made once
			// more, so only a second failure reaches the caller.
			try
			{
				return _key.GetSubKeyNames();
			}
			catch (Exception)
			{
			}
			return _key.GetSubKeyNames();
		}

		public String[] GetValueNames()
		{
			EnsureNotDisposed();
			// Uses the same single retry as GetSubKeyNames.
			try
			{
				return _key.GetValueNames();
			}
			catch (Exception)
			{
			}
			return _key.GetValueNames();
		}

		public SecureRegistryKey CreateSubKey(String subkey)
		{
			EnsureNotDisposed();
			if (subkey == null)
			{
				throw new ArgumentNullException("subkey");
			}
			if (subkey.Length == 0)
			{
				// An empty name returns this same instance, so disposing the result also disposes
				// this key.
				return this;
			}
			// The key returned by CreateSubKey is opened for writing, hence the true flag.
			return new SecureRegistryKey(_key.CreateSubKey(subkey), true);
		}

		public void DeleteSubKey(String subkey, bool throwOnMissingSubKey)
		{
			EnsureNotDisposed();
			if (subkey == null)
			{
				throw new ArgumentNullException("subkey");
			}
			_key.DeleteSubKey(subkey, throwOnMissingSubKey);
		}

		public void DeleteSubKeyTree(String subkey)
		{
			EnsureNotDisposed();
			if (subkey == null)
			{
				throw new ArgumentNullException("subkey");
			}
			_key.DeleteSubKeyTree(subkey);
		}

		public void Dispose()
		{
			// The guard runs first, so a second Dispose throws ObjectDisposedException. Nulling
			// _key afterwards is what makes the guard fail on later calls.
			EnsureNotDisposed();
			((IDisposable)_key).Dispose();
			_key = null;
		}

		public void Close()
		{
			_key.Close();
		}

		private void EnsureNotDisposed()
		{
			if (_key == null)
			{
				throw new ObjectDisposedException("SecureRegistryKey");
			}
		}
	}
}
