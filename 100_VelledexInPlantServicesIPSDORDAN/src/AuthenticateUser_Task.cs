/*
 * Lists two task kinds as enum values: Login and PingCloudService.
 */
namespace Velledex.InPlant.Services.IPS.DORDANOR.Common
{
    public enum AuthenticateUser_Task
    {
        Login,
        PingCloudService
    }
}
