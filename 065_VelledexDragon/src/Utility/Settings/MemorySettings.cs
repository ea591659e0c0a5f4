/*
 * Settings are held in memory as a map from section name to key to string value, serving as the
 * storage BaseSettings works through. A write creates a missing section first and then raises a
 * change notice. A read of an absent section or key returns null, but listing the keys of an
 * absent section throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.Dragon.Utility.Settings
{
	public class MemorySettings : BaseSettings
	{
		private readonly Dictionary<string, Dictionary<string, string>> _data;

		public MemorySettings()
		{
			_data = new Dictionary<string, Dictionary<string, string>>();
		}

		public override string[] GetSections()
		{
			return _data.Keys.ToArray<string>();
		}

		public override string[] GetKeys(string sectionName)
		{
			if (!_data.ContainsKey(sectionName))
			{
				throw new ArgumentException("The section is not found", "sectionName");
			}
			return _data[sectionName].Keys.ToArray<string>();
		}

		protected override string ReadValue(string sectionName, string key)
		{
			if (!_data.ContainsKey(sectionName))
			{
				return null;
			}
			if (_data[sectionName].ContainsKey(key))
			{
				return _data[sectionName][key];
			}
			return null;
		}

		protected override void WriteValue(string sectionName, string key, string stringValue)
		{
			if (!_data.ContainsKey(sectionName))
			{
				_data.Add(sectionName, new Dictionary<string, string>());
			}
			_data[sectionName][key] = stringValue;
			// The notice comes after the store, so a handler that reads the setting back sees the
			// new value.
			NotifySettingChanged(sectionName, key);
		}
	}
}
