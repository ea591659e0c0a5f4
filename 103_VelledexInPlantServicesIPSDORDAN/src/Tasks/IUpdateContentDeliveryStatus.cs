using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks
{
    /// <summary>
    /// A task that reports the delivery status of contents; the request sender resolves it by connection name.
    /// </summary>
    public interface IUpdateContentDeliveryStatus : IDordanorTask<DordanorContentdeliveryStatusRequestSpecifier>
    {
    }
}
