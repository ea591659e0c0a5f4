namespace Velledex.Dragon.Common
{
    using Velledex.Dragon.Common.Interface;

    /// <summary>
    /// The running Dragon application; its host sets Current when it starts, and pages reach the
    /// root frame through it.
    /// </summary>
    public static class DragonApplication
    {
        public static IDragonApplication Current { get; set; }
    }
}
