namespace Velledex.Dragon.IO
{
    using Common.Interface;
    using Runtime.Interface;

    /// <summary>
    /// The record of a background service task.
    /// </summary>
    public class ServiceTaskRegistry : TaskRegistry
    {
        public ServiceTaskRegistry()
        {
        }

        public ServiceTaskRegistry(string file, string guid, string assembly, HostStart start, HostState state, int processId, string path)
            : base(file, guid, assembly, start, state, processId, path)
        {
            HostKind = HostType.Service;
        }
    }
}
