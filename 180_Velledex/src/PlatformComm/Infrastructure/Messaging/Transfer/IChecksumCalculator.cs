/*
 * Declares checksum calculation over a whole byte array or over an offset-and-length slice.
 */
namespace Velledex.PlatformComm.Infrastructure.Messaging.Transfer
{
	public interface IChecksumCalculator
	{
		byte[] Calculate(byte[] data);
		byte[] Calculate(byte[] data, int offset, int length);
	}
}
