/*
 * Lists the outcome kinds a DORDANOR response message can have.
 */
namespace Velledex.InPlant.Services.IPS.DORDANOR.Messages
{
    public enum DordanorResponseMessageType
    {
		Successful,
		Failed,
		Information,
		Warning,
		Exception

    }
}
