namespace Velledex.Dragon.IO.Interface
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Velledex.Dragon.Common.Interface;
    using Velledex.Dragon.Runtime.Interface;

    /// <summary>
    /// The product name, Guid and version an assembly declares in its attributes.
    /// </summary>
    public interface IAssemblyCustomAttributes
    {
        string Name { get; }
        string Guid { get; }
        string Version { get; }
    }

    /// <summary>
    /// An edit type: a named set of keyboards and the size of the editor that shows them.
    /// </summary>
    public interface IEditType
    {
        string Name { get; set; }
        Size Dimension { get; set; }
        string Path { get; set; }
        string PrimaryKb { get; set; }
        List<string> Keyboards { get; set; }
    }

    public interface IEditTypes
    {
        IEditType GetType(string name);
        List<string> GetTypes();
    }

    public interface IPlatformRegistry
    {
        string OsVersion { get; }
        void Load();
    }

    public interface ISystemControlSetRegistry
    {
        void Load();
        void Register();
        void UnRegister();
    }

    /// <summary>
    /// Power timeouts in seconds; setting one writes it to the registry at once.
    /// </summary>
    public interface IPowerManagementTimeoutRegistry : ISystemControlSetRegistry
    {
        uint DimDisplayTimeout { get; set; }
        uint SuspendTimeout { get; set; }
        uint TurnOffTimeout { get; set; }
        uint WakeUpFromSuspend { get; }
        void Write();
    }

    /// <summary>
    /// The runtime host's watchdog timeouts in milliseconds.
    /// </summary>
    public interface IRuntimeRegistry
    {
        uint HeartbeatTimeout { get; set; }
        uint TomestoneTimeout { get; set; }
        void Load();
        void Register();
        void UnRegister();
    }

    /// <summary>
    /// A task's record for the runtime host: what to start, how, and its last known state.
    /// </summary>
    public interface ITaskRegistry
    {
        string Assembly { get; set; }
        string File { get; set; }
        HostType HostKind { get; set; }
        int ProcessId { get; set; }
        string Path { get; set; }
        HostStart Start { get; set; }
        HostState State { get; set; }
        Guid UniqueId { get; }
        List<string> GetRegistryKeysByState(HostState state);
        void Load(string guid);
        void Register();
        void UnRegister();
    }
}
