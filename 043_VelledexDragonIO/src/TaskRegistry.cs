/*
 * Keeps one registry record per hosted task under HKEY_LOCAL_MACHINE, in a subkey named by the
 * task's GUID in "N" format, and turns those records into ApplicationTaskRegistry or
 * ServiceTaskRegistry objects. Register writes the full record and UnRegister deletes it. Setting
 * ProcessId, Start or State writes that one value straight to the record, but only once the subkey
 * exists. Static members read or change every record at once, while instance members work on the
 * subkey for their own UniqueId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Dragon.IO.Interface;
using Velledex.Dragon.Common.Interface;
using Velledex.Dragon.Runtime.Interface;
using Microsoft.Win32;

namespace Velledex.Dragon.IO
{
  public abstract class TaskRegistry : DragonRegistry, ITaskRegistry
  {
    protected const string RuntimeHostName = "velledex.dragon.runtime.host.exe";
    private string _assembly;
    private string _file;
    protected const string ApplicationKindValue = "ApplicationKind";
    protected const string ArgumentsValue = "Arguments";
    private const string AssemblyValue = "Assembly";
    protected const string DisplayValue = "Display";
    protected const string EntryPointValue = "Entry";
    private const string FileValue = "File";
    private const string GuidValue = "Guid";
    private const string KindValue = "HostKind";
    protected const string FocusedImageValue = "FocusedImage";
    protected const string NormalImageValue = "NormalImage";
    protected const string PressedImageValue = "PressedImage";
    private const string ProcessIdValue = "ProcessId";
    private const string PathValue = "Path";
    protected const string SettingValue = "Setting";
    protected const string SmallImageValue = "SmallImage";
    private const string StartValue = "Start";
    private const string StateValue = "State";
    private HostType _kind;
    private string _path;
    /// <summary>
    /// -1 is also the value read back when a record has no ProcessId.
    /// </summary>
    private int _processId = -1;
    private HostState _state = HostState.Unknown;
    private HostStart _start = HostStart.Manual;
    private Guid _uniqueId;

    protected TaskRegistry()
    {
      HostKind = HostType.Service;
    }

    /// <summary>
    /// UniqueId must be set before ProcessId, Start and State, because their setters look up the
    /// record by UniqueId and write to it if it is already registered. The guid string must parse
    /// as a Guid or the Guid constructor throws.
    /// </summary>
    protected TaskRegistry(string file, string guid, string assembly, HostStart start, HostState state, int processId,
      string path)
    {
      Assembly = assembly;
      File = file;
      UniqueId = new Guid(guid);
      Path = path;
      ProcessId = processId;
      Start = start;
      State = state;
    }

    public string Assembly
    {
      get { return _assembly; }
      set { _assembly = value; }
    }

    public string File
    {
      get { return _file; }
      set { _file = value; }
    }

    public HostType HostKind
    {
      get { return _kind; }
      set { _kind = value; }
    }

    public int ProcessId
    {
      get { return _processId; }
      // Before Register the value stays only in the field, because OpenMainKey returns null. For
      // example, setting 42 on a new instance writes nothing until Register stores 42.
      set
      {
        _processId = value;
        SetProcessId();
      }
    }

    public string Path
    {
      get { return _path; }
      set { _path = value; }
    }

    public HostStart Start
    {
      get { return _start; }
      set
      {
        _start = value;
        SetStartType();
      }
    }

    public HostState State
    {
      get { return _state; }
      set
      {
        _state = value;
        SetHostState();
      }
    }

    public Guid UniqueId
    {
      get { return _uniqueId; }
      protected set { _uniqueId = value; }
    }

    /// <summary>
    /// Compares each record's State text with the state's name, ignoring case. Returns full key
    /// names such as "HKEY_LOCAL_MACHINE\...\&lt;guid&gt;", or null rather than an empty list when
    /// nothing matches.
    /// </summary>
    public List<string> GetRegistryKeysByState(HostState state)
    {
      // An empty keyPath makes OpenRegistryKey open KeyPath followed by a trailing separator.
      RegistryKey mainkey = OpenRegistryKey(string.Empty, false);
      if (mainkey == null)
        return null;

      var keys = new List<string>();

      foreach (string keyname in mainkey.GetSubKeyNames())
      {
        RegistryKey record = Registry.LocalMachine.OpenSubKey(string.Format("{0}\\{1}", KeyPath, keyname));
        if (record != null && record.GetValue(StateValue, string.Empty).ToString().ToLower() == state.ToString().ToLower())
        {
          keys.Add(record.Name);
        }
      }

      return keys.Count > 0 ? keys : null;
    }

    /// <summary>
    /// Missing values take defaults: HostKind 0, Path ".", ProcessId -1 and Start 1. The (int)
    /// casts expect DWORD values, so a value of another kind throws InvalidCastException.
    /// </summary>
    public static List<ITaskRegistry> GetTasks()
    {
      RegistryKey mainkey = Registry.LocalMachine.OpenSubKey(KeyPath, false);
      if (mainkey == null)
        return null;

      var tasks = new List<ITaskRegistry>();
      foreach (string keyname in mainkey.GetSubKeyNames())
      {
        RegistryKey record = Registry.LocalMachine.OpenSubKey(string.Format("{0}\\{1}", KeyPath, keyname));
        if (record == null)
          continue;

        string assembly = record.GetValue(AssemblyValue, string.Empty).ToString();
        string file = record.GetValue(FileValue, string.Empty).ToString();
        string guid = record.GetValue(GuidValue, string.Empty).ToString();
        var kind = (HostType) record.GetValue(KindValue, 0);
        string path = record.GetValue(PathValue, ".").ToString();
        int pid = (int) record.GetValue(ProcessIdValue, -1);
        var start = (HostStart) record.GetValue(StartValue, 1);
        HostState state = GetState(record);

        // Only application records read the extra launch, display and image values. Any other
        // HostKind becomes a ServiceTaskRegistry.
        if (kind == HostType.Application)
        {
          string arguments = record.GetValue(ArgumentsValue, string.Empty).ToString();

          var appKind = (ApplicationType) record.GetValue(ApplicationKindValue, 1);
          string display = record.GetValue(DisplayValue, string.Empty).ToString();
          string entrypoint = record.GetValue(EntryPointValue, string.Empty).ToString();
          string focusedImage = record.GetValue(FocusedImageValue, string.Empty).ToString();
          string normalImage = record.GetValue(NormalImageValue, string.Empty).ToString();
          string pressedImage = record.GetValue(PressedImageValue, string.Empty).ToString();
          // Setting is lowercased here, so callers see it in lower case whatever was stored.
          string setting = record.GetValue(SettingValue, string.Empty).ToString().ToLower();
          string smallImage = record.GetValue(SmallImageValue, string.Empty).ToString();

          tasks.Add(new ApplicationTaskRegistry(file, guid, assembly, entrypoint, start, state, display, pid,
            appKind, focusedImage, normalImage, pressedImage, smallImage, setting, path, arguments));
        }
        else
        {
          tasks.Add(new ServiceTaskRegistry(file, guid, assembly, start, state, pid, path));
        }
      }

      return tasks.Count > 0 ? tasks : null;
    }

    /// <summary>
    /// Retrieves whether the specified task is registered within the System Registry.
    /// </summary>
    /// <param name="guid">Guid of registered process task of which to check for registration.</param>
    /// <returns>True is the process task is registered; otherwise, false.</returns>
    public static bool IsRegistered(Guid guid)
    {
      RegistryKey mainkey = Registry.LocalMachine.OpenSubKey(KeyPath, false);
      // Guid.ToString("N") gives 32 lowercase hex digits with no hyphens, the same form Register
      // uses for the subkey name. The Equals check is case-sensitive.
      return mainkey != null &&
             mainkey.GetSubKeyNames().Any(keyname => keyname.Equals(guid.ToString("N")));
    }

    /// <summary>
    /// guid is used both as the subkey name and in the Guid constructor, so it should be in the "N"
    /// form that Register writes. If the record is missing, the object is left unchanged.
    /// </summary>
    public virtual void Load(string guid)
    {
      RegistryKey record = OpenRegistryKey(string.Format("{0}\\{1}", KeyPath, guid), false);
      if (record == null)
        return;

      Assembly = record.GetValue(AssemblyValue, string.Empty).ToString();
      File = record.GetValue(FileValue, string.Empty).ToString();
      UniqueId = new Guid(guid);
      HostKind = (HostType) record.GetValue(KindValue, 1);
      Path = record.GetValue(PathValue, ".").ToString();
      // The backing fields are assigned directly so that loading does not trigger the setters,
      // which would write each value straight back to the registry.
      _processId = (int) record.GetValue(ProcessIdValue, -1);
      _start = (HostStart) record.GetValue(StartValue, 1);
      _state = GetState(record);
    }

    public override void Register()
    {
      // With an empty keyPath, CreateRegistryKey creates or opens the KeyPath root.
      RegistryKey mainkey = CreateRegistryKey(string.Empty);
      if (mainkey == null)
        return;
      RegistryKey record = mainkey.CreateSubKey(UniqueId.ToString("N"));
      record.SetValue(AssemblyValue, Assembly);
      // The Guid value is stored in the default hyphenated form, while the subkey name uses "N".
      // State is stored as its enum name, and the numeric fields as DWORDs.
      record.SetValue(GuidValue, UniqueId.ToString());
      record.SetValue(FileValue, File);
      record.SetValue(KindValue, (int) HostKind, RegistryValueKind.DWord);
      record.SetValue(PathValue, Path);
      record.SetValue(ProcessIdValue, _processId, RegistryValueKind.DWord);
      record.SetValue(StartValue, (int) _start, RegistryValueKind.DWord);
      record.SetValue(StateValue, _state.ToString());
      record.Flush();
      record.Close();
      CloseRegistryKey(mainkey);
    }

    /// <summary>
    /// Writes the state name into every task record directly, without creating instances, so no
    /// per-task setter logic runs.
    /// </summary>
    public static void SetAllTasks(HostState state)
    {
      RegistryKey mainkey = Registry.LocalMachine.OpenSubKey(KeyPath, true);
      if (mainkey == null)
        return;

      foreach (string keyname in mainkey.GetSubKeyNames())
      {
        RegistryKey record = Registry.LocalMachine.OpenSubKey(string.Format("{0}\\{1}", KeyPath, keyname), true);
        if (record == null)
          continue;

        record.SetValue(StateValue, state.ToString());
      }

      mainkey.Flush();
      mainkey.Close();
    }

    public override void UnRegister()
    {
      RegistryKey mainkey = OpenRegistryKey(string.Empty, true);
      if (mainkey == null)
        return;

      // Passing false means an already missing subkey is ignored instead of raising an exception.
      mainkey.DeleteSubKey(UniqueId.ToString("N"), false);
      CloseRegistryKey(mainkey);
    }

    /// <summary>
    /// A non-empty keyPath is used as a full path under HKEY_LOCAL_MACHINE, not relative to
    /// KeyPath. The same rule applies in OpenRegistryKey.
    /// </summary>
    protected override RegistryKey CreateRegistryKey(string keyPath)
    {
      return Registry.LocalMachine.CreateSubKey(!string.IsNullOrEmpty(keyPath)
        ? keyPath
        : string.Format("{0}\\{1}", KeyPath, keyPath));
    }

    /// <summary>
    /// Parsing ignores case, so "running" and "Running" match the same member. An empty, absent or
    /// unknown name throws inside Enum.Parse and is mapped to Unknown. A numeric string parses to
    /// that number even when no member has it.
    /// </summary>
    private static HostState GetState(RegistryKey mainkey)
    {
      HostState state;
      try
      {
        state = (HostState) Enum.Parse(typeof (HostState), mainkey.GetValue(StateValue, string.Empty).ToString(),
          true);
      }
      catch (Exception)
      {
        state = HostState.Unknown;
      }

      return state;
    }

    protected override RegistryKey OpenRegistryKey(string keyPath, bool writable)
    {
      return Registry.LocalMachine.OpenSubKey(!string.IsNullOrEmpty(keyPath)
        ? keyPath
        : string.Format("{0}\\{1}", KeyPath, keyPath), writable);
    }

    /// <summary>
    /// The unsigned value is stored as a DWORD. keyPath follows the same rule as OpenRegistryKey:
    /// empty means the KeyPath root, anything else is a full path.
    /// </summary>
    protected override void SetRegistryKey(string keyPath, string name, uint value)
    {
      RegistryKey record = OpenRegistryKey(keyPath, true);
      if (record == null)
        return;

      record.SetValue(name, value, RegistryValueKind.DWord);
      CloseRegistryKey(record);
    }

    private void SetProcessId()
    {
      RegistryKey mainkey = OpenMainKey();
      if (mainkey == null)
        return;

      mainkey.SetValue(ProcessIdValue, _processId, RegistryValueKind.DWord);
      mainkey.Flush();
      mainkey.Close();
    }

    private void SetHostState()
    {
      RegistryKey mainkey = OpenMainKey();
      if (mainkey == null)
        return;

      mainkey.SetValue(StateValue, _state.ToString());
      mainkey.Flush();
      mainkey.Close();
    }

    private void SetStartType()
    {
      RegistryKey mainkey = OpenMainKey();
      if (mainkey == null)
        return;

      mainkey.SetValue(StartValue, (int) _start, RegistryValueKind.DWord);
      mainkey.Flush();
      mainkey.Close();
    }

    /// <summary>
    /// Returns a writable handle to this task's own record, or null when no subkey for UniqueId
    /// exists yet. The three Set methods rely on this to do nothing before Register.
    /// </summary>
    private RegistryKey OpenMainKey()
    {
      RegistryKey mainkey = null;
      if (IsRegistered(UniqueId))
      {
        mainkey = Registry.LocalMachine.OpenSubKey(string.Format("{0}\\{1}", KeyPath, UniqueId.ToString("N")), true);
      }
      return mainkey;
    }
  }
}
