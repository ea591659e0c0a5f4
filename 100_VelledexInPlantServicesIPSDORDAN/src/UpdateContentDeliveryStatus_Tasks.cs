namespace Velledex.InPlant.Services.IPS.DORDANOR.Common
{
    /// <summary>
    /// Kinds of content-delivery status update task.
    /// </summary>
    public enum UpdateContentDeliveryStatus_Tasks
    {
        TrexContent,
        TrexSync
    }
}
