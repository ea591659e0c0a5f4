using System;

namespace Velledex.Dragon.Utility.Settings
{
  /// <summary>
  /// This enum is used as a parameter to indicate that a particular value type was requested in a
  /// get setting request made from a client connected to the Settings Service.
  /// </summary>
  public enum SettingsValueKind : int
  {
    /// <summary>
    /// Indicates a Boolean value type 
    /// </summary>
    Boolean,
    
    /// <summary>
    /// Indicates a Double value type 
    /// </summary>
    Double,
    
    /// <summary>
    /// Indicates a Integer value type 
    /// </summary>
    Integer,
    
    /// <summary>
    /// Indicates a String value type 
    /// </summary>
    String,
  }

  /// <summary>
  /// This interface is used to read values from the settings storage location.
  /// </summary>
  public interface ISettings
  {
    /// <summary>
    /// Reads the value of the specified section/key pair.
    /// </summary>
    /// <param name="sectionName">Section name</param>
    /// <param name="key">Key name</param>
    /// <param name="valueKind">Kind of value</param>
    /// <returns>The value of the specified section/key pair.</returns>
    object ReadValue(string sectionName, string key, SettingsValueKind valueKind);

    /// <summary>
    /// Reads the value of the specified section/key pair.
    /// </summary>
    /// <param name="sectionName">Section name</param>
    /// <param name="key">Key name</param>
    /// <returns>The value of the specified section/key pair.</returns>
    T ReadValue<T>(string sectionName, string key);

    /// <summary>
    /// Reads the value of the specified section/key pair.
    /// </summary>
    /// <param name="sectionName">Section name</param>
    /// <param name="key">Key name</param>
    /// <param name="valueKind">Kind of value</param>
    /// <param name="defaultValue">Default value to be returned if the value is not found</param>
    /// <returns>The value of the specified section/key pair.</returns>
    object ReadValue(string sectionName, string key, SettingsValueKind valueKind, object defaultValue);

    /// <summary>
    /// Reads the value of the specified section/key pair.
    /// </summary>
    /// <param name="sectionName">Section name</param>
    /// <param name="key">Key name</param>
    /// <param name="defaultValue">Default value to be returned if the value is not found</param>
    /// <returns>The value of the specified section/key pair.</returns>
    T ReadValue<T>(string sectionName, string key, T defaultValue);

    /// <summary>
    /// Fires when a setting value changes
    /// </summary>
    event EventHandler<SettingChangedEventArgs> SettingChanged;
  }

  /// <summary>
  /// This interface is used to enumerate the sections and keys in the settings service instance.
  /// </summary>
  public interface ISettingsEnumerator
  {
    /// <summary>
    /// Gets a list of sections in the settings service instance.
    /// </summary>
    /// <returns>A string array of section names.</returns>
    string[] GetSections();

    /// <summary>
    /// Gets a list of keys in the class specified by the section parameter.
    /// </summary>
    /// <param name="sectionName">Section name</param>
    /// <returns>A string array of key names.</returns>
    string[] GetKeys(string sectionName);
  }

  /// <summary>
  /// This interface is used remotely to send setting notifications to the client.
  /// </summary>
  public interface ISettingsRemote
  {
    /// <summary>
    /// Fires when a setting value changes
    /// </summary>
    event EventHandler<SettingChangedEventArgs> SettingChanged;

    /// <summary>
    /// Reads the value of the specified section/key pair synchronously.
    /// </summary>
    /// <param name="sectionName">Section name</param>
    /// <param name="key">Key name</param>
    /// <returns>The value of the specified section/key pair.</returns>
    string ReadStringValue(string sectionName, string key);
  }

  /// <summary>
  /// This interface is used to write settings to the settings storage location
  /// </summary>
  public interface ISettingsWriter
  {
    /// <summary>
    /// Writes the value of the specified section/key pair.
    /// </summary>
    /// <param name="sectionName">Section name</param>
    /// <param name="key">Key name</param>
    /// <param name="valueKind">Boolean, Integer, Double, or String (default is String)</param>
    /// <param name="value">New value that will be written to the settings storage.</param>
    void WriteValue(string sectionName, string key, SettingsValueKind valueKind, object value);
  }
}
