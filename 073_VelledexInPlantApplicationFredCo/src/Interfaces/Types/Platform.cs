namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Types
{
    /// <summary>
    /// Platforms that are not devices. The PC component update check answers the orchestrator's
    /// entitled PC components under the platform id "0", the number of Orchestrator.
    /// </summary>
    public enum Platform
    {
        Orchestrator = 0,
        Host = 1
    }
}
