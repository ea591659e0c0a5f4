namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    /// <summary>
    /// None = 0 is the default for an unset value.
    /// </summary>
    public enum PlatformType
    {
        None = 0,
        Pc = 1,
        Trex = 2,

        // Other names the code uses for the same platforms: the PC that hosts PlatformComm and
        // the handhelds that run the applications.
        Unknown = None,
        WindowsNt = Pc,
        WindowsCe = Trex,
        App = Trex,
        InPlantEndpoint = Trex,
        NetworkDevice = Trex,
        Sap35eThinClient = Trex,
        DragonOnRws = Pc,

        // A platform type no connection of this build reports.
        MeshConnect100Data = 3
    }
}
