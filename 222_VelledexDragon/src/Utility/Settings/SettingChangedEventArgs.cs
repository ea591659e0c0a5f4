namespace Velledex.Dragon.Utility.Settings
{
  using System;

  /// <summary>
  /// Defines a settings changed event argument
  /// </summary>
  [Serializable]
  public class SettingChangedEventArgs : EventArgs
  {
    /// <summary>
    /// Gets the section that was added, removed or modified
    /// </summary>
    public string Section { get; private set; }

    /// <summary>
    /// Gets the key that was added, removed or modified
    /// </summary>
    public string Key { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="SettingChangedEventArgs"/> class.
    /// </summary>
    public SettingChangedEventArgs()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SettingChangedEventArgs"/> class.
    /// </summary>
    /// <param name="section">Section that's changed</param>
    /// <param name="key">Key that's changed</param>
    public SettingChangedEventArgs(string section, string key)
    {
      // Both values must be non-empty, so a change is always reported for a concrete section/key
      // pair. The parameterless constructor skips this check and leaves Section and Key null.
      if (string.IsNullOrEmpty(section))
      {
        throw new ArgumentException("The section must not be empty", "section");
      }

      if (string.IsNullOrEmpty(key))
      {
        throw new ArgumentException("The key must not be empty", "key");
      }

      // The setters are private, so these values cannot change after construction.
      this.Section = section;
      this.Key = key;
    }
  }
}
