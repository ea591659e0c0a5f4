/*
 * Lists six update-check task kinds as enum values, Online through Support.
 */
namespace Velledex.InPlant.Services.IPS.DORDANOR.Common
{
    public enum CheckUpdates_Tasks
    {
        Online,
        Offline,
        Platform,
        Pc,
        License,
        Support
    }
}
